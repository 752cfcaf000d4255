/*
 * Runs enumerators as Unity coroutines on one shared runner object, created the first time either
 * extension finds it null; RunCoroutine also returns a promise that resolves once the routine
 * finishes.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using DG.Tweening;

namespace PuzzleCore {
	public static class CoroutineExtensions {
		public static CoroutineRunner runner;

		public static IPromise RunCoroutine(this System.Collections.IEnumerator routine) {
			var promise = new Promise();
			if (runner == null) {
				var go = new GameObject();
				runner = go.AddComponent<CoroutineRunner>();
			}

			runner.StartCoroutine(Coroutine(routine, promise));

			return promise;
		}

		public static UnityEngine.Coroutine StartCoroutine(this System.Collections.IEnumerator routine) {
			if (runner == null) {
				var go = new GameObject();
				runner = go.AddComponent<CoroutineRunner>();
			}
			
			return runner.StartCoroutine(routine);
		}

		/// <summary>
		/// Yielding the inner enumerator makes Unity run it as a nested coroutine, so Resolve
		/// happens only after it completes.
		/// </summary>
		static System.Collections.IEnumerator Coroutine(System.Collections.IEnumerator routine, Promise promise) {
			yield return routine;
			promise.Resolve();
		}

		public class CoroutineRunner : MonoBehaviour {

		}
	}
}
