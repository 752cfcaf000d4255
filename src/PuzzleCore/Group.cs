/*
 * An ordered list of items. Every Group<T> ever constructed is kept in a static registry per type
 * T, so RemoveFromAllGroups and ClearAll reach each of them; instances are never dropped from the
 * registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PuzzleCore {
	public class Group<T> : IEnumerable<T> {
		private static List<Group<T>> groups = new List<Group<T>>();

		private List<T> items = new List<T>();

		public Group() {
			if (!groups.Contains(this)) {
				groups.Add(this);
			}
		}

		public static void RemoveFromAllGroups(T item) {
			foreach (var group in groups) {
				group.items.Remove(item);
			}
		}

		public static void ClearAll() {
			foreach (var group in groups) {
				group.items.Clear();
			}
		}

		public void Add(T item) {
			items.Add(item);
		}

		public void Remove(T item) {
			items.Remove(item);
		}

		public void Ensure(T item) {
			items.Ensure(item);
		}

		/// <summary>
		/// Walks from the last item down, so removing the current item inside a foreach, as
		/// MoveSystem does, skips nothing.
		/// </summary>
		public IEnumerator<T> GetEnumerator() {
			for (var i = items.Count - 1; i >= 0; i--) {
				yield return items[i];
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public int Count => items.Count;

		public void Clear() {
			items.Clear();
		}

		public T this[int index] {
			get { return items[index]; }
			set { items[index] = value; }
		}
	}
}
