/*
 * Holds mission prices per difficulty: a fixed coin cost for replacing a mission, and a list of
 * progress ranges with gold costs for completing one. FromJson fills both tables from a JSON
 * object with "Easy", "Medium" and "Hard" sections. Each section has a "replace_coins" integer and
 * a "complete_gold" array of [tillProgress, gold] pairs. The lookup methods index the tables by
 * the mission's configured difficulty.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Alsanor.DiamondDash.Missions
{
	public class MissionPrices
	{
		/// <summary>
		/// One completion price band: missions whose progress, scaled by 100, is below TillProgress
		/// cost Gold.
		/// </summary>
		public struct CompletePriceRange {
			public float TillProgress;
			public int Gold;
		}

		public MissionPrices()
		{

		}

		private Dictionary<MissionDifficulty,List<CompletePriceRange>> _completePrices = new Dictionary<MissionDifficulty, List<CompletePriceRange>>();

		private Dictionary<MissionDifficulty,int> _replacePrices = new Dictionary<MissionDifficulty, int>();

		/// <summary>
		/// Scans the difficulty's bands in stored order and returns the first band whose bound
		/// exceeds progress times 100. The bands must be listed in ascending order. For example,
		/// with bands [50, 10] and [100, 5], progress 0.3 gives 30 &lt; 50, so the price is 10
		/// gold. Progress 0.7 costs 5 gold. Progress 1.0 fails 100 &lt; 100 and falls through to 0.
		/// </summary>
		public int GetRequiredGoldForCompleting(MissionModel missionModel)
		{
			List<CompletePriceRange> completePricesForDifficulty = _completePrices[missionModel.MissionConfigModel.Difficulty];

			for(int i = 0; i < completePricesForDifficulty.Count; i ++)
			{
				CompletePriceRange completePriceRange = completePricesForDifficulty[i];
				if (missionModel.Progress * 100 < completePriceRange.TillProgress)
				{
					return completePriceRange.Gold;
				}
			}

			return 0;
		}

		public int GetRequiredCoinsForReplacing(MissionModel missionModel)
		{
			// Replacement cost depends only on difficulty, not on how far the mission has
			// progressed.
			int coins = _replacePrices[missionModel.MissionConfigModel.Difficulty];
			return coins;
		}

		public static MissionPrices FromJson(JObject prices) {

			var missionsPrices = new MissionPrices();

			var replacePrices = missionsPrices._replacePrices;
			var completePrices = missionsPrices._completePrices;

			// Each difficulty key is added once to a new instance, so the tables hold exactly the
			// three difficulties listed.
			replacePrices.Add(MissionDifficulty.Easy, ((JToken) prices [ "Easy" ] [ "replace_coins"]).Value<int>());
			replacePrices.Add(MissionDifficulty.Medium, ((JToken) prices [ "Medium" ] [ "replace_coins"]).Value<int>());
			replacePrices.Add(MissionDifficulty.Hard, ((JToken) prices [ "Hard" ] [ "replace_coins"]).Value<int>());

			completePrices.Add(MissionDifficulty.Easy, GetCompletePricesForDifficulty((JArray) prices ["Easy"] ["complete_gold"]));
			completePrices.Add(MissionDifficulty.Medium, GetCompletePricesForDifficulty((JArray)prices ["Medium"] ["complete_gold"]));
			completePrices.Add(MissionDifficulty.Hard, GetCompletePricesForDifficulty((JArray)prices ["Hard"] ["complete_gold"]));

			return missionsPrices;
		}
		/// <summary>
		/// Keeps the JSON array's order without sorting. The first element of each pair becomes the
		/// progress bound and the second the gold price.
		/// </summary>
		private static List<CompletePriceRange> GetCompletePricesForDifficulty( JArray pricesForDifficulty )
        {
            var priceRanges = new List<CompletePriceRange>();
			for (int i = 0; i < pricesForDifficulty.Count; i++)
			{
				var rangeArray = (JArray)pricesForDifficulty[i];
				priceRanges.Add(
					new CompletePriceRange()
					{
						TillProgress = ((JToken)rangeArray[0]).Value<float>(),
						Gold = ((JToken)rangeArray[1]).Value<int>()
					}
				);
			}
            return priceRanges;
        }
	}
}
