/*
 * Renders one leaderboard row for a global tournament player. Configure stores the owning root and
 * the player model and sets the avatar. A default profile image is loaded through the root's image
 * cache using the player's Facebook id; any other image comes from the root's AvatarMapping.
 * UpdateView then fills the rank, flag, name, score, reward icon and background. Awake wires the
 * two buttons to the root's profile and rewards popups, so Configure must have set the root before
 * either button is pressed.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.Utils;
using Alsanor.DiamondDash.Foundation.Utils;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    public class GtPlayerCellController : NewBaseCellController
    {
        public Button TutorialButton;

        [Header("Font materials for Position")]
        [SerializeField]
        private Material _userGold;
        [SerializeField]
        private Material _userSilver;
        [SerializeField]
        private Material _userBronze;
        [SerializeField]
        private Material _userBasic;

        [Header("Ranking")]
        [SerializeField]
        private TextMeshProUGUI _rankingTxt;
        [SerializeField]
        private Image _rankingBg;

        [Header("Avatar & Level")]
        [SerializeField]
        private ImageCacheSpriteBehaviour _userImageCache;
        [SerializeField]
        private TextMeshProUGUI _userLvlTxt;

        [Header("Name & Score")]
        [SerializeField]
        private Text _userNameTxt;
        [SerializeField]
        private TextMeshProUGUI _userScoreTxt;

        [Header("Misc")]
        [SerializeField]
        private Button _playerInfoButton;
        [SerializeField]
        private Button _rewardsInfoButton;
        [SerializeField]
        private Image _rewardImg;
        [SerializeField]
        private GlobalTournamentFlags _gtFlags;
        [SerializeField] private Image _playerFlagImg;
        [SerializeField]
        private Sprite[] _rewardSprites;

        public GlobalTournamentPlayerModel PlayerModel { get; private set; }

        /// <summary>
        /// Assigned in Configure. Both button handlers and the name, background and main-player
        /// checks read it.
        /// </summary>
        private GlobalTournamentRoot _gtRoot;

        public void Configure(GlobalTournamentRoot gtRoot, GlobalTournamentPlayerModel playerModel, List<GlobalTournamentSetupCall.BackendResponse.Reward> rewards, int row)
        {
            _gtRoot = gtRoot;
            PlayerModel = playerModel;
            ProfileImage profileImage = playerModel.BackendUserData.ProfileImage;
            if (profileImage == ProfileImage.Default)
            {
                // Without Facebook data, a null id is handed to the image cache.
                string imageCacheId = null;
                if (PlayerModel.FacebookUserData != null)
                {
                    imageCacheId = FacebookManager.GetImageCacheIdForUser(PlayerModel.FacebookUserData.UserId);    
                }
                _userImageCache.Configure(_gtRoot.ImageCacheService, imageCacheId);
            }
            else
            {
                _userImageCache.image.sprite = gtRoot.AvatarMapping.GetEntry(profileImage).Sprite;
            }

            UpdateView(rewards, row);
        }

        protected void Awake()
        {
            _playerInfoButton.onClick.AddListener(OnPlayerInfoPressed);
            _rewardsInfoButton.onClick.AddListener(OnRewardsInfoPressed);
        }

        /// <summary>
        /// The rank comes from the player model, not from the table row passed in.
        /// </summary>
        private void UpdateView(List<GlobalTournamentSetupCall.BackendResponse.Reward> rewards, int row)
        {
            int rank = PlayerModel.Rank;
            UpdateViewRank(rank);
            UpdateViewPlayerData(rank);
            UpdateViewRewards(rank, rewards);
            UpdateViewBackground();
        }

        private void UpdateViewRank(int rank)
        {
            // Ranks 1, 2 and 3 get the gold, silver and bronze font materials; every other rank
            // uses the basic one. For example, rank 7 shows "#7" in the basic material.
            switch (rank)
            {
                case 1:
                    _rankingTxt.fontSharedMaterial = _userGold;
                    break;
                case 2:
                    _rankingTxt.fontSharedMaterial = _userSilver;
                    break;
                case 3:
                    _rankingTxt.fontSharedMaterial = _userBronze;
                    break;
                default:
                    _rankingTxt.fontSharedMaterial = _userBasic;
                    break;
            }
            
            _rankingTxt.text = string.Format("#{0}", rank);
        }

        private void UpdateViewPlayerData(int rank)
        {
            // The flag is matched by country code. When no entry matches, the flag sprite is left
            // as it was.
            int entryIndex = _gtFlags.Entries.FindIndex((GlobalTournamentFlags.Entry flag) => flag.CountryCode == PlayerModel.BackendUserData.Country);
            if(entryIndex != -1)
            {
                _playerFlagImg.sprite = _gtFlags.Entries[entryIndex].FlagSprite;
            }

            if (PlayerModel.FacebookUserData != null)
            {
                // The name is set only when Facebook data exists. The main player sees the
                // localized "you" label instead of a first name.
                _userNameTxt.text = PlayerModel.IsMainPlayer(_gtRoot.FacebookManager) ? L.Format("label_you") : PlayerModel.FacebookUserData.FirstName;
            }
            TextUtils.FormatScore(_userScoreTxt, PlayerModel.BackendUserData.Score);
        }

        private void UpdateViewRewards(int rank, List<GlobalTournamentSetupCall.BackendResponse.Reward> rewards)
        {
            // A null reward list hides the rewards info button. The reward image is always hidden
            // first.
            bool hasRewards = rewards != null;

            _rewardsInfoButton.gameObject.SetActive(hasRewards);
            _rewardImg.gameObject.SetActive(false);
            if (hasRewards)
            {
                // Rank maps to a sprite index: rank 1 uses entry 0. Whenever rewards exist, the
                // rank must be between 1 and the array length, or the indexer throws.
                var rewardSprite = _rewardSprites[rank - 1];
                // The reward image is hidden above and shown again only when a sprite exists for
                // this rank.
                if (rewardSprite != null)
                {
                    _rewardImg.gameObject.SetActive(true);
                    _rewardImg.sprite = rewardSprite;
                }
            }
        }

        private bool HasReward(List<GlobalTournamentSetupCall.BackendResponse.Reward> rewards, GlobalTournamentReward rewardType)
        {
            // True when any reward has the given type; a null list yields false.
            return rewards?.Find(r => r.Type == rewardType) != null;
        }

        private void UpdateViewBackground()
        {
            bool isMainPlayer = IsMainPlayer(PlayerModel.FacebookUserData);
            // The background and rank badge are chosen from the rank and the main-player flag,
            // using the sprite sets on the root.
            TournamentCellSprites.TournamentCellSpriteMapping cellSpriteMapping = BaseCellUtils.GetCellBackgrounds(PlayerModel.Rank, isMainPlayer, _gtRoot.CellSprites);
            
            ConfigureBackgroundSprite(cellSpriteMapping.CellBgImage);
            _rankingBg.sprite = cellSpriteMapping.CellPositionImage;
        }

        private void OnPlayerInfoPressed()
        {
            _gtRoot.ShowPlayerInfo(PlayerModel);
        }

        private void OnRewardsInfoPressed()
        {
            _gtRoot.ShowTournamentRewardsInfo();
        }

        /// <summary>
        /// A player whose Facebook user id is null or empty counts as the main player; otherwise
        /// the Facebook manager decides.
        /// </summary>
        private bool IsMainPlayer(FacebookUserData facebookUserData) 
        {
            return string.IsNullOrEmpty(facebookUserData.UserId) || _gtRoot.FacebookManager.IsMainPlayer(PlayerModel.FacebookUserData);
        }
    }
}
