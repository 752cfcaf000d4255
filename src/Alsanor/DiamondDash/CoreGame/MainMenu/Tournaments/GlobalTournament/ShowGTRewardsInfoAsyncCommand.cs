/*
 * Loads the rewards-info modal scene additively, hands it the league and reward tiers, then shows
 * it. If the scene yields no root, the coroutine stops before configuring or showing anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    public class ShowGTRewardsInfoAsyncCommand : BaseAsyncCommand
    {
        public ShowGTRewardsInfoAsyncCommand()
        {
        }

        public Coroutine ExecuteAsync(GlobalTournamentLeague? league, List<List<GlobalTournamentSetupCall.BackendResponse.Reward>> rewards)
        {
            // The returned Coroutine can be yielded by callers so they wait until the load,
            // configure and show steps have run.
            return StartCoroutine(Run(league, rewards));
        }

        private IEnumerator Run(GlobalTournamentLeague? league, List<List<GlobalTournamentSetupCall.BackendResponse.Reward>> rewards)
        {
            LoadModalSceneCommand<GTRewardsInfoRoot> getGTRewardsInfoCommand = CommandFactory.Get<LoadModalSceneCommand<GTRewardsInfoRoot>>();

            yield return getGTRewardsInfoCommand.ExecuteAsync(LoadSceneMode.Additive);

            GTRewardsInfoRoot gTRewardsInfoRoot = getGTRewardsInfoCommand.LoadedSceneRoot;
            if (gTRewardsInfoRoot == null)
            {
                yield break;
            }

            // Configure runs before ShowModal so the modal already holds its content when it
            // appears.
            gTRewardsInfoRoot.Configure(league, rewards);
            yield return getGTRewardsInfoCommand.ShowModal(true);
        }
    }
}
