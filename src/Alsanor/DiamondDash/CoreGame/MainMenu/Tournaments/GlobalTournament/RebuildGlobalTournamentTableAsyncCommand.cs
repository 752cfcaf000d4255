/*
 * Adapts the generic tournament table rebuild to the global tournament. It supplies the model's
 * sorted players and spawns one GtPlayerCellController per player, reusing a cell whenever the
 * table offers one. Each cell receives the reward list for its rank in the current league, or null
 * when that rank has none. Execute only forwards to the base ExecuteInternal, which uses the
 * configuration it is given.
 */
using System.Collections;
using System.Collections.Generic;
using Tacticsoft;
using UnityEngine;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
    public class RebuildGlobalTournamentTableAsyncCommand : RebuildTournamentTableAsyncCommand<GlobalTournamentPlayerModel>
    {
        [Inject]
        private GlobalTournamentModel _gtModel;

        public IEnumerator Execute(TableView tableView, RebuildTournamentTableConfiguration configuration)
        {
            return ExecuteInternal(tableView, configuration);
        }

        protected override TableViewCell SpawnPlayerCell(TableView tableView, GlobalTournamentPlayerModel playerToSpawn, int row)
        {
            // Ranks are 1-based and reward positions 0-based: rank 1 reads position 0.
            int rewardIndex = playerToSpawn.Rank - 1;
            List<GlobalTournamentSetupCall.BackendResponse.Reward> playerReward = GetPlayerReward(rewardIndex);
            
            GtPlayerCellController playerCell = tableView.GetReusableCell(Configuration.PrefabPlayerCell.reuseIdentifier) as GtPlayerCellController;
            if(playerCell == null)
            {
                playerCell = Object.Instantiate(Configuration.PrefabPlayerCell) as GtPlayerCellController;
                // Only fresh instances are injected here; reused cells got their injection when
                // they were first created.
                Injector.Inject(playerCell);
            }

            playerCell.Configure(Configuration.TournamentSceneRoot as GlobalTournamentRoot, playerToSpawn, playerReward, row);

            // Players without Facebook data get the suffix "0", for example "GtPlayer_0".
            string userId = "0";
            if (playerToSpawn.FacebookUserData != null)
            {
                userId = playerToSpawn.FacebookUserData.UserId;
            }
            playerCell.name = "GtPlayer_" + userId;

            return playerCell;
        }

        private List<GlobalTournamentSetupCall.BackendResponse.Reward> GetPlayerReward(int rewardIndex)
        {
            // Requires the model to have a league; calling .Value on an empty nullable throws.
            bool hasRewardsForRank = _gtModel.GlobalTournamentRewards.HasRewardsForPosition(_gtModel.League.Value, rewardIndex);
            if (hasRewardsForRank)
            {
                return _gtModel.GlobalTournamentRewards.GetRewardsForPosition(_gtModel.League.Value, rewardIndex);
            }
            return null;
        }

        protected override List<GlobalTournamentPlayerModel> GetPlayersToSpawn()
        {
            return _gtModel.GetAllSortedPlayerModels();
        }
    }
}
