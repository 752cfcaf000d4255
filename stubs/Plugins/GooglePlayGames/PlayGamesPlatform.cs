// Stand-in for Google Play Games for Unity (GooglePlayGames, GooglePlayGames.BasicApi): signed out until Authenticate is asked, which answers a plain success; achievements are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public class PlayGamesAchievement : IAchievement
	{
		public string id { get; set; }
		public int currentSteps { get; set; }
		public int totalSteps { get; set; } = 1;
		public bool completed { get { return currentSteps >= totalSteps; } }
	}

	public class PlayGamesLocalUser : ILocalUser
	{
		public string userName { get; private set; }
		public string id { get; private set; }
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			Debug.Log("[GPGS stand-in] Authenticate");
			authenticated = true;
			userName = "Player";
			id = "g-stand-in-player";
			callback?.Invoke(true);
		}
	}

	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform _instance;
		private readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance { get { return _instance ?? (_instance = new PlayGamesPlatform()); } }

		/// <summary>The achievements LoadAchievements answers with; empty until reported, incremented, or added by a test.</summary>
		public readonly List<PlayGamesAchievement> Achievements = new List<PlayGamesAchievement>();

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			// The configuration is ignored, and the new instance starts with no achievements.
			_instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return _localUser; } }

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			callback?.Invoke(Achievements.Cast<IAchievement>().ToArray());
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("[GPGS stand-in] ReportProgress " + achievementID + " " + progress);
			PlayGamesAchievement achievement = Get(achievementID);
			// Progress below 100 changes nothing here, while Google Play Games turns it into steps
			// of an incremental achievement.
			if (progress >= 100.0)
			{
				achievement.currentSteps = achievement.totalSteps;
			}
			callback?.Invoke(_localUser.authenticated);
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			Debug.Log("[GPGS stand-in] IncrementAchievement " + achievementID + " " + steps);
			Get(achievementID).currentSteps += steps;
			callback?.Invoke(_localUser.authenticated);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("[GPGS stand-in] ShowAchievementsUI");
		}

		private PlayGamesAchievement Get(string achievementID)
		{
			PlayGamesAchievement achievement = Achievements.FirstOrDefault(a => a.id == achievementID);
			if (achievement == null)
			{
				achievement = new PlayGamesAchievement { id = achievementID };
				Achievements.Add(achievement);
			}
			return achievement;
		}
	}
}
