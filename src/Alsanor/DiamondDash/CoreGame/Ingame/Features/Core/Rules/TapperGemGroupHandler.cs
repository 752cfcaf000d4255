/*
 * Turns touches on the board into game events. Each touch that begins is mapped from screen space
 * through the board camera into board-local coordinates and looked up in the grid. Diamonds are
 * sent to ProcessDiamond. Other entities have their gem group assembled, and the result of
 * ProcessGemGroupInput decides whether ProcessValidGemGroup or ProcessInvalidGemGroup is raised.
 * Input is ignored while the round is not playing or the handler is inactive.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Rules
{
    using PuzzleCore;
    using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
    using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
    using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Flow;
    using UnityEngine;

    public class TapperGemGroupHandler : Feature
    {
        [Inject]
        private Grid _grid;

        [Inject]
        private Round _round;

        [Inject]
        private BoardView _boardView;

        [Inject]
        private Events _events;

        [Inject]
        private GemSystem _gemSystem;

        [Inject]
        private DiamondDashFlow _diamondDashFlow;

        public bool Active = true;

        public void OnLevelInitialized()
        {
            // Nothing so far
        }

        public void OnFreezeInput(bool freezeInput)
        {
            // Once the game has finished, freeze requests no longer change Active, so it keeps its
            // last value.
            if (_diamondDashFlow.GameHasFinished)
            {
                return;
            }

            this.Active = !freezeInput;
        }

        public void OnProcessInput()
        {
            if (!_round.playing)
            {
                return;
            }

            if (!this.Active)
            {
                return;
            }

            foreach (var touch in TouchInput.touches)
            {
                var mouseWorldPos3 = _boardView.boardCamera.ScreenToWorldPoint(touch.position);

                var relativCoordinates =
                    _boardView.transform.InverseTransformPoint(mouseWorldPos3);

                // Only touches in the Began phase act. Other phases are converted to board
                // coordinates and then skipped.
                if (touch.phase == TouchPhase.Began)
                {
                    var entity = _grid.GetItem(relativCoordinates);

                    // Empty cells, non-interactable entities and entities that are still moving
                    // are skipped, and the loop moves on to the next touch.
                    if ((entity != null) && entity.interactable)
                    {
                        if (entity.move.active)
                        {
                            continue;
                        }

                        if (SpawnDiamondsSystem.IsDiamondEntity(entity))
                        {
                            _events.ProcessDiamond(entity);

                            continue;
                        }

                        var gemGroup = _gemSystem.AssembleGemGroup(entity, 0);
                        System.Collections.Generic.HashSet<Entity> gemGroupEntities;
                        // The event decides whether the group is valid and fills gemGroupEntities,
                        // which is then passed to the valid-group event.
                        var isValidGroup = _events.ProcessGemGroupInput(entity, gemGroup, out gemGroupEntities);

                        if (isValidGroup)
                        {
                            _events.ProcessValidGemGroup(entity, gemGroup, gemGroupEntities);
                        }
                        else
                        {
                            _events.ProcessInvalidGemGroup(entity, gemGroup);
                        }
                    }
                }
            }
        }
    }
}
