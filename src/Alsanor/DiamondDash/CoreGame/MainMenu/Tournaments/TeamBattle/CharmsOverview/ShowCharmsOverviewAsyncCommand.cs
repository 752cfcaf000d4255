/*
 * Opens the charm overview modal. Run loads the CharmsOverviewRoot scene, stops if no root was
 * loaded, passes the configuration to the root's Configure and then shows the modal. ExecuteAsync
 * wraps Run in a coroutine the caller can yield on.
 */
using System.Collections;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.CharmsOverview {
    public class ShowCharmsOverviewAsyncCommand : BaseAsyncCommand {
        
        public Coroutine ExecuteAsync(CharmsOverviewRoot.Configuration configuration) {
            return StartCoroutine(Run(configuration));
        }
        
        private IEnumerator Run(CharmsOverviewRoot.Configuration configuration) {
            var command = CommandFactory.Get<LoadModalSceneCommand<CharmsOverviewRoot>>();
            yield return command.ExecuteAsync();
            
            var charmsOverviewRoot = command.LoadedSceneRoot;
            if (charmsOverviewRoot == null) yield break;

            charmsOverviewRoot.Configure(configuration);
            
            yield return command.ShowModal();
        }
    }
}
