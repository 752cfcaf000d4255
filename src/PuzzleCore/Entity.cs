/*
 * Represents one board item as a mutable record of flags and optional components that other
 * systems read and set directly. Each instance takes a sequential id from a static counter.
 * Removal is only scheduled, by storing a due time in timeToRemove against Engine.time;
 * willBeDestroyed and the can* properties read it. A move starts by filling in the move component
 * and registering the entity with MoveSystem, and delayed actions are queued with their due time.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace PuzzleCore
{
	public class Entity
	{
		public struct MagicDiamondConfig
		{
			public int ImpactRadius;
		}

		public struct PlasmaDiamondConfig
		{
			public int ImpactRadius;
		}

		public EntityColor color = EntityColor.None;
		public MagicDiamondConfig magicDiamond;
		public PlasmaDiamondConfig PlasmaDiamond;
		public bool justSpawned;
		public bool IsGroupItem;
		public bool matchable;
		public bool matched;
		public int hitpoints = 1;
		public bool hitable = true;
		public bool hitBlocking;
		public bool hittableByNeighbors;
		public string lookupDefinitionForSmartAssignment;
		public bool destructable = true;
		public bool destroyOnZeroHitpoints = true;
		public bool swappable;
		public bool interactable = true;
		public SwapComponent swap;
		public bool trickling;
		public bool trickled;
		public bool blocking;
		public bool sticky;
		public HiddenShapeComponent hiddenShape;
		public PortalComponent portal;
		public ShooterComponent shooter;
		public SpawningComponent spawning;
		public int spawnedBy;
		public FlameSpawningComponent flameSpawning;
		public HeatFieldComponent heatFieldComponent;
		public DropItemComponent dropItem;
		public bool blockWater;
		public ExplodingBlockerComponent explodingBlocker;
		public MultiTileBlockerComponent multiTileBlocker;
		public bool blockSupergemPropagation;
		public GemGrowerComponent gemGrower;
		public FrozenTargeterComponent frozenTargeter;
		public BombComponent bomb;
		public BombGemComponent bombGem;
		public FreeMoveGemComponent freeMoves;
		public LineGemComponent lineGem;
		public ColorRemoverComponent colorRemover;
		public Layer layer;
		/// <summary>
		/// Assigned from the shared counter on construction, so ids rise 0, 1, 2 and so on; after
		/// ResetId sets the counter back to 0, ids start repeating.
		/// </summary>
		public int id = Entity.nextId++;
		public string type;
		public string definition;
		public string configuration;
		public bool needsSmartAssignment;
		public int spriteIndex;
		public Entity lockedComponents;
		public Vector2 position;
		public IntVector2 predictedPosition;
		public bool targeted;
		public string objectiveType;
		public float timeAddedToEntities;
		public bool triggerBySwapping;
		public bool triggerByDoubleTapping;
		public bool triggerByHitting;
		public bool triggerByDestroying;
		public bool triggered;
		public bool possibleSpawnPosition;
		public List<DelayedEntityAction> delayedActions;
		public MoveComponent move;
		public float timeToRemove;
		public Entity replaceBy;
		public bool canBeReshuffled;

		public EntityView view;
		public string prefab;

		private static int nextId = 0;

		public static void ResetId()
		{
			nextId = 0;
		}

		/// <summary>
		/// Matching, hitting and interaction all switch off as soon as a removal is scheduled,
		/// whatever the underlying flag says.
		/// </summary>
		public bool canMatch
		{
			get
			{
				return this.matchable && !this.willBeDestroyed;
			}
		}

		public bool canBeHit
		{
			get
			{
				return this.hitable && !this.willBeDestroyed;
			}
		}

		public bool canInteract
		{
			get
			{
				return this.interactable && !this.willBeDestroyed;
			}
		}

		public IntVector2 gridPosition
		{
			get
			{
				return (IntVector2)this.position;
			}
		}

		/// <summary>
		/// Returns the parsed configuration only if it is greater than defaultValue, unless
		/// acceptLowerThanDefault is set. With default 5: "7" gives 7; "3" gives 5, or 3 with the
		/// flag; null or non-numeric text gives 5.
		/// </summary>
		public int ParseConfiguration(int defaultValue = 0, bool acceptLowerThanDefault = false)
		{
			int result;
			if (int.TryParse(this.configuration, out result) && (result > defaultValue || acceptLowerThanDefault))
			{
				return result;
			}
			return defaultValue;
		}

		public void After(float delay, Action<Entity> action)
		{
			// The list is created on first use, so it stays null for entities that never schedule
			// an action.
			if (this.delayedActions == null)
			{
				this.delayedActions = new List<DelayedEntityAction>();
			}
			// Stores an absolute due time, Engine.time plus delay.
			this.delayedActions.Add(new DelayedEntityAction
			{
				time = Engine.time + delay,
				action = action
			});
		}

		public void Move(IntVector2 from, IntVector2 to, float duration = 0.12f, bool hasDelay = false, float delayTime = 0.0f)
		{
			// Setting position first makes from the origin that the other overload records.
			position = from;
			Move(to, duration, hasDelay, delayTime);
		}

		public void Move(IntVector2 to, float duration = 0.12f, bool hasDelay = false, float delayTime = 0.0f)
		{
			// A delay is set up only when none is already pending; a non-positive delayTime falls
			// back to 0.2 s.
			if (hasDelay && !move.isWaiting)
			{
				if (delayTime <= 0f)
				{
					delayTime = 0.2f;
				}
				move.delay = Engine.deltaTime + delayTime;
				move.delayTime = Engine.deltaTime;
				move.isWaiting = true;
			}
			move.target = to;
			this.move.time = 0f;
			// The origin is the current position, and time restarts at zero for the new move.
			this.move.origin = this.position;
			this.move.approaching = false;
			this.move.active = true;
			this.move.duration = duration;
			this.trickled = true;
			// Hands the entity to MoveSystem's movingEntities list through Ensure.
			MoveSystem.instance.movingEntities.Ensure(this);
		}

		public bool willBeDestroyed
		{
			get
			{
				// Any positive timeToRemove counts as scheduled; zero means no removal is pending.
				return this.timeToRemove > 0f;
			}
		}

		public bool willBeDestroyedThisFrame
		{
			get
			{
				// Becomes true once the due time is reached: Remove(0.5f) at time 10 makes this
				// true from time 10.5.
				return this.timeToRemove > 0f && this.timeToRemove <= Engine.time;
			}
		}

		public void Remove(float delay = 0f)
		{
			this.timeToRemove = Engine.time + delay;
		}

		public void RemoveAnimated()
		{
			// Removal is due at once; if a view exists, its IHitpointsView is asked to animate the
			// hitpoints down to 0.
			timeToRemove = Engine.time;
			if (view != null)
				view.GetComponent<IHitpointsView>().AnimateHitpoints(0, true);
		}

		public override string ToString()
		{
			// Formats as grid position, type, colour and id, separated by spaces.
			return string.Format(
				"{0} {1} {2} {3}",
				new object[]
				{
					this.gridPosition,
					this.type,
					this.color,
					this.id
				});
		}

		public string ToShortString()
		{
			return this.type + this.gridPosition;
		}
	}
}
