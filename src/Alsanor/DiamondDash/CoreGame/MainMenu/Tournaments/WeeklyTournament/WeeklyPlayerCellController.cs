/*
 * Draws one weekly tournament row: rank text, a reward badge for the top three, background
 * sprites, level, week highscore, name and avatar. Configure must run first, because
 * SetWeeklyTournamentPlayerModel hands the root's image cache service to the avatar loader. It
 * then stores the model and redraws everything through OnDataChanged. Tapping the cell opens the
 * profile info view for the stored model, along with the avatar sprite currently shown.
 */
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.Utils;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.ProfileInfo;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;
using UnityEngine;
using UnityEngine.UI;
using TextMeshPro = TMPro.TextMeshPro;
using TMPro;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament {
    public class WeeklyPlayerCellController : WeeklyBaseCellController {
        [Inject] private CommandFactory _commandFactory;

        [Header("Font materials for Position")] [SerializeField]
        private Material _userGold;

        [SerializeField] private Material _userSilver;
        [SerializeField] private Material _userBronze;
        [SerializeField] private Material _userBasic;

        [Header("Ranking")] [SerializeField] private Image _rankingReward;
        [SerializeField] private Image _rankingBg;
        [SerializeField] private TextMeshProUGUI _rankingTxt;

        [Header("Avatar & Level")]
        [SerializeField] private ImageCacheSpriteBehaviour _userImageCache;
        [SerializeField] private TextMeshProUGUI _userLvlTxt;

        [Header("Name & Score")]
        [SerializeField] private Text _userNameTxt;
        [SerializeField] private TextMeshProUGUI _userScoreTxt;

        [Header("Misc")] [SerializeField] private Button _cellInteractionButton;
        [SerializeField] private TextMeshProUGUI _debugFacebookIdText;

        private WeeklyTournamentPlayerModel _playerModel;
        private WaitForSeconds _cachedWait;

        public void SetWeeklyTournamentPlayerModel(WeeklyTournamentPlayerModel weeklyTournamentPlayerModel) {
            // The avatar id stays null when the model has no Facebook data, and null is passed to
            // the image cache as is.
            string imageCacheUserId = null;
            if (weeklyTournamentPlayerModel.FacebookUserData != null) {
                imageCacheUserId =
                    FacebookManager.GetImageCacheIdForUser(weeklyTournamentPlayerModel.FacebookUserData.UserId);
            }

            _userImageCache.Configure(WeeklyTournamentRoot.ImageCacheService, imageCacheUserId);
            SetUserAndUpdateView(weeklyTournamentPlayerModel);
        }

        /// <summary>
        /// The click listener is added once per cell instance, not on each reuse. OnCellInteraction
        /// reads whatever model the cell currently holds.
        /// </summary>
        protected void Awake() {
            _cellInteractionButton.onClick.AddListener(OnCellInteraction);
        }

        private void SetUserAndUpdateView(WeeklyTournamentPlayerModel playerModel) {
            _playerModel = playerModel;
            OnDataChanged();
        }

        /// <summary>
        /// A player counts as the main one when Facebook data is present and either its user id is
        /// empty (as in the logged-out placeholder row) or the Facebook manager reports the stored
        /// model as the main player.
        /// </summary>
        private bool IsMainPlayer(FacebookUserData facebookUserData) {
            return facebookUserData != null &&
                   (string.IsNullOrEmpty(facebookUserData.UserId) ||
                    WeeklyTournamentRoot.FacebookManager.IsMainPlayer(_playerModel.FacebookUserData));
        }

        /// <summary>
        /// Nothing is drawn until a model is set. Level and score change only when backend data
        /// exists, and the name only when Facebook data exists. Fields whose source is null keep
        /// their previous values.
        /// </summary>
        private void OnDataChanged() {
            if (_playerModel == null) {
                return;
            }

            UpdateViewBackground();
            UpdateViewRank(_playerModel.Rank);
            UpdateViewRewards(_playerModel.Rank);
            if (_playerModel.BackendPlayerData != null) {
                _userLvlTxt.text = _playerModel.BackendPlayerData.Level.ToString();
                TextUtils.FormatScore(_userScoreTxt, _playerModel.BackendPlayerData.WeekHighscore);
            }

            if (_playerModel.FacebookUserData != null) {
                _userNameTxt.text = _playerModel.FacebookUserData.Name;
            }

            // The debug id label is cleared on every refresh.
            _debugFacebookIdText.text = string.Empty;
        }

        private void OnCellInteraction() {
            ShowWTProfileInfoAsyncCommand showProfileCommand =
                WeeklyTournamentRoot._commandFactory.Get<ShowWTProfileInfoAsyncCommand>();
            showProfileCommand.ExecuteAsync(_playerModel, _userImageCache.image.sprite);
        }

        /// <summary>
        /// BaseCellUtils picks both the row background and the rank-badge background from the
        /// root's sprite set. The choice depends on the rank and on whether this is the main
        /// player.
        /// </summary>
        private void UpdateViewBackground() {
            TournamentCellSprites.TournamentCellSpriteMapping cellSprites =
                BaseCellUtils.GetCellBackgrounds(_playerModel.Rank, IsMainPlayer(_playerModel.FacebookUserData),
                    WeeklyTournamentRoot.CellSprites);
            ConfigureBackgroundSprite(cellSprites.CellBgImage);
            _rankingBg.sprite = cellSprites.CellPositionImage;
        }

        private void UpdateViewRewards(int rank) {
            // Ranks up to 3 show the badge. For example, rank 2 shows RankingPlace2, and rank 4
            // hides the badge object.
            bool shouldDisplayReward = _playerModel.Rank <= 3;
            _rankingReward.gameObject.SetActive(shouldDisplayReward);

            if (shouldDisplayReward) {
                switch (rank) {
                    case 1:
                        _rankingReward.sprite = SpriteDatabase.Instance.RankingPlace1;
                        break;
                    case 2:
                        _rankingReward.sprite = SpriteDatabase.Instance.RankingPlace2;
                        break;
                    case 3:
                        _rankingReward.sprite = SpriteDatabase.Instance.RankingPlace3;
                        break;
                }
            }
        }

        /// <summary>
        /// Ranks 1, 2 and 3 get the gold, silver and bronze font materials; any other rank gets the
        /// basic one. The material is set through fontSharedMaterial.
        /// </summary>
        private void UpdateViewRank(int rank) {
            switch (rank) {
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

            // For example, rank 7 is shown as "#7".
            _rankingTxt.text = string.Format("#{0}", rank);
        }
    }
}
