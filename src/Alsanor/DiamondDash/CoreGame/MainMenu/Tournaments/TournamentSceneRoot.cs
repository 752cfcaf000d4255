/*
 * Base class for a tournament screen inside the all-tournaments view. It wires the shared close
 * button, the video-ad, sale and Facebook promo cells, and an optional countdown timer. Subclasses
 * supply the model, the play action, the timer rules and any extra setup. Configure must run
 * first: it subscribes to the ad, network and promotion signals, injects the cell prefabs and
 * builds the view, and OnDestroy removes those signal listeners. RebuildView refreshes the shared
 * elements and clears the _dirty flag that OnModelChanged raises, so a model change made while the
 * screen is inactive is applied on the next OnEnable. TournamentTableCellSpawning turns a player
 * count into a list of cell types and maps between positions in that list and player or
 * main-player indices.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.Sales;
using Alsanor.DiamondDash.CoreGame.UiElements.Timers;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.VideoAds;
using Alsanor.DiamondDash.Utils;
using Alsanor.DiamondDash.Commands.Facebook;
using Alsanor.DiamondDash.Services.GameTracking;
using TMPro;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments
{
    public abstract class TournamentSceneRoot : AnimatedSceneRoot
    {
        [Inject]
        public IImageCacheService ImageCacheService;

        [Inject]
        public IFacebookManager FacebookManager;

        [Inject]
        public CommandFactory _commandFactory;

        [Inject]
        public Injector Injector;

        [Inject]
        public IBackend Backend;

        [Inject]
        protected IMainPlayer MainPlayer;

        [Inject]
        protected IVideoAdsService VideoAdsService;

        [Inject]
        protected IVideoAdsManager VideoAdsManager;

        [Inject]
        protected CoroutineRunner CoroutineRunner;

        [Inject]
        protected IPromotionManager PromotionManager;

        [Inject]
        protected GameFeatures GameFeatures;

        [Inject]
        protected IFunnelTracking FunnelTracking;

        [Inject]
        protected NetworkStateChangeManager NetworkStateChangeManager;

        [Inject]
        protected IFacebookIntegrationService FacebookIntegrationService;

        [SerializeField]
        private Button _closeButton = null;
        /// <summary>
        /// Set by Configure. Close presses are forwarded to it, so Configure must run before the
        /// button can be pressed.
        /// </summary>
        private AllTournamentsRoot _allTournamentRoot = null;
        [Header("TournamentRoot"), SerializeField]
        protected AdCellController PrefabAdCell = null;
        [SerializeField]
        protected SalesCellController PrefabSaleCell = null;
        [SerializeField]
        protected FacebookCellController PrefabFacebookCell = null;
        [SerializeField]
        protected GameObject InputBlockOverlay = null;
        [SerializeField]
        public ScrollRectNested _scrollRect;
        [SerializeField]
        private CountdownTimerNew _countdownTimer;
        [SerializeField]
        protected TableViewCell _footerCell;

        [Header("Sprite Mappings for Cells"), SerializeField]
        public TournamentCellSprites CellSprites;

        /// <summary>
        /// Raised by OnModelChanged and cleared at the start of RebuildView. It lets an inactive
        /// screen defer its rebuild until OnEnable.
        /// </summary>
        protected bool _dirty;
        public abstract TournamentModel TournamentModel { get; }

        public TournamentMode TournamentMode => TournamentModel.TournamentMode;

        public abstract void OnPlayPressed();
        protected abstract void ConfigureTournamentSpecific();

        protected abstract bool ShouldDisplayCountdownTimer();
        protected abstract TimeSpan? GetRemainingTime();

        /// <summary>
        /// Call once before the screen is used. Prefab cells are injected before their
        /// Configure(this) calls so their dependencies are in place. The shared view is rebuilt
        /// before ConfigureTournamentSpecific, so subclass setup runs after the shared cells are
        /// updated. The Facebook cell is optional and is skipped when it is not assigned.
        /// </summary>
        public void Configure(AllTournamentsRoot allTournamentRoot)
        {
            // Setup by hand as we don't want to use injection for scroll rect nested parent
            if (_scrollRect != null)
                _scrollRect._parentScrollRect = _canvas.gameObject.GetComponentInParent<ScrollRect>();

            // These four signal listeners are the ones OnDestroy removes again.
            VideoAdsService.VideoAdsInitialisedSignal.AddListener(OnVideoAdsInitialized);
            VideoAdsService.VideoAdsStatusUpdatedSignal.AddListener(OnAdsServiceStateChanged);
            NetworkStateChangeManager.OnNetworkReachabilityChange.AddListener(OnNetworkStateChange);
            PromotionManager.PromotionUpdated.AddListener(OnPromotionUpdated);

            _closeButton.onClick.AddListener(OnCloseButtonPressed);
            Injector.Inject(PrefabSaleCell);
            Injector.Inject(PrefabAdCell);
            PrefabAdCell.Configure(this);
            _allTournamentRoot = allTournamentRoot;
            if (PrefabFacebookCell != null)
            {
                Injector.Inject(PrefabFacebookCell);
                PrefabFacebookCell.Configure(this);
            }
            RebuildView();
            ConfigureTournamentSpecific();
        }

        /// <summary>
        /// An active screen rebuilds at once. An inactive one keeps _dirty set and rebuilds when
        /// OnEnable runs.
        /// </summary>
        protected void OnModelChanged()
        {
            _dirty = true;
            if (gameObject.activeInHierarchy)
            {
                RebuildView();
            }
        }

        /// <summary>
        /// Unity calls this on activation, which picks up any rebuild deferred by OnModelChanged.
        /// </summary>
        private void OnEnable()
        {
            OnEnabled();
        }

        private void OnEnabled()
        {
            if (_dirty)
            {
                RebuildView();
            }
        }

        private void OnCloseButtonPressed()
        {
            _allTournamentRoot.OnCloseButtonPressed();
        }

        /// <summary>
        /// Virtual so a tournament can add conditions. By default only the model's minimum
        /// requirements decide.
        /// </summary>
        public virtual bool CanUserPlay()
        {
            return TournamentModel.MeetsMinimumRequirements();
        }

        public void OnWatchAdPressed()
        {
            StartCoroutine(WatchVideoRoutine());
        }

        public void OnFacebookLoginPressed()
        {
            StartCoroutine(DoFacebookLogin());
        }

        /// <summary>
        /// Shows a video ad, using the lowercased tournament mode as its argument, and waits for
        /// it. Then it passes the ad result to the reward command with the reward type and quantity
        /// held by AdCellController.
        /// </summary>
        private IEnumerator WatchVideoRoutine()
        {
            var videoAdsCommand = _commandFactory.Get<ShowVideoAdCommand>();
            yield return videoAdsCommand.ExecuteAsync(TournamentMode.ToString().ToLower());
            yield return
                _commandFactory.Get<ShowVideoAdRewardCommand>().Run(videoAdsCommand.Result,
                    AdCellController.ResourceType, AdCellController.RewardQuantity, true);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            NetworkStateChangeManager.OnNetworkReachabilityChange.RemoveListener(OnNetworkStateChange);
            VideoAdsService.VideoAdsInitialisedSignal.RemoveListener(OnVideoAdsInitialized);
            VideoAdsService.VideoAdsStatusUpdatedSignal.RemoveListener(OnAdsServiceStateChanged);
            PromotionManager.PromotionUpdated.RemoveListener(OnPromotionUpdated);
        }

        /// <summary>
        /// Refreshes every shared element. The ad cell is updated without animation here, while the
        /// ad signal handlers animate it. Overrides should call the base so _dirty is cleared.
        /// </summary>
        protected virtual void RebuildView()
        {
            _dirty = false;
            UpdateCountdownTimer();
            UpdateAdsButton(false);
            UpdateOffersButton();
            UpdateFacebookButton();
        }

        /// <summary>
        /// Only packages the player and footer prefabs, the autoscroll flag and this root into a
        /// configuration object; it starts no rebuild itself.
        /// </summary>
        protected RebuildTournamentTableConfiguration BuildTableConfiguration(TableViewCell prefabPlayerCell, TableViewCell footerCell, bool autoscroll)
        {
            return new RebuildTournamentTableConfiguration() { PrefabPlayerCell = prefabPlayerCell, FooterCell = footerCell, TournamentSceneRoot = this, Autoscroll = autoscroll };
        }

        /// <summary>
        /// Any reachability change rebuilds the whole shared view, whatever the new state value is.
        /// </summary>
        protected virtual void OnNetworkStateChange(NetworkStateChangeManager.OnlineState state)
        {
            RebuildView();
        }

        /// <summary>
        /// Hides the timer when the subclass says so. Otherwise a null or sub-second remaining time
        /// shows zero and stops the timer. For example, 0.4 s resets it, while 90 s starts a
        /// countdown from 90 s.
        /// </summary>
        private void UpdateCountdownTimer()
        {
            var shouldDisplay = ShouldDisplayCountdownTimer();
            _countdownTimer.gameObject.SetActive(shouldDisplay);
            if (!shouldDisplay)
            {
                return;
            }
            var time = GetRemainingTime();
            var needsResetTimer = time == null || time.Value.TotalSeconds < 1;
            if (needsResetTimer)
            {
                _countdownTimer.SetRemainingTime(TimeSpan.Zero);
                _countdownTimer.StopCounting();
                return;
            }
            _countdownTimer.StartCounting(time.Value);
        }

        private void UpdateAdsButton(bool animated = true)
        {
            if (PrefabAdCell != null)
            {
                PrefabAdCell.SetActive(AreVideoAdsAvailable(), animated);
            }
        }

        /// <summary>
        /// Ads count as available only when the VideoAds feature is unlocked and the ads manager
        /// reports a coin reward button. Virtual so a subclass can change the rule.
        /// </summary>
        protected virtual bool AreVideoAdsAvailable()
        {
            return GameFeatures.IsUnlocked(GameFeature.VideoAds) && VideoAdsManager.IsRewardButtonAvailable(RewardType.Coins);
        }

        private void OnVideoAdsInitialized()
        {
            UpdateAdsButton(true);
        }

        /// <summary>
        /// Only the OffersAvailable state refreshes the ad cell; every other state leaves it as it
        /// is.
        /// </summary>
        private void OnAdsServiceStateChanged(VideoAdsService.State state)
        {
            if (state != Alsanor.DiamondDash.Services.VideoAds.VideoAdsService.State.OffersAvailable) return;
            UpdateAdsButton(true);
        }

        /// <summary>
        /// The sale cell is optional. When a promotion is available, the cell is shown and
        /// configured with the current promotion; otherwise it is hidden and not reconfigured.
        /// </summary>
        private void UpdateOffersButton()
        {
            if (PrefabSaleCell == null) return;
            var promotionAvailable = PromotionManager.IsPromotionAvailable();
            PrefabSaleCell.gameObject.SetActive(promotionAvailable);
            if (promotionAvailable)
            {
                PrefabSaleCell.Configure(PromotionManager.CurrentPromotion);
            }
        }

        private void OnPromotionUpdated(PromotionModel model)
        {
            UpdateOffersButton();
        }

        /// <summary>
        /// The Facebook cell is shown only while the user is not logged in.
        /// </summary>
        private void UpdateFacebookButton()
        {
            if (PrefabFacebookCell != null)
            {
                PrefabFacebookCell.gameObject.SetActive(!FacebookManager.IsLoggedIn);
            }
        }

        /// <summary>
        /// When offline, it logs a warning, starts the offline popup without waiting for it, and
        /// ends. When online, it waits for the Facebook login process command.
        /// </summary>
        private IEnumerator DoFacebookLogin()
        {
            if (NetworkHelper.IsOffline())
            {
                Debug.LogWarning("No internet connection for logging in!");
                _commandFactory.Get<ShowOfflinePopupAsyncCommand>().ExecuteAsync();
                yield break;
            }
            yield return _commandFactory.Get<PerformFacebookLoginProcessAsyncCommand>().Run(TimeoutBehaviourType.DiscardFromQueue);
        }

    }

    /// <summary>
    /// Helpers for the list of cell types a tournament table spawns, where positions in the list
    /// and player indices can differ.
    /// </summary>
    public static class TournamentTableCellSpawning
    {
        /// <summary>
        /// Produces one cell per player: Player everywhere except MainPlayer at mainPlayerIndex.
        /// For 4 players and index 2 the list is Player, Player, MainPlayer, Player. An index
        /// outside 0 to playersToSpawn-1 yields no MainPlayer entry, and zero players yields an
        /// empty list.
        /// </summary>
        public static List<TournamentCellType> BuildSpawnConfiguration(int playersToSpawn, int mainPlayerIndex)
        {
            var configuration = new List<TournamentCellType>();
            for (var playerIndex = 0; playerIndex < playersToSpawn; ++playerIndex)
            {
                if (playerIndex == mainPlayerIndex)
                {
                    configuration.Add(TournamentCellType.MainPlayer);
                    continue;
                }
                configuration.Add(TournamentCellType.Player);
            }
            return configuration;
        }

        /// <summary>
        /// Converts a list position to a player index by counting the Player and MainPlayer cells
        /// before it, so cells of any other type are skipped. For Player, X, MainPlayer, where X is
        /// another type, position 2 gives 1. A position beyond the list's length throws.
        /// </summary>
        public static int GetPlayerIndex(List<TournamentCellType> spawnConfiguration, int configurationIndex)
        {
            var playerIndex = 0;
            for (var i = 0; i < configurationIndex; i++)
            {
                var cellType = spawnConfiguration[i];
                if (cellType == TournamentCellType.Player || cellType == TournamentCellType.MainPlayer)
                {
                    playerIndex++;
                }
            }
            return playerIndex;
        }

        /// <summary>
        /// Returns the list position of the first MainPlayer cell, not its player index, or null
        /// when the list has none.
        /// </summary>
        public static int? GetMainPlayerIndex(List<TournamentCellType> spawnConfiguration)
        {
            for (var index = 0; index < spawnConfiguration.Count; index++)
            {
                if (spawnConfiguration[index] == TournamentCellType.MainPlayer)
                {
                    return index;
                }
            }
            return null;
        }
    }
}
