/*
 * Applies a partial game-state snapshot to the player. Each non-null field overwrites the matching
 * value, and a null field keeps the current one. The reason string is used only in the log line.
 * Unlike the backend merge, the snapshot carries no awards, next-life time, average score or games
 * count.
 */
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.CoreGame.Models;
using UnityEngine;

namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    public class UpdateFromGameStateTransaction : MainPlayerModelTransaction
    {
        /// <summary>
        /// Every field is nullable so a caller can send only what changed. For example, {Gold = 50}
        /// sets gold to 50 and leaves everything else alone.
        /// </summary>
        public class GameState
        {
            public int? Level;
            public long? Experience;
            public int? Lives;
            public int? AllTimeHighscore;
            public int? WeekHighscore;
            public int? Gold;
            public int? Coins;

            public int? BombBoosts;
            public int? TimeBoosts;
            public int? ColorSplashBoosts;
            public int? BlackHoleBoosts;
            public int? SuperCubeBoosts;
        }

        private readonly GameState _gameState;
        private readonly string _reason;

        public UpdateFromGameStateTransaction(GameState gameState, string reason)
        {
            _gameState = gameState;
            _reason = reason;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            Debug.Log("Updating from game state because: " + _reason);

            // Experience is set before level, matching the order used by the backend merge.
            if (_gameState.Experience != null)
            {
                mainPlayer.SetExperience(_gameState.Experience.Value);
            }
            if (_gameState.Level != null)
            {
                mainPlayer.SetLevel(_gameState.Level.Value);
            }
            if (_gameState.Lives != null)
            {
                // Set replaces the amount rather than adding, so Lives = 0 empties lives instead
                // of being ignored; only null is skipped.
                mainPlayer.LivesData.Set(_gameState.Lives.Value);
            }
            if (_gameState.Gold != null)
            {
                mainPlayer.GoldData.Set(_gameState.Gold.Value);
            }
            if (_gameState.Coins != null)
            {
                mainPlayer.CoinsData.Set(_gameState.Coins.Value);
            }
            if (_gameState.AllTimeHighscore != null)
            {
                mainPlayer.SetAllTimeHighscore(_gameState.AllTimeHighscore.Value);
            }
            if (_gameState.WeekHighscore != null)
            {
                mainPlayer.SetWeekHighscore(_gameState.WeekHighscore.Value);
            }
            if (_gameState.BombBoosts != null)
            {
                mainPlayer.GetBoostData(BoostType.BaseType.MysticBomb).Set(_gameState.BombBoosts.Value);
            }
            if (_gameState.TimeBoosts != null)
            {
                mainPlayer.GetBoostData(BoostType.BaseType.TimeBonus).Set(_gameState.TimeBoosts.Value);
            }
            if (_gameState.ColorSplashBoosts != null)
            {
                mainPlayer.GetBoostData(BoostType.BaseType.ColorSplash).Set(_gameState.ColorSplashBoosts.Value);
            }
            if (_gameState.BlackHoleBoosts != null)
            {
                mainPlayer.GetBoostData(BoostType.BaseType.BlackHole).Set(_gameState.BlackHoleBoosts.Value);
            }
            if (_gameState.SuperCubeBoosts != null)
            {
                mainPlayer.GetBoostData(BoostType.BaseType.SuperCube).Set(_gameState.SuperCubeBoosts.Value);
            }
        }
    }
}
