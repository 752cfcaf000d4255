/*
 * Debugging feature that, on the first OnEntitiesSettled, starts an endless coroutine. Every 0.4
 * seconds it picks two random entity positions and moves each item toward the other's cell with
 * duration 2.0, without updating the grid slots.
 */
using System.Collections;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Debugging
{
    public class EndlessFlyingGems : Feature
    {
        [Inject]
        private Grid _grid;

        /// <summary>
        /// Keeps later OnEntitiesSettled calls from starting a second loop.
        /// </summary>
        private bool _hasStarted;

        public void OnEntitiesSettled()
        {
            if (!_hasStarted)
            {
                CoroutineExtensions.RunCoroutine(SwapRandomGemsForever());
                _hasStarted = true;
            }
        }

        /// <summary>
        /// One shared wait object is reused on every iteration.
        /// </summary>
        static WaitForSeconds _waitTillNextIteration = new WaitForSeconds(0.4f);

        public IEnumerator SwapRandomGemsForever()
        {
            while (true)
            {
                var firstRandomPosition = BoardAccessor.GetRandomEntityPosition(_grid);
                var secondRandomPosition = BoardAccessor.GetRandomEntityPosition(_grid);

                var firstGem = _grid.GetItem(firstRandomPosition);
                var secondGem = _grid.GetItem(secondRandomPosition);
                firstGem.Move(secondRandomPosition, 2.0f);
                secondGem.Move(firstRandomPosition, 2.0f);
                yield return _waitTillNextIteration;
            }
        }
    }
}
