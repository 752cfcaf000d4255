/*
 * Implements the rainbow gem. A match whose longest line is five or more spawns one in place of
 * the active entity. When a rainbow is swapped or destroyed it picks a partner item and collects
 * every hittable item of that partner's color, or every item if the partner is also a rainbow. It
 * may convert those gems into the partner's super-gem kind, then hits them after a staggered
 * particle animation and finally hits itself. All collection helpers share one reusable list,
 * which ExecuteOnTargets consumes at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace PuzzleCore
{
    public class Rainbow : Feature
    {
        [Inject]
        Pool pool;
        [Inject]
        ViewFactory viewFactory;
        [Inject]
        Grid grid;
        [Inject]
        HitEntity hitEntity;
        [Inject]
        Sounds sounds;
        [Inject]
        Explosions explosions;
        [Inject]
        Events events;

        /// <summary>
        /// Timing in seconds: particles start DELAY_PER_COLOR apart, and targets are hit once all
        /// particles have started plus the additional delay. Particle removal and the rainbow's own
        /// hit follow 0.2 s after that.
        /// </summary>
        private const float MOVE_PARTICLES_TO_GEM_DURATION = 0.3f;
        private const float DELAY_PER_COLOR = 0.15f;
        private const float ADDITIONAL_DELAY_BEFORE_TRIGGERING_EXPLOSION = 0.5f;
        private const float DELAY_FOR_REMOVING_PARTICLES_AFTER_EXPLOSION_TRIGGERED = 0.2f;
        private const float DELAY_FOR_HITTING_RAINBOW_AFTER_EXPLOSION_TRIGGERED = 0.2f;

        [Inject]
        LevelEditorViewConfig levelEditorViewConfig;

        /// <summary>
        /// The four orthogonal neighbours a destroyed rainbow searches for a partner.
        /// </summary>
        readonly IntVector2[] neighborOffset = new IntVector2[]
        {
            new IntVector2(0, -1),
            new IntVector2(-1, 0),
            new IntVector2(+1, 0),
            new IntVector2(0, +1)
        };

        readonly AssetProxy<GameObject> rainbowParticlesPrefab = AssetLoader.LoadLater("FX/fx_specialexplosion_01");

        /// <summary>
        /// Scratch list reused by GetRandomOtherItem, GetItemsOfColor, GetAllItems and the
        /// empty-target case. Each of these clears it, so a returned list stays valid only until
        /// the next such call.
        /// </summary>
        List<Entity> reusableList = new List<Entity>();

        /// <summary>
        /// Entities made by Create carry definition "r" and reach this handler through the InitItem
        /// event. Here they get their rainbow configuration at move.target.
        /// </summary>
        public void OnInitItem(Entity e)
        {
            if (e.definition == "r")
            {
                this.ConfigureEntity(e, e.move.target);
            }
        }

        /// <summary>
        /// A match with a line of five or more creates a rainbow at the match's active entity and
        /// reports the match as handled.
        /// </summary>
        public bool OnProcessMatch(Match match)
        {
            if (match.longestLine >= 5)
            {
                this.Create(match.activeEntity);
                return true;
            }

            return false;
        }

        public bool OnCheckForValidTriggerBySwapping(Entity triggered)
        {
            return Rainbow.IsRainbowGem(triggered);
        }

        public static bool IsRainbowGem(Entity e)
        {
            return e != null && e.type == "Rainbow";
        }

        public bool OnTrigger(Entity triggered, TriggerType type, Match match)
        {
            // Taps and hitpoint triggers do not fire a rainbow; only destruction and swapping go
            // on to pick a partner.
            if (!IsRainbowGem(triggered) || type == TriggerType.Tap || type == TriggerType.Hitpoint)
            {
                return false;
            }

            triggered.move.active = true;

            List<Entity> targets = null;
            Func<Entity, bool> transformEntity = null;
            Entity other = null;

            // A destroyed rainbow takes a random colored neighbour, while a swapped one uses the
            // item now at swap.from.
            switch (type)
            {
                case TriggerType.Destroyed:
                    other = this.GetRandomOtherItem(triggered);
                    break;
                    
                case TriggerType.Swap:
                    other = this.grid.GetItem(triggered.swap.from);
                    break;
            }

            if (other != null)
            {
                // Only bomb, line and swappable-objective-remover partners set a converter. Any
                // other partner leaves transformEntity null, so its targets are only hit.
                switch (other.type)
                {
                    case "BombGem":
                        transformEntity = e => this.ConvertToBombGem(e, other);
                        break;
                    case "LineGem":
                        transformEntity = e => this.ConvertToLineGem(e, other);
                        break;
                    case "SwappableObjectiveRemover":
                        transformEntity = e => this.ConvertToSwappableObjectiveRemover(e, other);
                        break;
                }

                // Rainbow with rainbow targets every item on the grid regardless of color.
                if (IsRainbowGem(other))
                {
                    targets = this.GetAllItems();
                }
                else
                {
                    targets = GetItemsOfColor(other.color);
                }
            }
            else
            {
                // Without a partner the target list is empty, so only the rainbow itself is hit,
                // after 0.5 + 0.2 = 0.7 s.
                this.reusableList.Clear();
                targets = this.reusableList;
            }

            ExecuteOnTargets(triggered, targets, transformEntity);

            return true;
        }

        public void OnEntityViewCreated(Entity e)
        {
            e.view.SetIdleAnimation("rainbow_idle");
        }

        /// <summary>
        /// The converters skip the partner itself and anything that is not a plain Gem, and they
        /// keep the target's color. The line variant copies the partner's direction as "H" or "V".
        /// </summary>
        private bool ConvertToBombGem(Entity e, Entity swapped)
        {
            if (e != swapped && e.type == "Gem")
            {
                BombGem.ConfigureEntity(e, e.gridPosition, e.color, swapped.bombGem.radius);
                return true;
            }

            return false;
        }

        private bool ConvertToLineGem(Entity e, Entity swapped)
        {
            if (e != swapped && e.type == "Gem")
            {
                LineGem.ConfigureEntity(e, e.gridPosition, e.color, swapped.lineGem.horizontal ? "H" : "V");
                return true;
            }

            return false;
        }

        private bool ConvertToSwappableObjectiveRemover(Entity e, Entity swapped)
        {
            if (e != swapped && e.type == "Gem")
            {
                SwappableObjectiveRemover.ConfigureEntity(e, e.color);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prefers a neighbour with a real color (not None or Random), chosen from the collected
        /// list via Random(). Otherwise it falls back to the first non-moving Gem in the flattened
        /// grid, and returns null if there is none.
        /// </summary>
        private Entity GetRandomOtherItem(Entity e)
        {
            this.reusableList.Clear();

            foreach (IntVector2 offset in this.neighborOffset)
            {
                IntVector2 otherPos = e.gridPosition + offset;
                Entity other = this.grid.GetItemIfValid(otherPos);

                if (other != null && other.color != EntityColor.None && other.color != EntityColor.Random)
                {
                    this.reusableList.Add(other);
                }
            }

            if (!reusableList.IsNullOrEmptyCollection())
            {
                return reusableList.Random();
            }

            return this.grid.items
                .Flatten()
                .FirstOrDefault(i => i != null && !i.move.active && i.type == "Gem");
        }

        /// <summary>
        /// Collects only items that can be hit, reading one item per cell from grid.items.
        /// </summary>
        private List<Entity> GetItemsOfColor(EntityColor color)
        {
            this.reusableList.Clear();

            for (int x = 0; x < this.grid.size.x; x++)
            {
                for (int y = 0; y < this.grid.size.y; y++)
                {
                    Entity item = this.grid.items[x, y];

                    if (item != null && item.color == color && item.canBeHit)
                    {
                        this.reusableList.Add(item);
                    }
                }
            }

            return this.reusableList;
        }

        private List<Entity> GetAllItems()
        {
            this.reusableList.Clear();

            for (int x = 0; x < this.grid.size.x; x++)
            {
                for (int y = 0; y < this.grid.size.y; y++)
                {
                    Entity item = this.grid.items[x, y];

                    if (item != null)
                    {
                        this.reusableList.Add(item);
                    }
                }
            }

            return this.reusableList;
        }

        /// <summary>
        /// Timing example with four targets: executionDuration = 4 × 0.15 + 0.5 = 1.1 s. Particles
        /// start at 0, 0.15, 0.3 and 0.45 s and each flies for 0.3 s, so all arrive by 0.75 s.
        /// Targets and their neighbours are hit at 1.1 s; particles are destroyed and the rainbow
        /// is hit at 1.3 s. The stagger index counts only targets with a view, so it can be lower
        /// than the target's list position.
        /// </summary>
        private void ExecuteOnTargets(Entity rainbow, List<Entity> targets, Func<Entity, bool> transformEntity)
        {
            int i = 0;

            float executionDuration = targets.Count * DELAY_PER_COLOR + ADDITIONAL_DELAY_BEFORE_TRIGGERING_EXPLOSION;

            foreach (Entity target in targets)
            {
                target.triggered = false;

                // Conversion happens immediately, so the delayed hit lands on the already
                // converted entity.
                bool wasTransformed = transformEntity != null && transformEntity.Invoke(target);

                target.After(executionDuration, e =>
                {
                    this.hitEntity.HitPosition(e, 1);
                    this.hitEntity.HitNeighbors(e, 1);
                });

                if (target.view != null)
                {
                    // Particles are parented to the target's view at the rainbow's offset, then
                    // tweened to the local origin so they travel from the rainbow to the gem.
                    var particles = Obj.CreateGameObject(
                        this.rainbowParticlesPrefab,
                        target.view.gameObject,
                        rainbow.position - target.position
                    );

                    var tween = particles.transform.DOLocalMove(Vector3.zero, MOVE_PARTICLES_TO_GEM_DURATION)
                        .SetDelay(i++ * DELAY_PER_COLOR);

                    // A converted gem's view is rebuilt only once its particles arrive.
                    if (wasTransformed)
                    {
                        tween.OnComplete(() => RecreateView(target));
                    }

                    target.After(executionDuration + DELAY_FOR_REMOVING_PARTICLES_AFTER_EXPLOSION_TRIGGERED, _ =>
                        Obj.Destroy(particles));
                }
            }

            // The rainbow stops being swappable as soon as it fires.
            rainbow.swappable = false;

            rainbow.After(executionDuration, e =>
            {
                this.sounds.explosion.Play();
            });

            // The color is captured now because reusableList may be cleared before the delayed
            // callback runs. An empty list keeps the rainbow's own color.
            EntityColor color = targets.IsNullOrEmptyCollection() ? rainbow.color : targets[0].color;

            rainbow.After(executionDuration + DELAY_FOR_HITTING_RAINBOW_AFTER_EXPLOSION_TRIGGERED, e =>
            {
                e.color = color;

                this.hitEntity.HitPosition(e, 1);
                this.hitEntity.HitNeighbors(e, 1);
            });
        }

        private void RecreateView(Entity e)
        {
            Obj.Destroy(e.view);
            e.view = null;
            this.viewFactory.Create(e);
        }

        /// <summary>
        /// The new entity replaces the match's active entity, and InitItem then routes it to
        /// OnInitItem for configuration.
        /// </summary>
        private Entity Create(Entity activeEntity)
        {
            Entity e = this.pool.CreateEntity();
            e.definition = "r";
            e.move.target = activeEntity.gridPosition;
            activeEntity.replaceBy = e;

            this.events.InitItem(e);

            return e;
        }

        /// <summary>
        /// The rainbow is made triggerable both by swapping and by being destroyed, the two trigger
        /// types OnTrigger acts on.
        /// </summary>
        private void ConfigureEntity(Entity e, IntVector2 pos)
        {
            e.type = "Rainbow";
            e.prefab = e.type;
            e.move.target = pos;
            e.position = pos;
            e.layer = Layer.Item;

            e.swappable = true;
            e.trickling = true;
            e.triggerBySwapping = true;
            e.triggerByDestroying = true;
        }

        /// <summary>
        /// Adds a brush group holding one rainbow brush with definition "r", the definition
        /// OnInitItem recognises.
        /// </summary>
        public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
        {
            var rainbowBrushes = new List<ABrush>();
            rainbowBrushes.Add(Gem.CreateBrush("Rainbow", "r", 0, this.levelEditorViewConfig.rainbowSprite, false));

            var rainbowBrushGroup = new BrushGroup("Rainbow BrushGroup", this.levelEditorViewConfig.rainbowSprite, rainbowBrushes);

            brushGroups.Add(rainbowBrushGroup);
        }

        /// <summary>
        /// Rainbow is offered as a possible objective with color Random.
        /// </summary>
        public void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives)
        {
            possibleObjectives.Add(new Objective
            {
                color = EntityColor.Random,
                type = "Rainbow"
            });
        }
    }
}
