/*
 * Builds GameConfigurationModel instances for each kind of play and reports which settings a
 * scenario lets a user change. CreateGameConfigurationForScenario maps a ScenarioType to fixed
 * constructor arguments. The funnel and special-mission builders instead derive fire mode, the
 * last-hurrah slot and diamond types from the player's GameFeatures and, for special missions,
 * from active regular events. Both of those builders get their diamond types from
 * CreateDiamondTypesAvailableFromMetagame, which turns unlocks and events into a flag set. The
 * CanChange… predicates and IsGameModeImplemented are separate lookups, and every method is static
 * with no shared state.
 */
using System;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.RegularEvents.Enum;
using Alsanor.DiamondDash.Services;

namespace Alsanor.DiamondDash.CoreGame
{
    /// <summary>
    /// Stateless holder of static builders and lookups; nothing here is ever instantiated or
    /// cached.
    /// </summary>
    public class GameScenario
    {
        /// <summary>
        /// Selects a preset in CreateGameConfigurationForScenario and in the CanChange… predicates;
        /// each switch below handles a member either by name or through its default branch.
        /// </summary>
        public enum ScenarioType
        {
            Minimal,
            Normal,
            DiamondsAsGold,
            GoldDrop,
            GemsAsCoins,
            CollectAllColors,
            PushPanic,
            BiggestGroup,
            CollectGoldDust,
            Grinding,

            Tutorial,

            DevCustom,
        }

        /// <summary>
        /// Returns a new configuration on every call. Only Normal takes the caller's boostTypes;
        /// DevCustom builds base boosts instead, and every other preset uses empty boosts. The
        /// lucky arguments are used only by Normal and DevCustom, which pass them through, while
        /// the mode presets hard-code false. Every preset except Minimal and Tutorial passes
        /// lastHurrah through.
        /// </summary>
        public static GameConfigurationModel CreateGameConfigurationForScenario(
            ScenarioType scenario,
            List<BoostType> boostTypes, bool luckyAvailable,
            bool luckyEvent, bool lastHurrah)
        {
            switch (scenario)
            {
                // Same arguments as CreateBasicGameConfiguration, using the shorter constructor
                // with no tournament mode or gem-color set.
                case ScenarioType.Minimal:
                    return new GameConfigurationModel(GameMode.Normal, BoostType.BuildEmptyBoosts(), IngameDiamondTypes.None);
                // Same arguments as CreateTutorialGameConfiguration.
                case ScenarioType.Tutorial:
                    return new GameConfigurationModel(GameMode.Normal, BoostType.BuildEmptyBoosts(), IngameDiamondTypes.None, false,
                        true);
                case ScenarioType.Normal:
                    // The sixth argument is the slot the feature-driven builders fill from the
                    // Firemode unlock; the presets fix it per mode, for example false for
                    // DiamondsAsGold and CollectAllColors.
                    return new GameConfigurationModel(TournamentMode.Weekly, GameMode.Normal, IngameUsedGemColors.All,
                        boostTypes,
                        IngameDiamondTypes.AllNormal, true, luckyAvailable, luckyEvent,
                        lastHurrah, false);
                case ScenarioType.DiamondsAsGold:
                    return new GameConfigurationModel(TournamentMode.Weekly, GameMode.DiamondsAsGold,
                        IngameUsedGemColors.YellowBluePurpleRed, BoostType.BuildEmptyBoosts(), IngameDiamondTypes.GoldDiamond,
                        false, false, false,
                        lastHurrah, false);
                case ScenarioType.GoldDrop:
                    return new GameConfigurationModel(TournamentMode.Weekly, GameMode.GoldDrop,
                        IngameUsedGemColors.YellowBluePurpleRed, BoostType.BuildEmptyBoosts(), IngameDiamondTypes.None, true,
                        false, false, lastHurrah, false);
                case ScenarioType.GemsAsCoins:
                    return new GameConfigurationModel(TournamentMode.Weekly, GameMode.GemsAsCoins,
                        IngameUsedGemColors.YellowBluePurpleRed, BoostType.BuildEmptyBoosts(), IngameDiamondTypes.AllNormal,
                        true, false, false,
                        lastHurrah, false);
                case ScenarioType.CollectAllColors:
                    return new GameConfigurationModel(TournamentMode.Weekly, GameMode.CollectAllColors,
                        IngameUsedGemColors.YellowBluePurpleRed, BoostType.BuildEmptyBoosts(), IngameDiamondTypes.AllNormal,
                        false, false, false,
                        lastHurrah, false);
                case ScenarioType.PushPanic:
                    // The only preset using the three-color YellowBlueRed set, matching the
                    // PushPanic branch of CreateSpecialMissionGameConfiguration.
                    return new GameConfigurationModel(TournamentMode.Weekly, GameMode.PushPanic,
                        IngameUsedGemColors.YellowBlueRed, BoostType.BuildEmptyBoosts(), IngameDiamondTypes.None, true, false,
                        false, lastHurrah, false);
                case ScenarioType.BiggestGroup:
                    return new GameConfigurationModel(TournamentMode.Weekly, GameMode.BiggestGroup,
                        IngameUsedGemColors.YellowBluePurpleRed, BoostType.BuildEmptyBoosts(), IngameDiamondTypes.None, true,
                        false, false, lastHurrah, false);
                case ScenarioType.CollectGoldDust:
                    return new GameConfigurationModel(TournamentMode.Weekly, GameMode.CollectGoldDust,
                        IngameUsedGemColors.YellowBluePurpleRed, BoostType.BuildEmptyBoosts(), IngameDiamondTypes.AllNormal,
                        true, false, false,
                        lastHurrah, false);
                case ScenarioType.Grinding:
                    // Grinding keeps all gem colors but spawns no diamond types.
                    return new GameConfigurationModel(TournamentMode.Weekly, GameMode.Grinding,
                        IngameUsedGemColors.All, BoostType.BuildEmptyBoosts(), IngameDiamondTypes.None, true, false, false,
                        lastHurrah, false);
                // Mirrors Normal except that boosts come from BuildBaseBoosts, so the boostTypes
                // argument has no effect here.
                case ScenarioType.DevCustom:
                    return new GameConfigurationModel(TournamentMode.Weekly, GameMode.Normal, IngameUsedGemColors.All,
                        BoostType.BuildBaseBoosts(),
                        IngameDiamondTypes.AllNormal, true, luckyAvailable, luckyEvent,
                        lastHurrah, false);

                // Reached only by values outside the named members, such as an integer cast to
                // ScenarioType, because every member has its own case.
                default:
                    return CreateBasicGameConfiguration();
            }
        }

        /// <summary>
        /// Same arguments as the Minimal preset: normal mode, empty boosts and no diamond types.
        /// </summary>
        public static GameConfigurationModel CreateBasicGameConfiguration()
        {
            return new GameConfigurationModel(GameMode.Normal, BoostType.BuildEmptyBoosts(), IngameDiamondTypes.None);
        }

        /// <summary>
        /// Like CreateBasicGameConfiguration plus two trailing flags, false then true;
        /// ScenarioType.Tutorial builds the same configuration.
        /// </summary>
        public static GameConfigurationModel CreateTutorialGameConfiguration()
        {
            return new GameConfigurationModel(GameMode.Normal, BoostType.BuildEmptyBoosts(), IngameDiamondTypes.None,
                false, true);
        }

        /// <summary>
        /// No events model is passed, so only the MagicDiamond and PlasmaDiamond flags can be set;
        /// boosts stay empty, all gem colors are used and both lucky slots are false.
        /// </summary>
        public static GameConfigurationModel CreateBoostsLockedFunnelGameConfiguration(GameFeatures gameFeatures)
        {
            IngameDiamondTypes diamondTypesAvailableFromMetagame = CreateDiamondTypesAvailableFromMetagame(gameFeatures);

            //Remark: There is no reason to expect why a player unlocked not all gems at this point in game.
            bool lastHurrah = gameFeatures.IsUnlocked(GameFeature.LastHurrah);
            // Fire mode follows the player's unlock rather than a preset value.
            bool fireModeUnlocked = gameFeatures.IsUnlocked(GameFeature.Firemode);
            return new GameConfigurationModel(TournamentMode.Weekly, GameMode.Normal,
                IngameUsedGemColors.All, BoostType.BuildEmptyBoosts(), diamondTypesAvailableFromMetagame,
                fireModeUnlocked, false, false, lastHurrah, false);
        }

        /// <summary>
        /// Each special GameMode chooses fire mode, diamond types and gem colors in the switch.
        /// Every branch must assign all three or throw, or the shared constructor call below would
        /// not compile. Modes that use metagame diamonds also receive the event-driven diamond
        /// flags, because the events model is passed on.
        /// </summary>
        public static GameConfigurationModel CreateSpecialMissionGameConfiguration(GameFeatures gameFeatures,
            IRegularEventsModel regularEventsModel, GameMode specialGameMode)
        {
            bool fireModeUnlocked;
            IngameDiamondTypes ingameDiamondTypes;
            IngameUsedGemColors ingameUsedGemColors;

            switch (specialGameMode)
            {
                case GameMode.DiamondsAsGold:
                    fireModeUnlocked = gameFeatures.IsUnlocked(GameFeature.Firemode);
                    ingameDiamondTypes = IngameDiamondTypes.GoldDiamond;
                    ingameUsedGemColors = IngameUsedGemColors.YellowBluePurpleRed;
                    break;
                case GameMode.GoldDrop:
                    fireModeUnlocked = gameFeatures.IsUnlocked(GameFeature.Firemode);
                    ingameDiamondTypes = IngameDiamondTypes.None;
                    ingameUsedGemColors = IngameUsedGemColors.YellowBluePurpleRed;
                    break;
                case GameMode.GemsAsCoins:
                    fireModeUnlocked = gameFeatures.IsUnlocked(GameFeature.Firemode);
                    ingameDiamondTypes = CreateDiamondTypesAvailableFromMetagame(gameFeatures, regularEventsModel);
                    ingameUsedGemColors = IngameUsedGemColors.YellowBluePurpleRed;
                    break;
                case GameMode.CollectAllColors:
                    fireModeUnlocked = false; //firebombs would totally defeat the purpose of the game mode :)
                    ingameDiamondTypes = CreateDiamondTypesAvailableFromMetagame(gameFeatures, regularEventsModel);
                    ingameUsedGemColors = IngameUsedGemColors.YellowBluePurpleRed;
                    break;
                case GameMode.PushPanic:
                    fireModeUnlocked = gameFeatures.IsUnlocked(GameFeature.Firemode);
                    ingameDiamondTypes = IngameDiamondTypes.None;
                    ingameUsedGemColors = IngameUsedGemColors.YellowBlueRed;
                    break;
                case GameMode.BiggestGroup:
                    fireModeUnlocked = gameFeatures.IsUnlocked(GameFeature.Firemode);
                    ingameDiamondTypes = IngameDiamondTypes.None;
                    ingameUsedGemColors = IngameUsedGemColors.YellowBluePurpleRed;
                    break;
                case GameMode.CollectGoldDust:
                    fireModeUnlocked = gameFeatures.IsUnlocked(GameFeature.Firemode);
                    ingameDiamondTypes = CreateDiamondTypesAvailableFromMetagame(gameFeatures, regularEventsModel);
                    ingameUsedGemColors = IngameUsedGemColors.YellowBluePurpleRed;
                    break;
                case GameMode.Grinding:
                    fireModeUnlocked = gameFeatures.IsUnlocked(GameFeature.Firemode);
                    ingameDiamondTypes = IngameDiamondTypes.None;
                    ingameUsedGemColors = IngameUsedGemColors.All;
                    break;
                // Any other mode, GameMode.Normal included, is rejected rather than given a
                // default configuration.
                default:
                    throw new ArgumentOutOfRangeException(nameof(specialGameMode), specialGameMode,
                        "The specified GameMode is not a special mission type!");
            }

            // The ninth argument, which the funnel builder fills from the LastHurrah unlock, is
            // fixed to true here.
            return new GameConfigurationModel(TournamentMode.Weekly, specialGameMode, ingameUsedGemColors,
                BoostType.BuildEmptyBoosts(), ingameDiamondTypes, fireModeUnlocked, false, false, true, false);
        }

        /// <summary>
        /// True only for Normal, DevCustom and out-of-range values; each scenario listed here is
        /// one that gets empty boosts in CreateGameConfigurationForScenario.
        /// </summary>
        public static bool CanChangeBoostsInScenario(ScenarioType scenario)
        {
            switch (scenario)
            {
                case ScenarioType.Minimal:
                case ScenarioType.DiamondsAsGold:
                case ScenarioType.GoldDrop:
                case ScenarioType.GemsAsCoins:
                case ScenarioType.CollectAllColors:
                case ScenarioType.PushPanic:
                case ScenarioType.BiggestGroup:
                case ScenarioType.CollectGoldDust:
                case ScenarioType.Grinding:
                case ScenarioType.Tutorial:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Same scenario list as CanChangeBoostsInScenario, so diamonds can be changed only in
        /// Normal and DevCustom.
        /// </summary>
        public static bool CanChangeDiamondsInScenario(ScenarioType scenario)
        {
            switch (scenario)
            {
                case ScenarioType.Minimal:
                case ScenarioType.DiamondsAsGold:
                case ScenarioType.GoldDrop:
                case ScenarioType.GemsAsCoins:
                case ScenarioType.CollectAllColors:
                case ScenarioType.PushPanic:
                case ScenarioType.BiggestGroup:
                case ScenarioType.CollectGoldDust:
                case ScenarioType.Grinding:
                case ScenarioType.Tutorial:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Blocks only Grinding, Tutorial and Minimal; mode presets such as DiamondsAsGold still
        /// report true even though their preset fixes the fire-mode slot.
        /// </summary>
        public static bool CanChangeFireModeInScenario(ScenarioType scenario)
        {
            switch (scenario)
            {
                case ScenarioType.Grinding:
                case ScenarioType.Tutorial:
                case ScenarioType.Minimal:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Same three exclusions as CanChangeFireModeInScenario.
        /// </summary>
        public static bool CanChangeLuckyGemInScenario(ScenarioType scenario)
        {
            switch (scenario)
            {
                case ScenarioType.Grinding:
                case ScenarioType.Tutorial:
                case ScenarioType.Minimal:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Lists every named member except DevCustom, so only DevCustom or an out-of-range value
        /// allows gem-color changes.
        /// </summary>
        public static bool CanChangeGemColorsInScenario(ScenarioType scenario)
        {
            switch (scenario)
            {
                case ScenarioType.Minimal:
                case ScenarioType.Normal:
                case ScenarioType.DiamondsAsGold:
                case ScenarioType.GoldDrop:
                case ScenarioType.GemsAsCoins:
                case ScenarioType.CollectAllColors:
                case ScenarioType.PushPanic:
                case ScenarioType.BiggestGroup:
                case ScenarioType.CollectGoldDust:
                case ScenarioType.Grinding:
                case ScenarioType.Tutorial:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Reports false for five modes; any other GameMode value, whether or not this switch names
        /// it, counts as implemented.
        /// </summary>
        public static bool IsGameModeImplemented(GameMode mode)
        {
            switch (mode)
            {
                case GameMode.GoldDrop:
                case GameMode.CollectAllColors:
                case GameMode.PushPanic:
                case GameMode.BiggestGroup:
                case GameMode.Grinding:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Builds the flag set from None: each step ORs in one diamond flag when its unlock or
        /// event is on and otherwise clears it, so the result is the union of the active sources.
        /// Example: MagicDiamond unlocked, PlasmaBurst locked and EmpoweredFire active gives
        /// MagicDiamond | FirebombDiamond.
        /// </summary>
        public static IngameDiamondTypes CreateDiamondTypesAvailableFromMetagame(GameFeatures gameFeatures,
            IRegularEventsModel regularEventsModel = null)
        {
            IngameDiamondTypes ingameDiamondTypes = IngameDiamondTypes.None;
            ingameDiamondTypes =
                (gameFeatures.IsUnlocked(GameFeature.MagicDiamond)
                    ? ingameDiamondTypes | IngameDiamondTypes.MagicDiamond
                    : ingameDiamondTypes & ~IngameDiamondTypes.MagicDiamond);
            ingameDiamondTypes =
                (gameFeatures.IsUnlocked(GameFeature.PlasmaBurst)
                    ? ingameDiamondTypes | IngameDiamondTypes.PlasmaDiamond
                    : ingameDiamondTypes & ~IngameDiamondTypes.PlasmaDiamond);

            // A null events model, the default used by the funnel builder, skips the Laser,
            // Firebomb and PlasmaFire flags entirely.
            if (regularEventsModel != null)
            {
                ingameDiamondTypes =
                    (regularEventsModel.IsEventActive(RegularEventType.LaserDiamond)
                        ? ingameDiamondTypes | IngameDiamondTypes.LaserDiamond
                        : ingameDiamondTypes & ~IngameDiamondTypes.LaserDiamond);
                ingameDiamondTypes =
                    (regularEventsModel.IsEventActive(RegularEventType.EmpoweredFire)
                        ? ingameDiamondTypes | IngameDiamondTypes.FirebombDiamond
                        : ingameDiamondTypes & ~IngameDiamondTypes.FirebombDiamond);
                ingameDiamondTypes =
                    (regularEventsModel.IsEventActive(RegularEventType.EmpoweredPlasma)
                        ? ingameDiamondTypes | IngameDiamondTypes.PlasmaFireDiamond
                        : ingameDiamondTypes & ~IngameDiamondTypes.PlasmaFireDiamond);
            }

            return ingameDiamondTypes;
        }
    }
}
