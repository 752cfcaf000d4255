/*
 * Fills a reusable list with pool entities that pass a filter, either in pool order (Set) or in
 * shuffled order (SetRandom), and stops once amount matches are found; -1 means no limit and 0
 * yields an empty list. Both return the same items instance, so the next call or Dispose
 * overwrites what a caller holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PuzzleCore {
	public class EntityList : Model, IEnumerable<Entity>, System.IDisposable {
		[Inject]
		private Pool pool;

		public List<Entity> items = new List<Entity>();
		private List<int> randomIndices = new List<int>();

		public void Dispose() {
			items.Clear();
			randomIndices.Clear();
		}

		public List<Entity> Set(Func<Entity, bool> filter, int amount = -1) {
			items.Clear();

			for (var i = 0; i < pool.entities.Count && (amount == -1 || items.Count < amount); i++) {
				var e = pool.entities[i];
				if (filter(e)) {
					items.Add(e);
				}
			}

			return items;
		}

		public List<Entity> SetRandom(Func<Entity, bool> filter, int amount = -1) {
			items.Clear();
			ShuffleIndices(pool.entities.Count);

			for (var i = 0; i < randomIndices.Count && (amount == -1 || items.Count < amount); i++) {
				var e = pool.entities[randomIndices[i]];
				if (filter(e)) {
					items.Add(e);
				}
			}

			return items;
		}

		public IEnumerator<Entity> GetEnumerator() {
			for (var i = items.Count - 1; i >= 0; i--) {
				yield return items[i];
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public int Count => items.Count;

		public Entity this[int index] => items[index];

		public Entity Random() {
			return items.Random();
		}

		/// <summary>
		/// The index list 0..amount-1 is rebuilt only when the pool size changed; otherwise the
		/// previous permutation is shuffled again.
		/// </summary>
		private void ShuffleIndices(int amount) {
			if (randomIndices.Count != amount) {
				randomIndices.Clear();
				randomIndices = Enumerable.Range(0, amount).ToList();
			}

			randomIndices.Shuffle();
		}
	}
}
