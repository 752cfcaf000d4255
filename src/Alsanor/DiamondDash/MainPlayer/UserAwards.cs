/*
 * Holds a player's gold, silver and bronze medal counts and converts them to and from the
 * backend's list of id/count entries. The backend ids "medal1", "medal2" and "medal3" map to gold,
 * silver and bronze in both directions. Counts are nullable, and each step keeps that: a medal
 * absent from the backend list stays null, null counts are left out of JSON, and
 * ToBackendAwardList emits entries only for non-null counts. For example, a backend list holding
 * only {"id":"medal2","count":3} gives SilverMedalCount 3 and no other counts, and converting back
 * yields just that one entry.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Uni = Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.MainPlayer {
	[System.Serializable]
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class UserAwards {
		
		
		public UserAwards()
		{
			//do nothing
		}
		
		public UserAwards (int bronze, int silver, int gold)
		{
			BronzeMedalCount = bronze;
			SilverMedalCount = silver;
			GoldMedalCount = gold;
		}
		
		/// <summary>
		/// Entries with an unrecognised id are skipped. If an id repeats, the last entry's count
		/// wins. Medals with no entry keep a null count.
		/// </summary>
		public UserAwards(List<BackendAwardEntry> awards)
		{
			foreach (var medal in awards) {
				switch (medal.MedalRank) {
					case "medal1":
						GoldMedalCount = medal.MedalCount;
						break;
					case "medal2":
						SilverMedalCount = medal.MedalCount;
						break;
					case "medal3":
						BronzeMedalCount = medal.MedalCount;
						break;
				}
			}
		}

		/// <summary>
		/// A null count is left out of the JSON entirely instead of being written as null.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? BronzeMedalCount { get; private set; }
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? SilverMedalCount { get; private set; }
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public int? GoldMedalCount { get; private set; }

		public static UserAwards FromBackendJson(JToken awardsRoot)
		{
			UserAwards awards;
			return FromBackendJson(awardsRoot, out awards) ? awards : null;
		}
		
		/// <summary>
		/// Returns false, with a null result, when the root token is null or converts to a null
		/// list. Otherwise it builds the awards from the converted entries.
		/// </summary>
		public static bool FromBackendJson(JToken awardsRoot, out UserAwards result)
		{
			result = null;
			if (awardsRoot == null)
			{
				return false;
			}
			
			var awardList = awardsRoot.ToObject<List<BackendAwardEntry>>();

			if( awardList == null )
				return false;

			result = new UserAwards(awardList);
			return true;
		}


		/// <summary>
		/// The entries come out in the order gold, silver, bronze, and only for non-null counts. A
		/// null awards object yields an empty list, not null.
		/// </summary>
		public static List<BackendAwardEntry> ToBackendAwardList(UserAwards awards) {
			var awardList = new List<BackendAwardEntry>();

			if (awards == null)
				return awardList;

			if (awards.GoldMedalCount != null) {
				awardList.Add(new BackendAwardEntry {
					MedalRank = "medal1",
					MedalCount = (int)awards.GoldMedalCount
				});
			}

			if (awards.SilverMedalCount != null) {
				awardList.Add(new BackendAwardEntry {
					MedalRank = "medal2",
					MedalCount = (int) awards.SilverMedalCount
				});
			}

			if ( awards.BronzeMedalCount != null) {
				awardList.Add(new BackendAwardEntry {
					MedalRank = "medal3",
					MedalCount = (int)awards.BronzeMedalCount
				});
			}

			return awardList;
		}

		[System.Serializable]
		[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
		public class BackendAwardEntry {
			
			/// <summary>
			/// The JSON names "id" and "count" are the backend's field names. The medal id strings
			/// must match those recognised by the list constructor.
			/// </summary>
			[JsonProperty("id")]
			public string MedalRank;

			[JsonProperty("count")]
			public int MedalCount;
			
			public BackendAwardEntry()
			{
				//do nothing
			}
		}
	}
}
