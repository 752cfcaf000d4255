// Stand-in for UnityEngine.Social and its built-in local platform: sign-in answers success when asked (signed out until then); achievements are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static ISocialPlatform _active;

		/// <summary>The platform the static calls go to; a plug-in's Activate sets it.</summary>
		public static ISocialPlatform Active
		{
			// Unset, this is always the in-memory local platform, whatever the build target; Unity
			// chooses Game Center on iOS and its local platform elsewhere.
			get { return _active ?? (_active = new SocialPlatforms.Impl.LocalPlatform()); }
			set { _active = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }

		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	public class LocalUser : ILocalUser
	{
		public string userName { get; private set; }
		public string id { get; private set; }
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			Debug.Log("[Social] Authenticate");
			authenticated = true;
			userName = "Player";
			id = "local-player";
			callback?.Invoke(true);
		}
	}

	public class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public bool completed { get { return percentCompleted >= 100.0; } }
	}

	public class LocalPlatform : ISocialPlatform
	{
		private readonly LocalUser _localUser = new LocalUser();
		private readonly Dictionary<string, Achievement> _achievements = new Dictionary<string, Achievement>();

		public ILocalUser localUser { get { return _localUser; } }

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			callback?.Invoke(_achievements.Values.Cast<IAchievement>().ToArray());
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("[Social] ReportProgress " + achievementID + " " + progress);
			Achievement achievement;
			if (!_achievements.TryGetValue(achievementID, out achievement))
			{
				_achievements[achievementID] = achievement = new Achievement { id = achievementID };
			}
			achievement.percentCompleted = Math.Max(achievement.percentCompleted, progress);
			callback?.Invoke(_localUser.authenticated);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("[Social] ShowAchievementsUI");
		}
	}
}
