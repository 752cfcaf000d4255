/*
 * Modal popup that shows information about the active regular event. Configure looks up the
 * event's mapping asset in the serialized list by event type and starts the countdown from the
 * event's remaining time. It then fills the image, title and description from that mapping. The
 * button plays a click sound, disables the canvas group and dismisses the popup.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.RegularEvents.Enum;
using Alsanor.DiamondDash.CoreGame.UiElements.Timers;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.EventInfo
{
    public class EventInfoRoot : ModalSceneRoot
    {
        [SerializeField]
        private CountdownTimerNew _countdownTimer;

        [SerializeField]
        private Image _eventInfoImage;

        [SerializeField]
        private TextMeshProUGUI _titleText;

        [SerializeField]
        private TextMeshProUGUI _descriptionText;

        [SerializeField]
        private Button _button;

        [SerializeField]
        private List<EventTypeDataMapping> _eventTypeDataMappings = new List<EventTypeDataMapping>();

        public void Configure(RegularEventModel activeEvent)
        {
            // The lookup runs first, so a missing mapping throws before the timer starts or any UI
            // element is changed.
            var eventTypeDataMapping = GetEventTypeDataMapping(activeEvent.EventType);

            _countdownTimer.StartCounting(activeEvent.TimeLeft);
            _eventInfoImage.sprite = eventTypeDataMapping.Sprite;
            _titleText.text = L.Format(eventTypeDataMapping.TitleLocaKey);
            _descriptionText.text = L.Format(eventTypeDataMapping.DescriptionLocaKey);
            _button.onClick.AddListener(OnButtonPressed);
        }

        private EventTypeDataMapping GetEventTypeDataMapping(RegularEventType eventType)
        {
            EventTypeDataMapping eventTypeDataMapping = null;

            // This is a linear search that keeps the first mapping whose type matches; later
            // entries with the same type are never reached.
            foreach(var mapping in _eventTypeDataMappings)
            {
                if(mapping.EventType == eventType)
                {
                    eventTypeDataMapping = mapping;
                    break;
                }
            }

            if(eventTypeDataMapping == null)
            {
                // Please don't forget to add a data mapping for each new event that is introduced.
                // Each new entry can be created via "Assets/Create/DD/Create event mapping"
                throw new UnityException($"Did not find data mapping for {eventType}!");
            }

            return eventTypeDataMapping;
        }

        private void OnButtonPressed()
        {
            AudioManager.PlayOneShot(AudioManager.AvailableSounds.Click);
            // Interaction is turned off before Dismiss, so further presses on the popup are
            // blocked.
            _canvasGroup.interactable = false;
            Dismiss();
        }
    }
}
