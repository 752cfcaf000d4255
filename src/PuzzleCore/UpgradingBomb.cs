/*
 * Creates bombs of radius 1 to 5 from matches or level data, explodes them over fixed offset
 * patterns, and on a hitpoint trigger upgrades a bomb instead of detonating it. OnProcessMatch
 * hands qualifying matches to Create, which places the entity, sets its flags with Init and builds
 * its view. A hitpoint trigger enlarges and spins the bomb, may swap in a view one radius larger
 * after scaleTime, and then shrinks it back. At 1.2 seconds it restores the bomb as an
 * interactable, untriggered bomb with one hitpoint, while any other trigger explodes it at once.
 * Taps show a bomb's reach, and the editor gets one brush per radius.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using PuzzleCore;
using UnityEngine;

namespace PuzzleCore
{
	public class UpgradingBomb : Feature
	{
		[Inject] private Pool pool;
		[Inject] private Grid grid;
		[Inject] private HitEntity hitEntity;
		[Inject] private Explosions explosions;
		[Inject] private ViewFactory viewFactory;
		[Inject] private Sounds sounds;
		[Inject] private BoardView boardView;

		private readonly AssetProxy<GameObject> indicateEffectPrefab =
			AssetLoader.LoadLater<GameObject>("FX/IndicateEffect", ".prefab", false);

		private const float scaleTime = 0.6f;
		private const int maxRadius = 5;
		private const float maxScale = 2.5f;

		private readonly AssetProxy<GameObject> upgradeEffectPrefab =
			AssetLoader.LoadLater<GameObject>("FX/fx_bomb_upgrade", ".prefab", false);

		/// <summary>
		/// Offsets from the bomb's cell, keyed by radius. The centre is left out because Explode
		/// hits the bomb itself separately. The sizes are 4 cells for radius 1, 8 for 2, 20 for 3,
		/// 36 for 4 and 68 for 5. The key count (5) caps the radius computed in OnProcessMatch, and
		/// Explode and OnTap look up the radius directly, so each radius in use needs a key.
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
			// Level-defined items with definition "b" use the entity's parsed configuration as
			// their radius.
			if (e.definition == "b")
				Init(e.ParseConfiguration(0, false), e);
		}

		public bool OnProcessMatch(Match match)
		{
			// This rule is tested first, so a match with blocks and a total line length under 5
			// always yields a radius-2 bomb, whatever its count of entities in lines.
			if (match.blockCount > 0 && match.totalLineLength < 5)
			{
				Create(match.activeEntity.gridPosition, 2);
				return true;
			}

			if (match.entitiesInLines >= 4)
			{
				// Four in lines maps to radius 1. Longer lines give the count minus 2, capped at
				// 5, so 5 gives 3, 6 gives 4, and 7 or more gives 5. Radius 2 comes only from the
				// block rule.
				var radius = match.entitiesInLines == 4 ? 1 : Math.Min(bombPatterns.Count, match.entitiesInLines - 2);

				Create(match.activeEntity.gridPosition, radius);

				return true;
			}

			return false;
		}

		public Entity Create(IntVector2 pos, int radius)
		{
			// The entity is placed in the grid and given its type, prefab name and radius by Init
			// before viewFactory.Create builds its view.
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
			// The prefab name is "Bomb" plus the radius, matching the "Entities/Bomb" + radius
			// prefabs loaded elsewhere in this class. destroyOnZeroHitpoints stays false until
			// Explode sets it.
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
				if (type == TriggerType.Hitpoint)
				{
					// Only the hitpoint path locks the bomb, and the callback at 1.2 seconds
					// unlocks it again. Other trigger types explode immediately without touching
					// these flags.
					subject.interactable = false;
					subject.trickling = false;
					// sr is captured by both delayed callbacks. If the upgrade swaps the view, sr
					// is reassigned to the new renderer, so the reset at 1.2 seconds restores the
					// current sprite's sorting layer.
					var sr = subject.view.GetComponent<SpriteRenderer>();

					sr.sortingLayerName = "Flying";
					subject.view.transform.DOScale(maxScale, scaleTime).SetEase(Ease.InSine);
					subject.view.transform.DOLocalRotate(new Vector3(0, 0, 180), scaleTime).SetEase(Ease.Linear);


					subject.After(scaleTime, e =>
					{	
						// Upgrades only while below radius 5, and only if the match's active
						// entity has a bomb radius at least this bomb's. A radius-2 bomb hit by a
						// radius-2 or larger explosion becomes radius 3, and one hit by radius 1
						// stays radius 2. A null match or a null active entity skips it.
						if (subject.bomb.radius < maxRadius && match != null && match.activeEntity != null &&
							subject.bomb.radius <= match.activeEntity.bomb.radius)
						{
							// The old view is destroyed and the prefab for the incremented radius
							// is spawned at the entity position. It starts at 2.5x scale and a 180
							// degree rotation so the shrink tween below continues from the
							// enlarged state.
							Obj.Destroy(subject.view);

							subject.bomb.radius++;
							subject.view = Obj.Create<EntityView>(AssetLoader.Load<EntityView>("Entities/Bomb" + subject.bomb.radius, ".prefab"), boardView, subject.position);
							// Links the new view back to its entity, since this view is created
							// here rather than through viewFactory.
							subject.view.entity = subject;
							Obj.CreateGameObject(upgradeEffectPrefab, subject.view.gameObject);

							sr = subject.view.GetComponent<SpriteRenderer>();
							sr.sortingLayerName = "Flying";
							subject.view.transform.localScale = Vector3.one * maxScale;
							subject.view.transform.localRotation = Quaternion.Euler(0, 0, 180);
						}

						// Runs whether or not an upgrade happened, shrinking to scale 1 and
						// turning to 360 degrees over another 0.6 seconds, which ends at the 1.2
						// second reset.
						subject.view.transform.DOScale(1f, scaleTime).SetEase(Ease.OutSine);
						subject.view.transform.DOLocalRotate(new Vector3(0, 0, 360), scaleTime).SetEase(Ease.Linear);
					});

					subject.After(1.2f, e =>
					{
						// Undoes the trigger state, so the bomb becomes interactable, trickles and
						// counts as untriggered again. Hitpoints go back to 1, and the bomb keeps
						// any upgraded radius.
						sr.sortingLayerName = "Items";
						subject.interactable = true;
						subject.trickling = true;
						subject.triggered = false;
						subject.hitpoints = 1;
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
				// Cells for which no entity comes back are skipped. Bomb neighbours stop trickling
				// before each neighbour is exploded with the given match.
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
			// Moving bombs show nothing. Off-board positions and cells whose field entity is
			// blocking get no indicator effect.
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

			// Builds a brush for each of Bomb1 to Bomb5 that has a SpriteRenderer. The first such
			// sprite becomes the group preview, which stays null if none has one.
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
