/*
 * Counts bomb triggers that come within half a second of the previous one. From the second trigger
 * in such a run, it spawns an overlay text prefab at the bomb's view showing the running count.
 */
using System;
using PuzzleCore;
using UnityEngine;

namespace PuzzleCore
{
	public class DoubleExplosionOverlay : Feature
	{
		private float lastExplosionTime;
		private AssetProxy<GameObject> prefab = AssetLoader.LoadLater<GameObject>("FX/OverlayText", ".prefab", false);
		private int amount = 1;

		public bool OnTrigger(Entity triggeredEntity, TriggerType type)
		{
			if (triggeredEntity.bomb.radius > 0)
			{
				// For example, triggers at 1.0 and 1.3 show "Boom! x2", and a trigger at 2.0 after
				// them resets the count to 1.
				if (Engine.time <= lastExplosionTime + 0.5f)
				{
					amount++;
					var view = UnityEngine.Object.Instantiate(prefab.asset);
					view.transform.position = triggeredEntity.view.transform.position;
					view.GetComponent<OverlayTextView>().Show($"Boom! x{amount}");
				}
				else
				{
					amount = 1;
				}

				lastExplosionTime = Engine.time;

				return true;
			}

			return false;
		}
	}
}
