/*
 * Rebuilds the link markers for a chain: each call removes the old children, then places one
 * indicator per neighbouring pair at the pair's midpoint, rotated to point from the earlier entity
 * to the later one, so n entities get n-1 markers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore
{
	class IndicatorView : View
	{
		GameObject indicatorPrefab;

		void Start()
		{
			indicatorPrefab = AssetLoader.Load<GameObject>("FX/IndicateLink", ".prefab");
		}

		public void UpdateIndicators (List<Entity> chain)
		{
			Obj.DestroyChildren (this);

			for (int i = 1; i < chain.Count; i++) {
				var p1 = chain [i - 1].gridPosition;
				var p2 = chain [i].gridPosition;
				var diff = p2 - p1;

				float angle = Mathf.Atan2 (diff.y, diff.x) * Mathf.Rad2Deg;

				Obj.CreateGameObject (indicatorPrefab, gameObject, (Vector3)(p1 + p2) / 2f, Quaternion.Euler (0, 0, angle));
			}
		}
	}
}
