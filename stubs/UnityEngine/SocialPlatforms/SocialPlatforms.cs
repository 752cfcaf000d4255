// Stand-in for UnityEngine.SocialPlatforms (IAchievement, ILocalUser, ISocialPlatform, Range): the interfaces and values the code uses.
using System;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Only id and completed here; Unity's IAchievement also has percentCompleted, hidden,
	/// lastReportedDate and ReportProgress.
	/// </summary>
	public interface IAchievement
	{
		string id { get; }
		bool completed { get; }
	}

	public interface ILocalUser
	{
		string userName { get; }
		string id { get; }
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadAchievements(Action<IAchievement[]> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
	}

	public struct Range
	{
		public int from;
		public int count;

		public Range(int fromValue, int valueCount)
		{
			from = fromValue;
			count = valueCount;
		}
	}
}
