/*
 * Fills the end-of-tournament modal from a result, the league the player moves to, the previous
 * results and a reward list, and refreshes view models when dismissed. Configure sends the
 * tracking call, wires the confirm button to close, and takes the league name and image from the
 * league mapping asset. The result then picks the title texts and which areas show. Promotion
 * fills the reward slots and hides the extra text. Relegation and staying put show the extra text
 * and hide the rewards area.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Localization;
using Alsanor.DiamondDash.TrackingCalls;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.EndOfTournament
{
    public class GTEndOfTournamentRoot : ModalSceneRoot
    {
        [SerializeField]
        private Button _confirmBtn;
        [SerializeField]
        private Image _ligaAwardImg;
        [SerializeField]
        private TextMeshProUGUI _title;
        [SerializeField]
        private TextMeshProUGUI _resultHeaderTxt;
        [SerializeField]
        private TextMeshProUGUI _ligaResultTxt;
        [SerializeField]
        private TextMeshProUGUI _ligaTitleTxt;
        [SerializeField]
        private GameObject _rewardsArea;
        [SerializeField]
        private TextMeshProUGUI _additionalText;

        [SerializeField]
        private GlobalTournamentLeagueDataMappings _gtLeagueDataMapping;

        /// <summary>
        /// Reward slots laid out in the scene; Configure fills them by index from the reward list.
        /// </summary>
        [SerializeField]
        private List<RewardEntryComponent> _rewardComps;

        [Inject]
        private ViewModelController _viewModelC;

        public void Configure(GlobalTournamentModel.Result action, GlobalTournamentLeague toLeague, 
            GlobalTournamentResults results, List<GlobalTournamentSetupCall.BackendResponse.Reward> rewards)
        {
            TrackingCalls.TrackingCalls.TrackGtEot(rewards);

            _confirmBtn.onClick.AddListener(OnCloseButtonPressed);

            var leagueDataMapping = _gtLeagueDataMapping.GetLeagueDataMapping(toLeague);

            // The placement header is only set when a ranking exists; otherwise it keeps the text
            // authored in the scene.
            if (results.PreviousRanking != null)
            {
                _resultHeaderTxt.text = L.Format("gt_you_finished_xth", results.PreviousRanking.Value);
            }

            _ligaTitleTxt.text = leagueDataMapping.GetLeagueName();
            _ligaAwardImg.sprite = leagueDataMapping.LeagueImage;

            switch (action)
            {
                case GlobalTournamentModel.Result.Promoted:
                    _title.text = L.Format("gt_congratulations");
                    _ligaResultTxt.text = L.Format("gt_welcome_to");

                    // Slots beyond the reward count are hidden, e.g. 2 rewards and 3 slots
                    // configures slots 0 and 1 and hides slot 2.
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

                    _additionalText.gameObject.SetActive(false);
                    break;
                case GlobalTournamentModel.Result.Relegated:
                    _title.text = L.Format("gt_relegated");
                    _ligaResultTxt.text = L.Format("gt_relegated_to");
                    _additionalText.text = L.Format("gt_dont_worry");
                    _additionalText.gameObject.SetActive(true);
                    // The rewards area is hidden in this case, so the reward list is not read
                    // here.
                    _rewardsArea.gameObject.SetActive(false);
                    break;
                case GlobalTournamentModel.Result.Remain:
                    _title.text = L.Format("gt_well_done_1");
                    _ligaResultTxt.text = L.Format("gt_remain");
                    _additionalText.text = L.Format("gt_well_done_2");
                    _additionalText.gameObject.SetActive(true);
                    _rewardsArea.gameObject.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Refreshes all view models, passing false, before the base class dismisses the modal.
        /// </summary>
        public override void Dismiss()
        {
            _viewModelC.UpdateAll(false);
            base.Dismiss();
        }
    }
}
