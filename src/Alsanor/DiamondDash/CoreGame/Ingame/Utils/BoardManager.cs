/*
 * Two board utilities. ResetBoard stops all movement and restores every gem cell below the top row
 * to a static, shown state, filling empty cells with new random gems and views.
 * AssignTemplateToBoard recolours the existing items in those cells from an integer template and
 * refreshes their views.
 */
using PuzzleCore;
using System;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Utils {

    public static class BoardManager {
        /// <summary>
        /// For cells that held a moving gem, the gem's position is snapped to the cell and its move
        /// flags are cleared, with its target set to its own grid position.
        /// </summary>
        public static void ResetBoard(Grid grid, InitLevel initLevel, MoveSystem moveSystem, ViewFactory viewFactory) {
            if (moveSystem.HasMovingEntities) {
                moveSystem.movingEntities.Clear();
            }
            for (var y = 0; y < grid.size.y - 1; y++) {
                for (var x = 0; x < grid.size.x; x++) {
                    var gem = grid.GetItem(x, y);

                    if (gem == null) {
                        gem = initLevel.CreateEntity(Layer.Item, x, y,
                            "o" + UnityEngine.Random.Range(1, 6));

                        viewFactory.Create(gem);
                        grid.SetItem(x, y, gem);
                    }
                    else if (gem.move.active) {
                        gem.position.x = x;
                        gem.position.y = y;
                        gem.move.active = false;
                        gem.move.isWaiting = false;
                        gem.move.target = gem.gridPosition;
                        gem.move.approaching = false;

                        viewFactory.Create(gem);
                        gem.view.Show();
                    }

                    viewFactory.Create(gem);
                }
            }
        }

        /// <summary>
        /// The template is indexed [row, column] with row 0 at the top. For size.y = 9, maxIndex is
        /// 7, so the bottom cell (y = 0) reads template[7, x]. Values are cast straight to
        /// EntityColor, so they must match the enum's numeric values. Empty cells are left
        /// untouched.
        /// </summary>
        public static void AssignTemplateToBoard(int[,] template, Grid grid) {
            var maxIndex = grid.size.y - 2;
            for (var x = 0; x < grid.size.x; x++) {
                for (var y = 0; y <= maxIndex; y++) {
                    var entity = grid.GetItem(x, y);
                    if (entity != null) {
                        entity.color = (EntityColor) template[maxIndex - y, x];
                        entity.view.UpdateView();
                        entity.view.UpdateSprite();
                        entity.view.Show();
                    }
                }
            }
        }
    }
}
