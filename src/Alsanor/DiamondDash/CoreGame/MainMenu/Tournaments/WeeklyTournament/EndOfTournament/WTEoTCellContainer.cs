/*
 * Fills one end-of-tournament cell from a PlayerCellEntry. It sets the rank badge, font material
 * and ranking text, the background and position sprites chosen by cell type, the level, the name,
 * the formatted score and an optional cached Facebook avatar. Containers flagged empty ignore the
 * entry and keep their prefab content.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Utils;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;
using PlayerCellEntry = Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.EndOfTournament.WTEndOfTournamentRoot.PlayerCellEntry;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.EndOfTournament
{
    public class WTEoTCellContainer : MonoBehaviour
    {
        /// <summary>
        /// Set on placeholder prefabs so that Configure returns before touching any of the fields
        /// below.
        /// </summary>
        [SerializeField]
        private bool _empty;

        [Header("Sprite Mappings for Cells"), SerializeField]
        private TournamentCellSprites _cellSprites;

        [Header("Font materials for Position"), SerializeField]
        private Material _userGold;

        [SerializeField]
        private Material _userSilver;

        [SerializeField]
        private Material _userBronze;

        [SerializeField]
        private Material _userBasic;

        [Header("Misc"), SerializeField]
        private Image _background;

        [SerializeField]
        private Image _rankingReward;

        [SerializeField]
        private Image _rankingBg;

        [SerializeField]
        private TextMeshProUGUI _rankingTxt;

        [SerializeField]
        private ImageCacheSpriteBehaviour _playerAvatarCached;

        [SerializeField]
        private TextMeshProUGUI _playerLevel;

        [SerializeField]
        private Text _playerName;

        [SerializeField]
        private TextMeshProUGUI _playerScore;

        public void Configure(PlayerCellEntry cellEntry, IImageCacheService imageCacheService)
        {
            if (_empty)
            {
                return;
            }

            // Ranks 1 to 3 show a medal sprite with gold, silver or bronze text. Any other rank
            // hides the medal and uses the basic material; for example, rank 4 is rendered as #4.
            bool isInTop3 = cellEntry.Rank <= 3;
            _rankingReward.gameObject.SetActive(isInTop3);
            switch (cellEntry.Rank)
            {
                case 1:
                    _rankingReward.sprite = SpriteDatabase.Instance.RankingPlace1;
                    _rankingTxt.fontSharedMaterial = _userGold;
                    break;
                case 2:
                    _rankingReward.sprite = SpriteDatabase.Instance.RankingPlace2;
                    _rankingTxt.fontSharedMaterial = _userSilver;
                    break;
                case 3:
                    _rankingReward.sprite = SpriteDatabase.Instance.RankingPlace3;
                    _rankingTxt.fontSharedMaterial = _userBronze;
                    break;
                default:
                    _rankingTxt.fontSharedMaterial = _userBasic;
                    break;
            }

            _rankingTxt.text = $"#{cellEntry.Rank}";
            var cellType = cellEntry.IsMainPlayer ? TournamentCellType.MainPlayer : TournamentCellType.Player;

            // Top-3 cells switch to the enum value that lies Rank steps after Player or MainPlayer
            // in the order Enum.GetValues returns, which is ascending by underlying value. For
            // rank 2 that is the value two positions later. The enum must keep its values in that
            // layout, or the index lands on the wrong type or out of range.
            if (isInTop3)
            {
                int cellSpriteIndex = Array.IndexOf(Enum.GetValues(cellType.GetType()), cellType) + cellEntry.Rank;
                cellType = (TournamentCellType) Enum.GetValues(cellType.GetType()).GetValue(cellSpriteIndex);
            }
            _background.sprite = _cellSprites.GetCellSpriteMapping(cellType).CellBgImage;
            _rankingBg.sprite = _cellSprites.GetCellSpriteMapping(cellType).CellPositionImage;
            _playerLevel.text = cellEntry.Level.ToString();

            _playerName.text = cellEntry.FacebookName;
            _playerScore.FormatScore(cellEntry.WeekHighscore);

            // The avatar component is optional; when present, it shows the image cached for the
            // entry's Facebook id.
            if (_playerAvatarCached != null)
                _playerAvatarCached.Configure(imageCacheService, FacebookManager.GetImageCacheIdForUser(cellEntry.FacebookId));
        }
    }
}
