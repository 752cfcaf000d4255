/*
 * Rebuilds a team battle leaderboard TableView for one team. Execute stores the chosen team color
 * and then hands off to the shared tournament table logic. That logic reads the color through
 * GetPlayersToSpawn, which gets that team's sorted players, and through SpawnPlayerCell, which
 * fills each row with a pooled or new TeamBattlePlayerCellController.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle
{
    using System.Collections;
    using System.Collections.Generic;
    using Core;
    using Foundation.Commands;
    using Foundation.Injection;
    using Tacticsoft;
    using UnityEngine;

    public class RebuildTeamBattleTableAsyncCommand : RebuildTournamentTableAsyncCommand<TeamBattlePlayer>
    {
        [Inject]
        private TeamBattleModel _tbModel;

        /// <summary>
        /// The team whose players are listed and whose colors style the cells. It is set for each
        /// Execute call.
        /// </summary>
        private TeamBattleTeam.Color _activeTeamColor;

        public IEnumerator Execute(TableView tableView, RebuildTournamentTableConfiguration configuration, TeamBattleTeam.Color activeTeamColor)
        {
            // Set before ExecuteInternal so the overrides below see the team chosen for this
            // rebuild.
            _activeTeamColor = activeTeamColor;
            return ExecuteInternal(tableView, configuration);
        }


        protected override TableViewCell SpawnPlayerCell(TableView tableView, TeamBattlePlayer playerToSpawn, int row)
        {
            // Reuses a pooled cell when the table has one. Otherwise it instantiates the prefab
            // and injects it, so only new cells get injected.
            TeamBattlePlayerCellController tableViewCell = tableView.GetReusableCell(Configuration.PrefabPlayerCell.reuseIdentifier) as TeamBattlePlayerCellController;

            if (tableViewCell == null)
            {
                tableViewCell = Object.Instantiate(Configuration.PrefabPlayerCell) as TeamBattlePlayerCellController;
                Injector.Inject(tableViewCell);
            }

            tableViewCell.Configure(Configuration.TournamentSceneRoot as TeamBattleRoot, playerToSpawn, _activeTeamColor, row);
            // Players without Facebook data fall back to "0", so each of them gets the GameObject
            // name "TbPlayer_0".
            var userId = "0";
            if (playerToSpawn.FacebookUserData != null)
            {
                userId = playerToSpawn.FacebookUserData.UserId;
            }

            tableViewCell.name = "TbPlayer_" + userId;
            return tableViewCell;
        }

        protected override List<TeamBattlePlayer> GetPlayersToSpawn()
        {
            return _tbModel.GetSortedPlayers(_activeTeamColor);
        }
    }
}
