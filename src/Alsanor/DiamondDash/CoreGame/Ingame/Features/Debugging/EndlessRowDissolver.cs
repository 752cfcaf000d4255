/*
 * Debugging feature that, on the first OnEntitiesSettled, starts a coroutine that hits every item
 * in row 0 through HitEntity and then waits 0.4 seconds, repeating until Stop is set.
 */
using System.Collections;
using PuzzleCore;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Debugging
{
    public class EndlessRowDissolver : Feature
    {
        [Inject]
        private Grid _grid;

        [Inject]
        private HitEntity _hitEntity;

        public bool Stop { get; set; }

        private bool _hasStarted;

        public void OnEntitiesSettled()
        {
            if (!_hasStarted)
            {
                CoroutineExtensions.RunCoroutine(DissolveLastLineForever());
                _hasStarted = true;
            }
        }

        static WaitForSeconds _waitTillNextIteration = new WaitForSeconds(0.4f);

        public IEnumerator DissolveLastLineForever()
        {
            // Stop is checked only between iterations; since _hasStarted stays true, a stopped
            // loop is never restarted.
            while (!Stop)
            {
                for (int row = 0; row < 1; row++)
                {
                    for (int col = 0; col < _grid.size.x; col++)
                    {
                        var entity = _grid.GetItem(col, row);
                        // Empty cells are skipped, so a partly empty row is still processed.
                        if (entity == null)
                                continue;

                        _hitEntity.Hit(entity);
                    }
                }

                yield return _waitTillNextIteration;
            }
        }
    }
}
