/*
 * Schedules and plays a swipe hint. When entities settle, a deadline is set from the level's hint
 * delay, Update shows the hint once that deadline passes, and a move cancels it. FindBestMove
 * tries every move found for the spawning sets by swapping the two cells in the grid array,
 * measuring the match at the target and swapping back, and the largest match wins. After a hint
 * animation plays, the next hint is rescheduled with the level's hint interval.
 */
using System.Collections.Generic;
using DG.Tweening;
using PuzzleCore;
using UnityEngine;

namespace PuzzleCore
{
	public class Hints : Feature, IUpdatable
	{
		[Inject] private Round round;
		[Inject] private DelayedActionSystem delayedActionSystem;
		[Inject] private FindMoves findMoves;
		[Inject] private Grid grid;
		[Inject] private FindMatches findMatches;
		[Inject] private Events events;
		[Inject] private LevelEditorLevels levelEditorLevels;

		private List<FindMoves.SpawningSetMoves> moves;
		/// <summary>
		/// Infinity means no hint is pending. OnEntitiesSettled arms it, and OnMoveMade and
		/// ShowHint disarm it.
		/// </summary>
		private float showHintTime = float.PositiveInfinity;

		public void OnEntitiesSettled()
		{
			showHintTime = Engine.time + round.currentLevel.hintsDelay;
		}

		public void OnMoveMade()
		{
			showHintTime = float.PositiveInfinity;
		}

		public void Update()
		{
			if (Engine.time > showHintTime)
				ShowHint();
		}

		public FindMoves.Move? FindBestMove()
		{
			var items = grid.items;
			// Starts at -1 so the first non-null match of any size becomes the best. Only a
			// strictly larger match replaces it, so on ties the earlier move is kept.
			var maxScore = -1;
			FindMoves.Move? bestMove = null;
			var spawningSetsMoves = findMoves.Find(grid.items, round.currentLevel.spawningSets);
			foreach (var spawningSet in spawningSetsMoves)
			{
				foreach (var move in spawningSet.existingMoves)
				{
					var pattern = findMoves.GetPattern(move.patternIndex);

					var sourcePosition = move.position + pattern.swipeSource;
					var targetPosition = move.position + pattern.swipeTarget;

					// The entities are read crosswise, so writing them back below swaps the two
					// cells. The swap back restores them before the next move is tried.
					var sourceEntity = items[targetPosition.x, targetPosition.y];
					var targetEntity = items[sourcePosition.x, sourcePosition.y];

					// Swap
					items[sourcePosition.x, sourcePosition.y] = sourceEntity;
					items[targetPosition.x, targetPosition.y] = targetEntity;

					var match = findMatches.FindMatchAtPosition(targetPosition, items, false, true);

					// Swap back
					items[sourcePosition.x, sourcePosition.y] = targetEntity;
					items[targetPosition.x, targetPosition.y] = sourceEntity;

					if (match != null)
					{
						var score = match.entities.Count;

						if (score > maxScore)
						{
							maxScore = score;
							bestMove = move;
						}
					}
					else
						events.LogError("Match null for valid move!", move + $"\n\nGrid:\n{string.Join("\n", levelEditorLevels.SerializeLayer(items, items.GetLength(0), items.GetLength(1)))}");
				}
			}

			return bestMove;
		}

		void ShowHint()
		{
			var move = FindBestMove();

			// Cleared before animating, and PlayHintAnimation re-arms it only when the source
			// entity has a view. With no move, or no view, hints stop until the next settle.
			showHintTime = float.PositiveInfinity;

			if (move.HasValue)
				PlayHintAnimation(move.Value);
		}

		void PlayHintAnimation(FindMoves.Move move)
		{
			var pattern = findMoves.GetPattern(move.patternIndex);

			var sourcePosition = move.position + pattern.swipeSource;
			var targetPosition = move.position + pattern.swipeTarget;

			var sourceEntity = grid.GetItem(sourcePosition);

			if (sourceEntity != null && sourceEntity.view != null)
			{
				var direction = targetPosition - sourcePosition;
				var type = $"{Animations.Hint}_{direction.x},{direction.y}";

				sourceEntity.view.PlayAnimation(type, false);

				showHintTime = Engine.time + round.currentLevel.hintsInterval;
			}
		}
	}
}
