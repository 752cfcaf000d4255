/*
 * Wraps the Fyber SDK's rewarded video ads behind IVideoAdsService and reports progress as a State
 * broadcast on VideoAdsStatusUpdatedSignal. Init runs a coroutine that configures Fyber, attaches
 * handlers to the static FyberCallback events, waits a configured delay, moves to Idle and fires
 * VideoAdsInitialisedSignal. Refresh asks the SDK for an offer. The SDK callbacks then store the
 * offered ad and set the state, and ShowAd plays the stored ad once. Every state change goes
 * through SetState, so listeners hear only real changes.
 */
using System.Collections;
using System.Collections.Generic;
using FyberPlugin;
using UnityEngine;
using Alsanor.Coroutines;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.VideoAds
{
	public class VideoAdsService : IVideoAdsService
	{
		/// <summary>
		/// Idle follows initialisation, the Offers states follow Refresh, and AbortedOffer or
		/// CompletedOffer follow playback; Error can come from connectivity, requests, playback or
		/// native errors.
		/// </summary>
		public enum State
		{
			NotInitialized,
			Idle,
			RefreshingOffers,
			OffersAvailable,
			OffersUnavailable,
			Playing,
			AbortedOffer,
			CompletedOffer,
			Error,
			DeviceBlacklisted
		}
		
		private const string RESULT_CLOSE_FINISHED = "CLOSE_FINISHED";
		private const string RESULT_CLOSE_ABORTED = "CLOSE_ABORTED";
		private const string RESULT_ERROR = "ERROR";
		private FyberPlugin.Settings _settings;
		/// <summary>
		/// Latest rewarded-video ad offered by the SDK. ShowAd plays and clears it, so another
		/// offer must arrive before the next ShowAd does anything.
		/// </summary>
		private Ad _videoAd;
		private State _state = State.NotInitialized;
		/// <summary>
		/// Device models for which Refresh refuses to request ads; null means no device is
		/// excluded.
		/// </summary>
		private List<string> _deviceBlacklist;
		/// <summary>
		/// Native errors seen since the last flush in OnNativeError.
		/// </summary>
		private int _fyberNativeExceptionCounter;

		[Inject]
		private IBackend _backend;

		[Inject]
		private UserSettings _userSettings;
		
		private Signal<State> _videoAdsStatusUpdatedSignal = new Signal<State>();
		public Signal<State> VideoAdsStatusUpdatedSignal
		{
			get { return _videoAdsStatusUpdatedSignal; }
		}
		
		private Signal _videoAdsInitialisedSignal = new Signal();
		public Signal VideoAdsInitialisedSignal
		{
			get { return _videoAdsInitialisedSignal; }
		}
		
		private string _fyberNativeExceptionsMessages = string.Empty;

		/// <summary>
		/// The finalizer detaches the handlers from the static FyberCallback events.
		/// </summary>
		~VideoAdsService()
		{
			DeregisterCallbacks();
		}

		private void RegisterCallbacks()
		{
			FyberCallback.AdAvailable += OnAdAvailable;
			FyberCallback.AdNotAvailable += OnAdNotAvailable;
			FyberCallback.RequestFail += OnRequestFail;
			FyberCallback.AdStarted += OnAdStarted;
			FyberCallback.AdFinished += OnAdFinished;
			FyberCallback.NativeError += OnNativeError;
		}

		private void DeregisterCallbacks()
		{
			FyberCallback.AdAvailable -= OnAdAvailable;
			FyberCallback.AdNotAvailable -= OnAdNotAvailable;
			FyberCallback.RequestFail -= OnRequestFail;
			FyberCallback.AdStarted -= OnAdStarted;
			FyberCallback.AdFinished -= OnAdFinished;
			FyberCallback.NativeError -= OnNativeError;
		}

		/// <summary>
		/// Returns at once and the work runs over frames in InitAsync, so callers wait for
		/// VideoAdsInitialisedSignal before relying on the state.
		/// </summary>
		public void Init(List<string> deviceBlacklist, bool requestInitialAd)
		{
			WooDebug.Log("[ADS] Fyber : INIT START");
			CoroutineRunner.StartRoutine(InitAsync(deviceBlacklist, requestInitialAd));
		}

		public void SetGdprConsent(bool value)
		{
			User.SetGdprConsent(value);
		}

		private IEnumerator InitAsync(List<string> deviceBlacklist, bool requestInitialAd)
		{
			// SetState ignores repeats, so a first Init broadcasts nothing here, while a second
			// Init from another state does broadcast NotInitialized.
			SetState(State.NotInitialized);
			_deviceBlacklist = deviceBlacklist;

			User.SetGdprConsent(_userSettings.AdPersonalised);
            
			_settings = Fyber.With("YOUR_FYBER_APP_ID")
							 .WithUserId(_backend.GetUserId())
							 .WithSecurityToken("YOUR_FYBER_SECURITY_TOKEN")
							 .Start();
			// A failed Fyber start is only logged; callbacks are still registered and the service
			// still reaches Idle.
			if (_settings != null)
			{
				// Fyber's own reward and completion notices start switched off; Refresh can turn
				// them on for a single request.
				_settings.NotifyUserOnReward(false);
				_settings.NotifyUserOnCompletion(false);
			}
			else
			{
				WooDebug.Log("[ADS] Fyber : ERROR INITIALISATION FAILED");
			}

			RegisterCallbacks();

			// The state stays NotInitialized for the whole configured delay.
			yield return new WaitForSeconds(DdConfiguration.Services.VideoAdsService.Fyber.InitialisationDelay);
			
			WooDebug.Log("[ADS] Fyber : INIT FINISHED");
			SetState(State.Idle);
			_videoAdsInitialisedSignal.Dispatch();
			
			// The request follows the signal, so listeners learn of Idle before any offer state.
			if (requestInitialAd)
			{
				Refresh();
			}
		}

		private IEnumerator DelayedRefresh()
		{
			yield return new WaitForSeconds(10);
			Refresh();
		}

		/// <summary>
		/// Offline wins over the blacklist, and the blacklist wins over a pending request. A call
		/// while RefreshingOffers is ignored, so repeated calls send one request until an SDK
		/// callback moves the state on.
		/// </summary>
		public void Refresh(bool shouldNotifyUserOnReward = false)
		{
			if (NetworkHelper.IsOffline())
			{
				SetState(State.Error);
				return;
			}

			// Compares SystemInfo.deviceModel exactly with each list entry; a listed device lands
			// in DeviceBlacklisted and sends no request.
			if (_deviceBlacklist != null
				&& _deviceBlacklist.Contains(SystemInfo.deviceModel))
			{
				WooDebug.Log("[ADS] Fyber : DON'T SHOW VIDEO ADS BECAUSE " + SystemInfo.deviceModel + " IS BLACKLISTED");
				SetState(State.DeviceBlacklisted);
			}
			else if (_state != State.RefreshingOffers)
			{
				WooDebug.Log("[ADS] Fyber : REFRESH USING DEVICE " + SystemInfo.deviceModel);
				SetState(State.RefreshingOffers);
				// The one flag drives both the virtual-currency reward notice and the completion
				// notice for this request.
				var virtualCurrencyRequester = VirtualCurrencyRequester.Create()
				                                                       .NotifyUserOnReward(shouldNotifyUserOnReward);
				RewardedVideoRequester.Create()
									  .NotifyUserOnCompletion(shouldNotifyUserOnReward)
									  .WithVirtualCurrencyRequester(virtualCurrencyRequester)
									  .Request();
			}
		}

		/// <summary>
		/// Offline sets Error and keeps the stored ad. With no stored ad the call does nothing and
		/// the state is untouched.
		/// </summary>
		public void ShowAd()
		{
			if (NetworkHelper.IsOffline())
			{
				SetState(State.Error);
				return;
			}

			if (_videoAd != null)
			{
				SetState(State.Playing);
				_videoAd.Start();
				// Clearing the ad right after starting it means each offered ad plays at most
				// once.
				_videoAd = null;
			}
		}

		public State GetState()
		{
			return _state;
		}
		
		private void OnAdAvailable(Ad ad)
		{
			WooDebug.Log("[ADS] Fyber : Ad avaiable");
			// Only rewarded-video offers are kept; other formats leave both the ad and the state
			// as they are.
			if (ad.AdFormat == AdFormat.REWARDED_VIDEO)
			{
				_videoAd = ad;
				SetState(State.OffersAvailable);
			}
		}

		private void OnAdNotAvailable(AdFormat adFormat)
		{
			WooDebug.Log("[ADS] Fyber : Ad not avaiable");
			if (adFormat == AdFormat.REWARDED_VIDEO)
			{
				SetState(State.OffersUnavailable);
			}
		}

		private void OnRequestFail(RequestError error)
		{
			WooDebug.Log("[ADS] Fyber : REQUEST FAILED : " + error.Description);
			SetState(State.Error);
		}

		private void OnAdStarted(Ad ad)
		{
			if (ad.AdFormat == AdFormat.REWARDED_VIDEO)
			{
				WooDebug.Log("[ADS] Fyber : VIDEO AD STARTED");
			}
		}

		private void OnAdFinished(AdResult result)
		{
			if (result.AdFormat == AdFormat.REWARDED_VIDEO)
			{
				WooDebug.Log("[ADS] Fyber : AD FINISHED WITH RESULT : " + result.Message);
				if (result.Status == AdStatus.OK)
				{
					// An OK status still needs a known message: CLOSE_ABORTED gives AbortedOffer,
					// CLOSE_FINISHED gives CompletedOffer, and any other text is treated as a
					// playback error.
					switch (result.Message)
					{
						case RESULT_CLOSE_ABORTED:
							SetState(State.AbortedOffer);
							break;
						case RESULT_CLOSE_FINISHED:
							SetState(State.CompletedOffer);
							break;
						default:
							WooDebug.Log("[ADS] Fyber : ERROR PLAYING VIDEO : " + result.Message);
							SetState(State.Error);
							break;
					}
				}
				else
				{
					WooDebug.Log("[ADS] Fyber : ERROR PLAYING VIDEO: " + result.Message);
					SetState(State.Error);
				}
			}
		}
		
		/// <summary>
		/// Broadcasts only on a real change: two failures in a row, Error then Error, dispatch
		/// once.
		/// </summary>
		private void SetState(State newState)
		{
			if (newState != _state)
			{
				_state = newState;
				BroadcastState();
			}
		}

		private void BroadcastState()
		{
			_videoAdsStatusUpdatedSignal.Dispatch(_state);
		}
		
		/// <summary>
		/// Fyber Native Exception handler
		/// This function will be called whenever a native exception occurred (as reported by the native SDK)
		/// The handler collects each native exception, writes a warning in the console once more than five errors occurred,
		/// then resets its state.
		/// </summary>
		/// <param name="message">The message.</param>
		private void OnNativeError(string message)
		{
			_fyberNativeExceptionCounter++;
			_fyberNativeExceptionsMessages += $"{message} ";
			// The count must exceed the configured threshold: with a threshold of 5, the sixth
			// error logs the warning and resets both the count and the collected messages.
			if (_fyberNativeExceptionCounter > DdConfiguration.Services.VideoAdsService.Fyber.ExeptionAmountFlush)
			{
				string warnMsg = $"[ADS] Fyber : {_fyberNativeExceptionCounter} NATIVE EXCEPTIONS OCCURED";
				WooDebug.Log($"[ADS] Fyber : WARNING {warnMsg}");
				_fyberNativeExceptionsMessages = string.Empty;
				_fyberNativeExceptionCounter = 0;
			}
			// Each native error moves the service to Error, whether or not the warning fired.
			SetState(State.Error);
		}
	}
}
