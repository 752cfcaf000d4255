/*
 * Spawn limits whose definition and configuration are serialized packed together in entityConfig
 * and split apart again after loading.
 */
using System;
using UnityEngine;

namespace PuzzleCore {
	[Serializable]
	public class SpawningConstraints {
		[NonSerialized]
		public string definition;

		[NonSerialized]
		public string configuration;

		[SerializeField]
		private string entityConfig;
		public int min;
		public int max;

		public void OnBeforeSerialize() {
			entityConfig = definition + configuration;
		}

		public void OnAfterDeserialize() {
			if (entityConfig != null) {
				// "o3" splits into "o" and "3"; a one-character value leaves configuration null.
				definition = entityConfig.Length > 0 ? entityConfig.Substring(0, 1) : null;
				configuration = entityConfig.Length > 1 ? entityConfig.Substring(1) : null;
			}
		}
	}
}
