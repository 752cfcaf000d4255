/*
 * Debug panel whose button handler looks up the currently active regular events and opens the
 * event-info screen for the first one. With no active events the press does nothing. Injection
 * fills the model and the command factory before any handler runs.
 */
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.MainMenu.EventInfo;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.RegularEvents;

namespace Alsanor.DiamondDash.Cheats
{
    public class EventsCheatingPanelRoot : ModalSceneRoot
    {
        [SerializeField] private UnityEngine.UI.Toggle _toggleButtonPrefab;
        [SerializeField] private UnityEngine.UI.GridLayoutGroup _layoutGroup;


        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private IRegularEventsModel _eventsModel;
        [Inject] private CommandFactory _commandFactory;

        public void Start()
        {
        }

        public void OnEventPressed()
        {
            var activeEvents = _eventsModel.GetActiveEvents();
            
            if (activeEvents.Count > 0)
            {
                var currentEvent = activeEvents[0];

                // The async command is started but not awaited, so the handler returns at once.
                _commandFactory.Get<ShowEventInfoAsyncCommand>().ExecuteAsync(currentEvent);
            }
        }
    }
}
