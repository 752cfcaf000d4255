/*
 * Builds the end-of-tournament screen from the first four tournament results. Each result becomes
 * a cell entry with rank 1 to 4, filled with name, level and score when a player model with a
 * matching Facebook id exists. Three top cells are always spawned, each using the empty, friend or
 * main-player prefab. A fourth, main-player cell is added only when the fourth entry is valid and
 * belongs to the main user. The header text depends on whether the main player holds rank 1, 2 or
 * 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.Models;
using Alsanor.DiamondDash.Backend.Calls.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament.EndOfTournament
{
    public class WTEndOfTournamentRoot : ModalSceneRoot
    {
        [Inject]
        public WeeklyTournamentModel WeeklyTournamentModel;

        [SerializeField]
        private GameObject _top3MainPlayerCellContainerPrefab;

        [SerializeField]
        private GameObject _top3FriendCellContainerPrefab;

        [SerializeField]
        private GameObject _top3EmptyWTEoTCellContainerPrefab;

        [SerializeField]
        private GameObject _restMainPlayerCellContainerPrefab;

        [SerializeField]
        private Transform _cellsContainer;

        [SerializeField]
        private TextMeshProUGUI _resultHeader;

        [Inject]
        private IFacebookManager _facebookManager;

        [Inject]
        private IImageCacheService _imageCacheService;

        /// <summary>
        /// Entries are built first because both cell builders and the header choice read them. The
        /// main player counts as top 3 only when one of the four entries is theirs with rank 3 or
        /// lower.
        /// </summary>
        public void Configure(List<WeeklyTournamentPlayerModel> playerModels, List<WeeklyTournamentScoresCall.WtResponseData.Result> tournamentResults)
        {
            var cellEntries = BuildCellEntries(playerModels, tournamentResults);

            var mainPlayerCellEntry = cellEntries.Find(e => e.IsMainPlayer);
            bool isMainPlayerInTop3 = mainPlayerCellEntry != null && mainPlayerCellEntry.Rank <= 3;

            BuildTop3Cells(cellEntries);
            BuildRestCells(cellEntries);
            Localize(isMainPlayerInTop3);
        }

        /// <summary>
        /// Relies on BuildCellEntries always returning four entries, so indices 0 to 2 exist even
        /// with fewer than three results.
        /// </summary>
        private void BuildTop3Cells(List<PlayerCellEntry> cellEntries)
        {
            for (int i = 0; i < 3; i++)
            {
                var cellEntry = cellEntries[i];

                GameObject cellPrefab;
                // An entry without a name, whether from a missing result or an unmatched player,
                // gets the empty placeholder prefab.
                if (!cellEntry.IsValid)
                {
                    cellPrefab = _top3EmptyWTEoTCellContainerPrefab;
                }
                else if (cellEntry.IsMainPlayer)
                {
                    cellPrefab = _top3MainPlayerCellContainerPrefab;
                }
                else
                {
                    cellPrefab = _top3FriendCellContainerPrefab;
                }

                WTEoTCellContainer cell = Instantiate(cellPrefab, _cellsContainer).GetComponent<WTEoTCellContainer>();
                cell.Configure(cellEntry, _imageCacheService);
            }
        }

        /// <summary>
        /// Only the entry at index 3 is checked, so a main player ranked fifth or lower gets no
        /// extra cell here.
        /// </summary>
        private void BuildRestCells(List<PlayerCellEntry> cellEntries)
        {
            var fourthCellEntry = cellEntries[3];
            if (fourthCellEntry.IsValid && fourthCellEntry.IsMainPlayer)
            {
                //the player is not in the top 3, build container for the main player rest position
                var cellPrefab = _restMainPlayerCellContainerPrefab;
                WTEoTCellContainer cell = Instantiate(cellPrefab, _cellsContainer).GetComponent<WTEoTCellContainer>();
                cell.Configure(cellEntry: fourthCellEntry, imageCacheService: _imageCacheService);
            }
        }

        /// <summary>
        /// Ranks come from position in tournamentResults, not from the result data, so the list
        /// must arrive in rank order. Entries past the end of the results, or whose Facebook id
        /// matches no player model, keep default values and report IsValid false. Level stays 0
        /// when the matched model has no backend data.
        /// </summary>
        private List<PlayerCellEntry> BuildCellEntries(List<WeeklyTournamentPlayerModel> playerModels, List<WeeklyTournamentScoresCall.WtResponseData.Result> tournamentResults)
        {
            var cellEntries = new List<PlayerCellEntry>(4);

            for (int i = 0; i < 4; i++)
            {
                PlayerCellEntry entry = new PlayerCellEntry();
                entry.Rank = i + 1;

                if (i < tournamentResults.Count)
                {
                    var tournamentResult = tournamentResults[i];

                    var playerModel = playerModels.Find(m => m.FacebookUserData != null
                                                            && m.FacebookUserData.UserId == tournamentResult.FacebookUserId);
                    if (playerModel != null)
                    {
                        entry.FacebookId = tournamentResult.FacebookUserId;
                        entry.FacebookName = playerModel.FacebookUserData.Name;
                        entry.WeekHighscore = tournamentResult.WeekHighscore;
                        // Marks the entry as the main player by comparing its id with the
                        // logged-in Facebook user's id.
                        entry.IsMainPlayer = _facebookManager.MainUser.UserId == tournamentResult.FacebookUserId;

                        if (playerModel.BackendPlayerData != null)
                        {
                            entry.Level = playerModel.BackendPlayerData.Level;
                        }
                    }
                }

                cellEntries.Add(entry);
            }

            return cellEntries;
        }

        /// <summary>
        /// Picks one of two localization keys depending on top-3 placement and formats the header
        /// through L.
        /// </summary>
        private void Localize(bool isMainPlayerInTop3)
        {
            var resultLocalizationKey = isMainPlayerInTop3 ? "textWinnerResult1" : "headerWinner";
            _resultHeader.text = L.Format(resultLocalizationKey);
        }

        public class PlayerCellEntry
        {
            public string FacebookId;
            public string FacebookName;
            public int WeekHighscore;
            public int Rank;
            public int Level;
            public bool IsMainPlayer;

            /// <summary>
            /// A non-empty Facebook name is the only validity test, so a matched player with an
            /// empty name is treated as an empty cell.
            /// </summary>
            public bool IsValid
            {
                get { return !string.IsNullOrEmpty(FacebookName); }
            }
        }
    }
}
