/*
 * Collects free boosts earned on level-up and hands them to a grant command. Initialize subscribes
 * OnLevelUp to the player's level-up signal. When the feature GameFeatures reports for the new
 * level is one of five boost features, GrantedBoostsOnLvlUpCount of the matching RewardType is
 * added to FreeBoosts. The enhanced type is used while the related empowered event is active.
 * GrantFreeBoosts turns the collected counts into a rewards delta, clears them, and returns the
 * enumerator from the command's Run for the caller to drive.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.FreeBoostsGranting;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.RegularEvents.Enum;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Utils;
using Alsanor.DiamondDash.Utils.Extensions;

namespace Alsanor.DiamondDash.Services.FreeBoostsGranting
{
    public class FreeBoostsGrantingService: IFreeBoostsGrantingService
    {
        [Inject]
        private CommandFactory _commandFactory;
        [Inject]
        private GameFeatures _gameFeatures;
        [Inject]
        private IMainPlayer _mainPlayer;
        [Inject]
        private IRegularEventsModel _regularEventsModel;

        /// <summary>
        /// True while any reward type is waiting to be granted.
        /// </summary>
        public bool FreeBoostsAvailable => FreeBoosts.Count > 0;
        public Dictionary<RewardType, int> FreeBoosts { get; private set; }

        public FreeBoostsGrantingService()
        {
            FreeBoosts = new Dictionary<RewardType, int>();
        }

        public void Initialize()
        {
            _mainPlayer.LevelUpSignal.AddListener(OnLevelUp);
        }

        public IEnumerator GrantFreeBoosts()
        {
            GrantFreeBoostsAsyncCommand grantCommand = _commandFactory.Get<GrantFreeBoostsAsyncCommand>();

            // The delta is built before the clear, so it holds the counts collected so far.
            MissionEoRCall.RewardsDelta rewards = RewardsDeltaHelper.GetRewardsDeltaByRewardTypeDictionary(FreeBoosts);
            // GrantFreeBoosts contains no yield, so FreeBoosts is already empty when the caller
            // receives the enumerator.
            FreeBoosts.Clear();
            return grantCommand.Run(rewards);
        }

        /// <summary>
        /// Maps a boost feature to its reward. The enhanced variant replaces the base one while a
        /// matching empowered event runs, and either hole event counts for the hole boost. Features
        /// outside the five cases give RewardType.None.
        /// </summary>
        private RewardType GetRewardTypeForGameFeature(GameFeature gameFeature)
        {
            RewardType rewardType = RewardType.None;
            switch (gameFeature)
            {
                case GameFeature.BombBoost:
                    rewardType = RewardType.Bomb;
                    break;
                case GameFeature.TimeBoost:
                    rewardType = RewardType.Time;
                    break;
                case GameFeature.ColorBoost:
                    rewardType = RewardType.Color;
                    if (_regularEventsModel.IsEventActive(RegularEventType.EmpoweredColor))
                    {
                        rewardType = RewardType.EnhancedColor;
                    }
                    break;
                case GameFeature.HoleBoost:
                    rewardType = RewardType.Hole;
                    if (_regularEventsModel.IsEventActive(RegularEventType.EmpoweredHoleBinary) || _regularEventsModel.IsEventActive(RegularEventType.EmpoweredHoleSuperNova))
                    {
                        rewardType = RewardType.EnhancedHole;
                    }
                    break;
                case GameFeature.SuperCubeBoost:
                    rewardType = RewardType.Sort;
                    if (_regularEventsModel.IsEventActive(RegularEventType.EmpoweredCube))
                    {
                        rewardType = RewardType.EnhancedSort;
                    }
                    break;
            }

            return rewardType;
        }

        private void OnLevelUp(int newLevel)
        {
            // Only the first feature at this level that needs an unlock screen is considered, so a
            // boost listed after such a feature grants nothing.
            GameFeature? gameFeature = _gameFeatures.GetNotificableUnlockedFeature(newLevel);

            // The five features that grant free boosts when unlocked.
            List<GameFeature> freeBoosts = new List<GameFeature>
            {
                GameFeature.BombBoost,
                GameFeature.TimeBoost,
                GameFeature.ColorBoost,
                GameFeature.HoleBoost,
                GameFeature.SuperCubeBoost,
            };
            if (gameFeature.HasValue && freeBoosts.Contains(gameFeature.Value))
            {
                RewardType type = GetRewardTypeForGameFeature(gameFeature.Value);

                if (type != RewardType.None)
                {
                    // The amount comes from DdConfiguration and is added through AddDeltaFromZero.
                    FreeBoosts.AddDeltaFromZero(type, DdConfiguration.Services.FreeGranting.GrantedBoostsOnLvlUpCount);
                }
            }
        }
    }
}
