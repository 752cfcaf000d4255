/*
 * Keeps at most one level-up offer for the main player, saves it in cached data under the key
 * "Offer", and fetches or rejects it through backend calls run as coroutines. Initialize must run
 * first. It loads the cache, injects and re-prices any stored offer, and subscribes to level-up so
 * that each level-up requests a generation. Generation and rejection share one coroutine slot, so
 * while either is in flight both public calls return the running coroutine instead of starting
 * another. Outcomes reach listeners through the generated, accepted and rejected signals.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.Payment;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Offers
{
	public class OfferManager : IOfferManager
	{
		[Inject] private CommandFactory _commandFactory;
		[Inject] private IBackend _backend;
		[Inject] private IMainPlayer _mainPlayer;
		[Inject] private CoroutineRunner _coroutineRunner;
		[Inject] private IAPController _iapController;
		[Inject] private IAPModel _iapModel;
		[Inject] private Injector _injector;

		/// <summary>
		/// Shared by generation and rejection. It is non-null while one of them is in flight and is
		/// cleared as the last step of each enumerator.
		/// </summary>
		private Coroutine _refreshFromBackendCoroutine;
		private CachedData _cachedData;

		public OfferModel CurrentOffer
		{
			// Requires Initialize to have run, since _cachedData is null before that.
			get { return _cachedData.CurrentOffer; }
		}

		public Signal<OfferModel> LevelUpOfferGenerated { get; private set; }
		public Signal<OfferModel> LevelUpOfferAccepted { get; private set; }
		public Signal<OfferModel> LevelUpOfferRejected { get; private set; }

		public OfferManager()
		{
			LevelUpOfferGenerated = new Signal<OfferModel>();
			LevelUpOfferAccepted = new Signal<OfferModel>();
			LevelUpOfferRejected = new Signal<OfferModel>();
		}

		public bool CanProvideOffers()
		{
			// Uses the same level threshold as the PlayerLevel check in OfferModel.IsAvailable.
			return _mainPlayer.Level >= 9;
		}

		public bool IsOfferAvailable()
		{
			return CurrentOffer != null && CurrentOffer.IsAvailable();
		}

		public void Initialize()
		{
			// Loads the data written by Save under the same key, or creates fresh data holding no
			// offer.
			_cachedData = CachedData.LoadOrCreate("Offer", 1, null);

			if (_cachedData.CurrentOffer != null)
			{
				// A deserialized offer has no injected services, and UpdatePricesAndTexts uses the
				// injected IAP model and controller, so injection must come first.
				_injector.Inject(_cachedData.CurrentOffer);
				// Re-saves only when the store price differs from the stored one by more than
				// 0.01.
				if (_cachedData.CurrentOffer.UpdatePricesAndTexts())
				{
					Save();
				}
			}

			_mainPlayer.LevelUpSignal.AddListener(OnLevelUpDetected);
		}

		public Coroutine GenerateLevelUpOffer()
		{
			Debug.Log("[OFFER] GenerateLevelUpOffer");
			// Returns whatever coroutine is running, so callers can yield on it. A generate call
			// made during a rejection gets the rejection coroutine.
			if (_refreshFromBackendCoroutine != null)
			{
				return _refreshFromBackendCoroutine;
			}

			_refreshFromBackendCoroutine = _coroutineRunner.StartRoutine(GenerateOfferFromBackendEnumerator());
			return _refreshFromBackendCoroutine;
		}

		public Coroutine RejectLevelUpOffer(OfferModel offer)
		{
			Debug.Log("[OFFER] RejectLevelUpOffer");
			// As in GenerateLevelUpOffer, a running generation is returned here instead of
			// starting the rejection, and the offer argument is then not used.
			if (_refreshFromBackendCoroutine != null)
			{
				return _refreshFromBackendCoroutine;
			}

			_refreshFromBackendCoroutine = _coroutineRunner.StartRoutine(RejectOfferFromBackendEnumerator(offer));
			return _refreshFromBackendCoroutine;
		}

		public void ConfirmOffer(OfferModel offer)
		{
			Debug.Log("[OFFER] ConfirmOffer");

			LevelUpOfferAccepted.Dispatch(offer);

			// The signal is dispatched before the offer is cleared, so listeners still see it as
			// CurrentOffer. No backend call is made here.
			_cachedData.CurrentOffer = null;
			Save();
		}

		private void OnLevelUpDetected(int level)
		{
			GenerateLevelUpOffer();
		}

		private IEnumerator GenerateOfferFromBackendEnumerator()
		{
			var generateOfferCall = new GenerateOfferMobileCall();
			yield return _backend.Request(
				generateOfferCall,
				TimeoutBehaviourType.DiscardFromQueue);

			var successful = !generateOfferCall.IsError;
			if (successful)
			{
				var result = generateOfferCall.ParseResponse();
				// A null parse result means no offer. The cleared state is still saved and
				// dispatched, so LevelUpOfferGenerated listeners can receive null.
				if (result != null)
				{
					_cachedData.CurrentOffer = new OfferModel();
					_injector.Inject(_cachedData.CurrentOffer);
					_cachedData.CurrentOffer.InitializeForMobile(result);
				}
				else
				{
					_cachedData.CurrentOffer = null;
				}

				Save();

				LevelUpOfferGenerated.Dispatch(_cachedData.CurrentOffer);
			}
			else
			{
				// On a failed call the offer is dropped in memory only: nothing is saved or
				// dispatched, so the stored copy remains until the next Save.
				_cachedData.CurrentOffer = null;
			}

			// Frees the shared slot so the next generate or reject call can start a new coroutine.
			_refreshFromBackendCoroutine = null;
		}

		private IEnumerator RejectOfferFromBackendEnumerator(OfferModel offer)
		{

			var backendCall = new RejectOfferCall();
			yield return _backend.Request(backendCall);

			var successful = !backendCall.IsError;
			if (successful)
			{
				var response = backendCall.ParseResponse();
				// Only a valid response clears the offer, but any successful call still saves and
				// dispatches the rejection.
				if (response.IsValid)
				{
					_cachedData.CurrentOffer = null;
				}

				Save();

				LevelUpOfferRejected.Dispatch(offer);
			}

			_refreshFromBackendCoroutine = null;
		}

		private void Save()
		{
			Debug.Log("Saving offer: " + _cachedData.CurrentOffer);
			_cachedData.Save("Offer", null);
		}

		/// <summary>
		/// Fields serialization makes the public CurrentOffer field persist. OfferModel itself opts
		/// in per property.
		/// </summary>
		[Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.Fields)]
		private class CachedData : CommonSerializer<CachedData>
		{
			public OfferModel CurrentOffer;
		}
	}
}
