/*
 * Queues main-menu popups and shows them one after another in a fixed priority order. Initialize
 * builds the provider list, injects and initializes each provider, and records the current round
 * count. CanDisplayNotifications requires that no run is active, that the main menu HUD is
 * present, that no ad offer screen is open, and that some provider is ready. DisplayNotifications
 * then starts a coroutine that picks the ready providers, pauses the modal background and runs
 * each popup. Afterwards it runs the post actions the popups queued, signalling the start and end
 * of the run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.CoreGame.MainMenu;
using Alsanor.DiamondDash.CoreGame.MainMenu.AdOffer;
using Alsanor.DiamondDash.CoreGame.MainMenu.Hud;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.EndOfTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.EndOfTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.EndOfTournament;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Services.Notifications.Providers;
using Alsanor.Tracking;

namespace Alsanor.DiamondDash.Services.Notifications
{
    public class PendingNotifications : IPendingNotifications
    {
        [Inject]
        private CoroutineRunner _coroutineRunner;
        
        [Inject]
        private Injector _injector;

        [Inject]
        private ModalSceneManager
            _modalBackground;

        public TemporalNotificationData TemporalData { get; private set; }
        private List<NotificationProvider> _notificationsToRun = new List<NotificationProvider>();

        public Signal DisplayBegan { get; private set; }
        public Signal DisplayEnded { get; private set; }

        private Coroutine _showCoroutine;
        private bool _showFinished;
        /// <summary>
        /// Total played rounds at the last run; a change since then marks the next run as coming
        /// from an end of round rather than from login.
        /// </summary>
        private int? _lastTriggeredRound;
        /// <summary>
        /// The order of this list is the display priority, set once by AddNotificationProviders.
        /// </summary>
        private readonly List<NotificationProvider> _sortedNotificationProviders = new List<NotificationProvider>();
        /// <summary>
        /// Coroutines that providers append while running; they play only after every popup has
        /// closed.
        /// </summary>
        private readonly List<IEnumerator> _postActionsToRun = new List<IEnumerator>();

        public void Initialize()
        {
            TemporalData = new TemporalNotificationData();
            DisplayBegan = new Signal();
            DisplayEnded = new Signal();

            AddNotificationProviders();
            InitializeNotificationProviders();

            _lastTriggeredRound = GetCurrentRound();
        }

        public bool CanDisplayNotifications()
        {
            if (_showCoroutine != null)
                return false;
            if (!SceneRoot.HasInstance<MainMenuHudRoot>())
                return false;
            if (SceneRoot.HasInstance<AdOfferRewardPopupRoot>())
                return false;
            if (SceneRoot.HasInstance<AdOfferRoot>())
                return false;

            for (var i = 0; i < _sortedNotificationProviders.Count; i++)
            {
                if (_sortedNotificationProviders[i].CanBeDisplayed())
                    return true;
            }

            return false;
        }

        private enum Origin
        {
            EoR,
            Login
        }

        public Coroutine DisplayNotifications()
        {
            if (_showCoroutine != null)
                return _showCoroutine;

            _showFinished = false;
            // StartCoroutine runs the enumerator up to its first yield. With nothing to show it
            // finishes at once and sets _showFinished, so no handle is kept. Otherwise the handle
            // is stored, and later calls get the same running coroutine instead of starting a
            // second run.
            var coroutine = _coroutineRunner.StartCoroutine(DisplayNotificationsEnumerator());
            if (!_showFinished)
                _showCoroutine = coroutine;
            return coroutine;
        }

        private Origin GetAndUpdateNotificationsOrigin()
        {
            Origin notificationOrigin = Origin.Login;
            // The first run after Initialize in the same round counts as login, and a run after
            // another round was played counts as end of round. The stored round is updated either
            // way.
            if (_lastTriggeredRound == null || _lastTriggeredRound.Value != GetCurrentRound())
            {
                notificationOrigin = Origin.EoR;
            }

            _lastTriggeredRound = GetCurrentRound();

            return notificationOrigin;
        }

        private IEnumerator DisplayNotificationsEnumerator()
        {
            var notificationOrigin = GetAndUpdateNotificationsOrigin();

            _postActionsToRun.Clear();

            _notificationsToRun.Clear();

            // Provider readiness is read once here, so a provider that becomes ready during the
            // run waits for the next run.
            _notificationsToRun = FillNotificationsToRun(_notificationsToRun);

            if (_notificationsToRun.Count > 0)
            {
                // The splash is dismissed and the modal background paused only when something will
                // show; with nothing to show the run just ends.
                SplashScreen.Dismiss();
                _modalBackground.PauseResume(true);

                DisplayBegan.Dispatch();

                foreach (var notificationProvider in _notificationsToRun)
                {
                    TrackNotificationOpened(notificationOrigin, notificationProvider);

                    // Each popup's coroutine completes before the next provider is tracked and
                    // started.
                    yield return notificationProvider.RunNotification(_postActionsToRun);
                }

                // The background is resumed before the post actions run, so those play outside the
                // paused state.
                _modalBackground.PauseResume(false);
                _modalBackground.ResumeTop();

                for (var i = 0; i < _postActionsToRun.Count; ++i)
                {
                    yield return _postActionsToRun[i];
                }

                DisplayEnded.Dispatch();
                _postActionsToRun.Clear();
                _notificationsToRun.Clear();
            }

            // Clearing the handle lets the next DisplayNotifications call start a new run.
            _showFinished = true;
            _showCoroutine = null;
        }

        private void TrackNotificationOpened(Origin notificationOrigin, NotificationProvider notificationProvider)
        {
            var trackingName = notificationProvider.TrackingPopupName;

            // Providers with no tracking name are shown without a tracking event.
            if (string.IsNullOrEmpty(trackingName))
            {
                return;
            }

            Tracking.Tracking.Track("popups", new Dictionary<string, object>()
            {
                { "popup_action", "open" },
                { "popup_name", notificationProvider.TrackingPopupName },
                { "ref", notificationOrigin.ToString().ToLower() },
            });
        }

        private void AddNotificationProviders()
        {
            _sortedNotificationProviders.Add(new EndOfTournamentNotification<WeeklyTournamentModel, ShowWtEndOfTournamentAsyncCommand>());
            _sortedNotificationProviders.Add(new EndOfTournamentNotification<GlobalTournamentModel, ShowGtEndOfTournamentAsyncCommand>());
            _sortedNotificationProviders.Add(new EndOfTournamentNotification<TeamBattleModel, ShowTbEndOfTournamentAsyncCommand>());

            _sortedNotificationProviders.Add(new GiveFreeBoostsNotification());
            _sortedNotificationProviders.Add(new LevelUpOfferNotification());
            _sortedNotificationProviders.Add(new SaleNotification());

            _sortedNotificationProviders.Add(new RegularEventsNotification());
            _sortedNotificationProviders.Add(new InterstitialNotification());
            _sortedNotificationProviders.Add(new MFSNotification());

            _sortedNotificationProviders.Add(new TournamentUnlockedRedirectionNotification());
            _sortedNotificationProviders.Add(new MissionsUnlockedRedirectionNotification());
            _sortedNotificationProviders.Add(new SpinningWheelUnlockedRedirectionNotification());
            _sortedNotificationProviders.Add(new SpinningWheelAvailableNotification());
        }

        /// <summary>
        /// Injection must come before Initialize so that providers can use their injected fields
        /// there.
        /// </summary>
        private void InitializeNotificationProviders()
        {
            for (var i = 0; i < _sortedNotificationProviders.Count; i++)
            {
                var notificationProvider = _sortedNotificationProviders[i];

                _injector.Inject(notificationProvider);
                notificationProvider.Initialize();
            }
        }

        private List<NotificationProvider> FillNotificationsToRun(List<NotificationProvider> notificationsToRun)
        {
            var skippableNotificationsCount = 0;
            for (var i = 0; i < _sortedNotificationProviders.Count; i++)
            {
                var notificationProvider = _sortedNotificationProviders[i];

                // Mandatory providers are always considered. Once MaxNumberPopupsPerDisplay
                // optional ones are chosen, the remaining optional ones are skipped without being
                // checked. With a cap of 2 and three optional providers ready, only the first two
                // in list order run.
                if (skippableNotificationsCount >= DdConfiguration.Menu.Popups.MaxNumberPopupsPerDisplay && !notificationProvider.IsMandatory)
                    continue;

                if (notificationProvider.CanBeDisplayed())
                {
                    notificationsToRun.Add(notificationProvider);
                    if (!notificationProvider.IsMandatory)
                        skippableNotificationsCount++;
                }
            }
            return notificationsToRun;
        }

        /// <summary>
        /// Reads the played-round total kept by the tracking round tracker.
        /// </summary>
        int GetCurrentRound() => Tracking.Tracking.roundTracker.PersistentRoundData.data.playedRoundsInTotal;
    }
}
