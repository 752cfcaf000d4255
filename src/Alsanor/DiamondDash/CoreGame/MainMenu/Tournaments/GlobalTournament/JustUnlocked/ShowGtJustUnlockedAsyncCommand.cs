/*
 * Shows the global tournament's just-unlocked modal. It loads the modal's scene additively, waits
 * until ShowModal completes and then tells the model the notice was shown. GtJustUnlockedRoot is
 * an empty modal root used as the scene type.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament.JustUnlocked {

    public class GtJustUnlockedRoot : ModalSceneRoot
    {}
    public class ShowGtJustUnlockedAsyncCommand : AsyncCommand
    {
        [Inject]
        private GlobalTournamentModel _gtModel;

        public override IEnumerator Run()
        {
            LoadModalSceneCommand<GtJustUnlockedRoot> command = CommandFactory.Get<LoadModalSceneCommand<GtJustUnlockedRoot>>();
            yield return command.ExecuteAsync(LoadSceneMode.Additive, null);
            
            yield return command.ShowModal(true);
            // Recorded only after the modal's coroutine ends.
            _gtModel.OnJustUnlockedShown();
        }
    }
}
