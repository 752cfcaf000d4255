/*
 * Detects charm upgrades of the main player during an active team battle. After Initialize starts
 * a loop that runs every frame, the loop takes a snapshot of the main player's Daily, Round and
 * Boost charm counts when the battle becomes Active. It drops that snapshot in every other handled
 * state, so each Active period starts from a fresh baseline. ShouldAnimate compares the live model
 * against the snapshot through ShowUpgradedCharmsAsyncCommand.ShouldShowCharmUpgrade, and
 * TriggerAnimations passes the same snapshot to that command to play the upgrade display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.CharmsUpgrade;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle
{
    public class TeamBattleCharmUpgradeAnimations
    {
        [Inject]
        private CommandFactory _commandFactory;

        [Inject]
        private CoroutineRunner _coroutineRunner;

        [Inject]
        private TeamBattleModel _tbModel;

        [Inject]
        private TeamBattleConfiguration _tbConfiguration;

        /// <summary>
        /// The charm counts at the start of the current Active period. It is null when no baseline
        /// exists yet.
        /// </summary>
        private Dictionary<TeamBattleCharm, int> _previousCharmCounts;

        private Coroutine _animationCoroutine;
        
        /// <summary>
        /// Starts the state loop on the shared CoroutineRunner. The loop never exits, so each call
        /// adds another loop.
        /// </summary>
        public void Initialize()
        {
            _coroutineRunner.StartCoroutine(UpdateLoop());
        }

        public bool ShouldAnimate()
        {
            // Without a baseline there is nothing to compare against, so no animation is reported.
            if(_previousCharmCounts == null)
                return false;
                
            if(_tbModel.GetState() != TeamBattleModel.State.Active)
                return false;

            // The checks run in the order Boost, Daily, Round. Short-circuit || skips the rest
            // once one of them reports an upgrade.
            bool anyCharmUpgraded = ShowUpgradedCharmsAsyncCommand.ShouldShowCharmUpgrade(_tbModel, _tbConfiguration,
                TeamBattleCharm.Boost, _previousCharmCounts);
            anyCharmUpgraded = anyCharmUpgraded || ShowUpgradedCharmsAsyncCommand.ShouldShowCharmUpgrade(_tbModel, _tbConfiguration,
                    TeamBattleCharm.Daily, _previousCharmCounts);
            anyCharmUpgraded = anyCharmUpgraded || ShowUpgradedCharmsAsyncCommand.ShouldShowCharmUpgrade(_tbModel, _tbConfiguration,
                    TeamBattleCharm.Round, _previousCharmCounts);
            return anyCharmUpgraded;
        }

        public IEnumerator TriggerAnimations()
        {
            yield return _commandFactory.Get<ShowUpgradedCharmsAsyncCommand>().ExecuteAsync(_previousCharmCounts);
        }
        
        private IEnumerator UpdateLoop()
        {
            // Waits one frame before the model state is read for the first time.
            yield return null;
            while(true)
            {
                var state = _tbModel.GetState();
                switch(state)
                {
                    case TeamBattleModel.State.Locked:
                    case TeamBattleModel.State.NeedsQualification:
                    case TeamBattleModel.State.TournamentWonShowResults:
                    case TeamBattleModel.State.TournamentLostShowResults:
                    case TeamBattleModel.State.TournamentEnded:
                        // Clearing the snapshot here makes the next Active state take a new
                        // baseline instead of comparing against counts from an earlier battle.
                        _previousCharmCounts = null;
                        break;
                    case TeamBattleModel.State.Active:
                        // The baseline is taken only once per Active stretch. If the main player
                        // or its charm counts are not available yet, the loop tries again on the
                        // next frame.
                        if(_previousCharmCounts == null)
                        {
                            var mainPlayer = _tbModel.GetMainPlayer();
                            if(mainPlayer != null && mainPlayer.CharmsCount != null)
                            {
                                _previousCharmCounts = new Dictionary<TeamBattleCharm, int>();
                                UpdatePreviousCounts(mainPlayer);
                            }
                        }
                        break;
                }
                yield return null;
            }
            
        }

        /// <summary>
        /// Copies the three charm counts into the snapshot dictionary, overwriting any earlier
        /// values.
        /// </summary>
        private void UpdatePreviousCounts(TeamBattlePlayer mainPlayer)
        {
            if(mainPlayer != null && mainPlayer.CharmsCount != null)
            {
                _previousCharmCounts[TeamBattleCharm.Daily] = mainPlayer.CharmsCount[TeamBattleCharm.Daily];
                _previousCharmCounts[TeamBattleCharm.Round] = mainPlayer.CharmsCount[TeamBattleCharm.Round];
                _previousCharmCounts[TeamBattleCharm.Boost] = mainPlayer.CharmsCount[TeamBattleCharm.Boost];
            }
        }
    }
}
