/*
 * Turns a match with a nonzero block count and a total line length under five into a special item
 * that, once destroyed, flies to an objective target and destroys it after a delay. Create queues
 * a "#" item through events.InitItem, OnInitItem configures it, and OnTrigger calls
 * RemoveObjective when it is destroyed. RemoveObjective asks FindTarget for a target, takes it out
 * of play, shows a flying effect and hits the target 1.7 seconds later. Climbing-gem targets are
 * tracked in a shared list so one gem is not chosen twice before its delayed hit.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;

namespace PuzzleCore
{
	public class SwappableObjectiveRemover : Feature
	{
		[Inject]
		private Pool pool;

		[Inject]
		private Round round;

		[Inject]
		private Grid grid;
		
		[Inject]
		private Explosions explosions;
		
		[Inject]
		private HitEntity hitEntity;
		
		[Inject]
		private ViewFactory viewFactory;
		
		[Inject]
		private Sounds sounds;

		[Inject]
		private DelayedActionSystem delayedAction;

		[Inject]
		private Events events;

		private readonly EntityList targets = new EntityList();
		
		/// <summary>
		/// Climbing gems already chosen as targets. The climbing-gem searches skip them by list
		/// membership, not by canInteract, until the delayed hit releases them.
		/// </summary>
		private readonly List<Entity> noneInteractablesTargets = new List<Entity>();
		
		private readonly AssetProxy<GameObject> flyingSwappableObjectiveRemoverPrefab = AssetLoader.LoadLater("FX/FlyingSwappableObjectiveRemover", ".prefab");
		private readonly AssetProxy<GameObject> explosion = AssetLoader.LoadLater("FX/fx_SwOR_explosion", ".prefab");

		public List<Entity> Targets { get { return targets.items; } }

		public bool OnProcessMatch(Match match)
		{
			// Example: a block count of 1 and a line length of 4 creates the remover and returns
			// true. A line length of 5 or more returns false.
			if (match.blockCount > 0 && match.totalLineLength < 5) {

				Create(match.activeEntity);
				return true;

			}

			return false;
		}

		public void OnInitItem(Entity e)
		{
			// "#" is the definition that Create assigns, and configuration slot 0 holds the colour
			// that Create wrote.
			if (e.definition == "#") {
				ConfigureEntity(e, (EntityColor)e.ParseConfiguration(0));
			}
		}

		public static void ConfigureEntity(Entity e, EntityColor color)
		{
			e.type = "SwappableObjectiveRemover";
			e.layer = Layer.Item;
			e.swappable = true;
			e.trickling = true;
			e.matchable = true;
			e.triggerBySwapping = true;
			e.triggerByDestroying = true;
			e.color = color;
			e.spriteIndex = (int)color;
			e.needsSmartAssignment = e.color == EntityColor.Random;
			e.lookupDefinitionForSmartAssignment = "o";
		}

		public bool OnTrigger(Entity e, TriggerType type)
		{
			if (type == TriggerType.Destroyed && e.type == "SwappableObjectiveRemover")
			{
				RemoveObjective(e);
				return true;
			}

			return false;
		}

		public void OnEntityViewCreated(Entity e)
		{
			e.view.SetIdleAnimation("swappableobjectiveremover_idle");
		}

		public  void Create(Entity entity)
		{
			Entity item = pool.CreateEntity(true);
			item.definition = "#";
			// The colour is stored as a string so that OnInitItem can parse it back into an
			// EntityColor.
			item.configuration = entity.color.IntToString();
			item.move.target = entity.gridPosition;
			item.position = entity.position;
			// The matched entity is linked to its replacement, and InitItem then runs OnInitItem
			// on the new item.
			entity.replaceBy = item;
			events.InitItem(item);
		}

		public void RemoveObjective(Entity subject, bool hitSubject = true, System.Action<Entity> onHitTarget = null)
		{
			// Callers can pass false to skip the hit on the subject's own position.
			if (hitSubject)
			{
				hitEntity.HitPosition(subject);
			}
			
			var targetEntity = FindTarget(subject);

			// With no target, the subject's view is left in place and no sound plays.
			if (targetEntity == null) {
				return;
			}

			// Gem and other-type searches require canInteract, so this keeps later removers from
			// picking the same target.
			targetEntity.interactable = false;
			
			if (subject.view != null)
			{
				// The effect is parented to the target's view and starts at the subject's offset,
				// so a local move to zero carries it onto the target.
				GameObject flyingRemover = Obj.CreateGameObject(flyingSwappableObjectiveRemoverPrefab, targetEntity.view.gameObject, subject.position - targetEntity.position, default(Quaternion));
				SpriteRenderer subjectSpriteRenderer = subject.view.GetComponent<SpriteRenderer>();
				SpriteRenderer flyingRemoverIcon = flyingRemover.GetComponent<SpriteRenderer>();
				flyingRemoverIcon.sprite = subjectSpriteRenderer.sprite;

				// The sprite is mirrored when the target lies to the right of the subject.
				if (targetEntity.gridPosition.x > subject.gridPosition.x)
				{
					Vector3 localScale = flyingRemover.transform.localScale;
				
					localScale.x *= -1;
				
					flyingRemover.transform.localScale = localScale;
				}
				
				// A delay of 0.3 plus a 0.7-second flight spawns the explosion at 1.0s. The effect
				// itself is removed at 1.7s, when the target is hit.
				flyingRemover.transform.DOLocalMove(Vector3.zero, 0.7f).SetDelay(0.3f).OnComplete(() =>
				{
					Obj.CreateGameObject(explosion.asset, flyingRemover.gameObject, Vector3.zero, default(Quaternion));
				});

				subject.view.DestroyView();

				delayedAction.After(1.7f, () =>
				{
					Obj.Destroy(flyingRemover);
				});
			}

			// The target leaves the tracking list first. A given onHitTarget then replaces the
			// default explosion.
			targetEntity.After(1.7f, e => 
			{
				ReleaseNoneInterableTarget(e);

				if (onHitTarget != null)
				{
					onHitTarget(e);
				}
				else
				{
					explosions.Explode(e);
				}
			});

			sounds.swappableObjectiveRemover.Play(Vector3.zero);
		}
		
		private Entity FindTarget(Entity subject)
		{
			Entity entity = null;
			IntVector2 from = subject.gridPosition;
			var objective = SearchObjective();

			if (objective != null)
			{
				entity = SetObjectiveRandomTarget(objective);
			}
			
			// Fallback when no objective yields a target. If there are no gems either, targets
			// stays empty and null is returned.
			if (entity == null) {
				Debug.LogWarning("Could not find an objective, aiming at random gem");
				targets.SetRandom(e => e.IsGem());
				entity = targets.items.FirstOrDefault();
			}

			return entity;
		}

		private Objective SearchObjective()
		{
			// Only incomplete objectives that still have a reachable item qualify.
			Objective objective = round.objectiveProgress.FindRandom(obj => !obj.IsCompleted && HasObjectiveItemsOnGrid(obj));

			return objective;
		}

		private bool HasObjectiveItemsOnGrid(Objective obj)
		{
			if (obj.type == "Gem")
			{
				return grid.items.Any(e => e.IsGem(obj.color) && e.canInteract);
			}
			else if (obj.type == "ClimbingGem"){
				return grid.items.Any(e => e.IsClimbingGem() && NotAlreadyTargeted(e));
			}
			else
			{
				// Other objective types are looked up across all pool entities, not only grid
				// items.
				return pool.entities.Any(e => e.type == obj.type && e.canInteract);
			}
		}

		private Entity SetObjectiveRandomTarget(Objective obj, int amount = 1)
		{
			if (obj.type == "Gem") {
				targets.SetRandom(e => e.IsGem(obj.color) && e.canInteract, amount);
				return targets.items.FirstOrDefault();
			} else if (obj.type == "ClimbingGem") {
				Entity highest = GetRandomHighestClimbingGem();

				// The gem is recorded so that HasObjectiveItemsOnGrid and later searches treat it
				// as taken.
				AddNoneInteractableTarget(highest);

				return highest;
			} else {
				targets.SetRandom(e => e.type == obj.type && e.canInteract, amount);
				return targets.items.FirstOrDefault();
			}
		}

		private bool NotAlreadyTargeted(Entity e)
		{
			return !noneInteractablesTargets.Contains(e);
		}

		private void ReleaseNoneInterableTarget(Entity e)
		{
			if (noneInteractablesTargets.Contains(e)) {
				noneInteractablesTargets.Remove(e);
			}
		}

		private void AddNoneInteractableTarget(Entity e)
		{
			noneInteractablesTargets.Add(e);
		}

		private  Entity GetRandomHighestClimbingGem()
		{
			List<Entity> climbingGemItem = new List<Entity>();

			// Rows are scanned from the highest y downward. For example, with untargeted climbing
			// gems in rows 6 and 3, only the row 6 gems are candidates.
			for (int y = grid.size.y -1; y > -1; y--)
			{
				for (int x = 0; x < grid.size.x; x++)
				{					
					Entity item = grid.GetItem(x, y);

					if (item.IsClimbingGem() && NotAlreadyTargeted(item))
					{
						climbingGemItem.Add(item);
					}
				}

				// if we have ClimbingGems in this row, stop searching
				if (climbingGemItem.Count > 0)
				{
					break;
				}
			}

			return climbingGemItem.Random();
		}

		public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
		{
			BrushGroup group = brushGroups.AddSimpleBrushGroup(Layer.Item, "SwappableObjectiveRemover", "#");
			// This brush is placed first and uses configuration "0", which OnInitItem parses as
			// colour value zero.
			group.brushes.Insert(0, new SimpleBrush(Layer.Item, "SwappableObjectiveRemover", "#", "0", group.sprite));
		}
	}
	
}
