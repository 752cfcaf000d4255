/*
 * Renders one row of the rewards info modal: a rank badge, a reward symbol and a set of reward
 * entries. Configure hides the row when its reward list is null or empty. Otherwise it sets the
 * symbol, fills the entries, and picks the background and rank text. Backgrounds come from the
 * owning GTRewardsInfoRoot's CellSprites and are always chosen as for a player other than the main
 * player.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    public class RewardsRowContainerController : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned, because UpdatePositionView reads CellSprites through it.
        /// </summary>
        [SerializeField]
        private GTRewardsInfoRoot _gtInfoRoot;
        
        [SerializeField]
        private Image _rewardSymbolImage;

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
        [SerializeField]
        private Image _rowBg;

        [SerializeField]
        private List<RewardEntryComponent> _rewardComps = new List<RewardEntryComponent>();

        public void Configure(Sprite rewardSymbol, List<GlobalTournamentSetupCall.BackendResponse.Reward> rewards, int rank)
        {
            // A null list and an empty list are handled the same way: the row is hidden and left
            // unconfigured.
            if (rewards == null || rewards.Count == 0)
            {
                //Skip empty rewards
                gameObject.SetActive(false);
                return;
            }
            _rewardSymbolImage.sprite = rewardSymbol;
            UpdateRewardCells(rewards);
            UpdatePositionView(rank);
        }

        private void UpdateRewardCells(List<GlobalTournamentSetupCall.BackendResponse.Reward> rewards)
        {
            // Each reward fills one entry in order. Entries beyond the list are hidden, and
            // rewards beyond the entry count are not shown. For example, 4 entries and 2 rewards
            // hide entries 2 and 3.
            for (int i = 0; i < _rewardComps.Count; i++)
            {
                if (i < rewards.Count)
                {
                    _rewardComps[i].Configure(rewards[i]);	
                }
                else
                {
                    _rewardComps[i].gameObject.SetActive(false);
                }
            }
        }
	
        private void UpdatePositionView(int rank)
        {
            // Reward rows never use the main player's highlight.
            const bool isMainPlayer = false;
            TournamentCellSprites.TournamentCellSpriteMapping cellSpriteMapping = BaseCellUtils.GetCellBackgrounds(rank, isMainPlayer, _gtInfoRoot.CellSprites);
            _rowBg.sprite = cellSpriteMapping.CellBgImage;
            _rankingBg.sprite = cellSpriteMapping.CellPositionImage;
            UpdateViewRank(rank);
        }

        private void UpdateViewRank(int rank)
        {
            // Uses the same rank-to-material rule as the leaderboard cells: ranks 1 to 3 get gold,
            // silver and bronze, and all others get basic.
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
    }
}
