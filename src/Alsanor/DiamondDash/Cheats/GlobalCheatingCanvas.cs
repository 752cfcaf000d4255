/*
 * A debug canvas that exposes button handlers for cheat options. Its fields are set by the
 * inspector and by injection. Start injects the component through the serialized `_application`,
 * then hides the panel and close button. The event-info handler picks an event and passes it to a
 * show-event-info command from the command factory. The impersonation coroutine loads a modal
 * scene additively and then shows it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.CoreGame.MainMenu.EventInfo;
using Alsanor.DiamondDash.CoreGame.Start.Cheating;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services.Notifications;

namespace Alsanor.DiamondDash.Cheats
{
    /// <summary>
    /// It enables cheating options in builds.
    /// </summary>
    public class GlobalCheatingCanvas : MonoBehaviour
    {
        /// <summary>
        /// Start injects the [Inject] fields through this reference, so they stay unset until Start
        /// has run.
        /// </summary>
        [SerializeField]
        private Application _application;
        
        [SerializeField]
        private GameObject _cheatPanel;
        [SerializeField]
        private GameObject _closeButton;

        /// <summary>
        /// Filled by injection in Start. OnEventInfoDebugPressed reads both active and all events
        /// from it.
        /// </summary>
        [Inject]
        private IRegularEventsModel _regularEventsModel;

        [Inject]
        private IBackend _backend;

        [Inject]
        private CommandFactory _commandFactory;

        [Inject]
        private LocalNotifications _localNotifications;

        public void OnCheatPressed()
        {
        }

        public void OnClosePressed()
        {
        }

        public void OnEventsCheatButtonPressed()
        {
        }

        public void OnSalesCheatButtonPressed()
        {
        }

        public void OnInterstitialButtonPressed()
        {
        }

        public void OnSimulateOfflineModePressed()
        {
        }

        public void OnPrintQueuePressed()
        {
        }

        public void ButtonSimulateApplicationUnpaused()
        {
        }

        public void ButtonImpersonate()
        {
        }

        public void OnCheatFastFlowPressed()
        {
        }

        public void OnNotificationPressed()
        {
        }

        /// <summary>
        /// Takes the first active event if there is one, and otherwise a random event from all
        /// events. If no events exist, it only logs warnings and runs no command.
        /// </summary>
        public void OnEventInfoDebugPressed()
        {
            List<RegularEventModel> activeEvents = _regularEventsModel.GetActiveEvents();
            RegularEventModel selectedEvent = null;
            if (activeEvents.Count <= 0)
            {
                Debug.LogWarning("Did not find any active events!");
                List<RegularEventModel> allEvents = _regularEventsModel.GetAllEvents();
                if (allEvents.Count > 0)
                {
                    var rnd = new System.Random();
                    // The upper bound of Next is exclusive, so with 3 events rndVal is 0, 1 or 2
                    // and always a valid index.
                    int rndVal = rnd.Next(0, allEvents.Count);
                    selectedEvent = allEvents[rndVal];
                }
                else
                {
                    Debug.LogWarning("Did not find any events at all!");
                }
            }
            else
            {
                // Only the first active event is used and the others are ignored.
                selectedEvent = activeEvents[0];
            }

            if (selectedEvent != null)
            {
                ShowEventInfoAsyncCommand cmd = _commandFactory.Get<ShowEventInfoAsyncCommand>();
                cmd.ExecuteAsync(selectedEvent);    
            }
        }

        /// <summary>
        /// Loads the impersonation modal scene additively with a null second argument, then waits
        /// for ShowModal. It must run as a coroutine so that loading finishes before the modal is
        /// shown.
        /// </summary>
        private IEnumerator Impersonate()
        {
            var impersonateCmd = _commandFactory.Get<LoadModalSceneCommand<ImpersonateCheatingRoot>>();
            yield return impersonateCmd.ExecuteAsync(UnityEngine.SceneManagement.LoadSceneMode.Additive, null);
            yield return impersonateCmd.ShowModal();
        }

        private void Start()
        {
            // Injection has to happen before any handler touches the injected fields. The panel
            // and close button both start hidden.
            _application.Inject(this);
            _cheatPanel.SetActive(false);
            _closeButton.SetActive(false);
        }
    }
}
