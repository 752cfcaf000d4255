/*
 * ScriptableObject asset that lists which sprite each popup type shows.
 */
using System;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using UnityEngine;

namespace Alsanor.DiamondDash.Services.PopupMappings
{
    [CreateAssetMenu(menuName = "DD/Create Popup Sprites Mappings")]
    public class PopupSprites : ScriptableObject
    {
        public List <PopupSpriteMapping> PopupSpriteMappings;

        [Serializable]
        public class PopupSpriteMapping
        {
            public PopupType PopupType;
            public Sprite    PopupImage;
        }

        public PopupSpriteMapping GetPopupSpriteMapping(PopupType popupType)
        {
            // Linear search that returns the first entry with this type, or null when no entry
            // matches.
            return PopupSpriteMappings.Find(mapping => mapping.PopupType == popupType);
        }
    }
}
