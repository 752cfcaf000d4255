/*
 * Loads the team battle unlocked scene additively as a modal, configures its root, and waits for
 * the show step to finish. It then tells the model that the unlocked screen has been shown.
 */
using System.Collections;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Unlocked
{
    public class ShowTbUnlockedAsyncCommand : AsyncCommand
    {
        [Inject]
        private TeamBattleModel _tbModel;

        public override IEnumerator Run()
        {
            LoadModalSceneCommand<TbUnlockedRoot> command = CommandFactory.Get<LoadModalSceneCommand<TbUnlockedRoot>>();
            yield return command.ExecuteAsync(LoadSceneMode.Additive, null);

            TbUnlockedRoot unlockedRoot = command.LoadedSceneRoot;

            unlockedRoot.Configure();

            yield return command.ShowModal(true);
            // Runs only after the ShowModal enumerator completes.
            _tbModel.OnUnlockedShown();
        }
    }
}
