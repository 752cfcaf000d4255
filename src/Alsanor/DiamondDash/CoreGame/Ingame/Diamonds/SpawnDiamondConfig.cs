/*
 * Holds tuning values for diamond spawning, either deserialized from JSON through the private
 * setters or built by the static factories. A value ranges from MinValue 0 to MaxValue, and
 * ValueToPercentage maps it into 0..1 with warnings outside that range. The preset factories share
 * MaxValue 100, IncreaseAmountAfterSpawn 0.3 and group sizes 4 and 8. They differ only in the
 * wrong-click decrease, the time decrease and the medium and big multipliers.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds
{
	[Serializable]
	public class SpawnDiamondConfig
	{
		/// <summary>
		/// Fixed lower bound used by ValueToPercentage; only the upper bound comes from data.
		/// </summary>
		public const int MinValue = 0;
		public enum SpawnDiamondConfigType { Default, Gold, Grinding, Sort, Lucky, DevCustom };

		// for deserialization
		SpawnDiamondConfig() { }

		[JsonProperty]
		public int MaxValue { get; private set; }

		[JsonProperty]
		public float IncreaseAmountAfterSpawn { get; private set; }

		[JsonProperty]
		public float DecreaseAmountPerWrongClick { get; private set; }

		[JsonProperty]
		public float DecreaseAmountPerTime { get; private set; }

		[JsonProperty]
		public int GroupSizeSmall { get; private set; }

		[JsonProperty]
		public int GroupSizeMedium { get; private set; }

		[JsonProperty]
		public float MagicDiamondMultiplierSmall { get; private set; }

		[JsonProperty]
		public float MagicDiamondMultiplierMedium { get; private set; }

		[JsonProperty]
		public float MagicDiamondMultiplierBig { get; private set; }

		/// <summary>
		/// Example with MaxValue 100: 40 gives 0.4, 150 logs a warning and gives 1, -5 logs a
		/// warning and gives 0. With MaxValue 0, a value of 0 passes both checks and the float
		/// division yields NaN.
		/// </summary>
		public float ValueToPercentage(float value)
		{
			if (value > MaxValue)
			{
				Debug.LogWarning("Value is out of range! Value(" + value + ") > Max(" + MaxValue + ")");
				return 1;
			}
			if (value < MinValue)
			{
				Debug.LogWarning("Value is out of range! Value(" + value + ") < Min(" + MinValue + ")");
				return 0;
			}
			// value is a float, so this is float division even though MaxValue is an int.
			return (value / MaxValue);
		}

		public static SpawnDiamondConfig DefaultConfig()
		{
			return new SpawnDiamondConfig
			{
				DecreaseAmountPerWrongClick = 10,
				IncreaseAmountAfterSpawn = 0.3f,
				DecreaseAmountPerTime = 0.9f,
				MaxValue = 100,
				GroupSizeSmall = 4,
				GroupSizeMedium = 8,
				MagicDiamondMultiplierSmall = 1,
				MagicDiamondMultiplierMedium = 2,
				MagicDiamondMultiplierBig = 3
			};
		}

		/// <summary>
		/// Same as DefaultConfig except that the medium and big multipliers are both 1.6.
		/// </summary>
		public static SpawnDiamondConfig SortOrLuckyConfig()
		{
			return new SpawnDiamondConfig
			{
				DecreaseAmountPerWrongClick = 10,
				IncreaseAmountAfterSpawn = 0.3f,
				DecreaseAmountPerTime = 0.9f,
				MaxValue = 100,
				GroupSizeSmall = 4,
				GroupSizeMedium = 8,
				MagicDiamondMultiplierSmall = 1,
				MagicDiamondMultiplierMedium = 1.6f,
				MagicDiamondMultiplierBig = 1.6f
		   };
		}

		/// <summary>
		/// Has no time-based decrease and halves the wrong-click decrease to 5, with medium and big
		/// multipliers of 1.7.
		/// </summary>
		public static SpawnDiamondConfig GoldModeConfig()
		{
			return new SpawnDiamondConfig
			{
				DecreaseAmountPerWrongClick = 5,
				IncreaseAmountAfterSpawn = 0.3f,
				DecreaseAmountPerTime = 0f,
				MaxValue = 100,
				GroupSizeSmall = 4,
				GroupSizeMedium = 8,
				MagicDiamondMultiplierSmall = 1,
				MagicDiamondMultiplierMedium = 1.7f,
				MagicDiamondMultiplierBig = 1.7f
			};
		}

		/// <summary>
		/// Same as DefaultConfig except that the wrong-click decrease is 5.
		/// </summary>
		public static SpawnDiamondConfig GrindingModeConfig()
		{
			return new SpawnDiamondConfig
			{
				DecreaseAmountPerWrongClick = 5,
				IncreaseAmountAfterSpawn = 0.3f,
				DecreaseAmountPerTime = 0.9f,
				MaxValue = 100,
				GroupSizeSmall = 4,
				GroupSizeMedium = 8,
				MagicDiamondMultiplierSmall = 1,
				MagicDiamondMultiplierMedium = 2,
				MagicDiamondMultiplierBig = 3
			};
		}

		/// <summary>
		/// The parameter order differs from the property order: time decrease comes first and
		/// wrong-click decrease third, so callers must match positions exactly.
		/// </summary>
		public static SpawnDiamondConfig CustomConfig(float decreaseTime, float increaseAmountPerSpawn, float decreaseWrong, int max,
													 int small, int med, float smallMulti, float medMulti, float bigMulti)
		{
			return new SpawnDiamondConfig()
			{
				DecreaseAmountPerWrongClick = decreaseWrong,
				IncreaseAmountAfterSpawn = increaseAmountPerSpawn,
				DecreaseAmountPerTime = decreaseTime,
				MaxValue = max,
				GroupSizeSmall = small,
				GroupSizeMedium = med,
				MagicDiamondMultiplierSmall = smallMulti,
				MagicDiamondMultiplierMedium = medMulti,
				MagicDiamondMultiplierBig = bigMulti
		};
		}
	}
}
