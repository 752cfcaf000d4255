/*
 * Fills a modal that lists a league's badge, its name and one reward row per finishing rank.
 * Configure wires the OK button to close the modal and looks up the league's badge and name. It
 * then hands each row container the reward list and symbol sprite for its index, plus the rank,
 * which is the index plus one. Row containers read CellSprites back from this root to choose their
 * backgrounds.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.Utils;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    public class GTRewardsInfoRoot : ModalSceneRoot
    {
        [SerializeField]
        private GlobalTournamentLeagueDataMappings _globalTournamentLeagueDataMappings;

        [SerializeField]
        private Button _okButton;

        [SerializeField]
        private Image _leagueBadgeImage;

        [SerializeField]
        private TextMeshProUGUI _leagueTitleText;

        /// <summary>
        /// Parallel to the row containers: entry 0 is the symbol for rank 1, entry 1 for rank 2,
        /// and so on.
        /// </summary>
        [SerializeField]
        private Sprite[] _rewardSprites;
        
        /// <summary>
        /// Public because each RewardsRowContainerController reads it through its serialized
        /// reference to this root.
        /// </summary>
        [Header("Sprite Mappings for Cells")]
        [SerializeField]
        public TournamentCellSprites CellSprites;

        [SerializeField]
        private List<RewardsRowContainerController> _rewardRowContainers = new List<RewardsRowContainerController>();

        public void Configure(GlobalTournamentLeague? league, List<List<GlobalTournamentSetupCall.BackendResponse.Reward>> rewards)
        {
            if (_okButton != null)
            {
                _okButton.onClick.AddListener(OnCloseButtonPressed);
            }

            GlobalTournamentLeagueDataMappings.LeagueDataMapping leagueMapping = _globalTournamentLeagueDataMappings.GetLeagueDataMapping(league);
            _leagueBadgeImage.sprite = leagueMapping.BadgeImage;            
            _leagueTitleText.text = leagueMapping.GetLeagueName();

            // Short inputs fall back to null instead of throwing. For example, with 4 containers
            // and 2 reward lists, rows 3 and 4 receive null rewards and hide themselves.
            for (int i = 0; i < _rewardRowContainers.Count; i++)
            {
                var rewardSet = i < rewards.Count ? rewards[i] : null;
                var rewardSprite = i < _rewardSprites.Length ? _rewardSprites[i] : null;
                _rewardRowContainers[i].Configure(rewardSprite, rewardSet, i+1);
            }
        }
    }
}
