/*
 * Holds the settings for one game scenario as a Unity component, split into serializable groups:
 * grid layout, game rules, score balancing, boosts, diamond scoring and developer switches. Reset
 * rebuilds every group from defaults. The score balancing values are copied from
 * DefaultBalanceDataGenerator().Process(), and the diamond scoring values from
 * SpawnDiamondConfig.DefaultConfig(). Every boost starts off and no diamond types are enabled. The
 * two static methods convert between the boost flag group and a list of BoostType values, in both
 * directions.
 */
using System;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator;
using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame
{
    public class GameConfigurationProvider : MonoBehaviour
    {
        [SerializeField]
        public GameScenario.ScenarioType Scenario;
        [SerializeField]
        public GeneralSetupProvider GeneralSetup;
        [SerializeField]
        public GameSetupProvider GameSetup;
        [SerializeField]
        public ScoreProvider ScoreSetup;
        [SerializeField]
        public BoostProvider BoostSetup;
        [SerializeField]
        public DiamondProvider DiamondSetup;
        [SerializeField]
        public DeveloperSetupProvider DeveloperSetup;

        /// <summary>
        /// Returns the enum member name of Scenario, such as "Normal" after Reset. Enum.GetName
        /// returns null when Scenario holds a number that no member of the enum defines.
        /// </summary>
        public string Id
        {
            get { return Enum.GetName(typeof(GameScenario.ScenarioType), Scenario); }
        }

        /// <summary>
        /// Unity calls Reset when the component is first added or reset in the editor. Each group
        /// is replaced with a new instance, so any values edited earlier in the inspector are
        /// overwritten.
        /// </summary>
        private void Reset()
        {
            Scenario = GameScenario.ScenarioType.Normal;

            // GridWidth and GridHeight are written next to LayoutSize rather than derived from it,
            // so nothing in this class keeps the three consistent.
            GeneralSetup = new GeneralSetupProvider()
            {
                LayoutSize = LayoutSize.SevenByEight,
                GridWidth = 7,
                GridHeight = 8
            };

            // The game length comes from DdConfiguration.InGame.DefaultGameDuration and is stored
            // in the int field Time.
            GameSetup = new GameSetupProvider()
            {
                Mode = GameMode.Normal,
                LastHurrayAvailable = true,
                FireModeAvailable = false,
                LuckyGemAvailable = false,
                MoreLuckyEventActive = false,
                AvailableGemColors = IngameUsedGemColors.All,
                Time = DdConfiguration.InGame.DefaultGameDuration,
                TournamentMode = TournamentMode.Weekly,
            };

            DeveloperSetup = new DeveloperSetupProvider()
            {
                EndlessMode = false,
                EndlessFireMode = false,
                IsAutoSpawningEnabled = true,
                Guarantee1stLucky = false,
                Guarantee2ndLucky = false
            };
            // The generator runs once, and its fields are copied one by one into the serialized
            // balancing group. Two fields change name on the way: BoostBombMultiplier becomes
            // ScoreBoostBombMultiplier, and MagicFireMultiplier becomes ScoreMagicFireMultiplier.
            var defaultBalanceData = new DefaultBalanceDataGenerator().Process();
            ScoreSetup = new ScoreProvider()
            {
                ScoreBalanceType = ScoreBalanceDataTypes.Default,
                ScoreBalancing = new ScoreBalancingProvider()
                {
                    ScoreForRemovedGem = defaultBalanceData.ScoreForRemovedGem,
                    ScoreBigGroupMultiplier = defaultBalanceData.ScoreBigGroupMultiplier,
                    ScoreMediumGroupMultiplier = defaultBalanceData.ScoreMediumGroupMultiplier,
                    ScoreSmallGroupMultiplier = defaultBalanceData.ScoreSmallGroupMultiplier,
                    ScoreBoostBombMultiplier = defaultBalanceData.BoostBombMultiplier,
                    ScoreMagicFireMultiplier = defaultBalanceData.MagicFireMultiplier
                }
            };

            // Every boost flag starts false, so BoostProviderToBoostList returns an empty list for
            // this default group.
            BoostSetup = new BoostProvider()
            {
                MysticBomb = false,
                TimeBonus = false,
                ColorSplash = false,
                MightySplash = false,
                Blackhole = false,
                BinaryBlackhole = false,
                SuperNovaBlackhole = false,
                SuperCube = false,
                SuperCubeFlower = false
            };

            // The diamond scoring fields mirror the default spawn config field for field.
            // AvailableDiamonds is set to None and ConfigType to Default.
            var spawnDiamondConfig = SpawnDiamondConfig.DefaultConfig();

            DiamondSetup = new DiamondProvider()
            {
                AvailableDiamonds = IngameDiamondTypes.None,
                ConfigType = SpawnDiamondConfig.SpawnDiamondConfigType.Default,
                ScoreSetup = new DiamondScoreProvider()
                {
                    MaxValue = spawnDiamondConfig.MaxValue,
                    DecreaseAmountPerWrongClick = spawnDiamondConfig.DecreaseAmountPerWrongClick,
                    DecreaseAmountPerTime = spawnDiamondConfig.DecreaseAmountPerTime,
                    IncreaseAmountAfterSpawn = spawnDiamondConfig.IncreaseAmountAfterSpawn,
                    GroupSizeSmall = spawnDiamondConfig.GroupSizeSmall,
                    GroupSizeMedium = spawnDiamondConfig.GroupSizeMedium,
                    MagicDiamondMultiplierSmall = spawnDiamondConfig.MagicDiamondMultiplierSmall,
                    MagicDiamondMultiplierMedium = spawnDiamondConfig.MagicDiamondMultiplierMedium,
                    MagicDiamondMultiplierBig = spawnDiamondConfig.MagicDiamondMultiplierBig
                }
            };
        }

        /// <summary>
        /// Checks the nine flags in a fixed order (MysticBomb, TimeBonus, ColorSplash,
        /// MightySplash, Blackhole, BinaryBlackhole, SuperNovaBlackhole, SuperCube,
        /// SuperCubeFlower) and appends a new BoostType for each flag that is true. For example, a
        /// group with only ColorSplash and SuperCube set returns [ColorSplash, SuperCube]. A null
        /// argument throws a NullReferenceException when the first flag is read.
        /// </summary>
        public static List<BoostType> BoostProviderToBoostList(BoostProvider boostProvider)
        {
            List<BoostType> ret = new List<BoostType>();

            if (boostProvider.MysticBomb) { ret.Add(BoostType.MysticBomb()); }
            if (boostProvider.TimeBonus) { ret.Add(BoostType.TimeBonus()); }
            if (boostProvider.ColorSplash) { ret.Add(BoostType.ColorSplash()); }
            if (boostProvider.MightySplash) { ret.Add(BoostType.MightySplash()); }
            if (boostProvider.Blackhole) { ret.Add(BoostType.BlackHole()); }
            if (boostProvider.BinaryBlackhole) { ret.Add(BoostType.BlackHoleBinary()); }
            if (boostProvider.SuperNovaBlackhole) { ret.Add(BoostType.BlackHoleSuperNova()); }
            if (boostProvider.SuperCube) { ret.Add(BoostType.SuperCube()); }
            if (boostProvider.SuperCubeFlower) { ret.Add(BoostType.SuperCubeFlower()); }

            return ret;
        }

        /// <summary>
        /// Sets each flag from whether ContainsBoost finds the matching boost in the list. The
        /// list's order and any duplicates are lost, because each boost maps to a single bool.
        /// Boosts outside these nine have no field, so they are dropped.
        /// </summary>
        public static BoostProvider BoostListToBoostProvider(List<BoostType> boostProvider)
        {
            return new BoostProvider()
            {
                MysticBomb = BoostType.ContainsBoost(boostProvider, BoostType.MysticBomb()),
                TimeBonus = BoostType.ContainsBoost(boostProvider, BoostType.TimeBonus()),
                ColorSplash = BoostType.ContainsBoost(boostProvider, BoostType.ColorSplash()),
                MightySplash = BoostType.ContainsBoost(boostProvider, BoostType.MightySplash()),
                Blackhole = BoostType.ContainsBoost(boostProvider, BoostType.BlackHole()),
                BinaryBlackhole = BoostType.ContainsBoost(boostProvider, BoostType.BlackHoleBinary()),
                SuperNovaBlackhole = BoostType.ContainsBoost(boostProvider, BoostType.BlackHoleSuperNova()),
                SuperCube = BoostType.ContainsBoost(boostProvider, BoostType.SuperCube()),
                SuperCubeFlower = BoostType.ContainsBoost(boostProvider, BoostType.SuperCubeFlower())
            };
        }      

        /// <summary>
        /// Grid layout settings, set in Reset to SevenByEight with a 7 by 8 grid.
        /// </summary>
        [Serializable]
        public class GeneralSetupProvider
        {
            [SerializeField]
            public LayoutSize LayoutSize;
            [SerializeField]
            public int GridWidth;
            [SerializeField]
            public int GridHeight;
        }

        /// <summary>
        /// Rule switches for a match: the game mode, feature toggles, which gem colors are used,
        /// the game length and the tournament mode.
        /// </summary>
        [Serializable]
        public class GameSetupProvider
        {
            [SerializeField]
            public GameMode Mode;
            [SerializeField]
            public bool LastHurrayAvailable;
            [SerializeField]
            public bool FireModeAvailable;
            [SerializeField]
            public bool LuckyGemAvailable;
            [SerializeField]
            public bool MoreLuckyEventActive;
            [SerializeField]
            public IngameUsedGemColors AvailableGemColors;
            [SerializeField]
            public int Time;
            [SerializeField]
            public TournamentMode TournamentMode;
        }

        /// <summary>
        /// Score balancing values, filled in Reset from the default balance data.
        /// </summary>
        [Serializable]
        public class ScoreBalancingProvider
        {
            [SerializeField]
            public float ScoreForRemovedGem;
            [SerializeField]
            public float ScoreBigGroupMultiplier;
            [SerializeField]
            public float ScoreMediumGroupMultiplier;
            [SerializeField]
            public float ScoreSmallGroupMultiplier;
            [SerializeField]
            public float ScoreBoostBombMultiplier;
            [SerializeField]
            public float ScoreMagicFireMultiplier;
        }

        /// <summary>
        /// Pairs a ScoreBalanceType selector with the balancing values. Reset sets the selector to
        /// Default.
        /// </summary>
        [Serializable]
        public class ScoreProvider
        {
            [SerializeField]
            public ScoreBalanceDataTypes ScoreBalanceType;
            [SerializeField]
            public ScoreBalancingProvider ScoreBalancing;
        }

        /// <summary>
        /// One bool per boost. The fields must stay matched with both conversion methods above, so
        /// a new boost needs a field here, a check in BoostProviderToBoostList and an assignment in
        /// BoostListToBoostProvider.
        /// </summary>
        [Serializable]
        public class BoostProvider
        {
            [SerializeField]
            public bool MysticBomb;
            [SerializeField]
            public bool TimeBonus;
            [SerializeField]
            public bool ColorSplash;
            [SerializeField]
            public bool MightySplash;
            [SerializeField]
            public bool Blackhole;
            [SerializeField]
            public bool BinaryBlackhole;
            [SerializeField]
            public bool SuperNovaBlackhole;
            [SerializeField]
            public bool SuperCube;
            [SerializeField]
            public bool SuperCubeFlower;
        }

        /// <summary>
        /// Diamond scoring values whose fields match those copied from SpawnDiamondConfig in Reset.
        /// </summary>
        [Serializable]
        public class DiamondScoreProvider
        {
            [SerializeField]
            public int MaxValue;
            [SerializeField]
            public float IncreaseAmountAfterSpawn;
            [SerializeField]
            public float DecreaseAmountPerWrongClick;
            [SerializeField]
            public float DecreaseAmountPerTime;
            [SerializeField]
            public int GroupSizeSmall;
            [SerializeField]
            public int GroupSizeMedium;
            [SerializeField]
            public float MagicDiamondMultiplierSmall;
            [SerializeField]
            public float MagicDiamondMultiplierMedium;
            [SerializeField]
            public float MagicDiamondMultiplierBig;
        }

        /// <summary>
        /// Groups the enabled diamond types, the spawn config type and the diamond scoring values.
        /// </summary>
        [Serializable]
        public class DiamondProvider
        {
            [SerializeField]
            public IngameDiamondTypes AvailableDiamonds;
            [SerializeField]
            public SpawnDiamondConfig.SpawnDiamondConfigType ConfigType;
            [SerializeField]
            public DiamondScoreProvider ScoreSetup;
        }

        /// <summary>
        /// Developer switches. In Reset, only IsAutoSpawningEnabled defaults to true.
        /// </summary>
        [Serializable]
        public class DeveloperSetupProvider
        {
            [SerializeField]
            public bool EndlessMode;
            [SerializeField]
            public bool EndlessFireMode;
            [SerializeField]
            public bool IsAutoSpawningEnabled;
            [SerializeField]
            public bool Guarantee1stLucky;
            [SerializeField]
            public bool Guarantee2ndLucky;
        }
    }
}
