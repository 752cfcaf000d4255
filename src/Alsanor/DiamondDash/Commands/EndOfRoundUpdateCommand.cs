/*
 * Dispatches end-of-round updates after a game. Rounds whose mode is not Normal go only to the
 * mission update command. Normal rounds first let the promotion manager check for the
 * after-one-round promotion trigger. They then run the end-of-round command for the round's
 * tournament mode and wait for it to finish.
 */
using System;
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Promotions;

namespace Alsanor.DiamondDash.Commands
{
    public class EndOfRoundUpdateCommand : BaseAsyncCommand
    {
        [Inject] private GlobalTournamentModel _gtModel;
        [Inject] private TeamBattleModel _tbModel;
        [Inject] private CommandFactory _commandFactory;
        [Inject] private IPromotionManager _promoManager;
        
        public Coroutine ExecuteAsync(IngameStatisticsModel statisticsModel)
        {
            return StartCoroutine(Run(statisticsModel));
        }

        private IEnumerator Run(IngameStatisticsModel statisticsModel)
        {
            // Non-normal modes return here, so they skip both the promotion check and the
            // tournament updates.
            if(statisticsModel.GameConfigurationModel.Mode != CoreGame.GameMode.Normal) {
                yield return _commandFactory.Get<MissionEorUpdateCommand>().Run(statisticsModel);
                yield break;
            }
                        
            _promoManager.CheckForEnqueuablePromotionForTrigger(PromoTrigger.AfterOneRound);
                        
            switch (statisticsModel.GameConfigurationModel.TournamentMode)
            {
                case TournamentMode.Weekly:
                    yield return _commandFactory.Get<WeeklyTournament.WtEndOfRoundUpdateCommand>().Run(statisticsModel);
                    break;
                case TournamentMode.GlobalTournament:
                    // When the model reports that qualification is needed, a qualification request
                    // with the level-bonus score is awaited first, so the GT end-of-round command
                    // runs only after it.
                    if (_gtModel.NeedsQualificationBeforeEoR())
                    {
                        yield return _gtModel.RequestQualification(statisticsModel.ScoreWithLevelBonus);
                    }
                    yield return _commandFactory.Get<GlobalTournament.GtEndOfRoundUpdateCommand>().Run(statisticsModel);
                    break;
                case TournamentMode.TeamBattle:
                    yield return _commandFactory.Get<TeamBattle.TbEndOfRoundUpdateCommand>().Run(statisticsModel);
                    break;
                // Any tournament mode other than the three handled here throws
                // ArgumentOutOfRangeException, after the promotion check has already run.
                default:
                    throw new ArgumentOutOfRangeException("statisticsModel");
            }
        }
    }
}
