/*
 * The empowered variant of the color splash. It shares the same controller and dissolve steps as
 * the standard boost, but uses its own boost type and icon prefab and the Empowered balance
 * preset, which paints far more gems. Removal and scoring match the standard boost, and no extra
 * gems are reported.
 */
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.ColorSplash;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Models;
using PuzzleCore;
using System.Collections.Generic;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.EmpoweredColorSplash
{
    public class EmpoweredColorSplashBoost : Boost
    {
        [Inject] private ColorSplashBoostController _colorSplashBoostController;

        private ColorSplashBoostBalanceData _balanceData;

        public override BoostType Type
        {
            get
            {
                return BoostType.MightySplash();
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
                return "EmpoweredColorSplashBoostIcon";
            }
        }

        protected override void DissolveBoost(Entity item, GemGroup group, out HashSet<Entity> additionalGems)
        {
            additionalGems = new HashSet<Entity>();
            _colorSplashBoostController.Execute(_balanceData, item);
            GemGroupController.RemoveGemGroupFromBoard(group, GemDestroyEffectType.Default);
            Scoring.UpdateScore(group.Items.Length, Calculator);
        }

        protected override void InitializeSubsystem()
        {
            base.InitializeSubsystem();
            // The preset is read here, so the platform and orientation checks reflect the state
            // when the level initializes.
            _balanceData = ColorSplashBoostBalanceData.Empowered();
        }
    }
}
