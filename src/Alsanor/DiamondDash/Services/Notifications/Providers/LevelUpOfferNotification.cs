/*
 * Offers a sale after the player levels up. Initialize subscribes to the player's level-up signal,
 * whose handler sets a flag. HasNotification needs that flag, an offer manager able to provide
 * offers, and a connection. RunNotificationInternal clears the flag, generates a level-up offer,
 * and shows it as a sale if one became available.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.Sales;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Offers;
using static Alsanor.DiamondDash.Services.Cooldowns;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class LevelUpOfferNotification : NotificationProvider
    {
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private CoroutineRunner _coroutineRunner;
        [Inject] private CommandFactory _commandFactory;
        [Inject] private IOfferManager _offerManager;

        /// <summary>
        /// Set by the signal handler and cleared at the start of each run, so any number of
        /// level-ups before a run leads to one offer attempt.
        /// </summary>
        private bool _levelUpHappened;


        public override bool IsMandatory => false;
        public override string TrackingPopupName => "level_offer";
        protected override Type? CooldownType => Cooldowns.Type.LevelOffer;


        public override void Initialize()
        {
            _mainPlayer.LevelUpSignal.AddListener(OnLevelUp);
        }

        protected override bool HasNotification()
        {
            return _levelUpHappened && _offerManager.CanProvideOffers() && NetworkHelper.IsOnline();
        }

        protected override IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun)
        {
            _levelUpHappened = false;

            // Connectivity is checked again at run time; if offline, nothing is generated and the
            // flag stays cleared.
            if (NetworkHelper.IsOnline())
            {
                yield return _offerManager.GenerateLevelUpOffer();

                if (_offerManager.IsOfferAvailable())
                {
                    yield return _commandFactory.Get<ShowSaleAsyncCommand>().Run(_offerManager.CurrentOffer);
                }
            }
        }

        private void OnLevelUp(int newLevel)
        {
            _levelUpHappened = true;
        }
    }
}
