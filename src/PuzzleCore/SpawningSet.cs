/*
 * Defines a numbered spawn set: weighted entries with min and max counts, plus minMoves and
 * minMoveCreationDistance. Each Entry stores definition and configuration as one string through
 * Unity serialization callbacks. GetEntriesForDefinition serves entries filtered by definition
 * from a per-definition cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {
	[Serializable]
	public class SpawningSet {
		[Serializable]
		public struct Entry : IEquatable<Entry>, ISerializationCallbackReceiver {
			[NonSerialized]
			public string definition;

			[NonSerialized]
			public string configuration;

			/// <summary>
			/// Not serialized and not part of Equals or GetHashCode, so entries that differ only in
			/// index compare equal.
			/// </summary>
			[NonSerialized]
			public int index;

			[SerializeField]
			private string entityConfig;
			public int weight;
			public int min;
			public int max;

			/// <summary>
			/// A default Entry has a null definition and so is not valid.
			/// </summary>
			public bool IsValid => definition != null;

			public bool Equals(Entry other) {
				return string.Equals(definition, other.definition)
				       && string.Equals(configuration, other.configuration)
				       && weight == other.weight
				       && min == other.min
				       && max == other.max;
			}

			public override bool Equals(object obj) {
				if (ReferenceEquals(null, obj)) {
					return false;
				}
				return obj is Entry && Equals((Entry)obj);
			}

			public override int GetHashCode() {
				unchecked {
					var hashCode = (definition != null ? definition.GetHashCode() : 0);
					hashCode = (hashCode * 397) ^ (configuration != null ? configuration.GetHashCode() : 0);
					hashCode = (hashCode * 397) ^ weight;
					hashCode = (hashCode * 397) ^ min;
					hashCode = (hashCode * 397) ^ max;
					return hashCode;
				}
			}

			public void OnBeforeSerialize() {
				entityConfig = definition + configuration;
			}

			public void OnAfterDeserialize() {
				if (entityConfig != null) {
					// Only the first character comes back as definition: definition "ab" with
					// configuration "c" saves as "abc" and loads as "a" and "bc".
					definition = entityConfig.Length > 0 ? entityConfig.Substring(0, 1) : null;
					configuration = entityConfig.Length > 1 ? entityConfig.Substring(1) : null;
				}
			}
		}

		public int id;

		public List<Entry> entries;

		public int minMoves;

		public int minMoveCreationDistance;

		private Dictionary<string, List<Entry>> definitionToEntries = new Dictionary<string, List<Entry>>();

		public SpawningSet() {}

		public SpawningSet(int id, List<Entry> entries) {
			this.id = id;
			this.entries = entries;
		}

		public List<Entry> GetEntriesForDefinition(string definition) {
			if (string.IsNullOrEmpty(definition)) {
				return entries;
			}

			List<Entry> forDefinition;
			// Filtered lists are built once per definition and then reused, so changes to entries
			// after the first request are not reflected. A null or empty definition returns the
			// full entries list.
			if (!definitionToEntries.TryGetValue(definition, out forDefinition)) {
				forDefinition = entries.FindAll(e => e.definition == definition);
				definitionToEntries[definition] = forDefinition;
			}
			return forDefinition;
		}
	}
}
