/*
 * Shows a "!" badge while the missions manager reports the special level as unlocked. The state is
 * checked on each poll of the base notification view.
 */
using TMPro;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud {
    [AddComponentMenu("[Menu]/Hud/MissionsNotificationView")]
    public class MissionsNotificationView : NotificationView {

        [Inject]
        public IMissionsManager _missionsManager;

        public override void UpdateView() {
            NotificationText.text= "!";
            NotificationRoot.gameObject.SetActive(_missionsManager.IsSpecialLevelUnlocked);
        }
    }
}
