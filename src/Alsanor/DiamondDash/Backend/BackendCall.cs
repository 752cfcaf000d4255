/*
 * Describes backend requests as JSON-serializable call objects, wraps each in a container that
 * records when it was created, how it behaves on timeout and whether it has been processed, and
 * builds a signed request URL for it. To build the URL, the container's send timestamp, the user
 * id and the call's JSON are joined into a canonical string. That string is signed with
 * HMAC-SHA256, and the URL-safe Base64 signature is appended to the call's base URL and path. All
 * containers share one static canonical-string builder.
 */
using System;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using Alsanor.DiamondDash.Foundation.Commands;
using System.Text;
using System.Collections.Generic;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Backend
{

/// <summary>
/// OptIn means only members marked JsonProperty are written; Response has no such mark, so it never
/// goes into the request JSON, and subclass fields need the attribute too.
/// </summary>
[Serializable, JsonObject(MemberSerialization.OptIn)]
	public abstract class BackendCall
	{
		[JsonProperty("device_id")]
		public string DeviceId;

		[JsonProperty("user_id")]
		public string UserId;

		public ResponseData Response = new ResponseData();


		protected BackendCall()
		{
		}


		// API
		public abstract string BasePath { get; }


		/// <summary>
		/// A call with no parsed response yet counts as an error, because Successful stays false
		/// until JsonObject is set.
		/// </summary>
		public virtual bool IsError { get { return !Response.Successful; } }


		public virtual bool ShouldMock
		{
			get
			{
				return false;
			}
		}

		public virtual bool ShouldFakeTimeout
		{
			get
			{
				return false;
			}
		}


		public virtual string GetBaseUrl()
		{
			return "https://backend.example";
		}

		/// <summary>
		/// The path is built from the runtime subclass name, so a subclass named LoginCall maps to
		/// "Mocks/Backend/LoginCall".
		/// </summary>
		public string GetMockPath()
		{
			return "Mocks/Backend/" + GetType().Name;
		}

		public abstract bool Mergable { get; }

		public virtual void Merge(MergeCall resultingMergeCall)
		{
		}

		public override string ToString()
		{
			return BasePath;
		}

		public class ResponseData
		{
			//Rough but needed for merge calls
			public bool WasMerged;
			public bool IsTimeout;
			public JToken JsonObject;
			public string Text;
			public long ResponseCode;
			public long TimestampReceivedSecondsSince1970;
			public string ErrorDescription;

			/// <summary>
			/// Only the presence of a parsed JSON token matters here; ResponseCode and
			/// ErrorDescription are not consulted.
			/// </summary>
			public bool Successful
			{
				get
				{
					return JsonObject != null;
				}
			}
		}

	}



[JsonObject(MemberSerialization.OptIn)]
public class BackendCallContainer
{
	[JsonProperty]
	public TimeoutBehaviourType TimeoutBehaviour;

	/// <summary>
	/// Not serialized, so a container read back from JSON starts unprocessed.
	/// </summary>
	private bool _isProcessed;

	[JsonProperty]
	public BackendCall Call;
	[JsonProperty]
	public DateTime SendTimestamp = DateTime.UtcNow;
	/// <summary>
	/// Field initializers run before any constructor body, so both timestamps mark creation time;
	/// on deserialization, stored values then overwrite them.
	/// </summary>
	[JsonProperty]
	public float RealtimeSinceRequest = Time.realtimeSinceStartup;

	private static readonly BackendCanonicalStringProvider
		BackendCanonicalStringProvider = new BackendCanonicalStringProvider();


		public BackendCallContainer()
		{
		}

		/// <summary>
		/// Wait is neither KeepInQueue nor DiscardFromQueue, so both timeout properties are false
		/// by default.
		/// </summary>
		public BackendCallContainer(BackendCall call) : this(call, TimeoutBehaviourType.Wait)
		{
		}


		public BackendCallContainer(BackendCall call, TimeoutBehaviourType timeoutBehaviour)
		{
			Call = call;
			TimeoutBehaviour = timeoutBehaviour;
		}



		//These properties are derrived from the timeout type to make serialization saner
		//When requestad, some calls should timeout. EG Requesting a loot. It should timeout after 3 seconds
		//If the assigned behavior is TimeoutBehaviourType.DiscardFromQueue, then then the call will be discarded
		//at the end
		public bool ReturnRequestOnTimeout
		{
			get
			{
				// KeepInQueue returns on timeout but leaves DiscardOnTimeout false, so the call
				// stays queued.
				return TimeoutBehaviour == TimeoutBehaviourType.DiscardFromQueue ||
				TimeoutBehaviour == TimeoutBehaviourType.KeepInQueue;
			}
		}

		public bool DiscardOnTimeout
		{
			get
			{
				return TimeoutBehaviour == TimeoutBehaviourType.DiscardFromQueue;
			}
		}



		// API:
		public IEnumerator WaitTillProcessedOrTimeout()
		{
			// WaitUntil re-checks the predicate each frame, so a coroutine yielding this resumes
			// once the call is processed or its response is flagged as timed out.
			return new WaitUntil(() =>
								 {
									 return _isProcessed || Call.Response.IsTimeout;
								 });
		}


		public void MarkAsProcessed()
		{
			_isProcessed = true;
		}

		public bool IsProcessed()
		{
			return _isProcessed;
		}

		public string ConvertCallToJson()
		{
			return JsonConvert.SerializeObject(Call);
		}


		/// <summary>
		/// Throttle timeout in seconds
		/// </summary>
		public bool DidTimeout()
		{
			// Uses unscaled real time since creation: created at 10.0 and checked at 13.5 gives
			// 3.5, which times out, while exactly 3.0 does not.
			return Time.realtimeSinceStartup - RealtimeSinceRequest > 3f;
		}


		/// <summary>
		/// Returns the request URL for the containerized call. To be used when actually making the request to the backend
		/// </summary>
		/// <param name="userId">User identifier.</param>
		/// <param name="backendCallContainer">Backend call container.</param>
		/// <param name="jsonString">Json string.</param>
		public string GetRequestUrl(string userId,  BackendCallContainer backendCallContainer, string jsonString)
		{
			// The URL timestamp and the signed canonical string both come from SendTimestamp, so
			// the two values agree.
			var timestamp = BackendCanonicalStringProvider.GetUnixTimestamp(backendCallContainer.SendTimestamp);
			string canonicalString 
				= BackendCanonicalStringProvider.GetCanonicalString(userId, jsonString, backendCallContainer.SendTimestamp);
			string signature = BackendSignatureProvider.GenerateRequestSignature(canonicalString);

			// The base URL has no trailing slash and BasePath is appended directly, so BasePath
			// must supply its own leading separator.
			var requestUrl =
				string.Format("{0}{1}?timestamp={2}&signature={3}&api_version={4}"
					, backendCallContainer.Call.GetBaseUrl()
					, backendCallContainer.Call.BasePath
					, timestamp, signature
					, "2.2");
			return requestUrl;
		}
	}

	public class BackendCallContainers : List<BackendCallContainer>
	{
		public BackendCallContainers()
		{
		}

		//Removes first element
		public BackendCall Dequeue()
		{
			// Throws on an empty list; only the call is returned and its container is dropped.
			BackendCall backendCall = this[0].Call;
			RemoveAt(0);
			return backendCall;
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("[");
			// A separator follows every entry, so two calls print as "[a, b, ]".
			foreach(BackendCallContainer query in this)
			{
				stringBuilder.Append(query.Call);
				stringBuilder.Append(", ");
			}
			stringBuilder.Append("]");
			return stringBuilder.ToString();
		}
	}
}

namespace Alsanor.DiamondDash.Backend
{
	public class BackendCanonicalStringProvider
	{
		private readonly StringBuilder _cachedStringBuilder;

		public BackendCanonicalStringProvider()
		{
			_cachedStringBuilder = new StringBuilder(512);
		}

		public string GetCanonicalString(string userId, string jsonData, DateTime time)
		{
			var timestamp = GetUnixTimestamp(time);
			// The builder is shared through a static instance, so ToString copies the result out
			// before the next call reuses the buffer.
			_cachedStringBuilder.Length = 0; // reset stringbuilder without the overhead of allocating a new one and having to gc it
			// The parts are joined with no separators: timestamp 100, user "u1" and JSON "{}" give
			// "100u1{}".
			_cachedStringBuilder.Append(timestamp);
			_cachedStringBuilder.Append(userId);
			_cachedStringBuilder.Append(jsonData);
			return _cachedStringBuilder.ToString();
		}

		public static long GetUnixTimestamp(DateTime time)
		{
			// The cast truncates fractional seconds, and the date's Kind is ignored, so callers
			// pass UTC values such as SendTimestamp.
			long timestamp = (long)(time.Subtract(DateTimeUtils.DateTime1970)).TotalSeconds;
			return timestamp;
		}
	}
}

namespace Alsanor.DiamondDash.Backend
{

	public class BackendSignatureProvider
	{

		private static readonly byte[] Key;
		static BackendSignatureProvider()
		{
			Key = Encoding.UTF8.GetBytes("<BACKEND_SIGNING_KEY>");
		}

		public static string GenerateRequestSignature(string canonicalString)
		{
			string signatureBase64;
			byte[] canonicalStringBytes = Encoding.UTF8.GetBytes(canonicalString);
			// The using block disposes the HMAC instance after a single hash.
			using(var hmacsha256 = new System.Security.Cryptography.HMACSHA256(Key))
			{
				var signature = hmacsha256.ComputeHash(canonicalStringBytes);
				// The 32-byte hash becomes 44 Base64 characters with one trailing '=', which is
				// kept; '+' and '/' are swapped for '-' and '_' for use in a query string.
				signatureBase64 = Convert.ToBase64String(signature).Replace('+', '-').Replace('/', '_');
			}
			return signatureBase64;
		}

	}
}
