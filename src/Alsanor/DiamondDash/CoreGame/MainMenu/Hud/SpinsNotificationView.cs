/*
 * Shows a badge with the number of spin tickets for the wheels selected by ViewType. Only wheels
 * whose feature is unlocked are counted. The count runs on each poll of the base notification
 * view.
 */
using System;
using TMPro;
using UnityEngine;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.Services;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud {
    [AddComponentMenu("[Menu]/Hud/SpinsNotificationView")]
    public class SpinsNotificationView : NotificationView {

        /// <summary>
        /// A flags enum, so one badge can cover the wooden wheel, the diamond wheel or both.
        /// </summary>
        [Flags]
        public enum SpinsAmountViewType
        {
            None    = 0,
            Wood    = 1,
            Diamond = 2,
            All     = Wood|Diamond
        }

        public SpinsAmountViewType ViewType;

        [Inject]
        private IMainPlayer _mainPlayer;
        [Inject]
        private GameFeatures _gameFeatures;

        public override void UpdateView() {
            // The wheel timers are checked before any ticket count is read.
            _commandFactory.Get<SpinningWheelCheckTimersCommand>().Execute();
            int amount = 0;

            // Example: with ViewType All, two wooden tickets, three diamond tickets and both
            // wheels unlocked, the sum is 5. If the diamond wheel is locked, the sum is 2.
            if((ViewType & SpinsAmountViewType.Wood) == SpinsAmountViewType.Wood){
                var wheelUnlocked = _gameFeatures.IsUnlocked(GameFeature.WoodenWheel);                
                if(wheelUnlocked)
                {
                amount+= _mainPlayer.SpinningWheelWoodInventory.GetSpinTickets();
                }
            }

            if((ViewType & SpinsAmountViewType.Diamond) == SpinsAmountViewType.Diamond){
                var wheelUnlocked = _gameFeatures.IsUnlocked(GameFeature.DiamondWheel);
                if(wheelUnlocked)
                {
                amount+=_mainPlayer.SpinningWheelDiamondInventory.GetSpinTickets();
                }
            }

            if (amount>0)
            {
                NotificationRoot.gameObject.SetActive(true);   
                // Above the configured limit the text reads "99+". At zero the badge is hidden and
                // its text is set to "0".
                if (amount > DdConfiguration.Menu.SpinningWheel.MaxNumberNotification)
                {
                    NotificationText.text = "99+";
                }
                else
                {
                    NotificationText.text = amount.ToString();
                }
            }
            else
            {
                NotificationText.text = amount.ToString();
                NotificationRoot.gameObject.SetActive(false);
            }
        }
    }
}
