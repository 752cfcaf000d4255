// Stand-in for the Facebook Graph API's answers: plain JSON-like dictionaries made from the request's path and fields.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	internal static class GraphAnswer
	{
		/// <summary>The signed-in user's one friend who plays.</summary>
		public const string FriendId = "100000000000002";

		/// <summary>The signed-in user's app requests: at each sign-in, one life sent by the friend waits there until deleted.</summary>
		internal static readonly List<object> Inbox = new List<object>();

		internal static void SignedIn()
		{
			Inbox.Clear();
			Inbox.Add(new Dictionary<string, object>
			{
				{ "id", "stand-in-request-1" },
				{ "from", new Dictionary<string, object> { { "id", FriendId }, { "name", "Player " + FriendId } } },
				{ "data", "send_life:lives:1:" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ":stand-in" }
			});
		}

		public static Result For(string query, HttpMethod method)
		{
			var result = new Result();
			string path = query ?? string.Empty;
			string parameters = string.Empty;
			int question = path.IndexOf('?');
			if (question >= 0)
			{
				parameters = path.Substring(question + 1);
				path = path.Substring(0, question);
			}
			string[] segments = path.Trim().Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

			if (method == HttpMethod.DELETE && segments.Length == 1)
			{
				Inbox.RemoveAll(r => (string)((IDictionary<string, object>)r)["id"] == segments[0]);
			}
			if (method != HttpMethod.GET)
			{
				result.ResultDictionary["success"] = true;
				return result;
			}
			if (segments.Length >= 2 && segments[segments.Length - 1] == "picture")
			{
				// Any user's picture is a blank 128 by 128 texture here, not that user's image.
				result.Texture = new Texture2D(128, 128);
				return result;
			}
			if (segments.Length == 2 && segments[1] == "apprequests")
			{
				// The same inbox answers whatever user id the path names.
				result.ResultDictionary["data"] = new List<object>(Inbox);
				return result;
			}
			if (segments.Length != 1)
			{
				// An edge (friends, apprequests, ...): an empty page with no further page.
				result.ResultDictionary["data"] = new List<object>();
				return result;
			}

			string id = segments[0] == "me" ? (AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : FB.StandInUserId) : segments[0];
			result.ResultDictionary["id"] = id;
			// Only name, first_name, last_name, installed and friends get values, and any other
			// field asked for is left out of the answer.
			foreach (string field in Fields(parameters))
			{
				string name = field.Split('.', '(')[0];
				switch (name)
				{
					case "name": result.ResultDictionary[name] = "Player " + id; break;
					case "first_name": result.ResultDictionary[name] = "Player"; break;
					case "last_name": result.ResultDictionary[name] = id; break;
					case "installed": result.ResultDictionary[name] = true; break;
					case "friends":
						result.ResultDictionary[name] = new Dictionary<string, object>
						{
							{ "data", new List<object> { new Dictionary<string, object> { { "id", FriendId }, { "name", "Player " + FriendId }, { "first_name", "Player" }, { "last_name", FriendId }, { "installed", true } } } },
							{ "summary", new Dictionary<string, object> { { "total_count", 1 } } }
						};
						break;
				}
			}
			return result;
		}

		/// <summary>The top-level entries of the fields parameter, split at commas outside parentheses.</summary>
		private static IEnumerable<string> Fields(string parameters)
		{
			foreach (string parameter in parameters.Split('&'))
			{
				if (!parameter.StartsWith("fields="))
				{
					continue;
				}
				string value = parameter.Substring("fields=".Length);
				int depth = 0;
				int start = 0;
				for (int i = 0; i <= value.Length; i++)
				{
					if (i == value.Length || (value[i] == ',' && depth == 0))
					{
						if (i > start)
						{
							yield return value.Substring(start, i - start).Trim();
						}
						start = i + 1;
					}
					else if (value[i] == '(')
					{
						depth++;
					}
					else if (value[i] == ')')
					{
						depth--;
					}
				}
			}
		}
	}
}
