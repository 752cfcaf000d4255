/*
 * Loads three spinning-wheel reward tables from JSON text assets under Resources when the object
 * is built, serves the right table per wheel type, rolls a weighted random reward index from
 * rarity probabilities and builds jackpot rewards from a count of jackpots already won. The choice
 * of wooden table and the diamond jackpot both read the player's level and feature or boost unlock
 * levels through the [Inject] fields, so those members need the injected fields set, while loading
 * itself only touches Resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.DiamondDash.Boosts;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Utils;
using RewardsDelta = Alsanor.DiamondDash.Backend.Calls.MissionEoRCall.RewardsDelta;

namespace Alsanor.DiamondDash.Services.SpinningWheel
{
    public class SpinningWheelConfiguration
    {
        private SpinningWheelRewards _woodenWheelRewards;
        private SpinningWheelRewards _woodenWheelRewardsTutorial;

        [Inject]
        private IBoostConfigurations _boostConfigurations;
        
        [Inject]
        private IMainPlayer _mainPlayer;
        
        [Inject]
        private GameFeatures _gameFeatures;
        

        // Path to the data (should be located in a "/Resources" folder).
        private readonly string _diamondWheelRewardsJson = "SpinningWheel" + Path.DirectorySeparatorChar + "DiamondWheelRewards";
        /// <summary>
        /// Resources paths are given without a file extension, relative to a Resources folder.
        /// </summary>
        private readonly string _woodenWheelRewardsJson = "SpinningWheel" + Path.DirectorySeparatorChar + "WoodenWheelRewards";
        private readonly string _woodenWheelRewardsTutorialJson = "SpinningWheel" + Path.DirectorySeparatorChar + "WoodenWheelRewardsTutorial";


        /// <summary>
        /// Indexed by the number of jackpots already won: index 0 gives 30 minutes of unlimited
        /// lives, index k from 1 to 29 gives k hours, and the last two entries repeat 29 hours.
        /// With 32 entries, any count of 31 or more yields 29 hours.
        /// </summary>
        private static readonly List<RewardsDelta> _woodJackpots = new List<RewardsDelta>
        {
            new RewardsDelta {UnlimitedSecondsLife = 30*60},
            new RewardsDelta {UnlimitedSecondsLife = 60*60},
            new RewardsDelta {UnlimitedSecondsLife = 2*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 3*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 4*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 5*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 6*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 7*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 8*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 9*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 10*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 11*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 12*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 13*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 14*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 15*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 16*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 17*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 18*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 19*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 20*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 21*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 22*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 23*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 24*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 25*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 26*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 27*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 28*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 29*60*60},
            
            new RewardsDelta {UnlimitedSecondsLife = 29*60*60},
            new RewardsDelta {UnlimitedSecondsLife = 29*60*60}
        };

        
        public SpinningWheelConfiguration()
        {
            // Loading runs inside the constructor, so all three tables are filled before any
            // getter is used.
            Initialize();
        }

        public void Initialize()
        {
            // Calling Initialize again reloads and replaces all three tables.
            DiamondWheelRewards = LoadRewardsFromJsonFile(_diamondWheelRewardsJson);
            _woodenWheelRewards = LoadRewardsFromJsonFile(_woodenWheelRewardsJson);
            _woodenWheelRewardsTutorial = LoadRewardsFromJsonFile(_woodenWheelRewardsTutorialJson);
        }


        #region Properties

        public SpinningWheelRewards DiamondWheelRewards { get; private set; }

        public SpinningWheelRewards WoodenWheelRewards
        {
            get
            {
                var diamondWheelUnlockLevel = _gameFeatures.GetUnlockLevel(GameFeature.DiamondWheel);
                // The tutorial table is served while the player's level is below the diamond wheel
                // unlock level; with an unlock level of 10, a level 7 player gets the tutorial
                // rewards and a level 10 player gets the regular ones.
                if (_mainPlayer.Level < diamondWheelUnlockLevel.Value)
                {
                    return _woodenWheelRewardsTutorial;
                }
                return _woodenWheelRewards;
            }
        }

        #endregion


        #region Public Methods

        public SpinningWheelRewards GetRewards(WheelType wheelType)
        {
            switch (wheelType)
            {
                case WheelType.WoodenWheel:
                    return WoodenWheelRewards;
                case WheelType.DiamondWheel:
                    return DiamondWheelRewards;
            }

            // Any wheel type other than the two handled ones throws.
            throw new ArgumentOutOfRangeException(nameof(wheelType));
        }
        
        public RewardsDelta GetRewardsDelta(WheelType wheelType, int rewardIndex)
        {
            var relevantSpinningWheelRewards = GetRewards(wheelType);
            // rewardIndex is used as given with no range check here; it is normally a value from
            // RollRewardIndex for the same wheel type.
            return relevantSpinningWheelRewards.WheelRewards[rewardIndex].RewardsDelta;
        }

        /// <summary>
        /// Based on the predefined rarities, it randomly picks the index of a reward.
        /// </summary>
        public int RollRewardIndex(WheelType wheelType)
        {
            var rewards = GetRewards(wheelType);

            return RollRewardIndex(rewards);
        }

        public RewardsDelta GetJackpotDelta(int wonJackpots, WheelType spinningWheelType)
        {
            switch (spinningWheelType)
            {
                case WheelType.WoodenWheel:
                    return GetWoodJackpot(wonJackpots);
                    
                case WheelType.DiamondWheel:
                    return GetDiamondJackpot(wonJackpots);
                    
                default:
                    throw new ArgumentOutOfRangeException(nameof(spinningWheelType), spinningWheelType, null);
            }
        }
        
        public RewardsDelta GetWoodJackpot(int wonJackpots)
        {
            // Clamps to the last entry, so a count of 5 gives 5 hours and a count of 100 gives
            // index 31, which is 29 hours.
            return _woodJackpots[Math.Min(wonJackpots, _woodJackpots.Count - 1)];
        }

        public RewardsDelta GetDiamondJackpot(int wonJackpots)
        {
            // MysticBomb is always in the list, so boosts.Count is at least 1 and the modulo and
            // division below never divide by zero.
            var boosts = new List<BoostType.BaseType>
            {
                BoostType.BaseType.MysticBomb
            };
            // Each further boost is added, in this fixed order, only once the player's level
            // reaches that boost's required level, so the rotation grows as the player levels up.
            if (_mainPlayer.Level >= _boostConfigurations[BoostType.BaseType.ColorSplash].GetRequiredLevel(_gameFeatures))
            {
                boosts.Add(BoostType.BaseType.ColorSplash);
            }
            if (_mainPlayer.Level >= _boostConfigurations[BoostType.BaseType.BlackHole].GetRequiredLevel(_gameFeatures))
            {
                boosts.Add(BoostType.BaseType.BlackHole);
            }
            if (_mainPlayer.Level >= _boostConfigurations[BoostType.BaseType.SuperCube].GetRequiredLevel(_gameFeatures))
            {
                boosts.Add(BoostType.BaseType.SuperCube);
            }

            // Jackpots rotate through the unlocked boosts; with all four unlocked and wonJackpots
            // 6, the pick is boosts[6 % 4] = boosts[2], BlackHole.
            var selectedBoostType = boosts[wonJackpots % boosts.Count];
            // The duration rises by one hour per full pass through the list and is capped at 16
            // hours; for the case above it is 1 + 6 / 4 = 2 hours, 7200 seconds, and with only
            // MysticBomb unlocked, 20 won jackpots give min(16, 21) = 16 hours.
            var hours = Math.Min(16, 1 + wonJackpots / boosts.Count);
            var seconds = hours * 60 * 60;

            switch (selectedBoostType)
            {
                case BoostType.BaseType.MysticBomb:
                    return new RewardsDelta {UnlimitedSecondsBomb = seconds};
                    
                case BoostType.BaseType.ColorSplash:
                    return new RewardsDelta {UnlimitedSecondsColor = seconds};
                    
                case BoostType.BaseType.BlackHole:
                    return new RewardsDelta {UnlimitedSecondsBlackHole = seconds};
                    
                case BoostType.BaseType.SuperCube:
                    return new RewardsDelta {UnlimitedSecondsSuperCube = seconds};

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion


        #region Private Methods
        
        /// <summary>
        /// Based on the predefined rarities, it randomly picks the index of a reward.
        /// </summary>
        private int RollRewardIndex(SpinningWheelRewards rewards)
        {
            var wheelRewards = rewards.WheelRewards;

            // Stays -1 only when the loop finds no entry, for example when the table has no
            // rewards.
            var outcome = -1;

            var sumOfProbabilities = GetSumOfProbabilities(rewards);

            // Draws a value across the total weight, so each entry's chance is its rarity
            // probability divided by the sum, and the weights need not add up to 1.
            var randomValue = UnityEngine.Random.Range(0f, sumOfProbabilities);

            for (var i = 0; i < wheelRewards.Count; i++)
            {
                var entry = wheelRewards[i];
                var probability = rewards.GetProbabilityForRarity(entry.Rarity);

                // Walks the entries, subtracting each weight until the remaining value falls
                // inside one; with weights 0.5, 0.3 and 0.2 and a draw of 0.65, the first check
                // fails, 0.15 remains, and index 1 is returned.
                if (randomValue <= probability)
                {
                    outcome = i;
                    break;
                }

                randomValue = randomValue - probability;
            }

            return outcome;
        }

        private float GetSumOfProbabilities(SpinningWheelRewards rewards)
        {
            var wheelRewards = rewards.WheelRewards;

            var sumOfProbabilities = 0f;

            for (var i = 0; i < wheelRewards.Count; i++)
            {
                // Each entry adds its own rarity's probability, so several entries sharing a
                // rarity each count in full.
                sumOfProbabilities += rewards.GetProbabilityForRarity(wheelRewards[i].Rarity);
            }

            return sumOfProbabilities;
        }

        private SpinningWheelRewards LoadRewardsFromJsonFile(string filePath)
        {
            // When the asset is missing, this empty instance is returned after the warning.
            var rewards = new SpinningWheelRewards();

            var json = Resources.Load<TextAsset>(filePath);
            if (json != null)
            {
                // The success flag is not used here; on a parse failure the out value is the empty
                // instance created inside the try method.
                TryLoadingRewardsFromJsonString(json.text, out rewards);
            }
            else
            {
                Debug.LogWarning("Could not load spinning wheel rewards from json file (" + filePath + ").");
            }
            
            return rewards;
        }

        private bool TryLoadingRewardsFromJsonString(string jsonString, out SpinningWheelRewards rewards)
        {
            var success = false;
            
            // Set before the try so the out parameter holds an empty table if deserialization
            // throws.
            rewards = new SpinningWheelRewards();

            try
            {
                rewards = JsonConvert.DeserializeObject<SpinningWheelRewards>(jsonString);
                success = true;
            }
            catch (Exception e)
            {
                WooDebug.LogWarning("Rewards: Wrong json format found: " + e.Message);
            }

            return success;
        }
        
        #endregion
    }
}
