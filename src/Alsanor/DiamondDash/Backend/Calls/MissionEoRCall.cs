/*
 * Builds the end-of-mission request, whose JSON body carries a single "rewards" object. It also
 * defines RewardsDelta, the nullable per-item reward amounts that promotion packages deserialize
 * as well. Each amount stays null when no value is given, so an absent item can be told apart from
 * zero. Several alternative JSON keys feed the same fields through write-only setters.
 * AddNullables sums two deltas field by field, GetUnlimitedTime picks one unlimited-duration
 * value, and ToDictionary flattens the set fields into string keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alsanor.DiamondDash.Backend.Calls {
    public class MissionEoRCall : BackendCall {
        public MissionEoRCall(RewardsDelta rewardsDelta) {
            _rewardsDelta = rewardsDelta;
        }

        /// <summary>
        /// Holds the caller's instance itself, not a copy, so changes the caller later makes to
        /// that object show up in this call.
        /// </summary>
        [JsonProperty("rewards")] private RewardsDelta _rewardsDelta;

        public override string BasePath {
            get { return "/missions/eor"; }
        }

        public override bool Mergable {
            get { return false; }
        }

        public class RewardsDelta {
            public RewardsDelta() { }

            /// <summary>
            /// Starts from all-null fields and adds other into them, which copies each set value
            /// and leaves the rest null. For example, other.CoinsDelta of 50 gives 50, while a null
            /// GoldDelta stays null. Other must not be null, because AddNullables reads its fields
            /// directly.
            /// </summary>
            public RewardsDelta(RewardsDelta other) {
                AddNullables(other);
            }

            // Alternative json key adapters:
            [JsonProperty("heart", NullValueHandling = NullValueHandling.Ignore)]
            private int? LivesAlternativeDelta {
                // These setter-only properties have no getter, so Json.NET only reads them on
                // input and never writes them out. Each one forwards its value to the canonical
                // field. When a JSON object holds both an alternative key and the canonical key
                // for one field, the key that appears later in the document wins, because Json.NET
                // assigns members in token order. NullValueHandling.Ignore skips null tokens, so a
                // null alternative key does not erase a value set earlier.
                set { LivesDelta = value; }
            }

            [JsonProperty("coin", NullValueHandling = NullValueHandling.Ignore)]
            private int? CoinsAlternativeDelta {
                set { CoinsDelta = value; }
            }

            [JsonProperty("mystic_bomb", NullValueHandling = NullValueHandling.Ignore)]
            private int? BombBoostsAlternativeDelta {
                set { BombBoostsDelta = value; }
            }

            /// <summary>
            /// Two alternative keys map to BombBoostsDelta, so "mystic_bomb", "BOOST_DATA_BOMB" and
            /// "bomb" all land in one field. The same pattern repeats for time, color, hole and
            /// sort.
            /// </summary>
            [JsonProperty("BOOST_DATA_BOMB", NullValueHandling = NullValueHandling.Ignore)]
            private int? BombBoostsAlternative2Delta {
                set { BombBoostsDelta = value; }
            }

            [JsonProperty("time_bonus", NullValueHandling = NullValueHandling.Ignore)]
            private int? TimeBoostsAlternativeDelta {
                set { TimeBoostsDelta = value; }
            }

            [JsonProperty("BOOST_DATA_TIME", NullValueHandling = NullValueHandling.Ignore)]
            private int? TimeBoostsAlternative2Delta {
                set { TimeBoostsDelta = value; }
            }

            [JsonProperty("color_splash", NullValueHandling = NullValueHandling.Ignore)]
            private int? ColorBoostsAlternativeDelta {
                set { ColorBoostsDelta = value; }
            }

            [JsonProperty("BOOST_DATA_COLOR", NullValueHandling = NullValueHandling.Ignore)]
            private int? ColorBoostsAlternative2Delta {
                set { ColorBoostsDelta = value; }
            }

            [JsonProperty("black_hole", NullValueHandling = NullValueHandling.Ignore)]
            private int? BlackHoleBoostsAlternativeDelta {
                set { BlackHoleBoostsDelta = value; }
            }

            [JsonProperty("BOOST_DATA_HOLE", NullValueHandling = NullValueHandling.Ignore)]
            private int? BlackHoleBoostsAlternative2Delta {
                set { BlackHoleBoostsDelta = value; }
            }

            [JsonProperty("super_cube", NullValueHandling = NullValueHandling.Ignore)]
            private int? SuperCubeBoostsAlternativeDelta {
                set { SuperCubeBoostsDelta = value; }
            }

            [JsonProperty("BOOST_DATA_SORT", NullValueHandling = NullValueHandling.Ignore)]
            private int? SuperCubeBoostsAlternative2Delta {
                set { SuperCubeBoostsDelta = value; }
            }

            /// <summary>
            /// Canonical fields: these are the keys written when a RewardsDelta is serialized, and
            /// null fields are left out of the output because of NullValueHandling.Ignore.
            /// </summary>
            [JsonProperty("lives", NullValueHandling = NullValueHandling.Ignore)]
            public int? LivesDelta;

            [JsonProperty("gold", NullValueHandling = NullValueHandling.Ignore)]
            public int? GoldDelta;

            [JsonProperty("coins", NullValueHandling = NullValueHandling.Ignore)]
            public int? CoinsDelta;

            [JsonProperty("bomb", NullValueHandling = NullValueHandling.Ignore)]
            public int? BombBoostsDelta;

            [JsonProperty("time", NullValueHandling = NullValueHandling.Ignore)]
            public int? TimeBoostsDelta;

            [JsonProperty("color", NullValueHandling = NullValueHandling.Ignore)]
            public int? ColorBoostsDelta;

            [JsonProperty("hole", NullValueHandling = NullValueHandling.Ignore)]
            public int? BlackHoleBoostsDelta;

            [JsonProperty("sort", NullValueHandling = NullValueHandling.Ignore)]
            public int? SuperCubeBoostsDelta;

            [JsonProperty("wood_spin", NullValueHandling = NullValueHandling.Ignore)]
            public int? WoodSpinDelta;

            [JsonProperty("diamond_spin", NullValueHandling = NullValueHandling.Ignore)]
            public int? DiamondSpinDelta;

            [JsonProperty("unlimited_lives", NullValueHandling = NullValueHandling.Ignore)]
            public int? UnlimitedSecondsLife;

            [JsonProperty("unlimited_bombs", NullValueHandling = NullValueHandling.Ignore)]
            public int? UnlimitedSecondsBomb;

            [JsonProperty("unlimited_times", NullValueHandling = NullValueHandling.Ignore)]
            public int? UnlimitedSecondsTime;

            [JsonProperty("unlimited_colors", NullValueHandling = NullValueHandling.Ignore)]
            public int? UnlimitedSecondsColor;

            [JsonProperty("unlimited_holes", NullValueHandling = NullValueHandling.Ignore)]
            public int? UnlimitedSecondsBlackHole;

            [JsonProperty("unlimited_sorts", NullValueHandling = NullValueHandling.Ignore)]
            public int? UnlimitedSecondsSuperCube;

            /// <summary>
            /// Adds other's values into this instance in place, one field at a time, through the
            /// two-argument overload. This instance changes and other is only read. A field that is
            /// null in both stays null.
            /// </summary>
            public void AddNullables(RewardsDelta other) {
                LivesDelta = AddNullables(LivesDelta, other.LivesDelta);
                GoldDelta = AddNullables(GoldDelta, other.GoldDelta);
                CoinsDelta = AddNullables(CoinsDelta, other.CoinsDelta);
                BombBoostsDelta = AddNullables(BombBoostsDelta, other.BombBoostsDelta);
                TimeBoostsDelta = AddNullables(TimeBoostsDelta, other.TimeBoostsDelta);
                ColorBoostsDelta = AddNullables(ColorBoostsDelta, other.ColorBoostsDelta);
                BlackHoleBoostsDelta = AddNullables(BlackHoleBoostsDelta, other.BlackHoleBoostsDelta);
                SuperCubeBoostsDelta = AddNullables(SuperCubeBoostsDelta, other.SuperCubeBoostsDelta);
                WoodSpinDelta = AddNullables(WoodSpinDelta, other.WoodSpinDelta);
                DiamondSpinDelta = AddNullables(DiamondSpinDelta, other.DiamondSpinDelta);
                UnlimitedSecondsLife = AddNullables(UnlimitedSecondsLife, other.UnlimitedSecondsLife);
                UnlimitedSecondsBomb = AddNullables(UnlimitedSecondsBomb, other.UnlimitedSecondsBomb);
                UnlimitedSecondsTime = AddNullables(UnlimitedSecondsTime, other.UnlimitedSecondsTime);
                UnlimitedSecondsColor = AddNullables(UnlimitedSecondsColor, other.UnlimitedSecondsColor);
                UnlimitedSecondsBlackHole = AddNullables(UnlimitedSecondsBlackHole, other.UnlimitedSecondsBlackHole);
                UnlimitedSecondsSuperCube = AddNullables(UnlimitedSecondsSuperCube, other.UnlimitedSecondsSuperCube);
            }

            /// <summary>
            /// Returns a when b is null; otherwise returns b plus a, with a null a counted as 0.
            /// Traces: (null, 5) gives 5, (3, null) gives 3, (3, 5) gives 8, and (null, null) gives
            /// null. The sum is plain int addition, so in an unchecked context a result past
            /// int.MaxValue wraps to a negative number.
            /// </summary>
            private int? AddNullables(int? a, int? b) {
                return b.HasValue ? (a.HasValue ? a.Value : 0) + b.Value : a;
            }

            /// <summary>
            /// Returns the first set value in the fixed order life, bomb, time, color, black hole,
            /// super cube, without comparing the values. For example, life null, bomb 600 and time
            /// 300 returns 600. Returns 0 when none is set, so the result cannot tell an absent
            /// duration from an explicit zero.
            /// </summary>
            public int GetUnlimitedTime() {
                if (UnlimitedSecondsLife.HasValue) {
                    return UnlimitedSecondsLife.Value;
                }

                if (UnlimitedSecondsBomb.HasValue) {
                    return UnlimitedSecondsBomb.Value;
                }

                if (UnlimitedSecondsTime.HasValue) {
                    return UnlimitedSecondsTime.Value;
                }

                if (UnlimitedSecondsColor.HasValue) {
                    return UnlimitedSecondsColor.Value;
                }

                if (UnlimitedSecondsBlackHole.HasValue) {
                    return UnlimitedSecondsBlackHole.Value;
                }

                if (UnlimitedSecondsSuperCube.HasValue) {
                    return UnlimitedSecondsSuperCube.Value;
                }

                return 0;
            }

			/// <summary>
			/// Builds a fresh dictionary holding only the fields that have a value, so an all-null
			/// delta yields an empty dictionary. Each key is added at most once, so Add never meets
			/// a duplicate. The keys are string literals written here, not taken from the
			/// JsonProperty names, so changing a JSON key does not change them.
			/// </summary>
			public Dictionary<string, int> ToDictionary() {
				var dictionary = new Dictionary<string, int>();

				if (LivesDelta.HasValue) {
					dictionary.Add("lives", LivesDelta.Value);
				}
				if (GoldDelta.HasValue) {
					dictionary.Add("gold", GoldDelta.Value);
				}
				if (CoinsDelta.HasValue) {
					dictionary.Add("coins", CoinsDelta.Value);
				}
				if (BombBoostsDelta.HasValue) {
					dictionary.Add("bomb", BombBoostsDelta.Value);
				}
				if (TimeBoostsDelta.HasValue) {
					dictionary.Add("time", TimeBoostsDelta.Value);
				}
				if (ColorBoostsDelta.HasValue) {
					dictionary.Add("color", ColorBoostsDelta.Value);
				}
				if (BlackHoleBoostsDelta.HasValue) {
					dictionary.Add("hole", BlackHoleBoostsDelta.Value);
				}
				if (SuperCubeBoostsDelta.HasValue) {
					dictionary.Add("sort", SuperCubeBoostsDelta.Value);
				}
				if (WoodSpinDelta.HasValue) {
					dictionary.Add("wood_spin", WoodSpinDelta.Value);
				}
				if (DiamondSpinDelta.HasValue) {
					dictionary.Add("diamond_spin", DiamondSpinDelta.Value);
				}
				if (UnlimitedSecondsLife.HasValue) {
					dictionary.Add("unlimited_lives", UnlimitedSecondsLife.Value);
				}
				if (UnlimitedSecondsBomb.HasValue) {
					dictionary.Add("unlimited_bombs", UnlimitedSecondsBomb.Value);
				}
				if (UnlimitedSecondsTime.HasValue) {
					dictionary.Add("unlimited_time", UnlimitedSecondsTime.Value);
				}
				if (UnlimitedSecondsColor.HasValue) {
					dictionary.Add("unlimited_color", UnlimitedSecondsColor.Value);
				}
				if (UnlimitedSecondsBlackHole.HasValue) {
					dictionary.Add("unlimited_holes", UnlimitedSecondsBlackHole.Value);
				}
				if (UnlimitedSecondsSuperCube.HasValue) {
					dictionary.Add("unlimited_sorts", UnlimitedSecondsSuperCube.Value);
				}

				return dictionary;
			}

        }
    }
}
