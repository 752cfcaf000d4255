// Stand-in for the Fyber SDK for Unity (FyberPlugin): logs what it is asked; a video request answers that no ad is available, so no ad is ever shown.
using System;
using UnityEngine;

namespace FyberPlugin
{
	public enum AdFormat { UNKNOWN, OFFER_WALL, REWARDED_VIDEO, INTERSTITIAL, BANNER }

	public enum AdStatus { OK, Error }

	public class RequestError
	{
		public string Description { get; internal set; }
	}

	public class AdResult
	{
		public AdFormat AdFormat { get; internal set; }
		public AdStatus Status { get; internal set; }
		public string Message { get; internal set; }
	}

	public class Ad
	{
		public AdFormat AdFormat { get; internal set; }

		public void Start()
		{
			Debug.Log("[Fyber stand-in] Ad.Start " + AdFormat);
			FyberCallback.OnAdStarted(this);
			// The ad finishes at once with the CLOSE_ABORTED message, as though the user closed it
			// early, and nothing is shown.
			FyberCallback.OnAdFinished(new AdResult { AdFormat = AdFormat, Status = AdStatus.OK, Message = "CLOSE_ABORTED" });
		}
	}

	public static class FyberCallback
	{
		/// <summary>
		/// AdAvailable, RequestFail and NativeError are never raised in this stub.
		/// </summary>
		public static event Action<Ad> AdAvailable;
		public static event Action<AdFormat> AdNotAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<Ad> AdStarted;
		public static event Action<AdResult> AdFinished;
		public static event Action<string> NativeError;

		internal static void OnAdNotAvailable(AdFormat format) { AdNotAvailable?.Invoke(format); }

		internal static void OnAdStarted(Ad ad) { AdStarted?.Invoke(ad); }

		internal static void OnAdFinished(AdResult result) { AdFinished?.Invoke(result); }
	}

	public static class User
	{
		public static void SetGdprConsent(bool consent) { Debug.Log("[Fyber stand-in] SetGdprConsent " + consent); }
	}

	public class Settings
	{
		/// <summary>
		/// Like WithUserId, WithSecurityToken and the requesters' setters, this ignores its
		/// argument and only returns the same object.
		/// </summary>
		public Settings NotifyUserOnReward(bool notify) { return this; }

		public Settings NotifyUserOnCompletion(bool notify) { return this; }
	}

	public class Fyber
	{
		private readonly string _appId;

		private Fyber(string appId) { _appId = appId; }

		public static Fyber With(string appId) { return new Fyber(appId); }

		public Fyber WithUserId(string userId) { return this; }

		public Fyber WithSecurityToken(string securityToken) { return this; }

		public Settings Start()
		{
			Debug.Log("[Fyber stand-in] Start " + _appId);
			return new Settings();
		}
	}

	public class VirtualCurrencyRequester
	{
		public static VirtualCurrencyRequester Create() { return new VirtualCurrencyRequester(); }

		public VirtualCurrencyRequester NotifyUserOnReward(bool notify) { return this; }
	}

	public class RewardedVideoRequester
	{
		public static RewardedVideoRequester Create() { return new RewardedVideoRequester(); }

		public RewardedVideoRequester NotifyUserOnCompletion(bool notify) { return this; }

		public RewardedVideoRequester WithVirtualCurrencyRequester(VirtualCurrencyRequester requester) { return this; }

		public void Request()
		{
			Debug.Log("[Fyber stand-in] rewarded video requested; none available");
			FyberCallback.OnAdNotAvailable(AdFormat.REWARDED_VIDEO);
		}
	}

	public class BannerSize
	{
		public BannerSize(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public int width { get; private set; }
		public int height { get; private set; }
	}

	public class NetworkBannerSize
	{
		public NetworkBannerSize(string network, BannerSize size)
		{
			this.network = network;
			this.size = size;
		}

		public string network { get; private set; }
		public BannerSize size { get; private set; }
	}
}
