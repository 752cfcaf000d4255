/*
 * Maps each achievement kind to the Google Play Games achievement ID that AchievementManager looks
 * up and reports; every enum value has an entry.
 */
using System.Collections.Generic;

namespace Alsanor.DiamondDash.Services.Achievements
{
	public class Achievement
	{
		public enum Type
		{
			LevelUp,
			ConnectFacebook,
			GetLive,
			HighScore,
			BoostRound,
			Top3
		}

		public static Dictionary<Type, string> AchievementMapping = new Dictionary<Type, string>{
			{Type.LevelUp, "CgkIspLW9LIQEAIQAQ"},
			{Type.ConnectFacebook, "CgkIspLW9LIQEAIQAg"},
			{Type.GetLive, "CgkIspLW9LIQEAIQAw"},
			{Type.HighScore, "CgkIspLW9LIQEAIQBA"},
			{Type.BoostRound, "CgkIspLW9LIQEAIQBQ"},
			{Type.Top3, "CgkIspLW9LIQEAIQBw"}
		};
	}
}
