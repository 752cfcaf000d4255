/*
 * Abstract base for every boost feature. Each subclass supplies its type, icon prefab key and
 * DissolveBoost. OnLevelInitialized registers the boost with the boost system when the level
 * enables it and always runs InitializeSubsystem. OnPostInit builds the score calculator. When a
 * tapped gem group carries a spawned boost of this type, OnProcessGemGroupInput dissolves it and
 * reports the click, the gem count and any time bonus.
 */
using System.Collections.Generic;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.ObjectiveSystem;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts
{
    public abstract class Boost : Feature
    {
        [Inject] protected BoostSystem BoostSystem;
        [Inject] protected ScoreSystem Scoring;
        [Inject] protected GemGroupController GemGroupController;
        [Inject] private TimeBasedObjectiveSystem TimeBasedObjectiveSystem;
        [Inject] protected Grid Grid;

        public abstract BoostType Type { get; }
        /// <summary>
        /// Null until OnPostInit runs, so DissolveBoost implementations that score through it
        /// depend on OnPostInit having been called.
        /// </summary>
        protected IScoreCalculator Calculator { get; private set; }
        public abstract string PrefabKey { get; }
        public abstract bool IsActionBlocker { get; }


        public virtual bool IsIntroducedByBoostSpawnIcon { get { return true; } }
        public virtual string BoostHighlighterPrefabKey { get { return "GemHighlight"; } }

        /// <summary>
        /// Seconds added to the time bonus on activation. The base value 0 means no bonus, because
        /// the bonus is applied only when the value is positive.
        /// </summary>
        protected virtual float AdditionTimeOnActivation
        {
            get { return 0f; }
        }


        protected Boost()
        {
           
        }

        /// <summary>
        /// InitializeSubsystem runs even when the boost is disabled for the level and so is never
        /// registered.
        /// </summary>
        public virtual void OnLevelInitialized()
        {
            if (BoostSystem.IsBoostInLevelEnabled(Type))
            {
                BoostSystem.RegisterBoost(this);
            }

            InitializeSubsystem();
        }

        public void OnPostInit()
        {
            Calculator = CreateScoreCalculator();
        }

        [Priority(1)]
        public virtual bool OnProcessGemGroupInput(Entity item, GemGroup group,
            out HashSet<Entity> additionalGems)
        {
            if (CanDissolveBoostedGemGroup(group))
            {
                DissolveBoost(item, group, out additionalGems);
                BoostSystem.RemoveSpawnedBoost(group);
                BoostSystem.BoostClicked(Type);
                // The dissolved count is the group size plus the extra gems. For example, a 4-gem
                // group with 3 additional gems reports 7.
                BoostSystem.BoostDissolvedGems(Type, group.Size() + additionalGems.Count);
				if (AdditionTimeOnActivation > 0f)
                {
                    TimeBasedObjectiveSystem.IncreaseTimeBonus(AdditionTimeOnActivation);
                }

                return true;
            }

            additionalGems = new HashSet<Entity>();
            return false;
        }

        protected virtual void InitializeSubsystem()
        {
        }

        protected virtual IScoreCalculator CreateScoreCalculator()
        {
            return Scoring.CreateCalculator<BaseGemGroupCalculator>();
        }

        protected virtual bool CanDissolveBoostedGemGroup(GemGroup group)
        {
            // Requires both a valid group and a spawned boost of exactly this boost's type on that
            // group.
            return group.IsValid() && BoostSystem.HasSpawnedBoost(group, Type);
        }

        /// <summary>
        /// Implementations must assign additionalGems, since the count reported afterwards reads
        /// it.
        /// </summary>
        protected abstract void DissolveBoost(Entity item, GemGroup group, out HashSet<Entity> additionalGems);
    }
}
