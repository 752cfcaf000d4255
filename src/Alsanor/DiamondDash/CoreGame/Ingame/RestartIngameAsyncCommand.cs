/*
 * Restarts a game with a given configuration. It first records mission progress for a full set of
 * boosts, then removes boosts the player has run out of, and finally hands the changed
 * configuration to LoadIngameAsyncCommand.Run.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame
{
    using System.Collections;
    using Models;
    using UnityEngine;
    using Alsanor.DiamondDash.Foundation.Commands;
    using Alsanor.DiamondDash.Foundation.Injection;
    using Alsanor.DiamondDash.MainPlayer;
    using Alsanor.DiamondDash.Missions;

    public class RestartIngameAsyncCommand : BaseAsyncCommand
    {
        [Inject] private IMainPlayer _mainPlayer;

        [Inject] private IMissionsManager _missionsManager;

        public Coroutine ExecuteAsync(GameConfigurationModel gameConfigurationModel)
        {
            return StartCoroutine(Run(gameConfigurationModel));
        }

        public IEnumerator Run(GameConfigurationModel gameConfigurationModel)
        {
            // Progress is tracked before removal, so boosts counted toward the mission here may be
            // dropped just after.
            ApplyMissionProgress(gameConfigurationModel);
            RemoveDepletedBoosts(gameConfigurationModel);

            // Run contains no yield, so the two steps above run as soon as Run is called, and the
            // enumerator returned is LoadIngameAsyncCommand's own.
            return CommandFactory.Get<LoadIngameAsyncCommand>().Run(gameConfigurationModel);
        }

        private void RemoveDepletedBoosts(GameConfigurationModel gameConfigurationModel)
        {
            for (var i = 0; i < gameConfigurationModel.EnabledBoosts.Count; i++)
            {
                var boostType = gameConfigurationModel.EnabledBoosts[i];
                if (_mainPlayer.GetBoost(boostType.Base).Amount == 0)
                {
                    Debug.Log("Removing depleted boost: " + boostType);
                    // Stepping i back after RemoveAt stops the next boost from being skipped:
                    // removing index 1 of [a, b, c] moves c to index 1, which is then checked.
                    gameConfigurationModel.EnabledBoosts.RemoveAt(i);
                    i--;
                }
            }
        }

        private void ApplyMissionProgress(GameConfigurationModel gameConfigurationModel)
        {
            // If the player selected 3 boosts for the game, they clearly want to use boosts
            if (gameConfigurationModel.EnabledBoosts != null && gameConfigurationModel.EnabledBoosts.Count >= 3)
                _missionsManager.ProgressTracker.TrackProgress(MissionType.MissionBoostUseFull);
        }
    }
}
