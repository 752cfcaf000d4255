/*
 * Tests the shop, purchases, promotions, sales, offers and rewarded videos against an injector
 * wired by hand instead of a running app. Bind creates the services, binds them and then injects
 * the ones that need others, so that every binding exists before any injection. It then
 * initialises the network, backend, modal scenes, player and IAP controller in that order. Scene
 * contents are added in sceneLoaded handlers. Tests on pending purchases, promotion time ranges
 * and daily limits use their models directly and skip Bind.
 */
using System;
using System.Linq;
using System.Reflection;
using Alsanor.DiamondDash;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Commands.IAP;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.CoreGame.MainMenu.Sales;
using Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Offers;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.RegularEvents.Core;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.ImageCache;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.Payment;
using Alsanor.DiamondDash.Services.PopupMappings;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Services.VideoAds;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	public class ShopTests : PlayerTest
	{
		private Injector _injector;
		private CommandFactory _factory;
		private MainPlayer _player;

		/// <summary>The services the shop reaches, bound as Application.BindApplication binds them; those the jobs run are injected.</summary>
		private void Bind()
		{
			UseServerStandIn();
			// Purchases are left unpaid unless a test turns payment on.
			StandInStore.PaysPurchases = false;
			_injector = new Injector(null);
			var services = new GameObject("Services");
			_factory = new CommandFactory(_injector);
			// The injector and factory bind themselves so that commands can get them by injection.
			_injector.Bind(_injector);
			_injector.Bind(_factory);
			_injector.Bind(services.AddComponent<CoroutineRunner>());
			_injector.Bind<IBlockInputEngine>(services.AddComponent<BlockInputEngine>());
			_injector.Bind<IAdjustService>(services.AddComponent<AdjustService>());
			_injector.Bind<IBackend>(new Backend(string.Empty));
			_injector.Bind<IMainPlayer>(_player = new MainPlayer());
			_injector.Bind<IRegularEventsModel>(new RegularEventsModel());
			_injector.Bind<IPromotionManager>(new PromotionManager());
			_injector.Bind<IOfferManager>(new OfferManager());
			_injector.Bind<IImageCacheService>(new ImageCacheService());
			_injector.Bind<IVideoAdsService>(new FakeVideoAdsService());
			_injector.Bind<IVideoAdsManager>(new VideoAdsManager());
			_injector.Bind<IFacebookManager>(new FacebookManager());
			_injector.Bind<IFacebookIntegrationService>(new FacebookIntegrationService());
			object[] services2 =
			{
				new AppVersionService(), new ModalSceneManager(), new HudControllerService(), new NetworkStateChangeManager(), new IAPModel(),
				new IAPController(), new PaymentTrackingCalls(), new GameFeatures(),
			};
			// Bound under their concrete types, so lookups must use those types.
			foreach (object o in services2) _injector.Bind(o.GetType(), o);
			foreach (object o in new object[] { new ViewModelController(), new WeeklyTournamentModel(), new AbTestingService(), new UpdateChecker() }) _injector.Bind(o.GetType(), o);
			// Injection runs only after all bindings are in place, so each object's fields can
			// find services bound after it.
			foreach (object o in services2.Concat(new object[] { _player, _injector.Get<IPromotionManager>(), _injector.Get<IOfferManager>(), _injector.Get<IVideoAdsManager>(), _injector.Get<IRegularEventsModel>(), _injector.Get<IBackend>(), _injector.Get<IFacebookManager>(), _injector.Get<IFacebookIntegrationService>() })) _injector.Inject(o);
			services.AddComponent<DontEverDestroyServices>().UiCamera = services.AddComponent<Camera>();
			_injector.Get<NetworkStateChangeManager>().Initialize();
			_injector.Get<IBackend>().Initialize();
			new GameObject("SpriteDatabase").AddComponent<SpriteDatabase>();
			bool ready = false;
			// Waits up to 60 frames for the flag that the callback sets after the modal manager's
			// initialisation.
			_injector.Get<CoroutineRunner>().StartRoutine(Then(_injector.Get<ModalSceneManager>().Initialize(), () => ready = true));
			PlayerLoop.RunUntil(() => ready, 60);
			// The player and IAP controller are initialised last, once the services they use are
			// injected and running.
			_player.Initialize();
			_injector.Get<IAPController>().Initialize();
		}

		private static T Field<T>(object target, string name)
		{
			// Walks the base types as well, because private fields of a base class are not found
			// through the derived type.
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null) return (T) f.GetValue(target);
			}
			throw new MissingFieldException(name);
		}

		/// <summary>What the scene file holds beyond the blank references the stand-in fills: the given number of cells in a root's list.</summary>
		private static void OnLoaded<TRoot, TCell>(string listField, int count) where TRoot : MonoBehaviour where TCell : MonoBehaviour
		{
			// The handler stays subscribed for later loads. The count check keeps it from adding
			// cells twice.
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				TRoot owner = Object.FindObjectOfType<TRoot>();
				if (owner == null || Field<System.Collections.IList>(owner, listField).Count > 0) return;
				for (int i = 0; i < count; i++)
				{
					TCell cell = new GameObject(typeof(TCell).Name + i).AddComponent<TCell>();
					SceneManager.FillReferences(cell, cell.gameObject);
					Field<System.Collections.IList>(owner, listField).Add(cell);
				}
			};
		}

		[Fact]
		public void ShopListsTheConfiguredCoinPacksWithTheirPrices()
		{
			Bind();
			// Four lanes, each of which is expected to show the configured price.
			OnLoaded<ShopCoinsRoot, ShopCoinsOrGoldEntryController>("goldLaneControllers", 4);

			_factory.Get<ShowShopCoinsAsyncCommand>().ExecuteAsync();
			Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<ShopCoinsOrGoldEntryController>() != null, 120));
			PlayerLoop.Run(2);

			var lanes = Object.FindObjectsOfType<ShopCoinsOrGoldEntryController>();
			Assert.Equal(4, lanes.Length);
			Assert.All(lanes, l => Assert.Equal("$0.99", Field<TMPro.TextMeshProUGUI>(l, "_priceText").text));
			// At least one pack is highlighted.
			Assert.Contains(lanes, l => Field<GameObject>(l, "_extraHighlightGameObject").activeSelf);
		}

		[Fact]
		public void UnpaidPurchaseGrantsNothing()
		{
			Bind();
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				// The popup sprites asset maps every popup type.
				foreach (var popup in Object.FindObjectsOfType<PopupRoot>())
					Field<PopupSprites>(popup, "_popupSprites").PopupSpriteMappings = Enum.GetValues(typeof(PopupType)).Cast<PopupType>().Select(p => new PopupSprites.PopupSpriteMapping { PopupType = p }).ToList();
			};
			int coins = _player.Coins.Amount;

			var purchase = _factory.Get<PerformIapPurchaseAsyncCommand>();
			purchase.ExecuteAsync("coins_1");
			PlayerLoop.Run(120);

			// An unpaid purchase leaves the coins unchanged, shows a popup and clears the store's
			// purchasing flag.
			Assert.Equal(coins, _player.Coins.Amount);
			Assert.NotNull(Object.FindObjectOfType<PopupRoot>());
			Assert.False(_injector.Get<IAPController>().IsStorePurchasing);
		}

		[Fact]
		public void PaidPromotionPurchaseIsConfirmedGrantedOnceAndItsPendingPurchaseCleared()
		{
			Bind();
			var promotions = _injector.Get<IPromotionManager>();
			promotions.Initialize();
			// Loads the mock promotion used by the paid purchase below.
			promotions.RefreshFromMockData();
			PlayerLoop.Run(2);
			int coins = _player.Coins.Amount;
			// Only this purchase is paid.
			StandInStore.PaysPurchases = true;
			bool consumed = false;
			_injector.Get<IAPController>().ProductConsumedSignal.AddListener(() => consumed = true);

			SceneManager.sceneLoaded += (scene, mode) =>
			{
				// The reward popup scene: a slot layout per reward count and the reward item prefab.
				foreach (var popup in Object.FindObjectsOfType<RewardPopupRoot>())
				{
					var states = Enumerable.Range(1, 4).Select(n => new GameObject("State" + n).AddComponent<ItemState>()).ToArray();
					// The state at index 0 gets one slot and the state at index 3 gets four.
					foreach (var state in states) state.items = Enumerable.Range(0, Array.IndexOf(states, state) + 1).Select(k => new GameObject("Slot" + k).transform).ToArray();
					var item = new GameObject("RewardItem").AddComponent<RewardItemController>();
					SceneManager.FillReferences(item, item.gameObject);
					Field<RewardSprites>(item, "_rewardSprites").RewardSpriteMappings = Enum.GetValues(typeof(RewardType)).Cast<RewardType>().Select(r => new RewardSprites.RewardSpriteMapping { RewardType = r }).ToList();
					typeof(RewardPopupRoot).GetField("rewardStates", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(popup, states);
					typeof(RewardPopupRoot).GetField("_rewardItemPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(popup, item.gameObject);
				}
			};
			_factory.Get<PerformIapPurchaseAsyncCommand>().ExecuteAsync(promotions.CurrentPromotion);
			Assert.True(PlayerLoop.RunUntil(() => consumed, 600));

			// The promotion grants 5000 coins exactly once, and its pending entry and the current
			// promotion are both cleared.
			Assert.Equal(coins + 5000, _player.Coins.Amount);
			Assert.Null(PendingPurchaseCache.LoadOrCreate().Get("offer_1"));
			Assert.Null(promotions.CurrentPromotion);
		}

		[Fact]
		public void ABackendRefreshAfterAMockRefreshFetchesAgain()
		{
			Bind();
			var promotions = _injector.Get<IPromotionManager>();
			promotions.Initialize();
			promotions.RefreshFromMockData();
			PlayerLoop.Run(2);
			Assert.NotNull(promotions.CurrentPromotion);

			promotions.RefreshFromBackend(); // the server stand-in offers no promotion
			// The backend refresh must fetch again rather than keep the mock promotion.
			Assert.True(PlayerLoop.RunUntil(() => promotions.CurrentPromotion == null, 300));
		}

		[Fact]
		public void SaleShowsItsItemsAndCountdownWhileInItsTimeRange()
		{
			Bind();
			var promotions = _injector.Get<IPromotionManager>();
			promotions.Initialize();
			promotions.RefreshFromMockData();
			PlayerLoop.Run(2);
			OnLoaded<SalesRoot, SalesItemController>("_salesItemControllerList", 4);
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				// The reward sprites asset maps every reward type.
				foreach (var cell in Object.FindObjectsOfType<SalesItemController>())
					Field<RewardSprites>(cell, "_rewardSprites").RewardSpriteMappings = Enum.GetValues(typeof(RewardType)).Cast<RewardType>().Select(t => new RewardSprites.RewardSpriteMapping { RewardType = t }).ToList();
			};

			_factory.Get<ShowSaleAsyncCommand>().ExecuteAsync(promotions.CurrentPromotion);
			Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectOfType<SalesItemController>() != null, 120));
			PlayerLoop.Run(2);

			var sale = Object.FindObjectOfType<SalesRoot>();
			// Four cells are supplied, but only three are expected active.
			Assert.Equal(3, Object.FindObjectsOfType<SalesItemController>().Count(c => c.gameObject.activeSelf));
			Assert.True(Field<MonoBehaviour>(sale, "_countdownTimer").gameObject.activeSelf);
		}

		[Fact]
		public void OfferIsGeneratedAndRejectedThroughItsCalls()
		{
			Bind();
			var offers = (OfferManager) _injector.Get<IOfferManager>();
			offers.Initialize();
			OfferModel rejected = null;
			// Captures the offer the rejection signal passes on.
			offers.LevelUpOfferRejected.AddListener(o => rejected = o);

			offers.GenerateLevelUpOffer();
			Assert.True(PlayerLoop.RunUntil(() => offers.CurrentOffer != null, 300));
			OfferModel offer = offers.CurrentOffer;
			offers.RejectLevelUpOffer(offer);
			Assert.True(PlayerLoop.RunUntil(() => rejected != null, 300));

			// The signal carries the same offer object, and rejection leaves no current offer.
			Assert.Same(offer, rejected);
			Assert.Null(offers.CurrentOffer);
		}

		[Fact]
		public void RewardedVideoGrantsItsRewardWithinTheDailyLimit()
		{
			Bind();
			var ads = _injector.Get<IVideoAdsManager>();
			ads.Initialize(null);
			_factory.Get<RefreshVideoAdsCommand>().Execute();
			Assert.True(PlayerLoop.RunUntil(() => ads.IsRewardButtonAvailable(RewardType.Coins), 600));
			int coins = _player.Coins.Amount;

			var show = _factory.Get<ShowVideoAdCommand>();
			show.ExecuteAsync("test");
			Assert.True(PlayerLoop.RunUntil(() => show.Result == ShowVideoAdCommand.ShowResult.End, 600));
			_factory.Get<ShowVideoAdRewardCommand>().ExecuteAsync(show.Result, RewardType.Coins, 100);
			Assert.True(PlayerLoop.RunUntil(() => _player.Coins.Amount == coins + 100, 600));
			// The single rewarded view is counted once.
			Assert.Equal(1, ads.CurrentDailyViews);

			// Seven more consumptions bring the day's views to eight, the limit also tested below.
			for (int i = 1; i < 8; i++) ads.PersistRewardConsumption(RewardType.Coins);
			Assert.False(ads.IsRewardButtonAvailable(RewardType.Coins));
		}

		/// <summary>
		/// A purchasable with fixed figures, so a saved pending purchase can be checked field by
		/// field.
		/// </summary>
		private class Promo : PurchasableModel
		{
			public override PurchaseType Type { get { return PurchaseType.Promotion; } }
			public override string BuyIdentifier { get { return "p"; } }
			public override bool IsAvailable() { return true; }
			public override MissionEoRCall.RewardsDelta GetRewards() { return new MissionEoRCall.RewardsDelta { CoinsDelta = 7 }; }
			public override string GetFullStorePackageIdentifier() { return "offer_2"; }
			public override int GetPackageNumber() { return 3; }
			public override double GetPrice() { return 1; }
			public override double GetRealPrice() { return 2; }
		}

		[Fact]
		public void PendingPurchaseSurvivesARestartAndIsGoneOnceRemoved()
		{
			PendingPurchaseCache.LoadOrCreate().AddAndSave("offer_2", new Promo());
			// Each check calls LoadOrCreate again after Reload, instead of holding on to one
			// cache.
			PlayerPrefs.Reload();

			PendingPurchase pending = PendingPurchaseCache.LoadOrCreate().Get("offer_2");
			Assert.Equal(3, pending.PackageNumber);
			// The pending purchase keeps the package number and coin delta from the purchasable.
			Assert.Equal(7, pending.Rewards.CoinsDelta);

			PendingPurchaseCache.LoadOrCreate().RemoveAndSave("offer_2");
			PlayerPrefs.Reload();
			Assert.Null(PendingPurchaseCache.LoadOrCreate().Get("offer_2"));
		}

		[Theory]
		[InlineData(-2, -1)]
		[InlineData(1, 2)]
		public void PromotionOutsideItsTimeRangeIsNotInRange(int startDays, int endDays)
		{
			// The round-trip format writes each time as UTC with its offset, for the parser to
			// read.
			string json = "{\"id\":\"p\",\"starts_at\":\"" + DateTime.UtcNow.AddDays(startDays).ToString("o") + "\",\"ends_at\":\"" + DateTime.UtcNow.AddDays(endDays).ToString("o") + "\",\"filter\":{},\"package\":{},\"images\":{}}";
			var promotion = new PromotionModel(PromotionsCall.ParsePromotionResponseFromString(json));

			Assert.False(promotion.IsInTimeRange);
			// Outside its time range a promotion reports no time left.
			Assert.Equal(TimeSpan.Zero, promotion.TimeLeft);
		}

		[Fact]
		public void DailyLimitStopsAtEightViewsAndAnExpiredCountIsReset()
		{
			var limits = new DailyLimits();
			// Eight gold views reach the limit, while coins keep a separate count.
			for (int i = 0; i < 8; i++) limits.UpdateWatchCount(RewardType.Gold);
			Assert.True(limits.IsLimitReached(RewardType.Gold));
			Assert.False(limits.IsLimitReached(RewardType.Coins));

			// A reset time one second in the past marks the count as expired, which lifts the
			// limit.
			limits.ResetTimes[RewardType.Gold] = DateTime.Now.AddSeconds(-1);
			Assert.False(limits.IsLimitReached(RewardType.Gold));
		}
	}
}
