/*
 * Owns the live entity list that systems iterate. Enumeration runs from the last entity down, so
 * DestroyEntity can remove the current entity inside a foreach without skipping any. DestroyEntity
 * also stops movement and removes the entity from every Group<Entity>. Clear destroys each
 * existing view's GameObject before emptying the list.
 */
using System.Collections;
using System.Collections.Generic;

namespace PuzzleCore {
	public class Pool : IEnumerable<Entity>, System.IDisposable {
		private const int maxPoolSize = 0;
		
		private List<Entity> pool = new List<Entity>();
		public List<Entity> entities = new List<Entity>();

		void System.IDisposable.Dispose() {
			pool.Clear();
			entities.Clear();
		}

		public IEnumerator<Entity> GetEnumerator() {
			for (var i = entities.Count - 1; i >= 0; i--) {
				yield return entities[i];
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public int Count {
			get { return entities.Count; }
		}

		public Entity this[int index] {
			get { return entities[index]; }
			set { entities[index] = value; }
		}

		/// <summary>
		/// With addToEntityList false, the entity stays out of entities, so enumeration and
		/// Grid.Update ignore it until Add is called.
		/// </summary>
		public Entity CreateEntity(bool addToEntityList = true) {
			Entity result;

			if (pool.Count > maxPoolSize) {
				result = pool.PopFirst();
			} else {
				result = new Entity();
			}

			if (addToEntityList) {
				Add(result);
			}

			return result;
		}

		public void Add(Entity e) {
			entities.Add(e);
			e.timeAddedToEntities = Engine.time;
		}

		public void DestroyEntity(Entity e) {
			if (pool.Count < maxPoolSize) {
				pool.Add(e);
			}

			entities.Remove(e);
			e.move.active = false;
			Group<Entity>.RemoveFromAllGroups(e);
		}

		public void Clear() {
			foreach (var entity in entities) {
				if (entity.view != null) {
					UnityEngine.Object.Destroy(entity.view.gameObject);
				}
			}
			entities.Clear();
		}
	}
}
