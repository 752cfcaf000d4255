/*
 * Acts as the central event hub for the board game. Most hooks receive one game event and pass it
 * to the injected boosts, diamonds, trackers, effects and flow systems, in the order they are
 * written. Lifecycle hooks such as PostInit, LevelInitialized and GameHasFinished go out to many
 * systems. Query hooks such as ProcessGemGroupInput and SpawnDiamond stop at the first handler
 * that returns true. Hooks with no listener are empty or return a constant, and every hook is
 * virtual, so a subclass can replace it. The injected fields are the only shared state, and a
 * forwarding call throws a NullReferenceException if its field is still null when the hook runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;                
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.BinaryBlackHole;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.BlackHole;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.ColorSplash;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.EmpoweredColorSplash;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.FlowerCube;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.LuckyGem;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.MysticBomb;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.SuperCube;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.SuperNovaBlackHole;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.TimeBonus;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.AI;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Background;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Flow;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.ObjectiveSystem;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Rules;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Trickling;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Gems.Handler;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.MagicFire;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode.FrenzyCoin;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Mode.GoldDust;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;
using Alsanor.Services.AssetBundleManager;

namespace PuzzleCore
{
    /// <summary>
    /// Derives from Controller and has no constructor, so the Inject-marked fields below are not
    /// assigned by this class; the hooks rely on them having been set from outside before the first
    /// call.
    /// </summary>
    public class Events : Controller
    {
        /// <summary>
        /// Every hook that uses boostHandler calls it last: PostInit, AlteredGemGroup,
        /// RemovedGemGroup, PostGameUpdate and UpdateGameTime.
        /// </summary>
        [Inject]
        BoostHandler boostHandler;

        [Inject]
        LuckyBoostSystem luckyBoostSystem;

        [Inject]
        BinaryBlackHoleBoost binaryBlackHoleBoost;

        [Inject]
        BlackHoleBoost blackHoleBoost;
        
        [Inject]
        ColorSplashBoost colorSplashBoost;
        
        [Inject]
        EmpoweredColorSplashBoost empoweredColorSplashBoost;
        
        [Inject]
        FlowerCubeBoost flowerCubeBoost;

        [Inject]
        LuckyGemBoost luckyGemBoost;
       
        [Inject]
        MysticBombBoost mysticBombBoost;
        
        [Inject]
        SuperCubeBoost superCubeBoost;
        
        [Inject]
        SuperNovaBlackHoleBoost superNovaBlackHoleBoost;
        
        [Inject]
        TimeBonusBoost timeBonusBoost;

        /// <summary>
        /// Called only from EntitiesSettled and PreGameUpdate.
        /// </summary>
        [Inject]
        IOSLikeDiamondDashAgent iOSLikeDiamondDashAgent;

        [Inject]
        BoardBackgroundFrame boardBackgroundFrame;

        [Inject]
        DiamondDashFlow diamondDashFlow;

        [Inject]
        SettledEntitiesWatcher settledEntitiesWatcher;

        [Inject]
        TimeBasedObjectiveSystem timeBasedObjectiveSystem;

        [Inject]
        TapperGemGroupHandler tapperGemGroupHandler;

        /// <summary>
        /// Called at the end of LevelInitialized, and it is the source of the enumerators returned
        /// by LoadAssets and PreloadAssetBundles.
        /// </summary>
        [Inject]
        ResourcesLoader resourcesLoader;

        /// <summary>
        /// Receives all three logging hooks: Exception, Log and LogError.
        /// </summary>
        [Inject]
        ConsoleLogger consoleLogger;

        [Inject]
        ActiveDiamondSystem activeDiamondSystem;

        [Inject]
        GoldDiamond goldDiamond;

        [Inject]
        LaserDiamond laserDiamond;

        [Inject]
        LoveBurstDiamond loveBurstDiamond;

        [Inject]
        MagicDiamond magicDiamond;

        [Inject]
        PlasmaDiamond plasmaDiamond;

        [Inject]
        SpawnDiamondsSystem spawnDiamondsSystem;

        [Inject]
        TripleFireDiamond tripleFireDiamond;
        
        [Inject]
        BoostSpawnGemGroupHighlightEffect boostSpawnGemGroupHighlightEffect;

        [Inject]
        GemDestroyEffectSystem gemDestroyEffectSystem;

        [Inject]
        ShowAvailableGemSetEffect showAvailableGemSetEffect;

        [Inject]
        GemGroupSeeker gemGroupSeeker;

        [Inject]
        NoGroupResolver noGroupResolver;

        [Inject]
        GemGroupHandler gemGroupHandler;

        [Inject]
        InvalidGemGroupHandler invalidGemGroupHandler;

        [Inject]
        MagicFiremodeSystem magicFiremodeSystem;

        [Inject]
        FrenzyCoinGemGroupHandler frenzyCoinGemGroupHandler;

        [Inject]
        GoldDustGemGroupHandler goldDustGemGroupHandler;

        [Inject]
        EoRProgressTracker eoRProgressTracker;

        [Inject]
        EoRTrackingProgressTracker eoRTrackingProgressTracker;

        [Inject]
        IngameMissionProgressTracker ingameMissionProgressTracker;

        /// <summary>
        /// Statistics sink for boost clicks, dissolved gems, diamonds, valid and invalid groups,
        /// score, gold, coins and the start of magic fire mode.
        /// </summary>
        [Inject]
        IngameStatisticsTracker ingameStatisticsTracker;

        [Inject]
        TopTricklingSystem topTricklingSystem;

        /// <summary>
        /// Takes part only in level-editor brush setup and InitItem.
        /// </summary>
        [Inject]
        Gem gem;

        /// <summary>
        /// Handles field initialization and most level-editor hooks, including entity
        /// serialization.
        /// </summary>
        [Inject]
        Spawner spawner;

        /// <summary>
        /// Public and not marked Inject; no hook in this class reads or assigns it.
        /// </summary>
        public Features features;

        /// <summary>
        /// Runs each system's post-initialization step one after another, from the flow first to
        /// the boost handler last, so any system listed later sees whatever state the earlier ones
        /// set up.
        /// </summary>
        public virtual void PostInit()
        {
            diamondDashFlow.OnPostInit();
            activeDiamondSystem.OnPostInit();
            flowerCubeBoost.OnPostInit();
            binaryBlackHoleBoost.OnPostInit();
            luckyGemBoost.OnPostInit();
            luckyBoostSystem.OnPostInit();
            superNovaBlackHoleBoost.OnPostInit();
            loveBurstDiamond.OnPostInit();
            plasmaDiamond.OnPostInit();
            laserDiamond.OnPostInit();
            tripleFireDiamond.OnPostInit();
            magicDiamond.OnPostInit();
            spawnDiamondsSystem.OnPostInit();
            empoweredColorSplashBoost.OnPostInit();
            goldDustGemGroupHandler.OnPostInit();
            colorSplashBoost.OnPostInit();
            timeBonusBoost.OnPostInit();
            frenzyCoinGemGroupHandler.OnPostInit();
            goldDiamond.OnPostInit();
            blackHoleBoost.OnPostInit();
            superCubeBoost.OnPostInit();
            gemGroupHandler.OnPostInit();
            mysticBombBoost.OnPostInit();
            boostHandler.OnPostInit();
        }

        /// <summary>
        /// Passes both the previous and the current group so each listener can compare them; the
        /// two visual effects update before boostHandler does.
        /// </summary>
        public virtual void AlteredGemGroup(GemGroup previous, GemGroup current)
        {
            showAvailableGemSetEffect.OnAlteredGemGroup(previous, current);
            boostSpawnGemGroupHighlightEffect.OnAlteredGemGroup(previous, current);
            boostHandler.OnAlteredGemGroup(previous, current);
        }

        /// <summary>
        /// Same listeners as AlteredGemGroup minus the boost-spawn highlight, which is instead told
        /// through RemoveSpawnedBoost and DisableSpawnedBoost.
        /// </summary>
        public virtual void RemovedGemGroup(GemGroup group)
        {
            showAvailableGemSetEffect.OnRemovedGemGroup(group);
            boostHandler.OnRemovedGemGroup(group);
        }

        /// <summary>
        /// Within one call, settledEntitiesWatcher and invalidGemGroupHandler run before
        /// gemGroupSeeker, which runs before the flow and the boost handler, so a later system sees
        /// changes the earlier ones made on the same update.
        /// </summary>
        public virtual void PostGameUpdate()
        {
            timeBasedObjectiveSystem.OnPostGameUpdate();
            magicFiremodeSystem.OnPostGameUpdate();
            settledEntitiesWatcher.OnPostGameUpdate();
            spawnDiamondsSystem.OnPostGameUpdate();
            invalidGemGroupHandler.OnPostGameUpdate();
            gemGroupSeeker.OnPostGameUpdate();
            diamondDashFlow.OnPostGameUpdate();
            boostHandler.OnPostGameUpdate();
        }

        /// <summary>
        /// Both listeners get the same list instance, so if noGroupResolver changes its contents,
        /// showAvailableGemSetEffect sees the changed list.
        /// </summary>
        public virtual void ProcessGemGroupList(List<GemGroup> listGroups)
        {
            noGroupResolver.OnProcessGemGroupList(listGroups);
            showAvailableGemSetEffect.OnProcessGemGroupList(listGroups);
        }

        /// <summary>
        /// Resets or prepares per-level state across systems; resourcesLoader comes after every
        /// boost, diamond, tracker and trickling system.
        /// </summary>
        public virtual void LevelInitialized()
        {
            luckyBoostSystem.OnLevelInitialized();
            topTricklingSystem.OnLevelInitialized();
            flowerCubeBoost.OnLevelInitialized();
            luckyGemBoost.OnLevelInitialized();
            laserDiamond.OnLevelInitialized();
            superNovaBlackHoleBoost.OnLevelInitialized();
            tripleFireDiamond.OnLevelInitialized();
            loveBurstDiamond.OnLevelInitialized();
            binaryBlackHoleBoost.OnLevelInitialized();
            magicDiamond.OnLevelInitialized();
            goldDiamond.OnLevelInitialized();
            empoweredColorSplashBoost.OnLevelInitialized();
            magicFiremodeSystem.OnLevelInitialized();
            plasmaDiamond.OnLevelInitialized();
            timeBonusBoost.OnLevelInitialized();
            diamondDashFlow.OnLevelInitialized();
            colorSplashBoost.OnLevelInitialized();
            blackHoleBoost.OnLevelInitialized();
            mysticBombBoost.OnLevelInitialized();
            ingameMissionProgressTracker.OnLevelInitialized();
            eoRTrackingProgressTracker.OnLevelInitialized();
            eoRProgressTracker.OnLevelInitialized();
            tapperGemGroupHandler.OnLevelInitialized();
            timeBasedObjectiveSystem.OnLevelInitialized();
            superCubeBoost.OnLevelInitialized();
            resourcesLoader.OnLevelInitialized();
        }

        /// <summary>
        /// Only the mission progress tracker reacts to quitting.
        /// </summary>
        public virtual void GameQuit()
        {
            ingameMissionProgressTracker.OnGameQuit();
        }

        /// <summary>
        /// The mission tracker is notified before the magic fire mode system.
        /// </summary>
        public virtual void GameRestarted()
        {
            ingameMissionProgressTracker.OnGameRestarted();
            magicFiremodeSystem.OnGameRestarted();
        }

        /// <summary>
        /// Visual effect first, then magic fire mode, trackers and the time bonus, ending with
        /// eoRProgressTracker.
        /// </summary>
        public virtual void GameHasFinished()
        {
            showAvailableGemSetEffect.OnGameHasFinished();
            magicFiremodeSystem.OnGameHasFinished();
            eoRTrackingProgressTracker.OnGameHasFinished();
            timeBonusBoost.OnGameHasFinished();
            ingameMissionProgressTracker.OnGameHasFinished();
            eoRProgressTracker.OnGameHasFinished();
        }

        /// <summary>
        /// Offers the tapped item and its group to thirteen handlers in turn, and the `||` operator
        /// stops at the first that returns true. Each callee must assign the out set, so
        /// additionalGems holds the set from the last handler evaluated. For example, if the
        /// empowered color splash and flower cube boosts return false and luckyGemBoost returns
        /// true, the method returns true with luckyGemBoost's set, and the other ten are never
        /// called. gemGroupHandler is asked last, so it is reached only when every boost and mode
        /// handler declines; if it also returns false, the result is false.
        /// </summary>
        public virtual bool ProcessGemGroupInput(Entity item, GemGroup group, out HashSet<Entity> additionalGems)
        {
            return empoweredColorSplashBoost.OnProcessGemGroupInput(item, group, out additionalGems) ||
                   flowerCubeBoost.OnProcessGemGroupInput(item, group, out additionalGems) ||
                   luckyGemBoost.OnProcessGemGroupInput(item, group, out additionalGems) ||
                   superNovaBlackHoleBoost.OnProcessGemGroupInput(item, group, out additionalGems) ||
                   binaryBlackHoleBoost.OnProcessGemGroupInput(item, group, out additionalGems) ||
                   superCubeBoost.OnProcessGemGroupInput(item, group, out additionalGems) ||
                   blackHoleBoost.OnProcessGemGroupInput(item, group, out additionalGems) ||
                   mysticBombBoost.OnProcessGemGroupInput(item, group, out additionalGems) ||
                   timeBonusBoost.OnProcessGemGroupInput(item, group, out additionalGems) ||
                   colorSplashBoost.OnProcessGemGroupInput(item, group, out additionalGems) ||
                   goldDustGemGroupHandler.OnProcessGemGroupInput(item, group, out additionalGems) ||
                   frenzyCoinGemGroupHandler.OnProcessGemGroupInput(item, group, out additionalGems) ||
                   gemGroupHandler.OnProcessGemGroupInput(item, group, out additionalGems);
        }
        
        /// <summary>
        /// gemGroupSeeker runs first once entities stop moving, before the agent and the
        /// available-set effect.
        /// </summary>
        public virtual void EntitiesSettled()
        {
            gemGroupSeeker.OnEntitiesSettled();
            iOSLikeDiamondDashAgent.OnEntitiesSettled();
            showAvailableGemSetEffect.OnEntitiesSettled();
        }

        /// <summary>
        /// The agent is the only listener before the game update.
        /// </summary>
        public virtual void PreGameUpdate()
        {
            iOSLikeDiamondDashAgent.OnPreGameUpdate();
        }

        /// <summary>
        /// Board size and grid pass straight to the background frame.
        /// </summary>
        public virtual void UpdateBoardBackgrounds(IntVector2 size, Grid grid)
        {
            boardBackgroundFrame.OnUpdateBoardBackgrounds(size, grid);
        }

        /// <summary>
        /// This and the two dissolve hooks below only feed ingameStatisticsTracker.
        /// </summary>
        public virtual void BoostClicked(BoostType clickedBoostType)
        {
            ingameStatisticsTracker.OnBoostClicked(clickedBoostType);
        }

        public virtual void BoostDissolvedGems(BoostType boostType, int gemsDissolved)
        {
            ingameStatisticsTracker.OnBoostDissolvedGems(boostType, gemsDissolved);
        }

        public virtual void DiamondDissolvedGems(SpawnDiamondsSystem.DiamondTypes diamondType, int gemsDissolved)
        {
            ingameStatisticsTracker.OnDiamondDissolvedGems(diamondType, gemsDissolved);
        }

        /// <summary>
        /// No-op by default; override to add level setup.
        /// </summary>
        public virtual void InitLevel()
        {
        }

        /// <summary>
        /// The win decision rests entirely on diamondDashFlow's result.
        /// </summary>
        public virtual bool LevelWon()
        {
            return diamondDashFlow.OnLevelWon();
        }

        /// <summary>
        /// The same time info object goes to the flow, the lucky boost system and the boost
        /// handler, in that order.
        /// </summary>
        public virtual void UpdateGameTime(IngameTimeInfo time)
        {
            diamondDashFlow.OnUpdateGameTime(time);
            luckyBoostSystem.OnUpdateGameTime(time);
            boostHandler.OnUpdateGameTime(time);
        }

        /// <summary>
        /// The pause flag passes unchanged to four systems, with the flow notified last.
        /// </summary>
        public virtual void GamePauseStateChanged(bool paused)
        {
            magicFiremodeSystem.OnGamePauseStateChanged(paused);
            luckyBoostSystem.OnGamePauseStateChanged(paused);
            timeBasedObjectiveSystem.OnGamePauseStateChanged(paused);
            diamondDashFlow.OnGamePauseStateChanged(paused);
        }

        /// <summary>
        /// Only the flow is told when an entity arrives.
        /// </summary>
        public virtual void EntityArrived(Entity e)
        {
            diamondDashFlow.OnEntityArrived(e);
        }

        public virtual void PauseButtonClicked()
        {
            diamondDashFlow.OnPauseButtonClicked();
        }

        /// <summary>
        /// Constant true, whatever the board state.
        /// </summary>
        public virtual bool OutOfMoves()
        {
            return true;
        }

        /// <summary>
        /// This and the next three hooks are no-ops.
        /// </summary>
        public virtual void BuyExtraMoves()
        {
        }

        public virtual void LevelLost()
        {
        }

        public virtual void MoveMade()
        {
        }

        /// <summary>
        /// Accepts every match without inspecting it.
        /// </summary>
        public virtual bool ProcessMatch(Match match)
        {
            return true;
        }

        public virtual void Tap(Entity subject)
        {
        }
        
        /// <summary>
        /// All three flags default to false and pass unchanged to the top trickling system.
        /// </summary>
        public virtual void Trickle(bool preventMatches = false, bool setToFinalPosition = false, bool forceAssignColors = false)
        {
            topTricklingSystem.OnTrickle(preventMatches, setToFinalPosition, forceAssignColors);
        }

        /// <summary>
        /// Exceptions are handed to the console logger and not rethrown here.
        /// </summary>
        public virtual void Exception(Exception ex)
        {
            consoleLogger.OnException(ex);
        }

        public virtual void Log(string message)
        {
            consoleLogger.OnLog(message);
        }

        /// <summary>
        /// Asks six diamond handlers in turn to spawn the given type at position, stopping at the
        /// first true. For example, if loveBurstDiamond returns false and laserDiamond returns
        /// true, the other four are never called and the result is true; false means no handler
        /// accepted the request.
        /// </summary>
        public virtual bool SpawnDiamond(SpawnDiamondsSystem.DiamondTypes type, IntVector2 position)
        {
            return loveBurstDiamond.OnSpawnDiamond(type, position) ||
                   laserDiamond.OnSpawnDiamond(type, position) ||
                   tripleFireDiamond.OnSpawnDiamond(type, position) ||
                   plasmaDiamond.OnSpawnDiamond(type, position) ||
                   magicDiamond.OnSpawnDiamond(type, position) ||
                   goldDiamond.OnSpawnDiamond(type, position);
        }

        /// <summary>
        /// Unlike SpawnDiamond, there is no short-circuit here: all eight listeners get the item,
        /// with activeDiamondSystem placed between loveBurst and laser, and magic fire mode last.
        /// </summary>
        public virtual void ProcessDiamond(Entity item)
        {
            loveBurstDiamond.OnProcessDiamond(item);
            activeDiamondSystem.OnProcessDiamond(item);
            laserDiamond.OnProcessDiamond(item);
            tripleFireDiamond.OnProcessDiamond(item);
            plasmaDiamond.OnProcessDiamond(item);
            magicDiamond.OnProcessDiamond(item);
            goldDiamond.OnProcessDiamond(item);
            magicFiremodeSystem.OnProcessDiamond(item);
        }

        /// <summary>
        /// The flow learns of the new diamond before the available-set effect does.
        /// </summary>
        public virtual void DiamondSpawned(SpawnDiamondsSystem.DiamondTypes type, Entity diamondEntity)
        {
            diamondDashFlow.OnDiamondSpawned(type, diamondEntity);
            showAvailableGemSetEffect.OnDiamondSpawned(type, diamondEntity);
        }

        /// <summary>
        /// activeDiamondSystem is updated before the flow and the statistics tracker.
        /// </summary>
        public virtual void DiamondDissolved(SpawnDiamondsSystem.DiamondTypes type, Entity diamondEntity)
        {
            activeDiamondSystem.OnDiamondDissolved(type, diamondEntity);
            diamondDashFlow.OnDiamondDissolved(type, diamondEntity);
            ingameStatisticsTracker.OnDiamondDissolved(type, diamondEntity);
        }

        /// <summary>
        /// All four listeners share the same additionalGems instance, so any change one makes is
        /// visible to those after it.
        /// </summary>
        public virtual void ProcessValidGemGroup(Entity item, GemGroup group, HashSet<Entity> additionalGems)
        {
            magicFiremodeSystem.OnProcessValidGemGroup(item, group, additionalGems);
            ingameStatisticsTracker.OnProcessValidGemGroup(item, group, additionalGems);
            showAvailableGemSetEffect.OnProcessValidGemGroup(item, group, additionalGems);
            spawnDiamondsSystem.OnProcessValidGemGroup(item, group, additionalGems);
        }

        /// <summary>
        /// The invalid-group handler runs after magic fire mode and statistics but before diamond
        /// spawning.
        /// </summary>
        public virtual void ProcessInvalidGemGroup(Entity item, GemGroup group)
        {
            magicFiremodeSystem.OnProcessInvalidGemGroup(item, group);
            ingameStatisticsTracker.OnProcessInvalidGemGroup(item, group);
            invalidGemGroupHandler.OnProcessInvalidGemGroup(item, group);
            spawnDiamondsSystem.OnProcessInvalidGemGroup(item, group);
        }

        /// <summary>
        /// This hook and the next two drive only the boost-spawn highlight effect.
        /// </summary>
        public virtual void RemoveSpawnedBoost(Boost boost, GemGroup group)
        {
            boostSpawnGemGroupHighlightEffect.OnRemoveSpawnedBoost(boost, group);
        }

        public virtual void DisableSpawnedBoost(string gemGroupId)
        {
            boostSpawnGemGroupHighlightEffect.OnDisableSpawnedBoost(gemGroupId);
        }
        
        public virtual void BoostSpawned(Boost boost, GemGroup group)
        {
            boostSpawnGemGroupHighlightEffect.OnBoostSpawned(boost, group);
        }

        /// <summary>
        /// No-op, like the other empty hooks below, until a subclass overrides it.
        /// </summary>
        public virtual void InitCover(Entity e)
        {
        }

        public virtual void EntityDestroyed(Entity entity)
        {
        }

        /// <summary>
        /// Both receive the same list, spawner first, so gem sees whatever spawner put in it.
        /// </summary>
        public virtual void LevelEditorInitBrushes(List<BrushGroup> brushGroups)
        {
            spawner.OnLevelEditorInitBrushes(brushGroups);
            gem.OnLevelEditorInitBrushes(brushGroups);
        }

        public virtual void LevelEditorInitPossibleObjectives(List<Objective> possibleObjectives)
        {
        }

        /// <summary>
        /// Every subject counts as destroyable for every match.
        /// </summary>
        public virtual bool CanBeDestroyed(Entity subject, Match match)
        {
            return true;
        }
        
        /// <summary>
        /// Field setup is delegated entirely to spawner.
        /// </summary>
        public virtual void InitField(Entity e)
        {
            spawner.OnInitField(e);
        }

        public virtual void LevelEditorInitField(Entity e)
        {
            spawner.OnLevelEditorInitField(e);
        }

        /// <summary>
        /// Both the return value and any change to serialized come from spawner alone.
        /// </summary>
        public virtual bool LevelEditorSerializeEntity(Entity e, ref string serialized)
        {
            return spawner.OnLevelEditorSerializeEntity(e, ref serialized);
        }

        public virtual void LevelEditorEntityDestroyed(Entity e)
        {
        }

        public virtual void LevelEditorPainted(IntVector2 gridPosition)
        {
        }

        public virtual void LevelEditorBoardViewCreated()
        {
        }

        public virtual void LevelEditorEntityReplaced(Entity old, Entity newEntity)
        {
        }

        /// <summary>
        /// No-op, so no spawn queue is filled here.
        /// </summary>
        public virtual void TryFillSpawnQueue(Entity field)
        {
        }

        public virtual void LevelEditorBrushGroupSelected(BrushGroup brushGroup)
        {
        }

        public virtual void LevelEditorLevelInitialized()
        {
        }

        /// <summary>
        /// Item setup is delegated entirely to gem.
        /// </summary>
        public virtual void InitItem(Entity e)
        {
            gem.OnInitItem(e);
        }
        
        /// <summary>
        /// Constant true for every entity.
        /// </summary>
        public virtual bool NeedsSmartAssignment(Entity e)
        {
            return true;
        }

        /// <summary>
        /// Gold dust handling runs before frenzy coin handling for each hit.
        /// </summary>
        public virtual void Hit(Entity subject, Match match)
        {
            goldDustGemGroupHandler.OnHit(subject, match);
            frenzyCoinGemGroupHandler.OnHit(subject, match);
        }

        public virtual void LevelEditorSerializeLevel(Level level)
        {
        }

        public virtual void Trigger(Entity subject, TriggerType type, Match match = null)
        {
        }

        /// <summary>
        /// Constant true, without examining the entity.
        /// </summary>
        public virtual bool CheckForValidTriggerBySwapping(Entity triggeredEntity)
        {
            return true;
        }

        public virtual void LevelEditorInitItem(Entity e)
        {
        }

        public virtual void LevelEditorInitCover(Entity e)
        {
        }

        public virtual void PushItem(Entity subject, Match match = null)
        {
        }

        /// <summary>
        /// Constant false, so every swap is reported invalid unless a subclass overrides this.
        /// </summary>
        public virtual bool CheckForValidSwap(Entity a, Entity b, Entity targetField)
        {
            return false;
        }

        public virtual void PowerUpCharged()
        {
        }

        public virtual void LevelEditorInitAdditionalConfigViews(LevelEditorAdditionalConfigView configView)
        {
        }

        /// <summary>
        /// Input processing goes only to the tapper group handler.
        /// </summary>
        public virtual void ProcessInput()
        {
            tapperGemGroupHandler.OnProcessInput();
        }

        public virtual void BeforeSerialize() 
        {
        }
        
        public virtual void AfterDeserialize() 
        {
        }

        /// <summary>
        /// Returns null rather than a list of matches.
        /// </summary>
        public virtual List<Match> ProcessArrivingEntities(List<Entity> arrivingEntities)
        {
            return null;
        }

        /// <summary>
        /// The new score is forwarded as given, with no comparison to the old value.
        /// </summary>
        public virtual void ScoreChanged(int newScore)
        {
            ingameStatisticsTracker.OnScoreChanged(newScore);
        }

        /// <summary>
        /// Forwards the new gold bar total unchanged.
        /// </summary>
        public virtual void GoldChanged(int newGoldBars)
        {
            ingameStatisticsTracker.OnGoldChanged(newGoldBars);
        }

        /// <summary>
        /// Forwards the new coin total unchanged.
        /// </summary>
        public virtual void ExtraCoinsChanged(int newCoins)
        {
            ingameStatisticsTracker.OnExtraCoinsChanged(newCoins);
        }

        /// <summary>
        /// The gem array and effect type go only to the destroy effect system.
        /// </summary>
        public virtual void PostRemoveGems(Entity[] gems, GemDestroyEffectType destroyEffect)
        {
            gemDestroyEffectSystem.OnPostRemoveGems(gems, destroyEffect);
        }

        /// <summary>
        /// Statistics are recorded before the background and the flow react.
        /// </summary>
        public virtual void MagicFireModeStarted()
        {
            ingameStatisticsTracker.OnMagicFireModeStarted();
            boardBackgroundFrame.OnMagicFireModeStarted();
            diamondDashFlow.OnMagicFireModeStarted();
        }

        /// <summary>
        /// The duration reaches the background frame and the flow; the statistics tracker gets no
        /// end event.
        /// </summary>
        public virtual void MagicFireModeEnded(float duration)
        {
            boardBackgroundFrame.OnMagicFireModeEnded(duration);
            diamondDashFlow.OnMagicFireModeEnded(duration);
        }

        /// <summary>
        /// Board shaking is handled only by the background frame.
        /// </summary>
        public virtual void ShakeBoard(float duration)
        {
            boardBackgroundFrame.OnShakeBoard(duration);
        }

        /// <summary>
        /// The overlay flag passes straight to the background frame.
        /// </summary>
        public virtual void EnableFadedOutBackgroundOverlay(bool enable)
        {
            boardBackgroundFrame.OnEnableFadedOutBackgroundOverlay(enable);
        }

        /// <summary>
        /// The flag only passes through, and diamondDashFlow decides what freezing means.
        /// </summary>
        public virtual void FreezeGame(bool freezeTrickling)
        {
            diamondDashFlow.OnFreezeGame(freezeTrickling);
        }

        /// <summary>
        /// The tapper group handler is the only system that receives the input freeze flag.
        /// </summary>
        public virtual void FreezeInput(bool freezeInput)
        {
            tapperGemGroupHandler.OnFreezeInput(freezeInput);
        }

        /// <summary>
        /// The percentage is forwarded unchanged to the diamond spawning system.
        /// </summary>
        public virtual void UpdateDiamondBarByPercentage(float percentage)
        {
            spawnDiamondsSystem.OnUpdateDiamondBarByPercentage(percentage);
        }

        /// <summary>
        /// Returns null instead of an enumerator.
        /// </summary>
        public virtual IEnumerator InitAndStartLevel()
        {
            return null;
        }

        public virtual void StartLevel()
        {
        }

        public virtual void PauseGameplay(object token, bool isPaused)
        {
        }

        /// <summary>
        /// The flag is forwarded unchanged to the top trickling system.
        /// </summary>
        public virtual void EnableColorAssignment(bool enable)
        {
            topTricklingSystem.OnEnableColorAssignment(enable);
        }

        /// <summary>
        /// Position and direction go to the top trickling system.
        /// </summary>
        public virtual void ConfirmDirection(IntVector2 pos, Direction dir)
        {
            topTricklingSystem.OnConfirmDirection(pos, dir);
        }

        /// <summary>
        /// Returns null, so no trickling areas are built here.
        /// </summary>
        public virtual TricklingAreas CreateGridAreas()
        {
            return null;
        }

        public virtual void LevelEditorExtendAdditionalConfigView(LevelEditorAdditionalConfigView configView, VerticalLayoutGroup layout)
        {
        }

        /// <summary>
        /// Returns Down for any pair of positions; from and to are not read.
        /// </summary>
        public virtual Direction ComputeDirection(IntVector2 from, IntVector2 to)
        {
            return Direction.Down;
        }

        public virtual void LevelEditorTapEntity(Entity e)
        {
        }

        /// <summary>
        /// Spawning set changes are forwarded only to spawner.
        /// </summary>
        public virtual void LevelEditorSpawningSetsChanged(List<SpawningSet> spawningSets)
        {
            spawner.OnLevelEditorSpawningSetsChanged(spawningSets);
        }

        /// <summary>
        /// Hands back resourcesLoader's enumerator directly, adding no steps around it.
        /// </summary>
        public virtual IEnumerator LoadAssets()
        {
            return resourcesLoader.OnLoadAssets();
        }
        
        /// <summary>
        /// The optional monitor, which may be null, is passed through unchanged.
        /// </summary>
        public virtual IEnumerator PreloadAssetBundles(DownloadMonitor monitor = null)
        {
            return resourcesLoader.OnPreloadAssetBundles(monitor);
        }

        /// <summary>
        /// Returns null, so no factory is supplied by default.
        /// </summary>
        public virtual IAssetBundleManagerFactory GetAssetBundleManagerFactory()
        {
            return null;
        }

        public virtual void LogError(string title, string message)
        {
            consoleLogger.OnLogError(title, message);
        }

        public virtual void AssetsLoaded()
        {
        }

        /// <summary>
        /// Reports true without changing the objective.
        /// </summary>
        public virtual bool LevelEditorUpdateAutoAmountObjective(Objective progressObjective)
        {
            return true;
        }

        public virtual void RegisterAssetProxiesToPreload()
        {
        }

        public virtual void EntityViewCreated(Entity e)
        {
        }

        /// <summary>
        /// Leaves the JSON untouched for any fromVersion.
        /// </summary>
        public virtual void MigrateLevelJson(JObject level, int fromVersion)
        {
        }

        /// <summary>
        /// Leaves the level object untouched for any fromVersion.
        /// </summary>
        public virtual void MigrateLevelObject(Level level, LevelList allLevels, int fromVersion)
        {
        }

        public virtual void ShowEntityIsNotSwappableTo(Entity entity, IntVector2 to)
        {
        }
    }
}
