/*
 * Describes one match: its kind, the entities involved, an optional active entity and the line or
 * block patterns found. The statistic fields are derived from patterns only when UpdateStatistic
 * runs, so code that adds patterns must call it afterwards. Clear empties the match for reuse and
 * recomputes the statistics as zero.
 */
using System.Collections.Generic;

namespace PuzzleCore {
	public class Match : IPoolable {
		public enum Type {
			Cascade,
			Swap,
			TriggerBySwap,
			TriggerByTap,
			ChainReaction,
			ColorRemoval,
			Unknown
		}

		public struct Pattern {
			public enum Type {
				Line,
				Block
			}
			public enum LineDirection {
				Up,
				Right
			}
			public Type type;
			public LineDirection lineDirection;
			public int count;
			public IntVector2 pos;
		}

		public Type type;
		public Entity activeEntity;
		public List<Entity> entities = new List<Entity>();
		public List<Pattern> patterns = new List<Pattern>();

		public int blockCount;
		public int lineCount;
		public int longestLine;
		public int totalLineLength;
		public int entitiesInLines;

		public Match() {}

		public void AddEntity(Entity e) {
			entities.Add(e);
		}

		public void EnsureEntity(Entity e) {
			entities.Ensure(e);
		}

		public override string ToString() {
			var result = string.Empty;

			if (entities != null) {
				foreach (var e in entities) {
					// Lists positions followed by the counts; entitiesInLines is left out.
					result += e.gridPosition + " ";
				}
			}

			result += $"lineCount:{lineCount} blockCount:{blockCount} longestLine:{longestLine} totalLineLength:{totalLineLength}";
			return result;
		}

		public string ToLogString() {
			return $"Match {type} {entities.Count} {activeEntity.ToShortString()}";
		}

		public void Clear() {
			type = Type.Cascade;
			activeEntity = null;
			entities.Clear();
			patterns.Clear();

			UpdateStatistic();
		}

		public void UpdateStatistic() {
			blockCount = 0;
			lineCount = 0;
			longestLine = 0;
			totalLineLength = 0;

			foreach (var pattern in patterns) {
				if (pattern.type == Pattern.Type.Line) {
					totalLineLength += pattern.count;

					if (pattern.count > longestLine) {
						longestLine = pattern.count;
					}

					lineCount++;
				} else if (pattern.type == Pattern.Type.Block) {
					blockCount++;
				}
			}

			// Each line after the first is counted as sharing one entity: lines of 3 and 4 give 7
			// - 1 = 6. With no lines the value is 0.
			entitiesInLines = lineCount > 0 ? totalLineLength - (lineCount - 1) : 0;
		}
	}
}
