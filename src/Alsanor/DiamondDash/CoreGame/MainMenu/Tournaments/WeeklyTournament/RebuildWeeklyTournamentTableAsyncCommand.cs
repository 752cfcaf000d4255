/*
 * Fills the weekly tournament table view by overriding the two hooks of the generic rebuild
 * command. GetPlayersToSpawn picks the rows. When the user is logged in to Facebook, it returns
 * the model's ranked friends plus the main player. Otherwise it returns a single placeholder row
 * for the local player, ranked 1. SpawnPlayerCell takes a pooled cell by the prefab's reuse
 * identifier, or creates and injects a new one. It then gives the cell the scene root and row
 * before handing it the player model.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Tacticsoft;
using UnityEngine;
using Alsanor.DiamondDash.Backend.Calls.WeeklyTournament;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament {
    public class RebuildWeeklyTournamentTableAsyncCommand : RebuildTournamentTableAsyncCommand<WeeklyTournamentPlayerModel> {
        [Inject] private WeeklyTournamentModel _wtModel;

        public IEnumerator Execute(TableView tableView, RebuildTournamentTableConfiguration configuration) {
            return ExecuteInternal(tableView, configuration);
        }

        protected override TableViewCell SpawnPlayerCell(TableView tableView, WeeklyTournamentPlayerModel playerToSpawn, int row) {
            WeeklyPlayerCellController cell = tableView.GetReusableCell(Configuration.PrefabPlayerCell.reuseIdentifier) as WeeklyPlayerCellController;
            // Only a newly instantiated cell needs injection, because a reused cell was injected
            // when it was first created.
            if (cell == null) {
                cell = Object.Instantiate(Configuration.PrefabPlayerCell) as WeeklyPlayerCellController;
                Injector.Inject(cell);
            }

            // Configure must come before SetWeeklyTournamentPlayerModel, because the latter reads
            // the root's ImageCacheService.
            cell.Configure(Configuration.TournamentSceneRoot as WeeklyTournamentRoot, row);
            cell.SetWeeklyTournamentPlayerModel(playerToSpawn);
            cell.name = "Player_" + playerToSpawn.BackendPlayerData.FacebookId;
            return cell;
        }
		
		protected override List<WeeklyTournamentPlayerModel> GetPlayersToSpawn() {
            if (FacebookManager.IsLoggedIn) {
                return _wtModel.GetAllSortedPlayerModels();
            }
			
		    // In the logged-out case, the row's score data comes from the main player, and its
		    // Facebook data has an empty user id. The cell's IsMainPlayer check treats an empty id
		    // as the main player, so this row gets the main-player background.
		    WeeklyTournamentScoresCall.WtResponseData.BackendPlayerData backendPLayerData = _wtModel.CreateMainPlayerBackendData();
            FacebookUserData facebookData = new FacebookUserData(string.Empty, L.Format("label_you"), L.Format("label_you"),
                L.Format("label_you"));
            WeeklyTournamentPlayerModel weeklyTournamentPlayerModel = new WeeklyTournamentPlayerModel(facebookData, backendPLayerData) {Rank = 1};
            return new List<WeeklyTournamentPlayerModel> {weeklyTournamentPlayerModel};
        }
    }
}
