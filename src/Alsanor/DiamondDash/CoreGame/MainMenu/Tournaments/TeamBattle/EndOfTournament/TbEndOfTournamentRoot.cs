/*
 * Modal end-of-tournament screen that shows the winning team banner, both team scores and the won
 * or lost layout. The jackpot totals and the player's reward appear only on a win. Configure must
 * be called after the scene loads and before it is shown. On dismissal the coin and gold displays
 * are refreshed so they reflect any reward already granted.
 */
using TMPro;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.GameResources;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.EndOfTournament
{
    public class TbEndOfTournamentRoot : ModalSceneRoot
    {
        private enum ScreenState
        {
            Lost,
            Won
        }

        [SerializeField] private GameObject _stateLost;
        [SerializeField] private GameObject _stateWon;

        [Header("Header")]
        [SerializeField] private TextMeshProUGUI _headerText;
        [SerializeField] private TextMeshProUGUI _wonText;

        [Header("FX")]
        [SerializeField] private GameObject[] _wonEffects;

        [Header("Header Banner")]
        [SerializeField] private TeamBattleTeamSelectionAnimationController _selectTeamController;

        [Header("Team Scores")]
        [SerializeField] private TextMeshProUGUI _blueTeamScoreText;
        [SerializeField] private TextMeshProUGUI _redTeamScoreText;

        [Header("Jackpot Info")]
        [SerializeField] private TextMeshProUGUI _jackpotGoldText;
        [SerializeField] private TextMeshProUGUI _jackpotCoinsText;
        [SerializeField] private TextMeshProUGUI _goldRewardText;
        [SerializeField] private TextMeshProUGUI _coinsRewardText;

        [Header("Cheat Values")]
        [SerializeField] private bool _cheat;
        [SerializeField] private bool _cheatMainPlayerWon;
        [SerializeField] private bool _redTeamWon;

        [Inject]
        private ViewModelController _viewModelC;

        /// <summary>
        /// Write-only: switches the won or lost objects, the won text and every win effect
        /// together.
        /// </summary>
        private ScreenState _state
        {
            set
            {
                _stateLost.SetActive(value == ScreenState.Lost);
                _stateWon.SetActive(value == ScreenState.Won);

                _wonText.gameObject.SetActive(value == ScreenState.Won);
                foreach (GameObject wonEffect in _wonEffects)
                {
                    wonEffect.SetActive(value == ScreenState.Won);
                }
            }
        }

        /// <summary>
        /// The jackpot texts are only filled on a win, because the user jackpot is only meaningful
        /// then.
        /// </summary>
        public void Configure(TeamBattleTournamentResults results)
        {
            UpdateHeaderBanner(results);
            UpdateTeamScores(results);

            if (results.HasMainPlayerWon)
            {
                _state = ScreenState.Won;
                _headerText.text = L.Format("tb_eot_header_won");
                UpdateJackpotInfo(results);
            }
            else
            {
                _state = ScreenState.Lost;
                _headerText.text = L.Format("tb_eot_header_loser");
            }
        }

        private void UpdateHeaderBanner(TeamBattleTournamentResults results)
        {
            // The banner always shows the winning team, not the player's team.
            _selectTeamController.SetupTeamSelection(results.WinningTeamColor, true);
        }

        private void UpdateTeamScores(TeamBattleTournamentResults results)
        {
            _blueTeamScoreText.text = L.FormatNumber(results.TeamScores[TeamBattleTeam.Color.Blue]);
            _redTeamScoreText.text = L.FormatNumber(results.TeamScores[TeamBattleTeam.Color.Red]);
        }

        private void UpdateJackpotInfo(TeamBattleTournamentResults results)
        {
            _jackpotGoldText.text = "x" + L.FormatNumber(results.TotalJackpot.Gold);
            _jackpotCoinsText.text = "x" + L.FormatNumber(results.TotalJackpot.Coins);
            _goldRewardText.text = "x" + L.FormatNumber(results.UserJackpot.Gold);
            _coinsRewardText.text = "x" + L.FormatNumber(results.UserJackpot.Coins);
        }

        /// <summary>
        /// Refreshes the coin and gold views before closing so a reward granted during the reset
        /// shows up in the menu.
        /// </summary>
        public override void Dismiss()
        {
            _viewModelC.Update(ResourceType.Coins);
            _viewModelC.Update(ResourceType.Gold);
            base.Dismiss();
        }
    }
}
