// Stand-in for the game's server logic: one game state per user (plain defaults), changed by what each call reports, kept in a file when one is named
// (as a server keeps its players across the game's restarts); purchase confirmations are always refused.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace BackendServer
{
	public sealed class Player
	{
		public int Level = 1;
		public long Xp;
		public int Lives = 5;
		public int Coins;
		public int Gold;
		public int WeekHighscore;
		public int AllTimeHighscore;
		public int AverageScore;
		public int GamesCount;
		public int GtScore;
		public string TbBattleId;
		public int TbScore;
		public int TbRounds;
		public string GtLeague;
		public string GtResultsLeague;
		public int? GtResultsRanking;
		public bool GtEnded;
		public bool TbEnded;
		public int? WtLastWeekHighscore;
		public bool WtEnded;
		public int TbRewardGold;
		public int TbRewardCoins;
		public long TermsVersion;
		public readonly Dictionary<string, int> Boosts = new Dictionary<string, int> { { "bomb", 0 }, { "time", 0 }, { "color", 0 }, { "hole", 0 }, { "sort", 0 } };

		public void AddBoost(string type, int delta)
		{
			if (type != null && Boosts.ContainsKey(type)) Boosts[type] = Math.Max(0, Boosts[type] + delta);
		}

		public void AddScore(int score)
		{
			WeekHighscore = Math.Max(WeekHighscore, score);
			AllTimeHighscore = Math.Max(AllTimeHighscore, score);
		}

		public JsonObject GameState()
		{
			return new JsonObject
			{
				["level"] = Level,
				["lifes"] = Lives,
				["xp"] = Xp,
				["coins"] = Coins,
				["gold"] = Gold,
				["week_highscore"] = WeekHighscore,
				["all_time_highscore"] = AllTimeHighscore,
				["bomb_boosts"] = Boosts["bomb"],
				["time_boosts"] = Boosts["time"],
				["color_boosts"] = Boosts["color"],
				["hole_boosts"] = Boosts["hole"],
				["sort_boosts"] = Boosts["sort"]
			};
		}
	}

	public sealed class Game
	{
		private readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
		private readonly object _lock = new object();
		private static readonly System.Text.Json.JsonSerializerOptions StateFormat = new System.Text.Json.JsonSerializerOptions { IncludeFields = true, PreferredObjectCreationHandling = System.Text.Json.Serialization.JsonObjectCreationHandling.Populate };

		/// <summary>The file the players are kept in across restarts (none: in memory only).</summary>
		public static string StatePath;

		public Game()
		{
			if (StatePath != null && System.IO.File.Exists(StatePath))
			{
				_players = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, Player>>(System.IO.File.ReadAllText(StatePath), StateFormat);
			}
		}

		public void Save()
		{
			if (StatePath == null) return;
			lock (_lock) System.IO.File.WriteAllText(StatePath, System.Text.Json.JsonSerializer.Serialize(_players, StateFormat));
		}

		private Player PlayerOf(string id)
		{
			if (string.IsNullOrEmpty(id)) id = "anonymous";
			if (!_players.TryGetValue(id, out Player player)) _players[id] = player = new Player();
			return player;
		}

		private static int SecondsToWeekEnd()
		{
			DateTime now = DateTime.UtcNow;
			int days = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;
			if (days == 0) days = 7;
			return (int)(now.Date.AddDays(days) - now).TotalSeconds;
		}

		private static string Wrap(JsonNode state)
		{
			return new JsonObject { ["gamestate"] = state }.ToJsonString();
		}

		private static Response Ok(string body)
		{
			return new Response(200, body);
		}

		private static Response Ok(JsonNode body)
		{
			return new Response(200, body.ToJsonString());
		}

		public Response Answer(Request request)
		{
			JsonNode body = null;
			if (request.Body.Length > 0)
			{
				try
				{
					body = JsonNode.Parse(Encoding.UTF8.GetString(request.Body));
				}
				catch (Exception)
				{
					return new Response(400, Json.Error("request body is not json"));
				}
			}
			lock (_lock)
			{
				string userId = Json.Str(body, "user_id") ?? Json.Str(body, "device_id");
				Player player = PlayerOf(userId);
				switch (request.Path)
				{
					// Purchase confirmations: refused, in the form each call handles.
					case "/payment/android":
						return Ok(new JsonObject { ["status"] = "rejected", ["orders"] = new JsonArray() });
					case "/confirm_purchase":
					case "/confirm":
						return new Response(400, Json.Error("purchase_not_confirmed"));
					case "/transactions/data":
						return Ok(new JsonObject { ["data"] = new JsonObject() });
					case "/transactions/paying_user":
						return Ok(new JsonObject { ["result"] = false, ["last_transaction_in"] = null });

					case "/game/setup":
						return Ok(Setup(player));
					case "/ios/merge_gamestate":
						Merge(player, body);
						return Ok(Wrap(player.GameState()));
					case "/ios/merge_accounts":
					{
						string local = Json.Str(body, "local_user_id");
						if (!string.IsNullOrEmpty(local) && local != userId && _players.TryGetValue(local, out Player localPlayer))
						{
							player.Level = Math.Max(player.Level, localPlayer.Level);
							player.Xp = Math.Max(player.Xp, localPlayer.Xp);
							player.AddScore(localPlayer.AllTimeHighscore);
						}
						return Ok(Wrap(player.GameState()));
					}
					case "/game/start_round":
					case "/gt/start_round":
						if (body?["used_boosts"] is JsonArray used)
						{
							foreach (JsonNode boost in used) player.AddBoost(boost?.ToString(), -1);
						}
						if (!Json.Bool(body, "tutorial_round")) player.Lives = Math.Max(0, player.Lives - 1);
						player.GamesCount++;
						return Ok(Wrap(player.GameState()));
					case "/game/eor":
					{
						EndOfRound(player, body);
						var week = System.Globalization.ISOWeek.GetWeekOfYear(DateTime.UtcNow);
						return Ok(Wrap(new JsonObject
						{
							["level"] = player.Level,
							["xp"] = player.Xp,
							["week_highscore"] = player.WeekHighscore,
							["calendar_week"] = week,
							["all_time_highscore"] = player.AllTimeHighscore
						}));
					}
					case "/gt/eor":
						EndOfRound(player, body);
						player.GtScore = Math.Max(player.GtScore, Json.Int(body, "score"));
						return Ok(Wrap(new JsonObject { ["xp"] = player.Xp, ["score"] = player.GtScore }));
					case "/tb/eor":
						EndOfRound(player, body);
						if (Json.Str(body, "battle_id") != null) player.TbBattleId = Json.Str(body, "battle_id");
						// A qualification round (no battle id) enters the player into this week's battle.
						if (player.TbBattleId == null) player.TbBattleId = "battle-" + System.Globalization.ISOWeek.GetWeekOfYear(DateTime.UtcNow);
						player.TbScore = Math.Max(player.TbScore, Json.Int(body, "total_score"));
						player.TbRounds++;
						return Ok(new JsonObject { ["battle_id"] = player.TbBattleId, ["remaining_time"] = SecondsToWeekEnd(), ["users"] = Teams(userId, player) });
					case "/tb/setup":
						return Ok(new JsonObject
						{
							["battle_id"] = player.TbBattleId,
							["remaining_time"] = player.TbEnded ? -1 : SecondsToWeekEnd(),
							["users"] = Teams(userId, player),
							["reward"] = player.TbEnded,
							["played_today"] = false
						});
					case "/tb/claim":
					{
						// The ended battle's jackpot goes to its winners; the player then waits for the next battle.
						var reward = new JsonObject();
						if (player.TbEnded && player.TbRewardGold > 0) reward = new JsonObject { ["gold"] = player.TbRewardGold, ["coins"] = player.TbRewardCoins };
						if (player.TbEnded)
						{
							player.TbEnded = false;
							player.TbBattleId = null;
							player.TbScore = player.TbRounds = player.TbRewardGold = player.TbRewardCoins = 0;
						}
						return Ok(new JsonObject { ["reward"] = reward });
					}
					case "/game/buy_boost":
						player.AddBoost(Json.Str(body, "item_type"), 1);
						return Ok(Wrap(player.GameState()));
					case "/game/use_currency":
						player.Lives += Json.Int(body, "amount_bought");
						player.Gold = Math.Max(0, player.Gold - Json.Int(body, "cash_spent"));
						return Ok(Wrap(player.GameState()));
					case "/game/get_life":
						player.Lives += Json.Int(body, "lives");
						return Ok(Wrap(player.GameState()));
					case "/currency/spend":
						if (Json.Str(body, "currency") == "gold") player.Gold = Math.Max(0, player.Gold - Json.Int(body, "amount"));
						if (Json.Str(body, "currency") == "coins") player.Coins = Math.Max(0, player.Coins - Json.Int(body, "amount"));
						return Ok(Wrap(player.GameState()));
					case "/missions/eor":
						ApplyRewards(player, body?["rewards"]);
						return Ok(Wrap(player.GameState()));
					case "/events":
						return Ok(new JsonObject { ["events"] = new JsonArray() });
					case "/events/tutorial":
						return Ok(new JsonObject { ["message"] = "ok" });
					case "/gift_links/gift_link":
						// No gift link is known to this server.
						return Ok(new JsonObject { ["status"] = "not_available", ["type"] = "lives", ["amount"] = "0" });
					case "/daily_spin/setup":
						return Ok(new JsonObject { ["wood"] = Wheel(), ["diamond"] = Wheel() });
					case "/requests/prepare":
					{
						var recipients = Json.Copy(body?["recipients"]) ?? new JsonArray();
						// The digest is the request's data as the client reads it: action:item:amount:timestamp:signature.
						string digest = Json.Str(body, "request_action") + ":lives:1:" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ":" + Digest(Json.Str(body, "request_action") + ":" + recipients.ToJsonString() + ":" + userId);
						return Ok(new JsonArray(new JsonObject { ["digest"] = digest, ["recipients"] = recipients }));
					}
					case "/requests/accept":
					{
						var accepted = new JsonArray();
						if (body?["requests"] is JsonArray requests)
						{
							foreach (JsonNode r in requests) accepted.Add(Json.Str(r, "id"));
						}
						return Ok(new JsonObject { ["accepted"] = accepted, ["requests"] = new JsonArray() });
					}
					case "/requests/sent":
					case "/android_offers/reject":
						return Ok(new JsonObject { ["message"] = "ok" });
					case "/terms":
						player.TermsVersion = Json.Long(body, "version");
						return Ok(new JsonObject { ["message"] = "ok" });
					case "/fyber2":
						return Ok(new JsonObject { ["response"] = "ok" });
					case "/android_offers/generate":
					case "/offers/generate":
						// No offer: no details, no package.
						return Ok(new JsonObject());
					case "/promotions":
						return Ok(new JsonObject());
					case "/gt/setup":
					{
						bool placeMe = Json.Bool(body, "place_me");
						if (body?["qualification_score"] != null) player.GtScore = Math.Max(player.GtScore, Json.Int(body, "qualification_score"));
						// Placement enters a new player into bronze and ends an ended tournament's wait; its results are handed out once, with it.
						if (placeMe && player.GtLeague == null) player.GtLeague = "bronze";
						JsonObject results = player.GtResultsRanking == null ? null : new JsonObject { ["previous_league_id"] = player.GtResultsLeague + "-" + userId, ["previous_league"] = player.GtResultsLeague, ["previous_ranking"] = player.GtResultsRanking };
						bool ended = player.GtEnded && !placeMe;
						if (placeMe)
						{
							player.GtEnded = false;
							player.GtResultsRanking = null;
						}
						return Ok(new JsonObject
						{
							["country"] = null,
							["profile_image"] = "default",
							["score"] = player.GtScore,
							["league_id"] = player.GtLeague == null ? null : player.GtLeague + "-" + userId,
							["league"] = player.GtLeague,
							["highest_league"] = player.GtLeague,
							["tournament_ended"] = ended,
							["expired"] = false,
							["seconds_to_gt_end"] = SecondsToWeekEnd(),
							["reward_config"] = GtRewardConfig(),
							["tournament_results"] = results,
							["opponents"] = new JsonObject()
						});
					}
					case "/gt/user":
						return Ok(new JsonObject
						{
							["country"] = Json.Copy(body?["country"]),
							["profile_image"] = Json.Copy(body?["profile_image"]),
							["current_league"] = null,
							["highest_league"] = null,
							["league"] = null,
							["score"] = player.GtScore
						});
					case "/game/tournament_scores":
					{
						var friends = new JsonArray();
						// After the week's end, last week's results of the player and the friends asked about, once.
						var results = new JsonArray();
						if (player.WtEnded) results.Add(new JsonObject { ["user_id"] = userId, ["week_highscore"] = player.WtLastWeekHighscore, ["awards"] = new JsonArray() });
						if (body?["user_friends_playing"] is JsonArray ids)
						{
							foreach (JsonNode id in ids)
							{
								Player friend = PlayerOf(id?.ToString());
								if (player.WtEnded) results.Add(new JsonObject { ["user_id"] = id?.ToString(), ["week_highscore"] = friend.WtLastWeekHighscore ?? friend.WeekHighscore, ["awards"] = new JsonArray() });
								friends.Add(new JsonObject
								{
									["user_id"] = id?.ToString(),
									["week_highscore"] = friend.WeekHighscore,
									["all_time_highscore"] = friend.AllTimeHighscore,
									["current_level"] = friend.Level,
									["awards"] = new JsonArray(),
									["send_life_ttl"] = 0,
									["ask_life_ttl"] = 0
								});
							}
						}
						player.WtEnded = false;
						return Ok(new JsonObject { ["friends_scores"] = friends, ["tournament_results"] = results });
					}
					default:
						return new Response(404, Json.Error("unknown path " + request.Path));
				}
			}
		}

		private static readonly string[] Leagues = { "bronze", "silver", "gold", "platinum", "diamond" };

		/// <summary>Per league, the rewards of the five places that move up (plain defaults: more in higher leagues and places).</summary>
		private static JsonObject GtRewardConfig()
		{
			var config = new JsonObject();
			for (int league = 0; league < Leagues.Length; league++)
			{
				var places = new JsonArray();
				for (int place = 0; place < 5; place++)
				{
					int gold = (league + 1) * (5 - place) * 6;
					places.Add(new JsonArray(new JsonObject { ["type"] = "gold", ["amount"] = gold }, new JsonObject { ["type"] = "coins", ["amount"] = gold * 10 }));
				}
				config[Leagues[league]] = places;
			}
			return config;
		}

		/// <summary>Ends the global tournament for a user, as the server does when its time runs out: the player finishes at the given place of the league group
		/// (the stand-in's groups hold no other players, so first unless a test names the place); places 1-5 move up a league, 20 and below down, and the place's rewards are granted.</summary>
		public void EndGlobalTournament(string userId, int place = 1)
		{
			lock (_lock)
			{
				Player player = PlayerOf(userId);
				if (player.GtLeague == null) return;
				int ranking = place;
				int league = Array.IndexOf(Leagues, player.GtLeague);
				if (GtRewardConfig()[player.GtLeague] is JsonArray places && ranking <= places.Count)
				{
					foreach (JsonNode reward in places[ranking - 1].AsArray())
					{
						if (Json.Str(reward, "type") == "gold") player.Gold += Json.Int(reward, "amount");
						else if (Json.Str(reward, "type") == "coins") player.Coins += Json.Int(reward, "amount");
						else player.AddBoost(Json.Str(reward, "type"), Json.Int(reward, "amount"));
					}
				}
				player.GtResultsLeague = player.GtLeague;
				player.GtResultsRanking = ranking;
				player.GtLeague = Leagues[ranking <= 5 ? Math.Min(league + 1, Leagues.Length - 1) : ranking >= 20 ? Math.Max(league - 1, 0) : league];
				player.GtEnded = true;
				player.GtScore = 0;
			}
			Save();
		}

		/// <summary>Ends a user's team battle, as the server does when its time runs out: the player is alone in the blue team, which wins against the empty red one;
		/// the jackpot is the base plus a share per charm level.</summary>
		public void EndTeamBattle(string userId)
		{
			lock (_lock)
			{
				Player player = PlayerOf(userId);
				if (player.TbBattleId == null || player.TbEnded) return;
				int levels = Level(player.TbRounds, 10, 25, 50) + Level(player.TbRounds > 0 ? 1 : 0, 1, 3, 5);
				player.TbRewardGold = 100 + 2 * levels;
				player.TbRewardCoins = 1000 + 20 * levels;
				player.TbEnded = true;
			}
			Save();
		}

		/// <summary>Ends a user's weekly tournament, as the server does on Monday: the week's highscore becomes last week's, the results are handed out at the next scores call.</summary>
		public void EndWeeklyTournament(string userId)
		{
			lock (_lock)
			{
				Player player = PlayerOf(userId);
				player.WtLastWeekHighscore = player.WeekHighscore;
				player.WeekHighscore = 0;
				player.WtEnded = true;
			}
			Save();
		}

		private static int Level(int count, params int[] goals)
		{
			int level = 0;
			while (level < goals.Length && count >= goals[level]) level++;
			return level;
		}

		/// <summary>The battle's teams as the team battle calls read them: the player alone in the blue team once entered.</summary>
		private static JsonObject Teams(string userId, Player player)
		{
			if (player.TbBattleId == null) return new JsonObject();
			var user = new JsonObject { ["user_id"] = userId, ["score"] = player.TbScore, ["round_count"] = player.TbRounds, ["boost_count"] = 0, ["daily_count"] = player.TbRounds > 0 ? 1 : 0 };
			return new JsonObject { ["blue"] = new JsonArray(user), ["red"] = new JsonArray() };
		}

		private static JsonObject Wheel()
		{
			return new JsonObject { ["jackpot"] = new JsonObject { ["won"] = 0, ["level"] = 0 }, ["free_spins"] = 0 };
		}

		private static string Digest(string text)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant().Substring(0, 16);
		}

		private static void EndOfRound(Player player, JsonNode body)
		{
			player.Level = Math.Max(player.Level, Json.Int(body, "level", player.Level));
			player.Xp = Math.Max(player.Xp, Json.Long(body, "xp", player.Xp));
			player.AddScore(Json.Int(body, "score"));
			player.AverageScore = Json.Int(body, "average_score", player.AverageScore);
		}

		private static void Merge(Player player, JsonNode body)
		{
			player.Level = Math.Max(player.Level, Json.Int(body, "level", player.Level));
			player.Xp = Json.Long(body, "xp", player.Xp);
			player.Lives = Math.Max(0, player.Lives + Json.Int(body, "lifes_delta"));
			player.Coins = Math.Max(0, player.Coins + Json.Int(body, "coins_delta"));
			player.Gold = Math.Max(0, player.Gold + Json.Int(body, "gold_delta"));
			player.GamesCount += Json.Int(body, "rounds_played");
			player.AddBoost("bomb", Json.Int(body, "bomb_boosts_delta"));
			player.AddBoost("time", Json.Int(body, "time_boosts_delta"));
			player.AddBoost("color", Json.Int(body, "color_boosts_delta"));
			player.AddBoost("sort", Json.Int(body, "sort_boosts_delta"));
			player.AddBoost("hole", Json.Int(body, "hole_boosts_delta"));
			player.AddScore(Json.Int(body, "highscore"));
			player.GtScore = Math.Max(player.GtScore, Json.Int(body, "gt_score"));
			if (!string.IsNullOrEmpty(Json.Str(body, "tb_battle_id"))) player.TbBattleId = Json.Str(body, "tb_battle_id");
			player.TbScore = Math.Max(player.TbScore, Json.Int(body, "tb_score"));
		}

		private static void ApplyRewards(Player player, JsonNode rewards)
		{
			if (rewards == null) return;
			player.Lives += Json.Int(rewards, "lives");
			player.Gold += Json.Int(rewards, "gold");
			player.Coins += Json.Int(rewards, "coins");
			foreach (string boost in new[] { "bomb", "time", "color", "hole", "sort" }) player.AddBoost(boost, Json.Int(rewards, boost));
		}

		private JsonObject Setup(Player player)
		{
			var boosts = new JsonObject();
			var unlimited = new JsonObject { ["lives"] = 0 };
			foreach (KeyValuePair<string, int> boost in player.Boosts)
			{
				boosts[boost.Key] = new JsonObject { ["amount"] = boost.Value };
				unlimited[boost.Key] = 0;
			}
			return new JsonObject
			{
				["user_data"] = new JsonObject
				{
					["lives_new"] = player.Lives,
					["seconds_left_to_new_life"] = 0,
					["current_level"] = player.Level.ToString(),
					["xp"] = player.Xp.ToString(),
					["gold_total"] = player.Gold,
					["coins_total"] = player.Coins,
					["awards"] = new JsonArray(),
					["all_time_highscore"] = player.AllTimeHighscore.ToString(),
					["week_highscore"] = player.WeekHighscore.ToString(),
					["average_score"] = player.AverageScore,
					["games_count"] = player.GamesCount.ToString()
				},
				["boost_data"] = new JsonObject { ["boosts"] = boosts },
				["unlimited_resources"] = unlimited,
				["application_setup"] = new JsonObject
				{
					["remaining_challenge_time"] = SecondsToWeekEnd().ToString(),
					["ios_force_update"] = "0",
					["terms_accepted_version"] = player.TermsVersion,
					["terms_secret"] = ""
				}
			};
		}
	}
}
