/*
 * Holds a level's serialized description: board size, cell layouts as strings, spawning rules,
 * objectives and extra key-value settings. Unity calls OnBeforeSerialize before saving, and it
 * collapses a covers array that has no content to an empty one. Init must run before the spawning
 * sets are used, because it supplies a default set and numbers each entry by its position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds;
using UnityEngine;

namespace PuzzleCore
{
	[Serializable]
	public class Level : ISerializationCallbackReceiver
	{
		public string id;
		/// <summary>
		/// A new GUID is generated for each constructed instance.
		/// </summary>
		public string uniqueId = Guid.NewGuid().ToString();
		public int version;
		public bool active;
		public int moves;
		public float hintsDelay = 5f;
		public float hintsInterval = 4f;
		public int width;
		public int height;
		public string[] fields;
		public string[] items;
		public string[] covers;
		public List<SpawningConstraints> globalSpawningConstraints;
		public string defaultBoardBackgroundPath;
		public List<SpawningSet> spawningSets;
		public TricklingConfig tricklingConfig = new TricklingConfig();
		public Level.ClimbingGemConfig climbingGemConfig = new Level.ClimbingGemConfig();
		public List<TutorialStep> tutorialSteps;
		public Objective[] objectives = Array<Objective>.Empty;
		public Features features;
		public ColorReplacerConfig colorReplacer;
		public PowerUpConfig powerUpConfig;
		public Dictionary<string, string> additionalConfig;

		/// <summary>
		/// Parses the JSON under "SpawnDiamondConfiguration" on every read. A missing map or key,
		/// empty text, or any exception while parsing yields SpawnDiamondConfig.DefaultConfig().
		/// </summary>
		public SpawnDiamondConfig DiamondConfig
		{
			get
			{
				try
				{
					if (additionalConfig != null
					    && additionalConfig.ContainsKey("SpawnDiamondConfiguration")
					    && !string.IsNullOrEmpty(additionalConfig["SpawnDiamondConfiguration"]))
					{
						var spawningConfig =
							Newtonsoft.Json.JsonConvert.DeserializeObject<SpawnDiamondConfig>(
								additionalConfig["SpawnDiamondConfiguration"]);
						return spawningConfig;
					}

					return SpawnDiamondConfig.DefaultConfig();
				}
				catch
				{
					return SpawnDiamondConfig.DefaultConfig();
				}
			}
		}

		public IntVector2 size
		{
			get
			{
				return new IntVector2(width, height);
			}
		}

		public SpawningSet GetSpawningSet(int id)
		{
			// id is used as the list index, so an out-of-range id throws from the list indexer.
			return spawningSets[id];
		}

		public SpawningConstraints GetGlobalSpawningContraints(string definition, string configuration)
		{
			if (globalSpawningConstraints == null)
			{
				return null;
			}
			// Returns the first constraint that matches both definition and configuration, or null
			// when none matches or there is no list.
			return globalSpawningConstraints.Find((SpawningConstraints a) => a.configuration == configuration && a.definition == definition);
		}

		public int GetGlobalSpawningContraintsIndex(string definition, string configuration)
		{
			if (globalSpawningConstraints == null)
			{
				return -1;
			}
			return globalSpawningConstraints.FindIndex((SpawningConstraints a) => a.configuration == configuration && a.definition == definition);
		}

		public void Init()
		{
			// Only the first set is checked for null entries. When the list is missing or empty,
			// or that first set lacks entries, the list is replaced by a single default set.
			if (this.spawningSets == null || this.spawningSets.Count == 0 || this.spawningSets[0].entries == null)
			{
				this.spawningSets = new List<SpawningSet>
				{
					DefaultSpawningSet.Create()
				};
			}
			foreach (SpawningSet spawningSet in this.spawningSets)
			{
				// Each entry is read, given its position as its index and written back, so after
				// Init entries[i].index equals i.
				for (int i = 0; i < spawningSet.entries.Count; i++)
				{
					SpawningSet.Entry value = spawningSet.entries[i];
					value.index = i;
					spawningSet.entries[i] = value;
				}
			}
			if (this.features == null)
			{
				this.features = new Features();
				return;
			}
		}

		public void OnBeforeSerialize()
		{
			// covers is cleared only when every string is null or consists of '|'-separated parts
			// that are all blank. For example, {"| |", null} becomes empty, while {"|a"} is kept.
			if (this.covers != null && this.covers.All(c =>
			{
				if (c == null)
				{
					return true;
				}
				return c.Split('|').All(s => s.Trim().Length == 0);
			}))
			{
				this.covers = Array<string>.Empty;
			}
		}

		public void OnAfterDeserialize()
		{
		}

		[Serializable]
		public class ClimbingGemConfig
		{
			public int maxOnBoard;
			public int maxSpawn;
		}
	}
}
