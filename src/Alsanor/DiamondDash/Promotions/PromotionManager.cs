/*
 * Keeps at most one current promotion, persists it under the "Promotion" key, and replaces it from
 * the backend or from a bundled mock response. Initialize must run first: it loads the cache,
 * injects dependencies into a restored promotion, starts preloading that promotion's images and
 * subscribes to level-ups. A trigger check sets HasEnqueueablePromotion when the current promotion
 * is available for that trigger. EnqueuePromotion later consumes the flag: it shows the sales
 * intro first for an inactive first package, and then the sale. Each successful refresh replaces
 * or clears the promotion, dispatches PromotionUpdated with the result and saves.
 */
namespace Alsanor.DiamondDash.Promotions
{
    using System.Collections;
    using Foundation;
    using Foundation.Commands;
    using Foundation.Injection;
    using Foundation.Signals;
    using Foundation.Utils.Coroutines;
    using MainPlayer;
    using Newtonsoft.Json;
    using Services.ImageCache;
    using Services.ImageCache.Facebook;
    using Services.Payment;
    using Services.Social.Facebook;
    using CoreGame.MainMenu.Sales;
    using CoreGame.MainMenu.Sales.SalesIntro;
    using UnityEngine;
    using Utils;
    using Coroutine = UnityEngine.Coroutine;
    using Backend;

    public class PromotionManager : IPromotionManager
    {
        [Inject]
        CommandFactory _commandFactory;

        [Inject]
        IBackend _backend;

        [Inject]
        IMainPlayer _mainPlayer;

        [Inject]
        CoroutineRunner _coroutineRunner;

        [Inject]
        IAPController _iapController;

        [Inject]
        IAPModel _iapModel;

        [Inject]
        IFacebookIntegrationService _facebookIntegration;

        [Inject]
        IImageCacheService _imageCacheService;

        [Inject]
        Injector _injector;

        /// <summary>
        /// Holds the refresh in progress. While it is set, RefreshFromBackend and
        /// RefreshFromMockData return it instead of starting a second refresh; the enumerators
        /// clear it when they finish.
        /// </summary>
        Coroutine _refreshFromBackendCoroutine;
        /// <summary>
        /// Null until Initialize runs, so every member that reads CurrentPromotion needs Initialize
        /// first. IsPromotionAvailable is the only member that checks it for null.
        /// </summary>
        CachedData _cachedData;
        readonly Signal<PromotionModel> _promotionUpdatedSignal = new Signal<PromotionModel>();

        [JsonObject(MemberSerialization.Fields)]
        private class CachedData : CommonSerializer<CachedData>
        {
            public PromotionModel CurrentPromotion;
        }

        public PromotionModel CurrentPromotion
        {
            get { return _cachedData.CurrentPromotion; }
        }

        public bool HasEnqueueablePromotion { get; private set; }

        public Signal<PromotionModel> PromotionUpdated
        {
            get { return _promotionUpdatedSignal; }
        }

        public void Initialize()
        {
            // Loads the saved promotion or creates an empty cache under the same key that Save
            // writes to.
            _cachedData = CommonSerializer<CachedData>.LoadOrCreate("Promotion", 1, null);

            if (_cachedData.CurrentPromotion != null)
            {
                // The model opts in to JSON per property, so its injected services are not
                // restored from the cache. They must be injected again before IsAvailable or
                // ActivatePromotion can use them.
                _injector.Inject(_cachedData.CurrentPromotion);
                _coroutineRunner.StartRoutine(PreloadPromotionImages());
            }

            // Every level-up re-checks the current promotion against the AfterLevelUp trigger; the
            // level argument is not used.
            _mainPlayer.LevelUpSignal.AddListener(delegate(int level)
            {
                CheckForEnqueuablePromotionForTrigger(PromoTrigger.AfterLevelUp);
            });
        }

        public Coroutine RefreshFromBackend()
        {
            if (_refreshFromBackendCoroutine != null)
            {
                return _refreshFromBackendCoroutine;
            }

            _refreshFromBackendCoroutine = _coroutineRunner.StartRoutine(RefreshFromBackendEnumerator());

            return _refreshFromBackendCoroutine;
        }

        /// <summary>
        /// Shares the guard with RefreshFromBackend, so only one of the two refreshes runs at a
        /// time.
        /// </summary>
        public Coroutine RefreshFromMockData()
        {
            if (_refreshFromBackendCoroutine != null)
            {
                return _refreshFromBackendCoroutine;
            }

            _refreshFromBackendCoroutine = _coroutineRunner.StartRoutine(RefreshFromMockDataEnumerator());

            return _refreshFromBackendCoroutine;
        }

        public bool IsPromotionAvailable()
        {
            // True only when a promotion exists, passes every IsAvailable check, and is marked
            // active in PlayerPrefs, for example by ActivatePromotion.
            return _cachedData != null && _cachedData.CurrentPromotion != null && _cachedData.CurrentPromotion.IsAvailable() && _cachedData.CurrentPromotion.IsActive;
        }

        /// <summary>
        /// Only ever raises the flag: a trigger that does not match leaves an earlier true value in
        /// place, and only EnqueuePromotion clears it.
        /// </summary>
        public void CheckForEnqueuablePromotionForTrigger(PromoTrigger triggerType)
        {
            PromotionModel newModel = GetPromotionModelForTrigger(triggerType);

            if (newModel != null)
            {
                HasEnqueueablePromotion = true;
                Debug.Log("[PROMO] Promotion " + newModel.BuyIdentifier + " allowed to be shown by trigger " + triggerType);
            }
        }

        public IEnumerator EnqueuePromotion()
        {
            if (!HasEnqueueablePromotion)
            {
                yield break;
            }

            if (CurrentPromotion == null)
            {
                yield break;
            }

            // A first package that was never activated gets the intro screen. Once the intro
            // command finishes it is activated, which also dispatches PromotionUpdated; other
            // packages skip this step.
            if (!CurrentPromotion.IsActive && CurrentPromotion.IsFirstPackage)
            {
                ShowSalesIntroAsyncCommand getSalesIntroAsyncCommand = _commandFactory.Get<ShowSalesIntroAsyncCommand>();
                yield return getSalesIntroAsyncCommand.ExecuteAsync(CurrentPromotion);
                CurrentPromotion.ActivatePromotion();
            }

            Debug.Log("[PROMO] Promotion " + CurrentPromotion.BuyIdentifier + " will be shown!");
            // The flag is cleared before the sale is shown, so the promotion is not enqueued again
            // unless another trigger matches.
            HasEnqueueablePromotion = false;

            var getSalesAsyncCommand = _commandFactory.Get<ShowSaleAsyncCommand>();
            yield return getSalesAsyncCommand.ExecuteAsync(CurrentPromotion);
        }

        public void ConfirmPromotionPurchase(PromotionModel model)
        {
            Debug.Log("[PROMO] ConfirmPromotionPurchase");
            model.BoughtPromotion();
            // Drops the bought promotion from memory at once; the cache file is rewritten only
            // when the following refresh succeeds.
            _cachedData.CurrentPromotion = null;
            _coroutineRunner.StartRoutine(RefreshFromBackendEnumerator());
        }

        IEnumerator RefreshFromBackendEnumerator()
        {
            DiamondDash.Backend.Calls.PromotionsCall promoCall = new DiamondDash.Backend.Calls.PromotionsCall();
            yield return _backend.Request(promoCall);

            // On a failed request nothing is replaced, dispatched or saved; only the guard is
            // cleared.
            bool successful = !promoCall.IsError;

            if (successful)
            {
                var responseItem = promoCall.ParseResponse();

                // A valid response replaces the promotion with a fresh model, which is injected
                // before its images are preloaded. An invalid or null response clears it, and
                // listeners receive the new value either way, null included.
                if (responseItem != null && responseItem.IsValid)
                {
                    _cachedData.CurrentPromotion = new PromotionModel(responseItem);
					_injector.Inject(_cachedData.CurrentPromotion);
                    _coroutineRunner.StartRoutine(PreloadPromotionImages());
                }
                else
                {
                    _cachedData.CurrentPromotion = null;
                }

                PromotionUpdated.Dispatch(_cachedData.CurrentPromotion);
                Save();
            }

            // Reached only after the request has yielded, so RefreshFromBackend has already stored
            // the coroutine by the time it is cleared here.
            _refreshFromBackendCoroutine = null;
        }

        IEnumerator RefreshFromMockDataEnumerator()
        {
            // Reads the mock response from a Resources text asset. If the asset is missing, the
            // cached promotion is left untouched and nothing is dispatched.
            TextAsset jsonTextAsset = Resources.Load<TextAsset>("Mocks/Backend/PromotionsCall");

            if (jsonTextAsset != null)
            {
                var responseItem = DiamondDash.Backend.Calls.PromotionsCall.ParsePromotionResponseFromString(jsonTextAsset.text);

                if (responseItem != null && responseItem.IsValid)
                {
                    _cachedData.CurrentPromotion = new PromotionModel(responseItem);
					_injector.Inject(_cachedData.CurrentPromotion);
                    _coroutineRunner.StartRoutine(PreloadPromotionImages());
                }
                else
                {
                    _cachedData.CurrentPromotion = null;
                }

                PromotionUpdated.Dispatch(_cachedData.CurrentPromotion);
                Save();
            }

            // The guard is cleared after the yield: StartRoutine runs up to it before the guard is set.
            yield return null;
            _refreshFromBackendCoroutine = null;
        }

        void Save()
        {
            _cachedData.Save("Promotion", null);
        }

        PromotionModel GetPromotionModelForTrigger(PromoTrigger triggerType)
        {
            // Returns the current promotion only when it is available and its trigger equals the
            // requested one. A promotion whose trigger parsed to None matches only a None request.
            if (CurrentPromotion != null && CurrentPromotion.IsAvailable() && CurrentPromotion.TriggerType == triggerType)
            {
                return CurrentPromotion;
            }

            return null;
        }

        /// <summary>
        /// Downloads each image not yet in the image cache, one after another. IsAvailable fails
        /// until every image is cached, so a new promotion cannot be enqueued before then.
        /// </summary>
        IEnumerator PreloadPromotionImages()
        {
            if (CurrentPromotion != null)
            {
                foreach (PromotionModel.PromotionImage image in CurrentPromotion.Images)
                {
                    if (_imageCacheService.HasSprite(image.HashKey) == false)
                    {
                        yield return _commandFactory.Get<LoadImageFromUrlCommand>().Run(image.HashKey, image.Url);
                    }
                }
            }
        }
    }
}
