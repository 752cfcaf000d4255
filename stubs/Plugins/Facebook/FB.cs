// Stand-in for the Facebook SDK for Unity (Facebook.Unity): signed out until FB.LogIn* is called, which answers a plain successful login with a stand-in token and user id; FB.API answers plain JSON made from the request (one friend who plays, one life from them in the inbox).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public class AccessToken
	{
		public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			Permissions = permissions.ToList();
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
	}

	public static class FB
	{
		/// <summary>The user id the stand-in login answers with.</summary>
		public const string StandInUserId = "100000000000001";

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static string GraphApiVersion { get; set; }

		public static void Init(InitDelegate onInitComplete)
		{
			Debug.Log("[FB stand-in] Init");
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		public static void ActivateApp()
		{
			Debug.Log("[FB stand-in] ActivateApp");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			// Permissions may come as one comma separated entry; each one named is granted.
			var granted = new List<string>(AccessToken.CurrentAccessToken == null ? Enumerable.Empty<string>() : AccessToken.CurrentAccessToken.Permissions);
			foreach (string entry in permissions ?? Enumerable.Empty<string>())
			{
				foreach (string permission in entry.Split(','))
				{
					string name = permission.Trim();
					if (name.Length > 0 && !granted.Contains(name))
					{
						granted.Add(name);
					}
				}
			}
			Debug.Log("[FB stand-in] LogInWithReadPermissions " + string.Join(",", granted));
			AccessToken.CurrentAccessToken = new AccessToken("stand-in-access-token", StandInUserId, granted);
			GraphAnswer.SignedIn();
			var result = new Result();
			result.ResultDictionary["user_id"] = StandInUserId;
			result.ResultDictionary["access_token"] = AccessToken.CurrentAccessToken.TokenString;
			callback?.Invoke(result);
		}

		public static void LogOut()
		{
			Debug.Log("[FB stand-in] LogOut");
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Debug.Log("[FB stand-in] API " + method + " " + query);
			callback?.Invoke(GraphAnswer.For(query, method));
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Debug.Log("[FB stand-in] AppRequest \"" + title + "\" to " + (to == null ? "" : string.Join(",", to)));
			// No dialog opens and nothing is sent, and the result echoes the recipients passed in,
			// while the Facebook SDK gives those the user chose.
			var result = new Result { RequestID = "stand-in-request", To = to == null ? new string[0] : to.ToArray() };
			result.ResultDictionary["request"] = result.RequestID;
			callback?.Invoke(result);
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			Debug.Log("[FB stand-in] FeedShare " + linkName);
			var result = new Result();
			result.ResultDictionary["id"] = "stand-in-post";
			callback?.Invoke(result);
		}

		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
		{
			Debug.Log("[FB stand-in] GetAppLink");
			// TargetUrl is always empty in this stub, as though the app were never opened through
			// a link, while the Facebook SDK gives the link the app was opened with.
			callback?.Invoke(new Result { TargetUrl = string.Empty });
		}
	}
}

namespace Facebook.Unity.Settings
{
	public static class FacebookSettings
	{
		/// <summary>
		/// A fixed id, while the Facebook SDK reads the app id from the project's Facebook
		/// settings.
		/// </summary>
		public static string AppId { get { return "stand-in-app-id"; } }
	}
}
