/*
 * Builds a Tacticsoft table for a tournament leaderboard. Player rows come from a subclass and are
 * followed by one footer row. ExecuteInternal waits one frame, then gathers players and finds the
 * local one. It asks TournamentTableCellSpawning for the row layout, sets itself as the table's
 * data source and reloads. If configured, it scrolls the local player's row into view. The
 * data-source callbacks rely on Configuration, PlayersToSpawn and the cell-type list that
 * BuildTable stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Tacticsoft;
using UnityEngine;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.VideoAds;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments
{
    public class RebuildTournamentTableConfiguration
    {
        /// <summary>
        /// Its height is used for every player row.
        /// </summary>
        public Tacticsoft.TableViewCell PrefabPlayerCell;
        public TournamentSceneRoot TournamentSceneRoot;
        
        // Used to autoscroll after the scene is built and dragging is locked
        public bool Autoscroll;
        
        /// <summary>
        /// Serves both as the footer's height source and as the prototype instantiated when no
        /// reusable footer cell exists.
        /// </summary>
        public Tacticsoft.TableViewCell FooterCell;
    }
    
    public abstract class RebuildTournamentTableAsyncCommand<TPlayerModel> : BaseCommand, Tacticsoft.ITableViewDataSource where TPlayerModel : Player
    {
        [Inject] 
        protected GameFeatures GameFeatures;
        
        [Inject] 
        protected IFacebookManager FacebookManager;

        [Inject]
        protected IPromotionManager PromotionManager;

        [Inject]
        protected Injector Injector;
        
        [Inject]
        protected IVideoAdsManager VideoAdsManager;

        protected List<TPlayerModel> PlayersToSpawn;
        protected RebuildTournamentTableConfiguration Configuration;
        /// <summary>
        /// Null when the spawn configuration holds no main-player row; Autoscroll is then skipped.
        /// </summary>
        public int? MainPlayerRow { get; private set; }

        private List<TournamentCellType> _cellTypesToSpawn;

        public int GetNumberOfRowsForTableView(Tacticsoft.TableView tableView)
        {
            // One extra row for the footer, which is always last. For example, 10 cell types give
            // 11 rows, and row 10 is the footer.
            return _cellTypesToSpawn.Count + 1;
        }

        public float GetHeightForRowInTableView(Tacticsoft.TableView tableView, int row)
        {
            if (row < _cellTypesToSpawn.Count)
            {
                return ((RectTransform)Configuration.PrefabPlayerCell.transform).rect.height;
            }

            return ((RectTransform)Configuration.FooterCell.transform).rect.height;
        }

        public Tacticsoft.TableViewCell GetCellForRowInTableView(Tacticsoft.TableView tableView, int row)
        {
            if (row < _cellTypesToSpawn.Count)
            {
                // Rows are translated to player indices through the spawning helper rather than
                // used directly as list indices.
                int playerIndex = TournamentTableCellSpawning.GetPlayerIndex(_cellTypesToSpawn, row);
                TPlayerModel playerToSpawn = PlayersToSpawn[playerIndex];

                return SpawnPlayerCell(tableView, playerToSpawn, row);
            }

            return SpawnFooter(tableView);
        }

        protected abstract Tacticsoft.TableViewCell SpawnPlayerCell(Tacticsoft.TableView tableView, TPlayerModel playerToSpawn, int row);

        protected Tacticsoft.TableViewCell SpawnFooter(Tacticsoft.TableView tableView)
        {
            // Reuses a pooled cell with the footer's reuse identifier, and instantiates a new one
            // only if none is pooled.
            Tacticsoft.TableViewCell footerCell = tableView.GetReusableCell(Configuration.FooterCell.reuseIdentifier);
            if (footerCell == null)
            {
                footerCell = UnityEngine.Object.Instantiate(Configuration.FooterCell);
            }

            footerCell.name = "Footer";
            
            return footerCell;
        }

        protected abstract List<TPlayerModel> GetPlayersToSpawn();

        protected IEnumerator ExecuteInternal(Tacticsoft.TableView tableView, RebuildTournamentTableConfiguration configuration)
        {
            yield return null;

            BuildTable(tableView, configuration);

            if (configuration.Autoscroll)
            {
                if (MainPlayerRow.HasValue)
                {
                    yield return Autoscroll(tableView, MainPlayerRow.Value);
                }
            }
        }
        
        private void BuildTable(Tacticsoft.TableView tableView, RebuildTournamentTableConfiguration configuration)
        {
            Configuration = configuration;

            PlayersToSpawn = GetPlayersToSpawn();
            int playersToSpawnCount = PlayersToSpawn.Count;
            // FindIndex gives -1 when no entry is the local player, and that value goes straight
            // into the spawn configuration.
            int mainPlayerIndex = PlayersToSpawn.FindIndex(p => p.IsMainPlayer(FacebookManager));
            
            _cellTypesToSpawn = TournamentTableCellSpawning.BuildSpawnConfiguration(playersToSpawnCount, mainPlayerIndex);

            MainPlayerRow = TournamentTableCellSpawning.GetMainPlayerIndex(_cellTypesToSpawn);

            // The data source is set before ReloadData, because the reload queries row counts,
            // heights and cells from this command.
            tableView.dataSource = this;
            tableView.ReloadData();
        }

        private IEnumerator Autoscroll(Tacticsoft.TableView tableView, int row)
        {
            // This is necessary, otherwise scrollY might theoretically be 0.0 because visibleRowRange.from hasn't been updated.
            yield return null;

            // At most four visible rows, starting at the first visible row, count as the window.
            var range = new UnityEngine.SocialPlatforms.Range(tableView.visibleRowRange.from, Mathf.Min(tableView.visibleRowRange.count, 4));

            // The row above and the row below are clamped to the table bounds, so a main player in
            // the first or last row needs only those neighbours in view.
            bool isFirstRowVisible = range.Contains(Mathf.Max(0, row - 1));
            bool isMainPlayerRowVisible = range.Contains(row);
            bool isLastRowVisible = range.Contains(Mathf.Min(_cellTypesToSpawn.Count - 1, row + 1));
            
            if (isFirstRowVisible && isMainPlayerRowVisible && isLastRowVisible)
            {
                yield break;
            }
            
            // The target is two rows above the main player, clamped at 0. For example, row 7
            // scrolls to row 5, and row 1 scrolls to row 0.
            row = Mathf.Max(row - 2, 0);
            float targetScrollY = tableView.GetScrollYForRow(row);
            
            Debug.Log($"Scrolling from {tableView.scrollY} to {targetScrollY}; row is {row}");
            
            // The tween reads and writes scrollY directly, easing in and out over the configured
            // duration.
            Tween scrollTween = DOTween.To(() => tableView.scrollY, (float newScrollY) => tableView.scrollY = newScrollY, targetScrollY, DdConfiguration.Menu.Tournaments.AutoscrollDuration)
                .SetEase(Ease.InOutCubic);

            // Inserting the tween at the configured delay makes the scroll start after that pause,
            // and the coroutine waits until it completes.
            yield return DOTween.Sequence()
                .Insert(DdConfiguration.Menu.Tournaments.AutoscrollDelay, scrollTween)
                .WaitForCompletion();
        }
    }
}
