/*
 * Sends a team battle end-of-round result to the backend and applies the response to the team
 * battle model. The score sent includes the charm and team bonuses. The battle id is null while
 * the model is still in the NeedsQualification state. On a backend error it starts a game setup
 * update without waiting and leaves Successful false. On success it updates the model, sends the
 * end-of-round tracking calls and sets Successful.
 */
using System.Collections;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls.TeamBattle;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.TrackingCalls;

namespace Alsanor.DiamondDash.Commands.TeamBattle
{
    public class TbEndOfRoundUpdateCommand : BaseAsyncCommand
    {
        [Inject] private TeamBattleModel _tbModel;
        [Inject] private IFacebookManager _facebookManager;
        [Inject] private IMainPlayer _mainPlayer;
        [Inject] private IBackend _backend;

        public bool Successful = false;

        public IEnumerator Run(IngameStatisticsModel statisticsModel)
        {
            int totalScoreWithCharmsBonus = statisticsModel.ScoreWithTBCharmAndTeamBonus; 
            string battleId = GetBattleId();
            
            TeamBattleEndOfRoundCall eorCall = new TeamBattleEndOfRoundCall(statisticsModel, _mainPlayer.Level, _mainPlayer.AverageScore, battleId, totalScoreWithCharmsBonus);
            yield return _backend.Request(eorCall);

            // Errors return before ParseResponse, so the model is left untouched and only the
            // background game setup update reacts.
            if (eorCall.IsError)
            {
                CommandFactory.Get<GameSetupUpdateCommand>().ExecuteAsync();
                yield break;
            }

            TeamBattleEndOfRoundCall.BackendResponse response = eorCall.ParseResponse();
            _tbModel.UpdateFromEoRCall(response);
            
            CommandFactory.Get<TbSendTournamentTrackingCalls>().SendEoR(statisticsModel);
            Successful = true;
        }

        /// <summary>
        /// Returns null when the model's state is NeedsQualification and the model's BattleId in
        /// every other state.
        /// </summary>
        private string GetBattleId()
        {
            bool needsQualification = _tbModel.GetState() == TeamBattleModel.State.NeedsQualification;
            return needsQualification ? null : _tbModel.BattleId;
        }
    }
}
