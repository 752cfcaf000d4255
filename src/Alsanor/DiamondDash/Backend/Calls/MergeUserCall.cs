/*
 * Sends a local user id to the merge accounts path and reads the merged account's level, lives,
 * xp, currencies, highscores and two boost counts from the reply's "gamestate" object. It reports
 * Mergable as false.
 */
using Newtonsoft.Json;
using System;

namespace Alsanor.DiamondDash.Backend.Calls {

	public class MergeUserCall : BackendCall {

		[JsonProperty("local_user_id")]
		private string _localUserId;

		public MergeUserCall(string localUserId) {
			_localUserId = localUserId;
		}

		public override string BasePath {
			get {
				return "/ios/merge_accounts";
			}
		}

		public override bool Mergable { get { return false; } }

		public GameState ParseResponse() {
			if (IsError) {
				throw new Exception("Response can't be parsed if errors are present");
			}

			return Response.JsonObject["gamestate"].ToObject<GameState>();
		}

		/// <summary>
		/// A separate type from MergeCall.GameState that has no hole or sort boost counts, so those
		/// keys in the reply are not read into it.
		/// </summary>
		public class GameState {
			[JsonProperty("level")]
			public int CurrentLevel;

			[JsonProperty("lifes")]
			public int CurrentLives;

			[JsonProperty("xp")]
			public int CurrentXp;

			[JsonProperty("coins")]
			public int CurrentCoins;

			[JsonProperty("gold")]
			public int CurrentGold;

			[JsonProperty("week_highscore")]
			public int WeekHighscore;

			[JsonProperty("all_time_highscore")]
			public int AllTimeHighscore;

			[JsonProperty("bomb_boosts")]
			public int BombBoosts;

			[JsonProperty("time_boosts")]
			public int TimeBoosts;
		}
	}

}
