/*
 * Refreshes the HUD through the HUD controller service, then updates every view model, passing on
 * whether the changes should be animated.
 */
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud
{
    public class UpdateMainMenuHudCommand : BaseCommand
    {
        [Inject]
        private ViewModelController _vieModel;
        [Inject]
        private HudControllerService _hud;

        public void Execute(bool animated=false)
        {
            _hud.UpdateView();
            _vieModel.UpdateAll(animated);
        }
    }
}
