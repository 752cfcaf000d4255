/*
 * Announces free boosts and then grants them. HasNotification mirrors the service's
 * FreeBoostsAvailable flag. RunNotificationInternal walks the service's FreeBoosts pairs, loading
 * one reward modal scene per pair, configuring it and waiting for it to be shown before moving on
 * to the next pair. After the loop it starts the grant itself on the coroutine runner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Services.FreeBoostsGranting;
using Alsanor.DiamondDash.Services.SpinningWheel;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class GiveFreeBoostsNotification : NotificationProvider
    {
        [Inject] private CoroutineRunner _coroutineRunner;
        [Inject] private CommandFactory _commandFactory;
        [Inject] private IFreeBoostsGrantingService _freeBoostsGrantingService;

        public override bool IsMandatory => true;
        public override string TrackingPopupName => string.Empty;

        protected override bool HasNotification()
        {
            return _freeBoostsGrantingService.FreeBoostsAvailable;
        }

        protected override IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun)
        {
            foreach (var boost in _freeBoostsGrantingService.FreeBoosts)
            {
                var rewardPopupCommand = _commandFactory.Get<LoadModalSceneCommand<RewardPopupRoot>>();
                // LoadedSceneRoot is read only after this additive load has been waited on, so the
                // root exists when it is configured.
                yield return rewardPopupCommand.ExecuteAsync(LoadSceneMode.Additive);
                {
                    var rewardRoot = rewardPopupCommand.LoadedSceneRoot;
                    var headerText = L.Format("income_gift");
                    var subHeaderText = RewardTypeLocalizer.GetSubheaderText(boost.Key, boost.Value);
                    // When the localizer says the amount should not be shown, the popup gets 0
                    // instead of the real value; a pair (type, 3) is then shown as (type, 0).
                    var newRewardValue = RewardTypeLocalizer.ShowRewardAmountText(boost.Key) ? boost.Value : 0;
                    rewardRoot.Configure(headerText, subHeaderText, new Dictionary<RewardType, int>() { { boost.Key, newRewardValue } }, true);
                }
                yield return rewardPopupCommand.ShowModal(true);
            }

            // Started rather than yielded, so this coroutine ends without waiting for the grant to
            // finish.
            _coroutineRunner.StartCoroutine(_freeBoostsGrantingService.GrantFreeBoosts());
        }
    }
}
