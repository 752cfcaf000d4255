/*
 * Base class for tournament models. Subclasses supply the end date, ranking and backend fetch.
 * This class handles eligibility checks, one-at-a-time backend refreshes, loading players'
 * Facebook data, and end-of-tournament polling. Initialize must run first: it creates the change
 * signal and starts a loop that checks every 30 seconds whether the tournament has ended. A
 * refresh waits out an optional delay, runs the subclass fetch, saves the cache, dispatches the
 * change signal, and reschedules the end-of-tournament local notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Utils;
using Object = UnityEngine.Object;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments
{
    /// <summary>
    /// With opt-in serialization only members explicitly marked for JSON are written, and none of
    /// the injected services below carry such a mark.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class TournamentModel
    {
        [Inject]
        protected IBackend Backend;
        [Inject]
        protected CoroutineRunner CoroutineRunner;
        [Inject]
        protected IMainPlayer MainPlayer;
        [Inject]
        protected IFacebookManager FacebookManager;
        [Inject]
        protected CommandFactory CommandFactory;
        [Inject]
        protected GameFeatures GameFeatures;
        [Inject]
        protected IPendingNotifications PendingNotifications;
        [Inject]
        protected LocalNotifications LocalNotifications;

        /// <summary>
        /// Non-null while a refresh runs, which blocks any second refresh until the first one
        /// clears it.
        /// </summary>
        private Coroutine _refreshModelCoroutine;

        public Signal ModelChangedSignal { get; protected set; }

        public abstract TournamentMode TournamentMode { get; }

        public abstract bool RequiresFacebook { get; }

        public abstract int GetMainPlayerRank();
        public abstract bool ShouldShowEoT();
        public abstract bool TournamentEnded();
        public abstract DateTime? GetEndOfTournamentDate();

        protected abstract GameFeature GameFeature { get; }
        protected abstract IEnumerator RefreshModelFromBackendEnumeratorInternal(TimeoutBehaviourType timeoutBehavior = TimeoutBehaviourType.Wait);
        protected abstract void SaveCache();

        /// <summary>
        /// The signal is created here, so any Dispatch or AddListener call before Initialize would
        /// hit a null signal.
        /// </summary>
        public virtual void Initialize()
        {
            ModelChangedSignal = new Signal();
            CoroutineRunner.StartCoroutine(CheckForEoT());
        }

        public bool MeetsMinimumLevel()
        {
            return GameFeatures.IsUnlocked(GameFeature);
        }

        public bool MeetsFacebookRequirement()
        {
            return !RequiresFacebook || FacebookManager.IsLoggedIn;
        }

        public bool MeetsMinimumRequirements()
        {
            // Both checks are evaluated, and each must pass.
            var hasFacebookLogin = MeetsFacebookRequirement();
            var hasMinimumLevel = MeetsMinimumLevel();
            return hasFacebookLogin && hasMinimumLevel;
        }

        /// <summary>
        /// Returns null when there is no end date, zero once it has passed, and otherwise the time
        /// left. For example, an end at 14:00 UTC checked at 12:30 UTC gives 1h30m.
        /// </summary>
        public TimeSpan? GetRemainingTime()
        {
            var endOfTournamentDate = GetEndOfTournamentDate();

            if (!endOfTournamentDate.HasValue)
            {
                return null;
            }

            var now = DateTime.UtcNow;

            if (now >= endOfTournamentDate)
            {
                return TimeSpan.Zero;
            }

            return endOfTournamentDate.Value - DateTime.UtcNow;
        }


        public Coroutine RefreshModelFromBackend(float delay = 0.0f, TimeoutBehaviourType timeoutBehavior = TimeoutBehaviourType.Wait)
        {
            // Returns null when a refresh is already running, when Facebook is required but not
            // logged in, or when offline. A coroutine that yields this null simply resumes on the
            // next frame.
            if (!CanRefreshFromBackend())
            {
                return null;
            }

            _refreshModelCoroutine = CoroutineRunner.StartCoroutine(RefreshModelFromBackendEnumerator(delay, timeoutBehavior));
            return _refreshModelCoroutine;
        }

        protected virtual bool CanRefreshFromBackend()
        {
            return _refreshModelCoroutine == null &&
                   MeetsFacebookRequirement() &&
                   NetworkHelper.IsOnline();
        }

        protected void LoadFacebookOpponentsData(IEnumerable<Player> players)
        {
            CoroutineRunner.StartCoroutine(LoadFacebookOpponentsDataEnumerator(players));
        }

        private IEnumerator LoadFacebookOpponentsDataEnumerator(IEnumerable<Player> players)
        {
            var playerListCopy = new List<Player>(players); // Copy list so loaded opponents aren't pushed to end of list whilst rebuilding

            // Facebook data already held by the manager is used directly. Otherwise the player's
            // data is loaded and looked up again, and the player is skipped with a warning if it
            // is still missing. The change signal fires once, after every player has been
            // processed.
            foreach (var player in playerListCopy)
            {
                var fbId = player.FacebookUserData.UserId;
                var data = FacebookManager.GetUserData(fbId);

                if (data != null)
                {
                    player.FacebookUserData = data;
                    continue;
                }

                yield return FacebookManager.LoadOtherUser(fbId);

                data = FacebookManager.GetUserData(fbId);

                if (data == null)
                {
                    Debug.LogWarning("[Model] FB info could not be loaded for " + fbId);
                    continue;
                }

                player.FacebookUserData = data;
            }

            ModelChangedSignal.Dispatch();
        }

        /// <summary>
        /// Runs for as long as the coroutine runner lives and reuses a single 30-second wait
        /// object. Once the tournament has ended without end-of-tournament data, it refreshes after
        /// one second and checks again. Pending notifications are shown only when that data exists
        /// and they are allowed.
        /// </summary>
        private IEnumerator CheckForEoT()
        {
            var waitInstruction = new WaitForSeconds(30);

            while (true)
            {
                yield return waitInstruction;

                var tournamentEnded = TournamentEnded();
                
                if (!tournamentEnded)
                {
                    continue;
                }

                var alreadyHasEoTData = ShouldShowEoT();

                if (!alreadyHasEoTData && CanRefreshFromBackend())
                {
                    yield return RefreshModelFromBackend(1, TimeoutBehaviourType.Wait);
                    alreadyHasEoTData = ShouldShowEoT();
                }

                if (alreadyHasEoTData && PendingNotifications.CanDisplayNotifications())
                {
                    PendingNotifications.DisplayNotifications();
                }
            }
        }

        private IEnumerator RefreshModelFromBackendEnumerator(float delay, TimeoutBehaviourType timeoutBehavior)
        {
            // Delays of 0.01 seconds or less skip the wait, so the default of 0 fetches
            // immediately and 1 waits one second.
            if (delay > 0.01f)
            {
                yield return new WaitForSeconds(delay);
            }

            yield return RefreshModelFromBackendEnumeratorInternal(timeoutBehavior);

            // The cache is saved before listeners are notified, so the saved data matches what
            // they read.
            SaveCache();
            ModelChangedSignal.Dispatch();
            UpdateLocalNotifications();

            // Cleared last, which allows the next refresh.
            _refreshModelCoroutine = null;
        }

        /// <summary>
        /// Any notification of this tournament's type is cancelled first, and a new one is
        /// scheduled five hours before the end only if that time is still ahead. For example, with
        /// an end at 20:00 UTC, a refresh at 14:00 schedules one for 15:00, while a refresh at
        /// 16:00 schedules none.
        /// </summary>
        private void UpdateLocalNotifications()
        {
            var endOfTournamentDate = GetEndOfTournamentDate();
            var notificationType = LocalNotifications.GetTypeFromTournament(TournamentMode);
            LocalNotifications.Cancel(notificationType);

            if (endOfTournamentDate.HasValue)
            {
                var notificationDate = endOfTournamentDate.Value.AddHours(-5);
                if (notificationDate > DateTime.UtcNow)
                {
                    LocalNotifications.Schedule(notificationType, notificationDate);
                }
            }
        }
    }
}
