/*
 * Holds the settings for one round: grid size, round time, enabled colours, the balance generator
 * and the diamond spawn config as JSON. ConfigureWithGameConfiguration derives them from a
 * metagame model, using screen orientation, the default duration, the mode and the enabled boosts.
 * ConfigureWithGameConfigurationProvider takes them from developer setup data, including custom
 * sizes, endless time and forced lucky flags. Each method sets every property and field, so the
 * last call decides all values.
 */
using System.Collections.Generic;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.ObjectiveSystem;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Cheats;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame {
  public class LevelConfigModel : Model {
    public GameConfigurationModel MetagameConfiguration;

    /// <summary>
    /// JSON text made by JsonConvert from a SpawnDiamondConfig preset or a custom one.
    /// </summary>
    public string SpawnConfig;
    public bool EndlessFireMode { get; private set; }
    public IBalanceDataGenerator BalanceData { get; private set; }
    public int Width { get; private set; }
    public int Height { get; private set; }
    public int RoundTime { get; private set; }
    public bool IsAutoSpawnBoostsEnabled { get; private set; }
    public Dictionary<EntityColor, bool> EnabledGemColors { get; private set; }
    public LayoutSize Layout { get; private set; }
    public bool Force1stLucky { get; private set; }
    public bool Force2ndLucky { get; private set; }

    public void ConfigureWithGameConfiguration(GameConfigurationModel model) {
      MetagameConfiguration = model;

      // Landscape screens get the NineByTen layout and others SevenByEight; the helper turns the
      // layout into width and height.
      Layout = ScreenFormatDetectionHelper.IsLandscape() ? LayoutSize.NineByTen : LayoutSize.SevenByEight;
      var layout = LayoutHelper.ConvertLayoutToSize(Layout);
      Width = layout.x;
      Height = layout.y;

      RoundTime = DdConfiguration.InGame.DefaultGameDuration;
      // The FastFlow cheat overrides the duration with 1.
      if (Cheating.IsEnabled(Cheating.Cheat.FastFlow)) {
        Debug.LogWarning("Cheat: RoundTime set to 1 (fast flow)");
        RoundTime = 1;
      }

      // Metagame games always auto-spawn boosts, and the developer-only flags below are reset to
      // false.
      IsAutoSpawnBoostsEnabled = true;
      EnabledGemColors = CreateUsedGemColorsMap(model.EnabledGemColors);

      EndlessFireMode = false;
      Force1stLucky = false;
      Force2ndLucky = false;


      // SuperCube selects the sort generator and BlackHole the hole generator.
      var useSortBoosts = BoostType.ContainsBaseBoost(model.EnabledBoosts, BoostType.BaseType.SuperCube);
      var useHoleBoosts = BoostType.ContainsBaseBoost(model.EnabledBoosts, BoostType.BaseType.BlackHole);
      var isLucky = MetagameConfiguration.IsLuckyGame;

      // Mode wins first, so gold and grinding games ignore lucky and boost settings. Otherwise the
      // order is lucky, then sort, then hole, then default. For example, a lucky game with
      // SuperCube enabled gets LuckyGameBalanceDataGenerator(true) and the Lucky spawn preset.
      // Hole boosts change only the generator and keep the Default preset.
      switch (model.Mode) {
        case GameMode.DiamondsAsGold:
          BalanceData = new MissionDiamondsToGoldDataGenerator();
          SpawnConfig = CreateSpawnDiamondConfigJson(SpawnDiamondConfig.SpawnDiamondConfigType.Gold);
          break;
        case GameMode.Grinding:
          BalanceData = new DefaultBalanceDataGenerator();
          SpawnConfig = CreateSpawnDiamondConfigJson(SpawnDiamondConfig.SpawnDiamondConfigType.Grinding);
          break;
        default:
          if (isLucky) {
            BalanceData = new LuckyGameBalanceDataGenerator(useSortBoosts);
            SpawnConfig = CreateSpawnDiamondConfigJson(SpawnDiamondConfig.SpawnDiamondConfigType.Lucky);
          } else if (useSortBoosts) {
            BalanceData = new SortBoostBalanceDataGenerator();
            SpawnConfig = CreateSpawnDiamondConfigJson(SpawnDiamondConfig.SpawnDiamondConfigType.Sort);
          } else if (useHoleBoosts) {
            BalanceData = new HoleBoostBalanceDataGenerator();
            SpawnConfig = CreateSpawnDiamondConfigJson(SpawnDiamondConfig.SpawnDiamondConfigType.Default);
          } else {
            BalanceData = new DefaultBalanceDataGenerator();
            SpawnConfig = CreateSpawnDiamondConfigJson(SpawnDiamondConfig.SpawnDiamondConfigType.Default);
          }

          break;
      }
    }

    public void ConfigureWithGameConfigurationProvider(GameConfigurationProvider provider) {
      // The tutorial flag is true only for the Tutorial scenario.
      MetagameConfiguration = new GameConfigurationModel(
        provider.GameSetup.TournamentMode,
        provider.GameSetup.Mode,
        provider.GameSetup.AvailableGemColors,
        GameConfigurationProvider.BoostProviderToBoostList(provider.BoostSetup),
        provider.DiamondSetup.AvailableDiamonds,
        provider.GameSetup.FireModeAvailable,
        provider.GameSetup.LuckyGemAvailable,
        provider.GameSetup.MoreLuckyEventActive,
        provider.GameSetup.LastHurrayAvailable,
        provider.Scenario == GameScenario.ScenarioType.Tutorial);

      Layout = provider.GeneralSetup.LayoutSize;
      // Only the Custom layout reads width and height from the provider; the other layouts are
      // mapped by the helper.
      if (Layout == LayoutSize.Custom) {
        Width = provider.GeneralSetup.GridWidth;
        Height = provider.GeneralSetup.GridHeight;
      } else {
        var layout = LayoutHelper.ConvertLayoutToSize(Layout);
        Width = layout.x;
        Height = layout.y;
      }

      BalanceData = new CustomBalanceDataGenerator(provider);
      // Endless mode replaces the configured time with IngameTimeInfo.NoTimeLimit.
      RoundTime = provider.DeveloperSetup.EndlessMode ? IngameTimeInfo.NoTimeLimit : provider.GameSetup.Time;
      // DevCustom builds the config from the provider's score setup; any other type uses a preset.
      SpawnConfig = provider.DiamondSetup.ConfigType == SpawnDiamondConfig.SpawnDiamondConfigType.DevCustom
        ? CreateCustomSpawnDiamondConfigJson(provider.DiamondSetup.ScoreSetup)
        : CreateSpawnDiamondConfigJson(provider.DiamondSetup.ConfigType);

      EnabledGemColors = CreateUsedGemColorsMap(provider.GameSetup.AvailableGemColors);

      IsAutoSpawnBoostsEnabled = provider.DeveloperSetup.IsAutoSpawningEnabled;
      EndlessFireMode = provider.DeveloperSetup.EndlessFireMode;
      Force1stLucky = provider.DeveloperSetup.Guarantee1stLucky;
      Force2ndLucky = provider.DeveloperSetup.Guarantee2ndLucky;
    }

    /// <summary>
    /// Tests each flag of the bit set; colours whose bit is clear map to false. For example,
    /// Red|Blue gives true for Red and Blue and false for the other three.
    /// </summary>
    private static Dictionary<EntityColor, bool> CreateUsedGemColorsMap(IngameUsedGemColors colors) {
      return new Dictionary<EntityColor, bool> {
        {EntityColor.Red, (colors & IngameUsedGemColors.Red) != 0},
        {EntityColor.Green, (colors & IngameUsedGemColors.Green) != 0},
        {EntityColor.Yellow, (colors & IngameUsedGemColors.Yellow) != 0},
        {EntityColor.Blue, (colors & IngameUsedGemColors.Blue) != 0},
        {EntityColor.Purple, (colors & IngameUsedGemColors.Purple) != 0}
      };
    }

    /// <summary>
    /// Sort and Lucky share one preset, and every type not listed falls back to DefaultConfig.
    /// </summary>
    private string CreateSpawnDiamondConfigJson(SpawnDiamondConfig.SpawnDiamondConfigType type) {
      SpawnDiamondConfig config;
      switch (type) {
        case SpawnDiamondConfig.SpawnDiamondConfigType.Gold:
          config = SpawnDiamondConfig.GoldModeConfig();
          break;
        case SpawnDiamondConfig.SpawnDiamondConfigType.Grinding:
          config = SpawnDiamondConfig.GrindingModeConfig();
          break;
        case SpawnDiamondConfig.SpawnDiamondConfigType.Sort:
        case SpawnDiamondConfig.SpawnDiamondConfigType.Lucky:
          config = SpawnDiamondConfig.SortOrLuckyConfig();
          break;
        default:
          config = SpawnDiamondConfig.DefaultConfig();
          break;
      }

      return JsonConvert.SerializeObject(config);
    }

    private string CreateCustomSpawnDiamondConfigJson(GameConfigurationProvider.DiamondScoreProvider data) {
      // The nine score values are passed by position, so their order must match CustomConfig's
      // parameters.
      var config = SpawnDiamondConfig.CustomConfig(
        data.DecreaseAmountPerTime,
        data.IncreaseAmountAfterSpawn,
        data.DecreaseAmountPerWrongClick,
        data.MaxValue,
        data.GroupSizeSmall,
        data.GroupSizeMedium,
        data.MagicDiamondMultiplierSmall,
        data.MagicDiamondMultiplierMedium,
        data.MagicDiamondMultiplierBig
      );

      return JsonConvert.SerializeObject(config);
    }
  }
}
