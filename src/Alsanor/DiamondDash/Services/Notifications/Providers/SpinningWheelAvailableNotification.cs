/*
 * Opens a spinning wheel when the player holds spin tickets for an unlocked wheel. HasNotification
 * needs no wheel scene open, a connection, a session index newer than the one stored at the last
 * run, and either wheel's requirements met. RunNotificationInternal stores the session index, then
 * opens the wooden wheel if it qualifies, and otherwise the diamond wheel.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using static Alsanor.DiamondDash.Services.Cooldowns;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class SpinningWheelAvailableNotification : NotificationProvider
    {
        /// <summary>
        /// Static and shared by every instance, starting at 0; it limits wheel offers to one per
        /// game session index.
        /// </summary>
        private static uint _gameSessionIndex;

        [Inject] private CommandFactory _commandFactory;
        [Inject] private GameFeatures _gameFeatures;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private GameSynchronizationTracker _gameSynchronizationTracker;

        public override bool IsMandatory => false;
        public override string TrackingPopupName => "wheel";
        protected override Type? CooldownType => Cooldowns.Type.SpinningWheel;

        protected override bool HasNotification()
        {
            var isWheelOpened = SceneRoot.GetInstance<SpinningWheelRoot>() != null;
            if (isWheelOpened)
            {
                return false;
            }

            var canShowWoodenWheel = AreWoodenWheelRequirementsMet();
            var canShowDiamondWheel = AreDiamondWheelRequirementsMet();
            return NetworkHelper.IsOnline()
                   && !SceneRoot.HasInstance<SpinningWheelRoot>()
                   && _gameSynchronizationTracker.GameSessionIndex > _gameSessionIndex
                   && (canShowWoodenWheel || canShowDiamondWheel);
        }

        protected override IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun)
        {
            // Stored before a wheel is chosen, so the session counts as used even when null is
            // returned below.
            _gameSessionIndex = _gameSynchronizationTracker.GameSessionIndex;

            // Wooden takes priority when both qualify: with 1 wooden and 2 diamond tickets, the
            // wooden wheel opens.
            if (AreWoodenWheelRequirementsMet())
            {
                return _commandFactory.Get<ShowSpinningWheelAsyncCommand>().Run(WheelType.WoodenWheel);
            }

            if (AreDiamondWheelRequirementsMet())
            {
                return _commandFactory.Get<ShowSpinningWheelAsyncCommand>().Run(WheelType.DiamondWheel);
            }

            // Reached when neither wheel qualifies at run time, for example when no tickets are
            // left.
            return null;
        }

        /// <summary>
        /// A wheel qualifies only when its feature is unlocked and at least one ticket is held; 0
        /// tickets fails.
        /// </summary>
        private bool AreWoodenWheelRequirementsMet()
        {
            var isWoodenUnlocked = _gameFeatures.IsUnlocked(GameFeature.WoodenWheel);
            var numTickets = _mainPlayer.SpinningWheelWoodInventory.GetSpinTickets();
            return isWoodenUnlocked && numTickets > 0;
        }

        private bool AreDiamondWheelRequirementsMet()
        {
            var isDiamondUnlocked = _gameFeatures.IsUnlocked(GameFeature.DiamondWheel);
            var numTickets = _mainPlayer.SpinningWheelDiamondInventory.GetSpinTickets();
            return isDiamondUnlocked && numTickets > 0;
        }
    }
}
