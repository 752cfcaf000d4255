/*
 * Detects groups of same-colored entities on a 2D item grid and finds swaps that would create
 * them. FindMatchAtPosition stores the grid, bounds, color and running match in instance fields,
 * then Search grows the match recursively through line and 2x2 block checks. CheckMatch collects
 * candidates in a shared list, and AddToMatch turns them into match entries and patterns. The move
 * searches first look for tap- or swap-triggered special entities, then try each legal adjacent
 * swap by exchanging two cells in the caller's array, probing with FindMatchAtPosition and
 * swapping back. Because all working state lives in fields, calls must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace PuzzleCore
{
	public class FindMatches : Controller
	{
		/// <summary>
		/// Scratch list filled by CheckMatch during one line or block check. AddToMatch reads it
		/// right after a successful check.
		/// </summary>
		readonly List<Entity> potentiallyMatchingEntities = new List<Entity>();
		readonly IntVector2[] allDirections = new[]
		{
			new IntVector2(1, 0),
			new IntVector2(0, 1),
			new IntVector2(-1, 0),
			new IntVector2(0, -1)
		};

		/// <summary>
		/// The move searches try only these two directions, so each adjacent pair is visited once,
		/// from its lower or left cell.
		/// </summary>
		readonly IntVector2[] upAndRightDirection = new[]
		{
			new IntVector2(1, 0),
			new IntVector2(0, 1)
		};

		readonly List<PossibleMove> possibleMoves = new List<PossibleMove>();

		[Inject]
		Grid grid;

		[Inject]
		Events events;

		[Inject]
		Swapper swapper;

		/// <summary>
		/// Per-search state that FindMatchAtPosition sets and that Search, CheckMatch and
		/// AddToMatch read instead of taking arguments. min and max are the inclusive index bounds
		/// used by the block check.
		/// </summary>
		IntVector2 size;
		IntVector2 min;
		IntVector2 max;
		Entity[,] items;
		bool includeFallingItems;
		Match match;
		EntityColor color;
		Entity currentEntity;


		public bool HasPossibleMove(Entity[,] items, bool patternOnly = false)
		{
			return FindPossibleMove(items, patternOnly) != null;
		}


		/// <summary>
		/// Returns the first move found, or null. Unless patternOnly is set, special entities are
		/// tried first. The grid is then scanned row by row from y = 0, and origin is the entity
		/// whose new cell matches.
		/// </summary>
		public PossibleMove FindPossibleMove(Entity[,] items, bool patternOnly = false)
		{
			size = new IntVector2(items.GetLength(0), items.GetLength(1));

			if (!patternOnly)
			{
				PossibleMove possibleMove = CanSuperGemBeTriggered(items);

				if (possibleMove != null)
				{
					return possibleMove;
				}
			}

			for (int yIndex = 0; yIndex < size.y; ++yIndex)
			{
				for (int xIndex = 0; xIndex < size.x; ++xIndex)
				{
					IntVector2 digger = new IntVector2(xIndex, yIndex);
					Entity diggerItem = items[digger.x, digger.y];

					if (diggerItem != null && diggerItem.canInteract && diggerItem.swappable)
					{
						for (int directionIndex = 0; directionIndex < upAndRightDirection.Length; directionIndex++)
						{
							IntVector2 delta = upAndRightDirection[directionIndex];
							IntVector2 neighbor = digger + delta;

							if (0 <= neighbor.x && neighbor.x < size.x && 0 <= neighbor.y && neighbor.y < size.y)
							{
								Entity neighborItem = items[neighbor.x, neighbor.y];
								Entity field = grid.GetField(neighbor);

								if (swapper.IsSwappable(diggerItem, neighborItem, field))
								{
									// Swaps the two cells in the caller's array so
									// FindMatchAtPosition sees the board after the move. The swap
									// is undone below before any return. predictedPosition values
									// are written from this swapped layout.
									items[digger.x, digger.y] = neighborItem;
									items[neighbor.x, neighbor.y] = diggerItem;

									Entity item = diggerItem;
									// The neighbor cell now holds diggerItem, so a match here
									// credits the digger, and the digger cell is probed only when
									// this fails. resetMatchedFlag keeps the probe from leaving
									// matched flags set.
									Match match = FindMatchAtPosition(neighbor, items, false, true);

									if (match == null)
									{
										item = neighborItem;
										match = FindMatchAtPosition(digger, items, false, true);
									}

									items[digger.x, digger.y] = diggerItem;
									items[neighbor.x, neighbor.y] = neighborItem;

									if (match != null)
									{
										return new PossibleMove
										{
											origin = item,
											target = item == diggerItem ? neighborItem : diggerItem
										};
									}
								}
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Adds every supergem move and every matching swap to a reused list and returns that same
		/// instance, so the next call replaces its contents. Unlike FindPossibleMove, both cells of
		/// each swap are probed and both results are kept.
		/// </summary>
		public List<PossibleMove> FindAllPossibleMoves(Entity[,] items)
		{
			possibleMoves.Clear();

			size = new IntVector2(items.GetLength(0), items.GetLength(1));

			FindAllPossibleSupergemMoves(items, possibleMoves);

			for (int yIndex = 0; yIndex < size.y; ++yIndex)
			{
				for (int xIndex = 0; xIndex < size.x; ++xIndex)
				{
					IntVector2 digger = new IntVector2(xIndex, yIndex);
					Entity diggerItem = items[digger.x, digger.y];

					if (diggerItem != null && diggerItem.canInteract && diggerItem.swappable)
					{
						for (int directionIndex = 0; directionIndex < upAndRightDirection.Length; ++directionIndex)
						{
							IntVector2 delta = upAndRightDirection[directionIndex];
							IntVector2 neighbor = digger + delta;

							if (0 <= neighbor.x && neighbor.x < size.x && 0 <= neighbor.y && neighbor.y < size.y)
							{
								Entity neighborItem = items[neighbor.x, neighbor.y];
								Entity field = grid.GetField(neighbor);

								if (swapper.IsSwappable(diggerItem, neighborItem, field))
								{
									{
										items[digger.x, digger.y] = neighborItem;
										items[neighbor.x, neighbor.y] = diggerItem;

										Match firstMatch = FindMatchAtPosition(neighbor, items, false, true);
										Match secondMatch = FindMatchAtPosition(digger, items, false, true);

										items[digger.x, digger.y] = diggerItem;
										items[neighbor.x, neighbor.y] = neighborItem;

										if (firstMatch != null || secondMatch != null)
										{
											// origin is the digger when its new cell matches,
											// otherwise the neighbor. Example: swapping (2,3) with
											// (3,3), where only (2,3) then matches, gives origin =
											// neighborItem.
											possibleMoves.Add(new PossibleMove
											{
												origin = firstMatch != null ? diggerItem : neighborItem,
												target = firstMatch != null ? neighborItem : diggerItem,
												match0 = firstMatch,
												match1 = secondMatch
											});
										}
									}
								}
							}
						}
					}
				}
			}

			return possibleMoves;
		}

		/// <summary>
		/// In row order, returns the first entity that fires on double tap as a move with only an
		/// origin. Otherwise it returns the first swap-triggered entity with an interactable,
		/// swappable neighbor that the event check accepts, or null.
		/// </summary>
		PossibleMove CanSuperGemBeTriggered(Entity[,] items)
		{
			for (int yIndex = 0; yIndex < size.y; ++yIndex)
			{
				for (int xIndex = 0; xIndex < size.x; ++xIndex)
				{
					Entity item = items[xIndex, yIndex];

					if (item == null)
					{
						continue;
					}

					if (item.triggerByDoubleTapping)
					{
						return new PossibleMove
						{
							origin = item
						};
					}
					else if (item.triggerBySwapping)
					{
						// All four directions are checked because the test runs only from the
						// special entity's side. Neighbors come from item.gridPosition, not the
						// loop indices, so the two must agree.
						for (int directionIndex = 0; directionIndex < allDirections.Length; ++directionIndex)
						{
							IntVector2 delta = allDirections[directionIndex];
							IntVector2 position = item.gridPosition + delta;
							if (0 <= position.x && position.x < size.x && 0 <= position.y && position.y < size.y)
							{
								Entity neighborItem = items[position.x, position.y];
								if (neighborItem != null && neighborItem.canInteract && neighborItem.swappable && ValidSwapPossible(item, neighborItem))
								{
									return new PossibleMove
									{
										origin = item,
										target = neighborItem
									};
								}
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same test as the swap branch above, but every accepted pair is added, and double-tap
		/// entities are not listed.
		/// </summary>
		void FindAllPossibleSupergemMoves(Entity[,] items, List<PossibleMove> possibleMoves)
		{
			for (int yIndex = 0; yIndex < size.y; ++yIndex)
			{
				for (int xIndex = 0; xIndex < size.x; ++xIndex)
				{
					Entity item = items[xIndex, yIndex];

					if (item == null || !item.triggerBySwapping)
					{
						continue;
					}

					for (int directionIndex = 0; directionIndex < allDirections.Length; ++directionIndex)
					{
						IntVector2 delta = allDirections[directionIndex];
						IntVector2 position = item.gridPosition + delta;
						if (0 <= position.x && position.x < size.x && 0 <= position.y && position.y < size.y)
						{
							Entity neighborItem = items[position.x, position.y];
							if (neighborItem != null && neighborItem.canInteract && neighborItem.swappable && ValidSwapPossible(item, neighborItem))
							{
								possibleMoves.Add(new PossibleMove()
								{
									origin = item,
									target = neighborItem
								});
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Puts the entity into a simulated swap with the neighbor so the event check can judge it,
		/// then restores the previous swap state whatever the result.
		/// </summary>
		bool ValidSwapPossible(Entity item, Entity neighborItem)
		{
			bool wasActive = item.swap.active;
			Entity wasPartner = item.swap.partner;

			item.swap.active = true;
			item.swap.partner = neighborItem;

			bool result = events.CheckForValidTriggerBySwapping(item);

			item.swap.active = wasActive;
			item.swap.partner = wasPartner;

			return result;
		}

		/// <summary>
		/// Returns null when pos is off-grid, or when the entry cannot match, is already matched,
		/// is marked for destruction, or is moving while falling items are excluded. Members get
		/// their matched flag set unless resetMatchedFlag clears it on exit.
		/// </summary>
		public Match FindMatchAtPosition(IntVector2 pos, Entity[,] items, bool includeFallingItems = false, bool resetMatchedFlag = false)
		{
			size = new IntVector2(items.GetLength(0), items.GetLength(1));
			if (pos.x < 0 || pos.x >= size.x || pos.y < 0 || pos.y >= size.y)
			{
				return null;
			}

			min = new IntVector2(0, 0);
			max = new IntVector2(size.x - 1, size.y - 1);

			this.items = items;
			this.includeFallingItems = includeFallingItems;
			match = null;

			// Records each entity's array index in predictedPosition. Search recurses from these
			// values, so they must reflect this array, including a temporary swap.
			for (int xIndex = 0; xIndex < size.x; xIndex++)
			{
				for (int yIndex = 0; yIndex < size.y; yIndex++)
				{
					Entity entity = items[xIndex, yIndex];
					if (entity == null)
					{
						continue;
					}
					entity.predictedPosition = new IntVector2(xIndex, yIndex);
				}
			}

			Entity entry = items[pos.x, pos.y];
			if (entry == null || !entry.canMatch || entry.willBeDestroyed || entry.matched)
			{
				return match;
			}

			if (entry.move.active && !includeFallingItems)
			{
				return match;
			}

			color = entry.color;

			Search(pos);

			if (match == null)
			{
				return match;
			}

			// AddToMatch puts the searching entity only into pattern data, so the root entry may
			// never reach the match otherwise.
			match.EnsureEntity(entry);
			match.UpdateStatistic();

			if (resetMatchedFlag)
			{
				foreach (Entity e in match.entities)
				{
					e.matched = false;
				}
			}

			return match;
		}


		/// <summary>
		/// Runs the enabled line checks and the block check around pos, then recurses from each
		/// entity they newly added. An entity is added only once because its matched flag is set,
		/// which bounds the recursion.
		/// </summary>
		void Search(IntVector2 pos, bool horizontally = true, bool vertically = true, bool block = true)
		{
			List<Entity> matchedEntities = ListPool<Entity>.Create();
			// Recursive calls overwrite currentEntity, but only after this call's AddToMatch steps
			// have used it.
			currentEntity = items[pos.x, pos.y];

			if (horizontally)
			{
				SearchForLine(matchedEntities, pos, IntVector2.left, IntVector2.right);
			}

			if (vertically)
			{
				SearchForLine(matchedEntities, pos, IntVector2.down, IntVector2.up);
			}

			if (block)
			{
				SearchForBlock(matchedEntities, pos);
			}

			// An entity on another row came from the vertical check, so only a horizontal line is
			// sought from it, and likewise for another column. Block members off both axes search
			// both ways.
			foreach (Entity matchedItem in matchedEntities)
			{
				IntVector2 matchedItemPosition = matchedItem.predictedPosition;
				bool horizontal = matchedItemPosition.y != pos.y;
				bool vertical = matchedItemPosition.x != pos.x;
				Search(matchedItemPosition, horizontal, vertical);
			}

			ListPool<Entity>.Release(matchedEntities);
		}


		/// <summary>
		/// Two or more same-colored neighbors plus pos form a line. Example: pos (3,2) with matches
		/// at (2,2) and (1,2) but not (4,2) gives a Line pattern of count 3.
		/// </summary>
		void SearchForLine(List<Entity> matchedEntities, IntVector2 pos, IntVector2 directionA, IntVector2 directionB)
		{
			potentiallyMatchingEntities.Clear();

			SearchInDirection(pos, directionA);
			SearchInDirection(pos, directionB);

			if (potentiallyMatchingEntities.Count >= 2)
			{
				AddToMatch(matchedEntities, Match.Pattern.Type.Line, directionA);
			}
		}


		/// <summary>
		/// Steps before testing, so pos itself is skipped. The walk stops at the first edge or
		/// non-matching cell.
		/// </summary>
		void SearchInDirection(IntVector2 pos, IntVector2 delta)
		{
			do
			{
				pos += delta;

			} while (pos.x >= 0 && pos.x < size.x && pos.y >= 0 && pos.y < size.y && CheckMatch(pos.x, pos.y));
		}


		/// <summary>
		/// Tests the four 2x2 squares containing p, toward (-1,-1), (+1,-1), (-1,+1), then (+1,+1).
		/// Each starts with its diagonal cell, whose check clears the candidates, so a success
		/// leaves exactly that square's three other cells.
		/// </summary>
		void SearchForBlock(List<Entity> matchedEntities, IntVector2 p)
		{
			if (p.x > min.x && p.y > min.y && CheckMatch(p.x - 1, p.y - 1, true) && CheckMatch(p.x - 1, p.y) && CheckMatch(p.x, p.y - 1) ||
				p.x < max.x && p.y > min.y && CheckMatch(p.x + 1, p.y - 1, true) && CheckMatch(p.x + 1, p.y) && CheckMatch(p.x, p.y - 1) ||
				p.x > min.x && p.y < max.y && CheckMatch(p.x - 1, p.y + 1, true) && CheckMatch(p.x - 1, p.y) && CheckMatch(p.x, p.y + 1) ||
				p.x < max.x && p.y < max.y && CheckMatch(p.x + 1, p.y + 1, true) && CheckMatch(p.x + 1, p.y) && CheckMatch(p.x, p.y + 1))
			{
				AddToMatch(matchedEntities, Match.Pattern.Type.Block);
			}
		}


		/// <summary>
		/// Takes the match from the pool on first use and adds unmatched candidates to it and to
		/// matchedEntities. It then records a pattern over the candidates plus currentEntity,
		/// positioned at the member with the smallest position.x + position.y.
		/// </summary>
		void AddToMatch(List<Entity> matchedEntities, Match.Pattern.Type type, IntVector2 searchDirection = new IntVector2())
		{
			if (match == null)
			{
				match = Pool<Match>.Create();
			}

			foreach (Entity potentiallyMatchingEntity in potentiallyMatchingEntities)
			{
				if (!potentiallyMatchingEntity.matched)
				{
					match.AddEntity(potentiallyMatchingEntity);
					matchedEntities.Add(potentiallyMatchingEntity);
					potentiallyMatchingEntity.matched = true;
				}
			}

			potentiallyMatchingEntities.Add(currentEntity);

			// An x component of magnitude 1 gives Right. Vertical directions, and the zero default
			// used for blocks, give Up.
			Match.Pattern.LineDirection lineDirection = Math.Abs(searchDirection.x) == 1 ? Match.Pattern.LineDirection.Right : Match.Pattern.LineDirection.Up;

			match.patterns.Ensure(new Match.Pattern
			{
				pos = potentiallyMatchingEntities.MinBy(a => a.position.x + a.position.y).gridPosition,
				type = type,
				lineDirection = lineDirection,
				count = potentiallyMatchingEntities.Count
			});
		}


		/// <summary>
		/// Accepts a non-null, matchable entity of the search color that is not moving, unless
		/// falling items are included. clear empties the candidates before adding it.
		/// </summary>
		bool CheckMatch(int x, int y, bool clear = false)
		{
			Entity entity = items[x, y];

			if (entity != null && entity.color == color && entity.canMatch && (!entity.move.active || includeFallingItems))
			{
				if (clear)
				{
					potentiallyMatchingEntities.Clear();
				}

				potentiallyMatchingEntities.Add(entity);

				return true;
			}

			return false;
		}
	}
}
