using System.Collections;
using UnityEngine;

namespace Alsanor.DiamondDash.Foundation.Utils.Coroutines
{
    /// <summary>
    /// Coroutines started here belong to this component. Deactivating or destroying its GameObject
    /// stops all of them.
    /// </summary>
    public class CoroutineRunner : MonoBehaviour
    {
        /// <summary>
        /// Start a coroutine.
        /// </summary>
        /// <param name="coroutine">The Coroutine enumerator.</param>
        /// <returns>The started Coroutine.</returns>
        public Coroutine StartRoutine(IEnumerator coroutine)
        {
            return StartRoutineInternal(coroutine);
        }

        protected Coroutine StartRoutineInternal(IEnumerator coroutine)
        {
            return base.StartCoroutine(coroutine);
        }

        /// <summary>
        /// Stops a coroutine.
        /// </summary>
        /// <param name="coroutine">The Coroutine to stop.</param>
        public void StopRoutine(Coroutine coroutine)
        {
            base.StopCoroutine(coroutine);
        }

        /// <summary>
        /// Stops all coroutines running in the runner.
        /// </summary>
        public void StopAllRoutines()
        {
            // Stops only coroutines started on this component.
            base.StopAllCoroutines();
        }
    }
}
