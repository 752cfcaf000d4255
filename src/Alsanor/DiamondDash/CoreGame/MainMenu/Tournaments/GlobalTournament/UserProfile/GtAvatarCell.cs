/*
 * An avatar cell in a tournament user profile. Configure stores the root and the chosen
 * ProfileImage, then wires the button so that presses report this cell back to the root. For the
 * Default image it shows a cached picture keyed by the player's Facebook user. For any other value
 * it shows the sprite mapped to that value.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.UserProfile
{
    /// <summary>
    /// Guarantees that a Button exists, so GetButton's GetComponent call finds one.
    /// </summary>
    [RequireComponent(typeof(Image), typeof(Button))]
    public class GtAvatarCell : MonoBehaviour
    {
        [SerializeField]
        private Image _image;

        [SerializeField]
        private ImageCacheSpriteBehaviour imageCacheSprite;

        [SerializeField]
        private GlobalTournamentAvatarMapping _globalTournamentAvatarMapping;

        private GtUserProfileRoot _root;
        private Button _button;
        public ProfileImage ProfileImage { get; private set; }

        /// <summary>
        /// Looks up the Button lazily and caches it, so later calls skip GetComponent.
        /// </summary>
        public Button GetButton()
        {
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }

            return _button;
        }

        public void Configure(GtUserProfileRoot root, GlobalTournamentPlayerModel playerModel, ProfileImage cellProfileImage)
        {
            _root = root;
            ProfileImage = cellProfileImage;
            // Each Configure call adds another listener rather than replacing the old one, so
            // configuring a cell twice makes one press notify the root twice.
            GetButton().onClick.AddListener(OnAvatarPressed);

            // When the player has no Facebook data, imageCacheId stays null and is passed on as
            // null.
            if (cellProfileImage == ProfileImage.Default)
            {
                string imageCacheId = null;
                if (playerModel.FacebookUserData != null)
                {
                    imageCacheId = FacebookManager.GetImageCacheIdForUser(playerModel.FacebookUserData.UserId);
                }
                
                imageCacheSprite.Configure(root.ImageCacheService, imageCacheId);
            }
            else
            {
                _image.sprite = _globalTournamentAvatarMapping.GetEntry(cellProfileImage).Sprite;
            }
        }

        /// <summary>
        /// Passes this cell so the root can read which ProfileImage was pressed.
        /// </summary>
        private void OnAvatarPressed()
        {
            _root.OnAvatarPressed(this);
        }
    }
}
