/*
 * Shows the team battle jackpot as a modal popup. ShowJackpotInfoAsyncCommand loads the
 * JackpotInfoRoot scene additively, then fills it through Configure, then shows it. Configure
 * writes the jackpot's current gold and coin amounts and the per-step increments from the injected
 * TeamBattleConfiguration. Configure needs injection to be complete before it runs, because it
 * reads _configuration.
 */
using UnityEngine.SceneManagement;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.JackpotInfo
{
    using System.Collections;
    using Core;
    using Foundation.Commands;
    using Foundation.Injection;
    using Foundation.SceneRoot;
    using TMPro;
    using UnityEngine;

    public class JackpotInfoRoot : ModalSceneRoot
    {
        [SerializeField]
        private TextMeshProUGUI _goldRewardText;

        [SerializeField]
        private TextMeshProUGUI _coinsRewardText;

        [SerializeField]
        private TextMeshProUGUI _goldIncrementText;

        [SerializeField]
        private TextMeshProUGUI _coinsIncrementText;

        [Inject]
        private TeamBattleConfiguration _configuration;

        /// <summary>
        /// Amounts get an "x" prefix and increments get a "+" prefix, so a jackpot of 500 gold with
        /// an increment of 50 shows "x500" and "+50".
        /// </summary>
        public void Configure(TeamBattleJackpot jackpot)
        {
            _goldRewardText.text = "x" + jackpot.Gold;
            _coinsRewardText.text = "x" + jackpot.Coins;
            _goldIncrementText.text = "+" + _configuration.RewardsIncrement.Gold;
            _coinsIncrementText.text = "+" + _configuration.RewardsIncrement.Coins;
        }
    }

    public class ShowJackpotInfoAsyncCommand : BaseAsyncCommand
    {
        public Coroutine ExecuteAsync(TeamBattleJackpot jackpot)
        {
            return StartCoroutine(Run(jackpot));
        }

        private IEnumerator Run(TeamBattleJackpot jackpot)
        {
            LoadModalSceneCommand<JackpotInfoRoot> command = CommandFactory.Get<LoadModalSceneCommand<JackpotInfoRoot>>();
            // Waits for the additive load to finish, so LoadedSceneRoot can be read after this
            // line.
            yield return command.ExecuteAsync(LoadSceneMode.Additive, null);

            JackpotInfoRoot jackpotInfoRoot = command.LoadedSceneRoot;

            // If the scene root was not found, the coroutine ends without configuring the popup or
            // showing it.
            if (jackpotInfoRoot == null)
            {
                yield break;
            }

            // Configure runs before ShowModal, so the popup never appears with empty text fields.
            jackpotInfoRoot.Configure(jackpot);
            yield return command.ShowModal(true);
        }
    }

}
