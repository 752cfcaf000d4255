/*
 * Resolves swaps between two line, bomb or swappable-objective-remover gems. CreateSwapResult
 * orders the pair and merges both gem kinds into one ComboGemType, and rainbow or plain gems map
 * to None. That value decides whether a swap is a valid trigger and selects the handler in
 * OnTrigger. Each handler strengthens or hands over one gem's component, then delegates the effect
 * to the LineGem, BombGem or SwappableObjectiveRemover feature.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PuzzleCore
{
    /// <summary>
    /// This feature handles the cases when two different super gems get swapped and trigger each other.
    /// This is called a combo or a super combo.
    /// 
    /// Here is an example scenario:
    /// Scenario A: Line gem swap with Bomb gem = Line gem along the "swap line(s)" and line gem area will be bombed
    /// Scenario B: Rainbow gem swap with Bomb gem = Turn every gem of the bomb's color into a bomb gem then have them all explode
    /// </summary>
    /// 
    /// <remarks>
    /// For rainbow + super combos, see the Rainbow feature which handles most of the special cases there
    /// </remarks>
    public class SuperGemCombos : Feature
    {
        [Inject] 
        Grid grid;
        
        [Inject]
        HitEntity hitEntity;
        
        [Inject]
        Explosions explosion;
        
        [Inject]
        ViewFactory viewFactory;
        
        [Inject]
        Sounds sounds;

        [Inject] 
        DelayedActionSystem delayedActionSystem;

        [Inject]
        MoveSystem moveSystem;

        [Inject]
        LineGem lineGemFeature;
        
        [Inject]
        BombGem bombGemFeature;

        [Inject]
        SwappableObjectiveRemover swappableObjectiveRemover;

        public SuperGemCombos()
        {
        }

        /// <summary>
        /// Valid only when both gems are one of the three kinds; any other partner yields None.
        /// </summary>
        public bool OnCheckForValidTriggerBySwapping(Entity triggered)
        {
            return CreateSwapResult(triggered).combo != ComboGemType.None;
        }

        /// <summary>
        /// Same-kind pairs collapse to a single flag (Line | Line = Line), while mixed pairs
        /// combine (Line | Bomb = 3). None is int.MaxValue, with every bit set except the sign bit,
        /// so ORing it with any kind still gives None.
        /// </summary>
        private static ComboGemType GetCombo(Entity a, Entity b)
        {
            return GetGemType(a) | GetGemType(b);
        }

        private static ComboGemType GetGemType(Entity a)
        {
            switch (a.type)
            {
                case "LineGem":
                    return ComboGemType.Line;
                    
                case "BombGem":
                    return ComboGemType.Bomb;

                case "SwappableObjectiveRemover":
                    return ComboGemType.SwappableObjectiveRemover;

                default:
                    return ComboGemType.None;
            }
        }

        // Priority must be higher than 0, otherwise Rainbow will execute post before (and trigger) us
        [Priority(1000)]
        public bool OnTrigger(Entity triggered, TriggerType type)
        {
            if (type != TriggerType.Swap)
            {
                return false;
            }

            SwapResult swapResult = CreateSwapResult(triggered);

            // Trigger both of them so we don't start another combo after this one is done
            swapResult.triggered.triggered = swapResult.swapped.triggered = true;

            Engine.Log("SuperGemCombo", "SuperGemCombo " + swapResult);

            // Combinations without a case, such as None, pass through with no effect.
            switch (swapResult.combo)
            {
                case ComboGemType.Line:
                {
                    HandleLineLineCombo(swapResult.triggered, swapResult.swapped);
                    break;
                }

                case ComboGemType.Bomb:
                {
                    HandleBombBombCombo(swapResult.triggered, swapResult.swapped);
                    break;
                }

                case ComboGemType.SwappableObjectiveRemover:
                {
                    HandleSwappableObjectiveRemoverCombo(swapResult.triggered, swapResult.swapped);
                    break;
                }

                case ComboGemType.Line | ComboGemType.Bomb:
                {
                    HandleLineBombCombo(swapResult.triggered, swapResult.swapped);
                    break;
                }

                case ComboGemType.Line | ComboGemType.SwappableObjectiveRemover:
                {
                    HandleLineSwappableObjectiveRemoverCombo(swapResult.triggered, swapResult.swapped);
                    break;
                }

                case ComboGemType.Bomb | ComboGemType.SwappableObjectiveRemover:
                {
                    HandleBombSwappableObjectiveRemoverCombo(swapResult.triggered, swapResult.swapped);
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Enabling both directions turns the triggered line gem into a cross, which then fires
        /// through the normal destroyed-trigger path.
        /// </summary>
        private void HandleLineLineCombo(Entity triggered, Entity swapped)
        {
            triggered.lineGem.horizontal = true;
            triggered.lineGem.vertical = true;
            
            lineGemFeature.OnTrigger(triggered, TriggerType.Destroyed);
        }

        /// <summary>
        /// Only the triggered bomb fires, with its radius raised to BombGem.BIG_RADIUS; the swapped
        /// bomb is only marked triggered by OnTrigger.
        /// </summary>
        private void HandleBombBombCombo(Entity triggered, Entity swapped)
        {
            triggered.bombGem.radius = BombGem.BIG_RADIUS;

            bombGemFeature.OnTrigger(triggered, TriggerType.Hitpoint, null);
        }

        /// <summary>
        /// Two removers run three removals from the triggered one, and then both gems are hit once.
        /// </summary>
        private void HandleSwappableObjectiveRemoverCombo(Entity triggered, Entity swapped)
        {
            for (int i = 0; i < 3; i++)
            {
                this.swappableObjectiveRemover.RemoveObjective(triggered, false);
            }

            triggered.triggered = swapped.triggered = true;

            this.hitEntity.HitPosition(triggered, 1);
            this.hitEntity.HitPosition(swapped, 1);
        }

        private void HandleLineBombCombo(Entity triggered, Entity swapped)
        {
            // Both directions are widened by one additional line to each side and executed
            // directly, without going through LineGem.OnTrigger.
            triggered.lineGem.horizontal = triggered.lineGem.vertical = true;
            triggered.lineGem.additionalLinesToEachSide = 1;
            this.lineGemFeature.Execute(triggered);
        }

        private void HandleLineSwappableObjectiveRemoverCombo(Entity triggered, Entity swapped)
        {
            // Either gem may be the remover, so the roles are worked out from the entity kind. The
            // line component is read before the line gem is hit, then assigned to each target the
            // remover picks and executed there.
            Entity removerGem = triggered.IsSwappableObjectiveRemover() ? triggered : swapped;
            Entity lineGem = triggered.IsSwappableObjectiveRemover() ? swapped : triggered;

            LineGemComponent line = lineGem.lineGem;

            lineGem.triggered = true;

            this.hitEntity.HitPosition(lineGem, 1);

            swappableObjectiveRemover.RemoveObjective(removerGem, true, target =>
            {
                target.lineGem = line;
                this.lineGemFeature.Execute(target);
            });
        }

        private void HandleBombSwappableObjectiveRemoverCombo(Entity triggered, Entity swapped)
        {
            // Same pattern as the line variant, handing the bomb component to each target the
            // remover picks.
            Entity removerGem = triggered.IsSwappableObjectiveRemover() ? triggered : swapped;
            Entity bombGem = triggered.IsSwappableObjectiveRemover() ? swapped : triggered;

            BombGemComponent bomb = bombGem.bombGem;

            bombGem.triggered = true;

            this.hitEntity.HitPosition(bombGem, 1);

            swappableObjectiveRemover.RemoveObjective(removerGem, true, target =>
            {
                target.bombGem = bomb;
                this.bombGemFeature.Execute(target);
            });
        }

        /// <summary>
        /// The result's triggered is the passed entity if it is the swap originator, and its
        /// partner otherwise.
        /// </summary>
        private SwapResult CreateSwapResult(Entity triggered)
        {
            SwapResult e = new SwapResult
            {
                combo = ComboGemType.None,
                triggered = triggered,
                swapped = triggered.swap.partner
            };

            if (!triggered.swap.originator)
            {
                e.triggered = e.swapped;
                e.swapped = triggered;
            }

            e.combo = GetCombo(e.triggered, e.swapped);

            return e;
        }

        struct SwapResult
        {
            public Entity triggered;
            public Entity swapped;
            public ComboGemType combo;

            /// <summary>
            /// Used by the log in OnTrigger. Mixed combos print as a number because the enum has no
            /// name for them, e.g. "3 LineGem+BombGem".
            /// </summary>
            public override string ToString()
            {
                return combo + " " + triggered.type + "+" + swapped.type;
            }
        }

        /// <summary>
        /// Bit flags for gem kinds; GetCombo shows how a pair combines.
        /// </summary>
        enum ComboGemType
        {
            None = int.MaxValue,
            Line = 1 << 0,
            Bomb = 1 << 1,
            SwappableObjectiveRemover = 1 << 2
        }
    }
}
