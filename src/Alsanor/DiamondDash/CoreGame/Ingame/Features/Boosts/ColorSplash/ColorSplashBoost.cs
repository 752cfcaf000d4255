/*
 * The standard color-splash boost. Dissolving its group sends the tapped gem to the shared
 * color-splash controller with the default balance data, then removes the group from the board and
 * scores its gem count. The balance data is chosen when the subsystem initializes, so it follows
 * the platform and screen format of that moment.
 */
using System.Collections.Generic;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Models;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.ColorSplash
{
    public class ColorSplashBoost : Boost
    {
        [Inject] private ColorSplashBoostController _colorSplashBoostController;
        private ColorSplashBoostBalanceData _balanceData;

        public override BoostType Type
        {
            get
            {
                return BoostType.ColorSplash();
            }
        }

        public override bool IsActionBlocker
        {
            get
            {
                return false;
            }
        }

        public override string PrefabKey
        {
            get
            {
                return "ColorSplashBoostIcon";
            }
        }

        protected override void DissolveBoost(Entity item, GemGroup group, out HashSet<Entity> additionalGems)
        {
            // No extra gems are reported, so the dissolved count equals the group size.
            additionalGems = new HashSet<Entity>();
            // The controller runs the recolor effect, while removal and scoring happen right here
            // after starting it.
            _colorSplashBoostController.Execute(_balanceData, item);
            GemGroupController.RemoveGemGroupFromBoard(group, GemDestroyEffectType.Default);
            Scoring.UpdateScore(group.Items.Length, Calculator);
        }

        protected override void InitializeSubsystem()
        {
            base.InitializeSubsystem();
            _balanceData = ColorSplashBoostBalanceData.Default();
        }
    }
}
