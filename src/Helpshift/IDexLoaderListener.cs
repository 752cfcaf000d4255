/*
 * Defines a listener with one callback, onDexLoaded.
 */
using UnityEngine;

namespace Helpshift {
	public interface IDexLoaderListener {
		void onDexLoaded ();
	}
}
