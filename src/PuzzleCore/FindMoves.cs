/*
 * Scans a board for places where one swipe would finish a line of three or a 2x2 block, and groups
 * these moves by the spawning set that produced most of the involved items. A fixed pattern table
 * gives, for each shape, the cells that must share a color and the source and target of the
 * completing swipe. Find slides each pattern over every base position where it fits, checks colors
 * and swappability, and skips swipes already recorded. Each move is filed under its set as
 * existing, or as potential when smart-assigned items are involved. The returned list and its
 * entries are reused by the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PuzzleCore
{
	public class FindMoves : Controller
	{
		[Inject]
		Events events;

		/// <summary>
		/// One found move: the pattern table index, the shared color (None when only smart-assigned
		/// items take part), and the base cell that every pattern offset is added to.
		/// </summary>
		public struct Move
		{
			public int patternIndex;
			public EntityColor color;
			public IntVector2 position;

			public override string ToString()
			{
				return string.Format("Move - patternIndex: {0}, color: {1}, position: {2} ", patternIndex, color, position);
			}
		}

		/// <summary>
		/// All offsets are relative to the base cell. size is the bounding box that must fit on the
		/// board.
		/// </summary>
		public struct Pattern
		{
			public IntVector2[] positions;
			public IntVector2 size;
			public IntVector2 swipeTarget;
			public IntVector2 swipeSource;
		}


		/// <summary>
		/// In every entry, moving the item at swipeSource onto swipeTarget completes a shape with
		/// the listed cells. Three-cell entries make a line of three, and four-cell entries make a
		/// 2x2 block. Example: the first entry lists (0,1), (1,0), (2,0), and moving (0,1) to (0,0)
		/// yields the row (0,0), (1,0), (2,0). Each swipeSource is one of the listed positions.
		/// </summary>
		readonly Pattern[] patterns = new[]
		{
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 1),
					new IntVector2( 1, 0),
					new IntVector2( 2, 0),
				},
				swipeSource = new IntVector2( 0, 1 ),
				swipeTarget = new IntVector2( 0, 0 ),
				size = new IntVector2(3,2)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 0),
					new IntVector2( 2, 0),
					new IntVector2( 3, 0),
				},
				swipeSource = new IntVector2( 0, 0 ),
				swipeTarget = new IntVector2( 1, 0 ),
				size = new IntVector2(4,1)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 0),
					new IntVector2( 1, 1),
					new IntVector2( 2, 1),
				},
				swipeSource = new IntVector2( 0, 0 ),
				swipeTarget = new IntVector2( 0, 1 ),
				size = new IntVector2(3,2)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0,0),
					new IntVector2( 1,1),
					new IntVector2( 2,0),
				},
				swipeSource = new IntVector2( 1, 1 ),
				swipeTarget = new IntVector2( 1, 0 ),
				size = new IntVector2(3,2)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 1),
					new IntVector2( 1, 0),
					new IntVector2( 2, 1),
				},
				swipeSource = new IntVector2( 1, 0 ),
				swipeTarget = new IntVector2( 1, 1 ),
				size = new IntVector2(3,2)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 0),
					new IntVector2( 1, 0),
					new IntVector2( 2, 1),
				},
				swipeSource = new IntVector2( 2, 1 ),
				swipeTarget = new IntVector2( 2, 0 ),
				size = new IntVector2(3,2)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 0),
					new IntVector2( 1, 0),
					new IntVector2( 3, 0),
				},
				swipeSource = new IntVector2( 3, 0 ),
				swipeTarget = new IntVector2( 2, 0 ),
				size = new IntVector2(4,1)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 1),
					new IntVector2( 1, 1),
					new IntVector2( 2, 0),
				},
				swipeSource = new IntVector2( 2, 0 ),
				swipeTarget = new IntVector2( 2, 1 ),
				size = new IntVector2(3,2)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 1, 2),
					new IntVector2( 1, 1),
					new IntVector2( 0, 0),
				},
				swipeSource = new IntVector2( 0, 0 ),
				swipeTarget = new IntVector2( 1, 0 ),
				size = new IntVector2(2,3)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 3),
					new IntVector2( 0, 2),
					new IntVector2( 0, 0),
				},
				swipeSource = new IntVector2( 0, 0 ),
				swipeTarget = new IntVector2( 0, 1 ),
				size = new IntVector2(1,4)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 2),
					new IntVector2( 0, 1),
					new IntVector2( 1, 0),
				},
				swipeSource = new IntVector2( 1, 0 ),
				swipeTarget = new IntVector2( 0, 0 ),
				size = new IntVector2(2,3)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 1, 0),
					new IntVector2( 0, 1),
					new IntVector2( 1, 2),
				},
				swipeSource = new IntVector2( 0, 1 ),
				swipeTarget = new IntVector2( 1, 1 ),
				size = new IntVector2(2,3)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 0),
					new IntVector2( 1, 1),
					new IntVector2( 0, 2),
				},
				swipeSource = new IntVector2( 1, 1 ),
				swipeTarget = new IntVector2( 0, 1 ),
				size = new IntVector2(2,3)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 2),
					new IntVector2( 1, 1),
					new IntVector2( 1, 0),
				},
				swipeSource = new IntVector2( 0, 2 ),
				swipeTarget = new IntVector2( 1, 2 ),
				size = new IntVector2(2,3)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 3),
					new IntVector2( 0, 1),
					new IntVector2( 0, 0),
				},
				swipeSource = new IntVector2( 0, 3 ),
				swipeTarget = new IntVector2( 0, 2 ),
				size = new IntVector2(1,4)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 1, 2),
					new IntVector2( 0, 1),
					new IntVector2( 0, 0),
				},
				swipeSource = new IntVector2( 1, 2 ),
				swipeTarget = new IntVector2( 0, 2 ),
				size = new IntVector2(2,3)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 1, 1),
					new IntVector2( 2, 1),
					new IntVector2( 0, 0),
					new IntVector2( 2, 0),
				},
				swipeSource = new IntVector2( 0, 0 ),
				swipeTarget = new IntVector2( 1, 0 ),
				size = new IntVector2(3,2)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 2),
					new IntVector2( 1, 2),
					new IntVector2( 0, 0),
					new IntVector2( 1, 1),
				},
				swipeSource = new IntVector2( 0, 0 ),
				swipeTarget = new IntVector2( 0, 1 ),
				size = new IntVector2(2,3)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 1),
					new IntVector2( 1, 1),
					new IntVector2( 0, 0),
					new IntVector2( 2, 0),
				},
				swipeSource = new IntVector2( 2, 0 ),
				swipeTarget = new IntVector2( 1, 0 ),
				size = new IntVector2(3,2)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 2),
					new IntVector2( 1, 2),
					new IntVector2( 0, 1),
					new IntVector2( 1, 0),
				},
				swipeSource = new IntVector2( 1, 0 ),
				swipeTarget = new IntVector2( 1, 1 ),
				size = new IntVector2(2,3)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 1),
					new IntVector2( 2, 1),
					new IntVector2( 0, 0),
					new IntVector2( 1, 0),
				},
				swipeSource = new IntVector2( 2, 1 ),
				swipeTarget = new IntVector2( 1, 1 ),
				size = new IntVector2(3,2)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 1),
					new IntVector2( 1, 2),
					new IntVector2( 0, 0),
					new IntVector2( 1, 0),
				},
				swipeSource = new IntVector2( 1, 2 ),
				swipeTarget = new IntVector2( 1, 1 ),
				size = new IntVector2(2,3)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 1),
					new IntVector2( 2, 1),
					new IntVector2( 1, 0),
					new IntVector2( 2, 0),
				},
				swipeSource = new IntVector2( 0, 1 ),
				swipeTarget = new IntVector2( 1, 1 ),
				size = new IntVector2(3,2)
			},
			new Pattern
			{
				positions = new []
				{
					new IntVector2( 0, 2),
					new IntVector2( 1, 1),
					new IntVector2( 0, 0),
					new IntVector2( 1, 0),
				},
				swipeSource = new IntVector2( 0, 2 ),
				swipeTarget = new IntVector2( 0, 1 ),
				size = new IntVector2(2,3)
			},
		};

		/// <summary>
		/// Moves filed for one spawning set. existingMoves use only fixed-color items, while
		/// potentialMoves include smart-assigned ones.
		/// </summary>
		public class SpawningSetMoves : IEnumerable<Move>
		{
			public List<Move> existingMoves = new List<Move>();
			public List<Move> potentialMoves = new List<Move>();

			public void Clear()
			{
				existingMoves.Clear();
				potentialMoves.Clear();
			}

			/// <summary>
			/// Yields existing moves before potential ones.
			/// </summary>
			public IEnumerator<Move> GetEnumerator()
			{
				foreach (var move in existingMoves)
				{
					yield return move;
				}

				foreach (var move in potentialMoves)
				{
					yield return move;
				}
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		/// <summary>
		/// Reused between calls. spawningSetMoves is indexed like the spawningSets argument, and
		/// itemCountPerSpawner by an item's spawnedBy.
		/// </summary>
		List<SpawningSetMoves> spawningSetMoves = new List<SpawningSetMoves>();
		List<int> itemCountPerSpawner = new List<int>();


		/// <summary>
		/// Patterns are tried in table order. When two produce the same swipe, the earlier is
		/// recorded and DoesMoveWithSameSwipeExists rejects the later one.
		/// </summary>
		public List<SpawningSetMoves> Find(Matrix<Entity> items, List<SpawningSet> spawningSets)
		{
			itemCountPerSpawner.Clear();
			for (int index = 0; index < spawningSets.Count; index++)
			{
				itemCountPerSpawner.Add(0);
			}

			foreach (SpawningSetMoves item in spawningSetMoves)
			{
				item.Clear();
			}

			spawningSetMoves.EnsureAmount(spawningSets.Count);

			for (int patternIndex = 0; patternIndex < patterns.Length; patternIndex++)
			{
				Pattern pattern = patterns[patternIndex];

				// Base positions run while the pattern box fits: on an 8-wide board, a 3-wide
				// pattern gives x from 0 to 5.
				for (int xIndex = 0; xIndex <= items.size.x - pattern.size.x; xIndex++)
				{
					for (int yIndex = 0; yIndex <= items.size.y - pattern.size.y; yIndex++)
					{
						EntityColor patternColor = EntityColor.None;
						bool match = true;
						bool needsSmartAssignment = false;
						// Spawner tallies restart at zero for each base position.
						itemCountPerSpawner.SetEntriesToDefault();

						foreach (IntVector2 position in pattern.positions)
						{
							Entity item = items[xIndex + position.x, yIndex + position.y];

							// && binds tighter than ||, so a cell fails when it is empty, or when
							// it has a type but is not matchable. A cell with a null type passes.
							if (item == null || !item.matchable && item.type != null)
							{
								match = false;
								break;
							}

							// Smart-assigned items act as wildcards and fix no color. The first
							// other item sets the color, and any later differing color rejects the
							// position.
							if (item.needsSmartAssignment)
							{
								needsSmartAssignment = true;
							}
							else if (patternColor == EntityColor.None)
							{
								patternColor = item.color;
							}
							else if (item.color != patternColor)
							{
								match = false;
								break;
							}

							// Tallies the spawner of each pattern item, so spawnedBy must be a
							// valid index into these counts.
							itemCountPerSpawner[item.spawnedBy]++;
						}

						if (match)
						{
							IntVector2 patternBase = new IntVector2(xIndex, yIndex);
							// sourceItem needs no null check, because every swipeSource is among
							// the pattern positions, which were all found non-null above.
							Entity targetItem = items[patternBase + pattern.swipeTarget];
							Entity sourceItem = items[patternBase + pattern.swipeSource];

							// The target must exist and either have no type or be swappable,
							// interactable and of another color. The source must have no type or
							// be swappable and interactable, and must not repeat a recorded swipe.
							if (targetItem != null && (targetItem.type == null || targetItem.swappable && targetItem.interactable && targetItem.color != patternColor) &&
								(sourceItem.type == null || sourceItem.swappable && sourceItem.interactable && !DoesMoveWithSameSwipeExists(patternBase, pattern)))
							{
								// The move goes to the spawning set with the highest tally among
								// the pattern items.
								int spawningSetIndex = itemCountPerSpawner.MaxIndex();
								SpawningSetMoves spawningSet = spawningSetMoves[spawningSetIndex];
								// A colored move is kept only if the set has an entry with the
								// given definition whose configuration is the color's integer
								// value as text. Colorless moves are always kept.
								bool setActivatable = patternColor == EntityColor.None || spawningSets[spawningSetIndex].entries.Any(a => a.definition == "o" && a.configuration == ((int) patternColor).ToString());


								if (setActivatable)
								{
									Move move = new Move
									{
										patternIndex = patternIndex,
										position = patternBase,
										color = patternColor
									};

									// Any smart-assigned item makes the move potential rather than
									// existing.
									if (needsSmartAssignment)
									{
										spawningSet.potentialMoves.Add(move);
									}
									else
									{
										spawningSet.existingMoves.Add(move);
									}
								}
							}
						}
					}
				}
			}

			// The same list instance is returned each call and cleared at the start of the next.
			return spawningSetMoves;
		}

		/// <summary>
		/// Reports whether any move already recorded in any set, existing or potential, has the
		/// same absolute source and target cells, compared in the same direction.
		/// </summary>
		bool DoesMoveWithSameSwipeExists(IntVector2 position, Pattern newPattern)
		{
			foreach (SpawningSetMoves spawningSetMove in spawningSetMoves)
			{
				foreach (Move moves in spawningSetMove)
				{
					Pattern pattern = GetPattern(moves.patternIndex);

					if (moves.position + pattern.swipeSource == position + newPattern.swipeSource && moves.position + pattern.swipeTarget == position + newPattern.swipeTarget)
					{
						return true;
					}
				}
			}

			return false;
		}


		/// <summary>
		/// Indexes the table directly, so the index must come from a Move produced by Find.
		/// </summary>
		public Pattern GetPattern(int index)
		{
			return patterns[index];
		}
	}
}
