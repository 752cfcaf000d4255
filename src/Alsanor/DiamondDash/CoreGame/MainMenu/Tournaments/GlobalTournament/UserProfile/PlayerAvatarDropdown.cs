/*
 * Fills a UI Dropdown with the avatar choices from a mapping asset and translates between dropdown
 * indices and ProfileImage values. GtUserProfileRoot calls Configure, then reads the choice with
 * GetSelectedAvatar or sets it with SelectAvatar. For players with Facebook data, the Default
 * entry's sprite is swapped for their cached Facebook picture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.UserProfile
{
    [RequireComponent(typeof(Dropdown))]
    public class PlayerAvatarDropdown : MonoBehaviour
    {
        private GtUserProfileRoot _root;

        private GlobalTournamentPlayerModel _playerModel;

        [SerializeField] private GlobalTournamentAvatarMapping _globalTournamentAvatarMapping;
        private Dropdown _dropdown;

        private List<GlobalTournamentAvatarMapping.Entry> _entriesForOptions;

        /// <summary>
        /// Holds the backend value captured in Configure. Later selections do not change it, so the
        /// current choice comes from GetSelectedAvatar.
        /// </summary>
        public ProfileImage ProfileImage { get; private set; }

        /// <summary>
        /// The component is fetched here rather than in Awake, so Configure must run before any
        /// other method. The options are then built and the dropdown is moved to the entry matching
        /// the stored avatar.
        /// </summary>
        public void Configure(GtUserProfileRoot root, GlobalTournamentPlayerModel playerModel)
        {
            _dropdown = GetComponent<Dropdown>();
            
            _root = root;
            _playerModel = playerModel;
            ProfileImage = playerModel.BackendUserData.ProfileImage;
            
            SetAvatarImages();

            var index = _entriesForOptions.FindIndex(e => e.ProfileImage == ProfileImage);
            _dropdown.value = index;
        }

        /// <summary>
        /// Maps the dropdown index back through the same entry list that built the options, so
        /// index i always means _entriesForOptions[i].
        /// </summary>
        public ProfileImage GetSelectedAvatar()
        {
            return _entriesForOptions[_dropdown.value].ProfileImage;
        }
        
        /// <summary>
        /// An avatar with no matching entry leaves the current selection unchanged.
        /// </summary>
        public void SelectAvatar(ProfileImage profileImage)
        {
            var index = _entriesForOptions.FindIndex(e => e.ProfileImage == profileImage);
            if (index >= 0)
            {
                _dropdown.value = index;
            }
        }

        private void SetAvatarImages()
        {
            // The option order follows the mapping's Entries order, which defines every dropdown
            // index.
            _entriesForOptions = _globalTournamentAvatarMapping.Entries;

            if (_playerModel.FacebookUserData != null)
            {
                GlobalTournamentAvatarMapping.Entry defaultEntry =
                    _globalTournamentAvatarMapping.GetEntry(ProfileImage.Default);

                string facebookImageId =
                    FacebookManager.GetImageCacheIdForUser(_playerModel.FacebookUserData.UserId);
                // This assigns to the Default entry taken from the mapping, so the Default option
                // shows the player's Facebook picture.
                defaultEntry.Sprite = _root.ImageCacheService.GetSprite(facebookImageId);
            }

            List<Dropdown.OptionData> optionData = new List<Dropdown.OptionData>(_entriesForOptions.Count);
            for (int i = 0; i < _entriesForOptions.Count; i++)
            {
                GlobalTournamentAvatarMapping.Entry entry = _entriesForOptions[i];
                Sprite image = entry.Sprite;
                // Options carry only an image, with empty text.
                Dropdown.OptionData data = new Dropdown.OptionData(String.Empty, image);
                optionData.Add(data);
            }

            // Clearing first keeps a repeated Configure from appending a second set of options.
            _dropdown.ClearOptions();
            _dropdown.AddOptions(optionData);
        }
    }
}
