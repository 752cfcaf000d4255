/*
 * Base class for special board items (diamonds) that subclasses specialise through abstract
 * properties. Create puts a new item entity into a grid cell, fills its fields through Init from
 * those properties, and then builds its view; SpawnDiamondInternal uses Create to replace whatever
 * occupied the cell. OnLevelInitialized registers the type with the spawn system only if the
 * level's metagame configuration enables it, and OnPostInit picks the score calculator by game
 * mode. OnSpawnDiamond and OnProcessDiamond act only when the given type or the entity's type id
 * matches this subclass, so an instance does nothing for other diamonds' calls.
 */
using System;
using JetBrains.Annotations;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds
{
	[UsedImplicitly]
    public abstract class Diamond : Feature
    {
        [Inject]
        protected Pool Pool;

        [Inject]
        protected Grid Grid;

        [Inject]
        protected ViewFactory ViewFactory;

        [Inject]
        protected RemoveEntitySystem RemoveEntity;

        [Inject]
        protected BoardView Board;

        [Inject]
        protected Events Events;

        [Inject]
        protected Features.Diamonds.SpawnDiamondsSystem DiamondSystem;

        [Inject]
        protected LevelConfigModel LevelConfigModel;

        [Inject]
        protected Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.ScoreSystem ScoreSystem;
        
        [Inject]
        private Features.Core.ObjectiveSystem.TimeBasedObjectiveSystem TimeBasedObjectiveSystem;

        /// <summary>
        /// Loaded lazily; a new effect object is created under Board for each spawn.
        /// </summary>
        private readonly AssetProxy<GameObject> _spawnFx = PrefabLoader.LoadLater<GameObject>("SpawningDiamond");

        public abstract Features.Diamonds.SpawnDiamondsSystem.DiamondTypes DiamondType { get; }

        public abstract string Id { get; }

        protected abstract string EntityPrefab { get; }

        protected abstract string EntityDefinition { get; }
        protected abstract string EntityTypeId { get; }

        protected abstract void ProcessDiamondInternal(Entity item);

        /// <summary>
        /// Passed to RegisterDiamond when the type is enabled; the base value 0 is used unless a
        /// subclass overrides it.
        /// </summary>
        protected virtual int GuaranteedSpawnDistanceFromBorder
        {
            get { return 0; }
        }
        
        /// <summary>
        /// Only a value above 0 reaches IncreaseTimeBonus, so the base value of 0 adds no time
        /// bonus.
        /// </summary>
        protected virtual float AdditionTimeOnActivation { get { return 0f; } }

        /// <summary>
        /// Null until OnPostInit has run CreateScoreCalculator.
        /// </summary>
        protected Features.Score.IScoreCalculator Calculator { get; private set; }

        public Entity Create(IntVector2 position)
        {
            var entity = Pool.CreateEntity(true);
            entity.layer = Layer.Item;
            // Target and current position are the same cell, so the new entity starts with its
            // move target already reached.
            entity.move.target = position;
            entity.position = position;
            
            Grid.SetItem(position, entity);

            Init(entity);
            // Runs after Init, so the entity already has its prefab, type and definition when the
            // view is built.
            ViewFactory.Create(entity);

            return entity;
        }

        public virtual void OnLevelInitialized()
        {
            if (IsDiamondAvailable())
            {
                DiamondSystem.RegisterDiamond(DiamondType, GuaranteedSpawnDistanceFromBorder);
            }
        }

        public virtual void OnPostInit()
        {
            Calculator = CreateScoreCalculator();
        }

        public virtual bool OnSpawnDiamond(Features.Diamonds.SpawnDiamondsSystem.DiamondTypes type, IntVector2 position)
        {
            // Only a matching DiamondType spawns and returns true; any other type returns false
            // with no side effects.
            if (type == DiamondType)
            {
                SpawnDiamondInternal(type, position);
                return true;
            }
            return false;
        }

        public virtual void OnProcessDiamond(Entity item)
        {
            // Matches on the type string that Init wrote into the entity, not on DiamondType. The
            // time bonus is applied only after ProcessDiamondInternal has been called.
            if (item.type == EntityTypeId)
            {
                ProcessDiamondInternal(item);
                if(AdditionTimeOnActivation > 0)
                    TimeBasedObjectiveSystem.IncreaseTimeBonus(AdditionTimeOnActivation);
            }
        }

        protected virtual void SpawnDiamondInternal(Features.Diamonds.SpawnDiamondsSystem.DiamondTypes type, IntVector2 position)
        {
            // The old occupant must be read before Create, because Create's Grid.SetItem
            // overwrites this cell with the new diamond. It is then handed to
            // ReplaceEntityImmediately together with the diamond.
            var entity = Grid.GetItem(position);
            var diamond = Create(position);
            RemoveEntity.ReplaceEntityImmediately(entity, diamond);

            GameObject spawnPfx = PrefabLoader.CreateGameObject(_spawnFx, Board);
            // The diamond's view exists here because Create already called ViewFactory.Create.
            spawnPfx.transform.position = diamond.view.transform.position;

            AudioManager.PlayOneShot(AudioManager.AvailableSounds.DiamondSpawned);
        }

        /// <summary>
        /// Diamonds cannot be swapped and are not hit by neighbouring hits, but they trickle, can
        /// be hit directly and trigger on a hit; they carry no color.
        /// </summary>
        protected virtual void Init(Entity entity)
        {
            entity.definition = EntityDefinition;
            entity.type = EntityTypeId;
            entity.prefab = EntityPrefab;
            entity.swappable = false;
            entity.trickling = true;
            entity.triggerByHitting = true;
            entity.hittableByNeighbors = false;
            entity.hitable = true;
            entity.color = EntityColor.None;
        }

        protected virtual bool IsDiamondAvailable()
        {
            // DiamondType is first mapped to its IngameDiamondTypes flag; a type without a mapping
            // throws there instead of returning false.
            return LevelConfigModel.MetagameConfiguration.EnabledDiamondTypes.IsFlagSet(DiamondTypeToIngameDiamondTypes(DiamondType));
        }

        protected virtual Features.Score.IScoreCalculator CreateScoreCalculator()
        {
            // Gold dust and gems-as-coins modes get their own calculators; every other mode falls
            // back to DiamondCalculator.
            switch (LevelConfigModel.MetagameConfiguration.Mode)
            {
                case GameMode.CollectGoldDust:
                    return ScoreSystem.CreateCalculator<Features.Mode.GoldDust.GoldDustGemGroupCalculator>();
                case GameMode.GemsAsCoins:
                    return ScoreSystem.CreateCalculator<Features.Mode.FrenzyCoinGemGroupCalculator>();
                default:
                    return ScoreSystem.CreateCalculator<Gems.DiamondCalculator>();
            }
        }

        protected static IngameDiamondTypes DiamondTypeToIngameDiamondTypes(Features.Diamonds.SpawnDiamondsSystem.DiamondTypes type)
        {
            // Names differ between the two enums, e.g. TripleFireDiamond maps to
            // TripleMagicDiamond and FriendDiamond maps to FriendsDiamond.
            switch (type)
            {
                case Features.Diamonds.SpawnDiamondsSystem.DiamondTypes.MagicDiamond:
                    return IngameDiamondTypes.MagicDiamond;
                case Features.Diamonds.SpawnDiamondsSystem.DiamondTypes.PlasmaDiamond:
                    return IngameDiamondTypes.PlasmaDiamond;
                case Features.Diamonds.SpawnDiamondsSystem.DiamondTypes.FriendDiamond:
                    return IngameDiamondTypes.FriendsDiamond;
                case Features.Diamonds.SpawnDiamondsSystem.DiamondTypes.LaserDiamond:
                    return IngameDiamondTypes.LaserDiamond;
                case Features.Diamonds.SpawnDiamondsSystem.DiamondTypes.GoldDiamond:
                    return IngameDiamondTypes.GoldDiamond;
                case Features.Diamonds.SpawnDiamondsSystem.DiamondTypes.TripleFireDiamond:
                    return IngameDiamondTypes.TripleMagicDiamond;
                case Features.Diamonds.SpawnDiamondsSystem.DiamondTypes.LoveBurstDiamond:
                    return IngameDiamondTypes.LoveBurstDiamond;
            }

            // Reached for any DiamondTypes value without a case above.
            throw new ArgumentOutOfRangeException();
        }
    }
}
