/*
 * Asset, created from the "DD/Create event mapping" menu, that ties one regular event type to the
 * sprite and the title and description localisation keys that EventInfoRoot displays.
 */
using UnityEngine;
using Alsanor.DiamondDash.RegularEvents.Enum;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.EventInfo
{
    [CreateAssetMenu(menuName = "DD/Create event mapping")]
    public class EventTypeDataMapping : ScriptableObject
    {
        public RegularEventType EventType;

        public Sprite Sprite;

        public string TitleLocaKey;

        public string DescriptionLocaKey;
    }
}
