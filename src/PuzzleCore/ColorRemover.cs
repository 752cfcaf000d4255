using System.Collections.Generic;
using System.Linq;
using PuzzleCore;
using UnityEngine;
using DG.Tweening;

namespace PuzzleCore {
	/// <summary>
	/// Created when the power-up charges, so this feature needs PowerUp to be active.
	/// </summary>
	[RequiresFeatures(typeof(PowerUp))]
	public class ColorRemover : Feature {
		protected const float delayPerColor = 0.15f;
		/// <summary>
		/// Grid cell where the spawn flight starts, at the left of the board.
		/// </summary>
		protected readonly IntVector2 startPosition = new IntVector2(-3, 1);
		/// <summary>
		/// Off-board parking cell for the first half second after creation, before the flight
		/// starts.
		/// </summary>
		protected readonly IntVector2 spawnPosition = new IntVector2(-100, -100);

		protected readonly AssetProxy<GameObject> colorRemoverHighlightPrefab = AssetLoader.LoadLater("FX/fx_specialexplosion_01");

		[Inject]
		protected Pool pool;

		[Inject]
		protected Grid grid;

		[Inject]
		Explosions explosions;

		[Inject]
		protected HitEntity hitEntity;

		[Inject]
		protected ViewFactory viewFactory;

		[Inject]
		protected Sounds sounds;

		[Inject]
		protected Round round;

		[Inject]
		protected DelayedActionSystem delayedAction;

		[Inject]
		protected Events events;

		protected EntityList targets = new EntityList();

	
		public virtual string FeatureEntityType { get { return "ColorRemover"; } }
		public virtual string FeatureEntityDefinition { get { return "c"; } }

		/// <summary>
		/// Creates the piece off-board, waits 0.5s, then flies it over 0.2s to a chosen spawn cell
		/// on the Flying layer. On arrival it hits or pushes whatever item now sits there.
		/// </summary>
		public void OnPowerUpCharged() {
			var colorRemover = Create(spawnPosition);
			colorRemover.After(0.5f, e => {
				// This shadows the spawnPosition field. Here it is the chosen entity, and its
				// gridPosition is the flight target.
				var spawnPosition = FindSpawningPosition();
				if(spawnPosition == null) {
					return;
				}
				float duration = 0.2f;
				// Fly to the spawning position
				e.Move(startPosition, spawnPosition.gridPosition, duration);
				grid.SetEntityLayer(e, Layer.Flying);
				// When it arrives, hit or trigger the item at the target position
				e.After(duration, _ => {
					// The item is read only on arrival, because the cell may have changed during
					// the flight.
					var itemToTrigger = grid.GetItem(colorRemover.move.target);
					if(itemToTrigger != null) {
						if(itemToTrigger.canBeHit && itemToTrigger.destructable) {
							// If it's destructable, destroy it
							hitEntity.Hit(itemToTrigger);
						}
						else {
							// If it isn't destructable, trigger it
							events.PushItem(itemToTrigger);
						}
					}
					// Put it back to the normal layer
					grid.SetEntityLayer(colorRemover, Layer.Item);
				});
			});
		}

		/// <summary>
		/// Returns a random cell among the best-scoring non-blocked spawn positions. It returns
		/// whatever Random gives for an empty list when no position qualifies.
		/// </summary>
		public Entity FindSpawningPosition() {
			List<Entity> goodPositions = new List<Entity>();
			int maxPathsCount = 0;
			foreach(var e in pool) {
				if(e.possibleSpawnPosition) {
					// Is a grid position at which the item can be spawned
					bool anyPositionBlocking = grid.GetEntitiesAtPosition(e.gridPosition).Any(a => a.blocking);
					if(!anyPositionBlocking) {
						// Position doesn't contain a blocking item
						IntVector2 gridPosition = e.gridPosition;
						// Count the number of available paths from this position
						int paths = 0;
						foreach(var dir in grid.allDirections) {
							Entity itemInDir = grid.GetItemIfValid(gridPosition + dir);
							if(itemInDir != null && itemInDir.swappable && itemInDir.canInteract) {
								paths++;
							}
						}
						// Positions that are not moving and have more paths are preferred
						int pathsCount = (e.move.active ? 1 : 2) * paths;
						// Strictly greater restarts the candidate list, and equal scores are kept
						// so ties are chosen at random.
						if(pathsCount > maxPathsCount) {
							goodPositions.Clear();
							goodPositions.Add(e);
							maxPathsCount = pathsCount;
						}
						else if(pathsCount == maxPathsCount) {
							goodPositions.Add(e);
						}
					}
				}
			}
			// Pick the best position that should have enough paths for an explosion
			return goodPositions.Random();
		}

		public bool IsValidCreationEntity(Entity subject) {
			// Possible entities to be created over must allow for spawning
			return subject.possibleSpawnPosition && !grid.GetEntitiesAtPosition(subject.gridPosition).Any(a => a.blocking);
		}

		public void OnInitItem(Entity e) {
			if(e.definition == FeatureEntityDefinition) {
				Init(e);
			}
		}

		public virtual Entity Create(IntVector2 position) {
			Entity entity = pool.CreateEntity();
			entity.position = position;
			entity.move.target = position;
			entity.layer = Layer.Item;
			Init(entity);
			viewFactory.Create(entity);
			return entity;
		}

		protected virtual void Init(Entity e) {
			e.type = FeatureEntityType;
			e.swappable = true;
			e.trickling = true;
			e.hitable = false;
			e.triggerBySwapping = true;
		}

		/// <summary>
		/// Bombs (radius &gt; 0) never trigger here. The partner must be destructable, coloured or
		/// another piece of this type.
		/// </summary>
		public virtual bool OnCheckForValidTriggerBySwapping(Entity triggeredEntity) {
			return triggeredEntity.type == FeatureEntityType && 
				triggeredEntity.swap.partner.bomb.radius == 0 && 
				(triggeredEntity.swap.partner.destructable || triggeredEntity.swap.partner.color != EntityColor.None || triggeredEntity.swap.partner.type == FeatureEntityType);
		}

		/// <summary>
		/// Only swap-triggered matches are handled. Returning true claims the trigger even when no
		/// branch applies.
		/// </summary>
		public virtual bool OnTrigger(Entity triggeredEntity, TriggerType type, Match match) {
			if(triggeredEntity.type == FeatureEntityType && match.type == Match.Type.TriggerBySwap) {
				// Two of these swapped together hit every non-empty cell of the board.
				if(triggeredEntity.swap.partner.type == FeatureEntityType) {
					HitAllTiles(triggeredEntity);
				}
				else if(triggeredEntity.swap.partner.color != EntityColor.None) {
					TriggerColorRemoval(triggeredEntity, type);
				}
				else if(triggeredEntity.destructable && triggeredEntity.swap.partner.bomb.radius == 0) {
					TriggerEntityRemoval(triggeredEntity);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Both pieces become hitable first so the board-wide hit also clears them.
		/// </summary>
		protected void HitAllTiles(Entity triggeredEntity) {
			triggeredEntity.hitable = true;
			triggeredEntity.swap.partner.triggered = true;
			triggeredEntity.swap.partner.hitable = true;

			for(int x = 0; x < grid.size.x; x++) {
				for(int y = 0; y < grid.size.y; y++) {
					Entity e = grid.GetHighestEntityIfValid(new IntVector2(x, y));
					if(e != null && e.type != "EmptyField") {
						hitEntity.HitPosition(e);
					}
				}
			}
		}

		/// <summary>
		/// targetCount -1 means all matching targets. The colour comes from the swap source on a
		/// hit-by-swap, otherwise from a random matchable item. With no colour found, only the
		/// neighbours are hit.
		/// </summary>
		public void TriggerColorRemoval(Entity subject, TriggerType type, int targetCount = -1) {
			EntityColor colorToRemove = EntityColor.None;
			Entity triggeredWith = null;
			if(type == TriggerType.Swap && subject.swap.active && subject.swap.partner.type != EntityType.Placeholder) {
				// When triggered by swap, use the color of the item used to trigger
				Entity from = grid.GetItemIfValid(subject.swap.from); // Use GetItemIfValid as swapped items are temporarily removed from the grid
				if(from != null) {
					colorToRemove = from.color;
					triggeredWith = from;
				}
			}
			if(colorToRemove == EntityColor.None) {
				// When triggered otherwise, or no swap partner exists, pick a random color
				Entity e = targets.Set(a => a.canMatch).Random();
				if(e != null) {
					colorToRemove = e.color;
					triggeredWith = subject;
				}
			}
			if(colorToRemove != EntityColor.None) {
				// targets is a shared field that each trigger refills, so it must not be kept
				// across triggers.
				targets.Set(item => item.canMatch && item.color == colorToRemove);
				RemoveEntity(subject, targetCount, triggeredWith, targets);
			}

			hitEntity.HitNeighbors(subject);
			sounds.colorRemover.Play();
		}

		public void TriggerEntityRemoval(Entity subject, int targetCount = -1) {
			string typeToRemove = null;
			Entity triggeredWith = null;
			if(subject.swap.active && subject.swap.partner.type != EntityType.Placeholder) {
				// When triggered by swap, use the type of the item used to trigger
				Entity from = grid.GetItemIfValid(subject.swap.from); // Use GetItemIfValid as swapped items are temporarily removed from the grid
				if(from != null) {
					typeToRemove = from.type;
					triggeredWith = from;
				}
			}
			if(typeToRemove != null) {
				targets.Set(item => item.colorRemover.targetable && item.type == typeToRemove);
				RemoveEntity(subject, targetCount, triggeredWith, targets);
			}
			hitEntity.HitNeighbors(subject);
			sounds.colorRemover.Play();
		}

		/// <summary>
		/// Staggers a highlight per target by 0.15s, then explodes all of them together. For
		/// example, 4 targets explode at 4*0.15+0.5 = 1.1s, and the piece itself is hit 0.4s later.
		/// </summary>
		protected void RemoveEntity(Entity colorRemover, int maxCount, Entity activeEntity, EntityList targets) {
			// The piece is frozen so it can't be swapped or fall while the sequence runs.
			colorRemover.interactable = false;
			colorRemover.trickling = false;

			// maxCount is capped at targets.Count so the indexer stays inside the list.
			int count = maxCount == -1 ? targets.Count : Mathf.Min(maxCount, targets.Count);
			Match match = new Match();
			match.activeEntity = activeEntity;
			match.type = Match.Type.ColorRemoval;
			// The list is copied, because the targets field is overwritten by later triggers
			// before the explosions run.
			match.entities = targets.ToList(); 

			int delayCount = 0;
			const float delayPerExplode = 0.4f;

			float explodeDelay = count * delayPerColor + 0.5f;
			for(int i = 0; i < count; i++) {
				Entity target = targets[i];
				GameObject fx = null;
				if(target.view != null) {
					fx = Obj.CreateGameObject(colorRemoverHighlightPrefab, target.view.gameObject, (colorRemover.position - target.position));
					fx.transform.DOLocalMove(Vector3.zero, 0.3f).SetDelay(delayCount++ * delayPerColor);
				}
				target.After(explodeDelay, e => explosions.Explode(e, true, 1, 0f, delayPerExplode, match));
				// Remove the highlight effect shortly after the explosion
				if(fx != null) {
					target.After(explodeDelay + 0.2f, e => Obj.Destroy(fx));
				}
			}

			colorRemover.After(explodeDelay, e => {
				sounds.explosion.Play();
			});
			delayedAction.After(explodeDelay + 0.4f, () => {
				colorRemover.hitable = true;
				hitEntity.HitPosition(colorRemover);
			});
		}

		public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups) {
			var bombBrushGroup = brushGroups.Find(e => e.name == "Bomb");
			if(bombBrushGroup != null) {
				// Add to bomb brush group for placing it on the same layer as the bombs.
				GameObject template = AssetLoader.Load<GameObject>("Entities/" + FeatureEntityType);
				bombBrushGroup.brushes.Insert(
					bombBrushGroup.brushes.Count - 1, // Make it second-to-last, in case bomb feature happens to add a gizmo later
					new SimpleBrush(Layer.Item, FeatureEntityType, FeatureEntityDefinition, string.Empty, 
						template.GetComponent<SpriteRenderer>().sprite));
			}
			else {
				brushGroups.AddSimpleBrushGroup(Layer.Item, FeatureEntityType, FeatureEntityDefinition);
			}
		}
	}

}
