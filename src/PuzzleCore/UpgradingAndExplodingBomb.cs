/*
 * Creates bombs of radius 1 to 5 from matches or level data and explodes them over fixed offset
 * patterns. OnProcessMatch turns qualifying matches into a new bomb through Create, which places
 * the entity in the grid, sets its flags through Init and builds its view. A hitpoint trigger
 * grows and spins the bomb and may swap in a view one radius larger after scaleTime. It then
 * shrinks the bomb back and explodes it as a chain reaction at 1.2 seconds, while any other
 * trigger explodes it at once. Taps show the cells a bomb would reach, and the level editor gets
 * one brush per radius.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using PuzzleCore;
using UnityEngine;

namespace PuzzleCore
{
	public class UpgradingAndExplodingBomb : Feature
	{
		[Inject] private Pool pool;
		[Inject] private Grid grid;
		[Inject] private HitEntity hitEntity;
		[Inject] private Explosions explosions;
		[Inject] private ViewFactory viewFactory;
		[Inject] private Sounds sounds;
		[Inject] private BoardView boardView;

		private readonly AssetProxy<GameObject> indicateEffectPrefab = AssetLoader.LoadLater<GameObject>("FX/IndicateEffect", ".prefab", false);
		private readonly AssetProxy<GameObject> upgradeEffectPrefab = AssetLoader.LoadLater<GameObject>("FX/fx_bomb_upgrade", ".prefab", false);

		private const float scaleTime = 0.6f;
		private const int maxRadius = 5;
		private const float maxScale = 2.5f;

		/// <summary>
		/// Offsets from the bomb's cell, keyed by radius. The centre is never listed because
		/// Explode hits the bomb itself separately. Radius 1 covers the 4 orthogonal neighbours, 2
		/// the 8 surrounding cells, 3 has 20, 4 has 36 and 5 has 68. The key count (5) also caps
		/// radii in OnProcessMatch, and Explode and OnTap index by radius directly, so every radius
		/// in use needs a key.
		/// </summary>
		private readonly Dictionary<int, IntVector2[]> bombPatterns = new Dictionary<int, IntVector2[]>
		{
			{1, new[]{
				new IntVector2(0, -1),
				new IntVector2(-1, 0),
				new IntVector2(1, 0),
				new IntVector2(0, 1),
			}},
			{2, new[]{
				new IntVector2(-1, -1),
				new IntVector2(0, -1),
				new IntVector2(1, -1),
				new IntVector2(-1, 0),
				new IntVector2(1, 0),
				new IntVector2(-1, 1),
				new IntVector2(0, 1),
				new IntVector2(1, 1),
			}},
			{3, new[]{
				new IntVector2(-1, -2),
				new IntVector2(0, -2),
				new IntVector2(1, -2),
				new IntVector2(-2, -1),
				new IntVector2(-1, -1),
				new IntVector2(0, -1),
				new IntVector2(1, -1),
				new IntVector2(2, -1),
				new IntVector2(-2, 0),
				new IntVector2(-1, 0),
				new IntVector2(1, 0),
				new IntVector2(2, 0),
				new IntVector2(-2, 1),
				new IntVector2(-1, 1),
				new IntVector2(0, 1),
				new IntVector2(1, 1),
				new IntVector2(2, 1),
				new IntVector2(-1, 2),
				new IntVector2(0, 2),
				new IntVector2(1, 2),
			}},
			{4, new[]{
				new IntVector2(-1, -3),
				new IntVector2(0, -3),
				new IntVector2(1, -3),
				new IntVector2(-2, -2),
				new IntVector2(-1, -2),
				new IntVector2(0, -2),
				new IntVector2(1, -2),
				new IntVector2(2, -2),
				new IntVector2(-3, -1),
				new IntVector2(-2, -1),
				new IntVector2(-1, -1),
				new IntVector2(0, -1),
				new IntVector2(1, -1),
				new IntVector2(2, -1),
				new IntVector2(3, -1),
				new IntVector2(-3, 0),
				new IntVector2(-2, 0),
				new IntVector2(-1, 0),
				new IntVector2(1, 0),
				new IntVector2(2, 0),
				new IntVector2(3, 0),
				new IntVector2(-3, 1),
				new IntVector2(-2, 1),
				new IntVector2(-1, 1),
				new IntVector2(0, 1),
				new IntVector2(1, 1),
				new IntVector2(2, 1),
				new IntVector2(3, 1),
				new IntVector2(-2, 2),
				new IntVector2(-1, 2),
				new IntVector2(0, 2),
				new IntVector2(1, 2),
				new IntVector2(2, 2),
				new IntVector2(-1, 3),
				new IntVector2(0, 3),
				new IntVector2(1, 3),
			}},
			{5, new[]{
				new IntVector2(-2, -4),
				new IntVector2(-1, -4),
				new IntVector2(0, -4),
				new IntVector2(1, -4),
				new IntVector2(2, -4),
				new IntVector2(-3, -3),
				new IntVector2(-2, -3),
				new IntVector2(-1, -3),
				new IntVector2(0, -3),
				new IntVector2(1, -3),
				new IntVector2(2, -3),
				new IntVector2(3, -3),
				new IntVector2(-4, -2),
				new IntVector2(-3, -2),
				new IntVector2(-2, -2),
				new IntVector2(-1, -2),
				new IntVector2(0, -2),
				new IntVector2(1, -2),
				new IntVector2(2, -2),
				new IntVector2(3, -2),
				new IntVector2(4, -2),
				new IntVector2(-4, -1),
				new IntVector2(-3, -1),
				new IntVector2(-2, -1),
				new IntVector2(-1, -1),
				new IntVector2(0, -1),
				new IntVector2(1, -1),
				new IntVector2(2, -1),
				new IntVector2(3, -1),
				new IntVector2(4, -1),
				new IntVector2(-4, 0),
				new IntVector2(-3, 0),
				new IntVector2(-2, 0),
				new IntVector2(-1, 0),
				new IntVector2(1, 0),
				new IntVector2(2, 0),
				new IntVector2(3, 0),
				new IntVector2(4, 0),
				new IntVector2(-4, 1),
				new IntVector2(-3, 1),
				new IntVector2(-2, 1),
				new IntVector2(-1, 1),
				new IntVector2(0, 1),
				new IntVector2(1, 1),
				new IntVector2(2, 1),
				new IntVector2(3, 1),
				new IntVector2(4, 1),
				new IntVector2(-4, 2),
				new IntVector2(-3, 2),
				new IntVector2(-2, 2),
				new IntVector2(-1, 2),
				new IntVector2(0, 2),
				new IntVector2(1, 2),
				new IntVector2(2, 2),
				new IntVector2(3, 2),
				new IntVector2(4, 2),
				new IntVector2(-3, 3),
				new IntVector2(-2, 3),
				new IntVector2(-1, 3),
				new IntVector2(0, 3),
				new IntVector2(1, 3),
				new IntVector2(2, 3),
				new IntVector2(3, 3),
				new IntVector2(-2, 4),
				new IntVector2(-1, 4),
				new IntVector2(0, 4),
				new IntVector2(1, 4),
				new IntVector2(2, 4),
			}},
		};

		public void OnInitItem(Entity e)
		{
			// Level-defined items with definition "b" take their radius from the entity's parsed
			// configuration.
			if (e.definition == "b")
				Init(e.ParseConfiguration(0, false), e);
		}

		public bool OnProcessMatch(Match match)
		{
			// Checked before the line-count rule, so a match with blocks and a total line length
			// under 5 gives a radius-2 bomb even if it also has 4 or more entities in lines.
			if (match.blockCount > 0 && match.totalLineLength < 5)
			{
				Create(match.activeEntity.gridPosition, 2);

				return true;
			}

			if (match.entitiesInLines >= 4)
			{
				// Four in lines gives radius 1, and more gives the count minus 2, capped at the
				// pattern count. So 5 gives 3, 6 gives 4, and 7 or more gives 5. Radius 2 comes
				// only from the block rule above.
				var radius = match.entitiesInLines == 4 ? 1 : Math.Min(bombPatterns.Count, match.entitiesInLines - 2);

				Create(match.activeEntity.gridPosition, radius);

				return true;
			}

			return false;
		}

		public Entity Create(IntVector2 pos, int radius)
		{
			// Init runs before viewFactory.Create, so the entity already carries its type, prefab
			// name and radius when its view is built.
			var entity = pool.CreateEntity();
			entity.layer = Layer.Item;
			entity.move.target = pos;
			entity.position = pos;

			grid.SetItem(pos, entity);
			Init(radius, entity);
			viewFactory.Create(entity);

			return entity;
		}

		void Init(int radius, Entity e)
		{
			// The prefab name encodes the radius, so radius 3 gives "Bomb3".
			// destroyOnZeroHitpoints stays false until Explode sets it.
			e.type = "Bomb";
			e.prefab = "Bomb" + radius;
			e.swappable = true;
			e.trickling = true;
			e.triggerBySwapping = true;
			e.triggerByDoubleTapping = true;
			e.triggerByHitting = true;
			e.destroyOnZeroHitpoints = false;
			e.bomb.radius = radius;
		}

		public bool OnTrigger(Entity subject, TriggerType type, Match match)
		{
			if (subject.bomb.radius > 0)
			{
				// Both flags are cleared for every trigger type, and this class never sets them
				// back.
				subject.interactable = false;
				subject.trickling = false;
				if (type == TriggerType.Hitpoint)
				{
					// sr is captured by the delayed callbacks. If the view is replaced during the
					// upgrade, sr is reassigned to the new renderer, so the reset at 1.2 seconds
					// applies to the current sprite.
					var sr = subject.view.GetComponent<SpriteRenderer>();

					sr.sortingLayerName = "Flying";
					subject.view.transform.DOScale(maxScale, scaleTime).SetEase(Ease.InSine);
					subject.view.transform.DOLocalRotate(new Vector3(0, 0, 180), scaleTime).SetEase(Ease.Linear);


					subject.After(scaleTime, e =>
					{	
						// Upgrades only below radius 5 and only when the triggering match's active
						// entity has a bomb radius at least this bomb's. For example, a radius-2
						// bomb hit by a radius-3 chain reaction becomes radius 3, but it stays
						// radius 2 if the radius is 1. A null match or a null active entity skips
						// the upgrade.
						if (subject.bomb.radius < maxRadius && match != null && match.activeEntity != null &&
							subject.bomb.radius <= match.activeEntity.bomb.radius)
						{
							// The old view is destroyed, and the prefab for the new radius is
							// spawned at the entity position. It is set to the same 2.5x scale and
							// 180 degree rotation, so the shrink tween below starts from the
							// enlarged state.
							Obj.Destroy(subject.view);

							subject.bomb.radius++;
							subject.view = Obj.Create<EntityView>(AssetLoader.Load<EntityView>("Entities/Bomb" + subject.bomb.radius, ".prefab"), boardView, subject.position);
							Obj.CreateGameObject(upgradeEffectPrefab, subject.view.gameObject);

							sr = subject.view.GetComponent<SpriteRenderer>();
							sr.sortingLayerName = "Flying";
							subject.view.transform.localScale = Vector3.one * maxScale;
							subject.view.transform.localRotation = Quaternion.Euler(0, 0, 180);
						}

						// Both branches shrink back to scale 1 and turn on to 360 degrees over
						// another 0.6 seconds, ending at 1.2 seconds, when the explosion callback
						// fires.
						subject.view.transform.DOScale(1f, scaleTime).SetEase(Ease.OutSine);
						subject.view.transform.DOLocalRotate(new Vector3(0, 0, 360), scaleTime).SetEase(Ease.Linear);
					});

					subject.After(1.2f, e =>
					{
						// Explodes with a new chain-reaction match that has this bomb as its
						// active entity. Bombs it hits therefore compare their radius against this
						// bomb's radius, including any upgrade.
						Explode(subject, new Match {type = Match.Type.ChainReaction, activeEntity = subject});
						sr.sortingLayerName = "Items";
					});
				}
				else
					Explode(subject, match);

				return true;
			}

			return false;
		}

		public void Explode(Entity subject, Match match)
		{
			// Forces one hitpoint and turns on destruction at zero, so the explosion applied to
			// the bomb itself can bring it to zero and remove it.
			subject.hitpoints = 1;
			subject.destroyOnZeroHitpoints = true;

			explosions.Explode(subject, false, 1, 0, 0.4f);
			// The radius must be a key in bombPatterns, or the dictionary lookup throws
			// KeyNotFoundException.
			var pattern = bombPatterns[subject.bomb.radius];
			foreach (var offset in pattern)
			{
				// Cells for which no entity comes back are skipped. Bombs among the neighbours
				// stop trickling before they are hit with the given match.
				var neighbourEntity = grid.GetLowestEntityIfValid(subject.gridPosition + offset);

				if (neighbourEntity != null)
				{
					if (neighbourEntity.bomb.radius > 0)
						neighbourEntity.trickling = false;

					explosions.Explode(neighbourEntity, false, 1, 0, 0.4f, match);
				}
			}
			sounds.explosion.Play();
		}

		public void OnTap(Entity subject)
		{
			// Only bombs that are not moving show their reach. Positions off the board and cells
			// whose field entity is blocking get no indicator.
			if (subject.bomb.radius > 0 && !subject.move.active)
			{
				var pattern = bombPatterns[subject.bomb.radius];
				foreach (var offset in pattern)
				{
					var pos = subject.gridPosition + offset;
					if (grid.IsValidPosition(pos))
					{
						var entity = grid.GetField(pos);
						if (entity == null || !entity.blocking)
							Obj.CreateGameObject(indicateEffectPrefab, boardView.gameObject, pos);
					}
				}
			}
		}

		public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
		{
			var brushes = new List<ABrush>();
			Sprite previewItem = null;

			// Loads Bomb1 to Bomb5. Prefabs without a SpriteRenderer add no brush, and the group
			// preview is the first sprite found, staying null if none has one.
			for (var i = 1; i <= maxRadius; i++)
			{
				var prefab = AssetLoader.Load<GameObject>("Entities/Bomb" + i, ".prefab");

				var renderer = prefab.GetComponent<SpriteRenderer>();
				if (renderer != null)
				{
					brushes.Add(new SimpleBrush(Layer.Item, "Bomb", "b" + i, string.Empty, renderer.sprite));

					if (previewItem == null)
						previewItem = renderer.sprite;
				}
			}

			brushGroups.Add(new BrushGroup("Bomb", previewItem, brushes));
		}
	}
}
