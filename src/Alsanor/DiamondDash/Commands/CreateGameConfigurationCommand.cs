/*
 * Builds the GameConfigurationModel for a round from the tournament mode, the chosen boosts and a
 * lucky-game flag. When the mode is TeamBattle it also adds both teams' current scores.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;

namespace Alsanor.DiamondDash.Commands
{
    public class CreateGameConfigurationCommand : BaseCommand
    {
        [Inject] private Injector _injector;
        [Inject] private WeeklyTournamentModel _wtModel;
        [Inject] private TeamBattleModel _tbModel;
        [Inject] private GameFeatures _gameFeatures;

        public GameConfigurationModel Execute(TournamentMode tournamentMode, List<BoostType> usedBoosts, bool isQualificationRound)
        {
            // The lucky game needs the LuckyGame feature to be unlocked and LuckyGameHelper to
            // approve it; because && short-circuits, the weekly rank is not read while the feature
            // is locked.
            bool isLuckyGameEnabled = _gameFeatures.IsUnlocked(GameFeature.LuckyGame) && LuckyGameHelper.ShouldEnableLuckyGame(tournamentMode, _wtModel.GetMainPlayerRank(), isQualificationRound);
            GameConfigurationBuilder gameConfigurationBuilder = GameConfigurationBuilder.Create(_injector)
                .SetTournamentMode(tournamentMode)
                .SetUsedBoosts(usedBoosts)
                .SetIsLuckyGame(isLuckyGameEnabled);

            // Team scores are read when Execute runs, so the configuration holds a snapshot of the
            // scores at that moment rather than live values.
            if (tournamentMode == TournamentMode.TeamBattle)
            {
                var blueTeamScore = _tbModel.GetTeam(TeamBattleTeam.Color.Blue).GetScore();
                var redTeamScore = _tbModel.GetTeam(TeamBattleTeam.Color.Red).GetScore();
                gameConfigurationBuilder.SetTeamBattleInformation(blueTeamScore, redTeamScore);
            }
            
            GameConfigurationModel configurationModel = gameConfigurationBuilder.Build();
            return configurationModel;
        }
    }
}
