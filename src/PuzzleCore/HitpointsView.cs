/*
 * Shows hitpoints as an index into SpriteView's sprite array. Each animated change also spawns the
 * optional effect at this local position, parented through boardView. When a change reaches index
 * zero with destroyIfIndexZero set, the view shrinks to nothing over half a second and is
 * destroyed.
 */
using DG.Tweening;
using UnityEngine;

namespace PuzzleCore
{
	public class HitpointsView : SpriteView, IHitpointsView
	{
		[Inject] protected BoardView boardView;
		
		[SerializeField]
		public GameObject effectPrefab;

		public override void SetSprite (Entity e)
		{
			SetSprite (e.hitpoints);
		}

		#region IHitpointsView
		public void SetHitpoints (int hitpoints) { SetSprite (hitpoints); }
		public void AnimateHitpoints (int index, bool destroyIfIndexZero)
		{
			SetSprite (index);
			CreateFx ();
			if (index == 0 && destroyIfIndexZero) {
				transform.DOScale (0f, 0.5f).OnComplete(() => Destroy(gameObject));
			}
		}
		#endregion

		public GameObject CreateFx()
		{
			GameObject go = null;
			if (effectPrefab != null)
			{
				go = Obj.CreateGameObject (effectPrefab, boardView,
					transform.localPosition);
			}
			return go;
		}
	}
}
