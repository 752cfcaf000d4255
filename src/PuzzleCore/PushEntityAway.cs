/*
 * Pushes an entity to the nearest grid cell that is free of a blocking field or cover, a flying
 * entity, and any item that is not a possible spawn position. The move plays on the flying layer
 * with a scale-up and a half turn, then scales back down and completes the turn. When the move
 * ends the entity returns to the item layer. An item found at the target is hit if it can be hit
 * and destroyed; otherwise it is pushed onward in the same way, recursively.
 */
using DG.Tweening;
using UnityEngine;

namespace PuzzleCore
{
	class PushEntityAway : Feature
	{
		[Inject]
		Grid grid;
		
		[Inject]
		HitEntity hitEntity;

		private const float pushDuration = 0.75f;
		private const float maxScale = 2.5f;

		public void OnPushItem(Entity subject, Match match)
		{
			Vector2 entityPosition = subject.position;
			IntVector2 bestPosition = new IntVector2();
			// 1000 stands for no cell found yet. If every cell is excluded, bestPosition keeps its
			// new IntVector2() value and the entity is still moved there.
			float closestDistance = 1000;
			for (int x = 0; x < grid.size.x; x++)
			{
				for (int y = 0; y < grid.size.y; y++)
				{
					IntVector2 gridPos = new IntVector2(x, y);
					Entity field = grid.GetField(gridPos);
					Entity other = grid.GetItem(gridPos);
					Entity cover = grid.GetCover(gridPos);
					Entity flying = grid.GetFlying(gridPos);
					if (field != null && field.blocking || other != null && !other.possibleSpawnPosition || cover != null && cover.blocking || flying != null)
					{
						continue;
					}
					// Compares straight-line distance from the entity's continuous position. On
					// ties the first cell scanned wins, going column by column.
					float distance = Vector2.Distance(entityPosition, gridPos);
					if (distance < closestDistance)
					{
						closestDistance = distance;
						bestPosition = gridPos;
					}
				}
			}
			subject.Move(bestPosition, pushDuration, false);
			grid.SetEntityLayer(subject, Layer.Flying);
			SpriteRenderer spriteRenderer = null;
			if (subject.view != null)
			{
				spriteRenderer = subject.view.GetComponent<SpriteRenderer>();
				spriteRenderer.sortingLayerName = "Flying";
				subject.view.transform.DOScale(maxScale, pushDuration / 2).SetEase(Ease.OutSine);
				subject.view.transform.DOLocalRotate(new Vector3(0, 0, 180), pushDuration / 2f).SetEase(Ease.Linear);
				subject.After(pushDuration / 2f, (e) =>
				{
					// Second half of the spin: scales back to 1 and rotates from 180 to 360
					// degrees over the remaining half of the duration.
					subject.view.transform.DOScale(1, pushDuration / 2).SetEase(Ease.InSine);
					subject.view.transform.DOLocalRotate(new Vector3(0, 0, 360), pushDuration / 2f).SetEase(Ease.Linear);
				});
			}
			subject.After(pushDuration, (e) =>
			{
				if (spriteRenderer != null)
				{
					spriteRenderer.sortingLayerName = "Items";	
				}

				// The subject is still on the flying layer here, so GetItem reports only another
				// entity occupying the destination.
				Entity otherEntity = grid.GetItem(bestPosition);
				if (otherEntity != null)
				{
					if (otherEntity.canBeHit && otherEntity.destructable)
					{
						hitEntity.Hit(otherEntity, 1, match);
					}
					else
					{
						OnPushItem(otherEntity, match);
					}
				}
				grid.SetEntityLayer(subject, Layer.Item);
			});
		}
	}
}
