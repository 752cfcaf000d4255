/*
 * Keeps a persistent queue of backend calls and sends them to the server in order from a coroutine
 * started by Initialize. Request wraps a call in a container, appends it, merges the queue while
 * offline, and returns an enumerator that waits until the call is processed or times out.
 * ProcessLoop checks the queue every frame and drops timed-out containers marked for discard. It
 * then sends calls one by one, stopping at the first that is not processed and retrying after a
 * wait. Responses are written onto each call. A second coroutine saves the queue to PlayerPrefs
 * once a second whenever it has changed.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation;
using System;
using System.Text;
using UnityEngine.Networking;
using Newtonsoft.Json;
using System.Collections.Generic;
using Alsanor.DiamondDash.Utils;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Newtonsoft.Json.Linq;
using Alsanor.DeviceInfo;

namespace Alsanor.DiamondDash.Backend
{
	/// <summary>
	/// Sends/Recieves calls to/from the BackendCallContainer.
	/// Supports timeouts
	/// Caches calls to be resent later
	/// Tlrd;
	/// You send calls and the response eventually will be stored in the call.
	///  if Call.IsError is true, details are in Call.Response
	/// </summary>
	public class Backend : IBackend
	{
		/// <summary>
		/// Filled by the injector; Initialize and every send path depend on these, so the object
		/// must be injected before Initialize is called.
		/// </summary>
		[Inject]
		private CommandFactory
			_commandFactory;

		[Inject]
		private CoroutineRunner
			_coroutineRunner;

		[Inject]
		private IFacebookManager
			_facebookManager;

		[Inject]
		private AppVersionService
			_versionService;

		/// <summary>
		/// PlayerPrefs key under which the queue is saved; the constructor replaces it only for a
		/// non-empty argument.
		/// </summary>
		private readonly string PlayerPrefsKey = "BackendCalls";

		private Coroutine
			_processCoroutine;

		/// <summary>
		/// Indicates if this was merged
		/// </summary>
		private bool _merged;

		/// <summary>
		/// Null until Initialize runs, so QueueCount, Request and PrintQueueForDebug need
		/// Initialize first.
		/// </summary>
		private CachedData _cachedData;

		/// <summary>
		/// Set whenever the queue changes; SaveProcess clears it after writing, so several changes
		/// within one second produce a single save.
		/// </summary>
		private bool _isDirty;


		public Backend(string playerPrefsKey="")
		{
			if (!string.IsNullOrEmpty(playerPrefsKey))
			{
				PlayerPrefsKey = playerPrefsKey;
			}
		}

		//API

		public int QueueCount { get { return _cachedData.BackendCallContainers.Count; } }

		/// <summary>
		/// TypeNameHandling.All writes type names into the JSON, so saved calls reload as their
		/// concrete BackendCall subclasses. A new settings object is built on each access.
		/// </summary>
		private static JsonSerializerSettings SerializationSettings
		{
			get
			{
				return new JsonSerializerSettings
				{
					// $type is saved in json
					TypeNameHandling = TypeNameHandling.All
				};
			}
		}

		/// <summary>
		/// Loads any queue saved by an earlier session before the send loop starts, so unsent calls
		/// are retried.
		/// </summary>
		public void Initialize()
		{
			_cachedData = InitializeCachedData();
			_processCoroutine = _coroutineRunner.StartCoroutine(ProcessLoop());
			_coroutineRunner.StartCoroutine(SaveProcess());
		}

		public IEnumerator Request(BackendCall backendCall)
		{
			return Request(backendCall, TimeoutBehaviourType.Wait);
		}

		/// <summary>
		/// While offline, the merge command replaces the whole list with its merged result right
		/// after the new call is added. The returned enumerator waits on the container, not on the
		/// send loop.
		/// </summary>
		public IEnumerator Request(BackendCall backendCall, TimeoutBehaviourType timeoutBehaviour)
		{
			BackendCallContainer backendCallContainer = new BackendCallContainer(backendCall, timeoutBehaviour);
			_cachedData.BackendCallContainers.Add(backendCallContainer);
			if (NetworkHelper.IsOffline())
			{
				_cachedData.BackendCallContainers =
					_commandFactory.Get<MergeBackendCallsCommand>().RunMergeCalls(_cachedData.BackendCallContainers);
			}

			_isDirty = true;
			return backendCallContainer.WaitTillProcessedOrTimeout();
		}

		/// <summary>
		/// Falls back to the device id when no Facebook user id is set.
		/// </summary>
		public string GetUserId()
		{
			string fbUserId = _facebookManager.UserId;
			if (string.IsNullOrEmpty(fbUserId))
			{
				fbUserId = GetDeviceId();
			}
			return fbUserId;
		}

		/// <summary>
		/// Created on first use and saved at once, so the same id is returned on later launches.
		/// </summary>
		public string GetDeviceId()
		{
			string deviceId = PlayerPrefs.GetString("ddu_device_id");
			if (string.IsNullOrEmpty(deviceId))
			{
				deviceId = DeviceId.uniqueIdentifier;
				Debug.Log("[LegacyDataMigration] Generating DeviceId: " + deviceId);
				PlayerPrefs.SetString("ddu_device_id", deviceId);
				PlayerPrefs.Save();
			}
			return deviceId;
		}

		/// <summary>
		/// The per-frame yield gives calls requested in the same frame a chance to be queued
		/// together before sending.
		/// </summary>
		private IEnumerator ProcessLoop()
		{
			while(true)
			{
				//Wait for a frame so we can more eligbly merge
				yield return null;
				BackendCallContainers backendCalls = _cachedData.BackendCallContainers;
				if (backendCalls.Count == 0)
				{
					continue;
				}
				backendCalls = DiscardTimeouts(backendCalls);
				yield return SendBackendCalls(backendCalls);
			}
		}

		/// <summary>
		/// Only containers that opted into timeout returns are checked. Those get IsTimeout set on
		/// their response, and only ones also marked DiscardOnTimeout are released and removed. The
		/// same list instance is returned.
		/// </summary>
		private BackendCallContainers DiscardTimeouts(BackendCallContainers backendCallContainers)
		{
			for (int i = 0; i < backendCallContainers.Count; i++)
			{
				var container = backendCallContainers[i];
				if (container.ReturnRequestOnTimeout && container.DidTimeout())
				{
					container.Call.Response.IsTimeout = true;
					if (container.DiscardOnTimeout)
					{
						container.MarkAsProcessed();
						RemoveBackendCall(backendCallContainers, container);
						// Removing shifts later items down one slot. For example, with [A,B,C],
						// removing A at index 0 and stepping back makes the loop's increment land
						// on B at index 0.
						i--;
					}
				}
			}

			return backendCallContainers;
		}

		private static readonly WaitForSeconds WaitForRetryPeriod = new WaitForSeconds(DdConfiguration.Services.Backend.RetryTime);

		private IEnumerator SendBackendCalls(BackendCallContainers backendCallContainers)
		{
			// Online state is read once per pass; when offline, no call is sent and the first
			// container leads to a wait.
			bool hasInternet = NetworkHelper.IsOnline();

			for(int i = 0; i < backendCallContainers.Count; i++)
			{
				BackendCallContainer backendCallContainer = backendCallContainers[i];
				BackendCall backendCall = backendCallContainer.Call;
				if(hasInternet)
				{
					// Mocked calls are answered from local resources and count as processed
					// without any request.
					if(backendCall.ShouldMock)
					{
						ProcessMockedResponse(backendCall);
						backendCallContainer.MarkAsProcessed();
					}
					else if(!backendCallContainer.Call.ShouldFakeTimeout)
					{
						UnityWebRequest request = PrepareRequest(backendCallContainer);
						yield return request.Send();

						// HTTP error statuses still count as processed, with the error stored in
						// the response. Only network errors leave the call queued for a retry.
						if(!request.isNetworkError)
						{
							ProcessResponse(request, backendCall);
							backendCallContainer.MarkAsProcessed();
						}
						else
						{
							WooDebug.Log("[Backend] Network Error: " + request.error);
						}
					}
				}

				// Calls are handled strictly in order. The first one left unprocessed (network
				// error, fake timeout, or offline) stops the pass after the retry wait, holding
				// back the calls after it.
				if (backendCallContainer.IsProcessed())
				{
					RemoveBackendCall(backendCallContainers, backendCallContainer);
					i--;
				}
				else //Wait before next itererator
				{
					yield return WaitForRetryPeriod;
					break; //after this wait, recheck the queue
				}
			}

		}

		private UnityWebRequest PrepareRequest(BackendCallContainer backendCallContainer)
		{
			// User and device ids are set on the call before it is converted to JSON, and the user
			// id is also given to the URL builder.
			string userId = GetUserId();
			backendCallContainer.Call.UserId = userId;
			backendCallContainer.Call.DeviceId = GetDeviceId();
			string jsonString = backendCallContainer.ConvertCallToJson();
			String requestUrl = backendCallContainer.GetRequestUrl(userId, backendCallContainer, jsonString);
			WooDebug.Log(string.Format("[Backend] req: {0} : {1}", backendCallContainer.Call.BasePath, jsonString));
			// Setup the web request
			var request = UnityWebRequest.Post(requestUrl, "POST");
			PrepareRequestHeaders(request);
			byte[] bytes = Encoding.UTF8.GetBytes(jsonString);
			request.downloadHandler = new DownloadHandlerBuffer();
			request.uploadHandler = new UploadHandlerRaw(bytes) { contentType = "application/json" };
			request.timeout = DdConfiguration.Services.Backend.Timeout;
			return request;
		}

		/// <summary>
		/// The raw text, error and status code are always stored. The body is parsed as JSON only
		/// when it is non-empty and neither error flag is set; on invalid JSON, JsonObject stays
		/// unset.
		/// </summary>
		private void ProcessResponse(UnityWebRequest request, BackendCall backendCall)
		{
			var responseData = new BackendCall.ResponseData
			{
				ErrorDescription = request.error,
				ResponseCode = request.responseCode
			};
			string responseText = request.downloadHandler.text;
			WooDebug.Log(string.Format("[Backend] res: {0} : {1}", backendCall.BasePath, responseText));
			responseData.TimestampReceivedSecondsSince1970 = DateTimeUtils.GetSecondsSince1970();
			responseData.Text = responseText;
			if(!string.IsNullOrEmpty(responseText) && !request.isHttpError && !request.isNetworkError)
			{
				try
				{
					responseData.JsonObject = JToken.Parse(responseText);
				}
				catch(JsonException)
				{
					Debug.LogError("[BACKEND] Response not valid json");
				}
			}

			if(request.isHttpError)
			{
				WooDebug.LogWarning(string.Format("[BACKEND] HttpError {0} : {1}", backendCall.BasePath, responseData.ResponseCode), responseData.ErrorDescription);
			}

			if(request.isNetworkError)
			{
				WooDebug.LogWarning(string.Format("[BACKEND] NetworkError {0} : {1}", backendCall.BasePath, responseData.ResponseCode), responseData.ErrorDescription);
			}

			backendCall.Response = responseData;

			// When the call's runtime type passes this check against MergeCall, the merge command
			// also receives the response so it can apply the game state update.
			if(backendCall.GetType().IsAssignableFrom(typeof(Calls.MergeCall)))
			{
				_commandFactory.Get<MergeBackendCallsCommand>()
					.RunUpdateGameStateResponse(backendCall as Calls.MergeCall);
			}
		}

		/// <summary>
		/// Always assigns a fresh response and a receive timestamp. A missing or unparsable mock
		/// resource only logs an error and leaves JsonObject unset.
		/// </summary>
		private void ProcessMockedResponse(BackendCall backendCall)
		{

			string mockPath = backendCall.GetMockPath();
			backendCall.Response = new BackendCall.ResponseData();
			Debug.LogWarning("Loading mock from " +mockPath);
			TextAsset mock = Resources.Load<TextAsset>(mockPath);
			if(mock != null)
			{
				try
				{
					backendCall.Response.JsonObject = JObject.Parse(mock.text);
				}
				catch(Exception e)
				{
					Debug.LogError(e);
				}
			}
			else
			{
				Debug.LogError("[Backend] Missing mock for " + backendCall.GetType().Name);
			}

			backendCall.Response.TimestampReceivedSecondsSince1970
				= DateTimeUtils.GetSecondsSince1970();
		}

		/// <summary>
		/// The same quoted string goes into both headers. For example, version text V and build B
		/// give "DiamondDash V rv:B (iPhone; iPhone OS; de_US; Unity)" wrapped in quotes.
		/// </summary>
		private void PrepareRequestHeaders(UnityWebRequest request)
		{

			var version = _versionService.CurrentVersion.ToString();

			var buildVersion = _versionService.CurrentVersion.build;
			var device = "iPhone";
			var osVersion = "iPhone OS";
			var locale = "de_US";
			var userAgent = string.Format("\"DiamondDash {0} rv:{1} ({2}; {3}; {4}; Unity)\"", version, buildVersion, device, osVersion, locale);
			request.SetRequestHeader("DD-Client-Info", userAgent);
			request.SetRequestHeader("User-Agent", userAgent);
			request.SetRequestHeader("Content-Type", "application/json");
		}

		/// <summary>
		/// Returns the previously saved queue for this key, or a new empty one.
		/// </summary>
		private CachedData InitializeCachedData()
		{
			return CommonSerializer<CachedData>.LoadOrCreate(PlayerPrefsKey, 1, SerializationSettings);
		}

		/// <summary>
		/// Runs forever beside ProcessLoop, checking the dirty flag once per second.
		/// </summary>
		private IEnumerator SaveProcess()
		{
			var wait = new WaitForSeconds(1);
			while(true)
			{
				yield return wait;
				if(_isDirty)
				{
					_cachedData.Save(PlayerPrefsKey, SerializationSettings);
					_isDirty = false;
				}
			}
		}

		/// <summary>
		/// Every removal marks the queue dirty so the shortened list is persisted.
		/// </summary>
		void RemoveBackendCall(BackendCallContainers backendCallContainers, BackendCallContainer item)
		{
			backendCallContainers.Remove(item);
			_isDirty = true;
		}

		static void DebugPrintCalls(BackendCallContainers backendCallContainerEntries)
		{
			Debug.Log("Backend calls #: "+backendCallContainerEntries.Count);
			Debug.Log(backendCallContainerEntries);
		}

		public void PrintQueueForDebug()
		{
			DebugPrintCalls(_cachedData.BackendCallContainers);
		}

		//This is just some serialization stuff
		[JsonObject(MemberSerialization.Fields)]
		private class CachedData : CommonSerializer<CachedData>
		{

			public BackendCallContainers BackendCallContainers = new BackendCallContainers();
		}
	}
}
