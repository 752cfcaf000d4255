/*
 * Reuses GameObjects by their active state. A create call returns the first inactive pooled object
 * after reactivating it, or otherwise instantiates the prefab under the parent at the origin and
 * adds it to the pool. Releasing only deactivates an object, so the pool never shrinks. Entries
 * are not tied to a prefab, so a pool fed with different prefabs can return an object of another
 * prefab.
 */
using System.Collections.Generic;
using PuzzleCore;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame
{
	public class DynamicAssetPool
	{
		List<GameObject> _pool;
		GameObject _parent;
		public DynamicAssetPool(GameObject parent, int initalCapacity = 0)
		{
			_pool = new List<GameObject>(initalCapacity);
			_parent = parent;
		}

		public GameObject CreateAssetFromPool(AssetProxy<GameObject> prefab)
		{
			for(int i = 0; i < _pool.Count; i ++)
			{
				if(_pool[i].activeSelf == false)
				{
					_pool[i].SetActive(true);
					return _pool[i];
				}
			}

			GameObject newEntity = PrefabLoader.CreateGameObject(prefab.asset, _parent, Vector3.zero, Quaternion.identity);

            _pool.Add(newEntity);

			return newEntity;
		}

		public T CreateAssetFromPool<T>(AssetProxy<T> prefab) where T : MonoBehaviour
		{
			for (int i = 0; i < _pool.Count; i++)
			{
				if (_pool[i].gameObject.activeSelf == false)
				{
					_pool[i].gameObject.SetActive(true);
					// A reused object keeps the position and state it had when released. If the
					// object lacks T, GetComponent returns null.
					return _pool[i].GetComponent<T>();
				}
			}

			T newEntity = PrefabLoader.Create(prefab.asset, _parent, Vector3.zero, Quaternion.identity);

			_pool.Add(newEntity.gameObject);

			return newEntity;
		}

		public void Release(GameObject poolEntity)
		{
			poolEntity.SetActive(false);
		}

		public void Release<T>(T poolEntity) where T : MonoBehaviour
		{
			poolEntity.gameObject.SetActive(false);
		}

		public void ReleaseAll()
		{
			for (int i = 0; i < _pool.Count; i++)
			{
				Release(_pool[i]);
			}
		}
	}
}
