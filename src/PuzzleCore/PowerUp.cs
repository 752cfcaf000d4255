/*
 * Runs a power-up meter that fills as entities are destroyed and fires when it reaches 100. Init
 * and tap triggers record the entity ids of each match. When an entity is destroyed, its charge
 * table comes from the level config, falling back to the default. The single table is used when
 * the entity was in one of the last four recorded moves; otherwise the multi table is used if
 * present. Charge clamps to the target and updates the view; on reaching the target it resets the
 * meter, raises the event and plays a sound. Level initialization clears the move history and
 * resets the meter when the feature is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PuzzleCore
{
	public partial class PowerUp : Feature
	{
		public class OptionDataGroup
		{
			public Sprite sprite;
			public List<OptionData> list = new List<OptionData>();

			public OptionDataGroup(Sprite sprite)
			{
				this.sprite = sprite;
			}
		}

		public class OptionData
		{
			public string type;
			public int config;
			public Sprite sprite;
		}

		public class DropdownOptionWithObject<T> : TMP_Dropdown.OptionData
		{
			public T value;

			public DropdownOptionWithObject(T value, string text, Sprite image) : base(text, image)
			{
				this.value = value;
			}
		}

		[Inject]
		Round round;

		[Inject]
		PowerUpView view;

		[Inject]
		Sounds sounds;

		[Inject]
		Events events;

		[Inject]
		Configuration configuration;

		public const float targetValue = 100;

		public float value;

		PowerUpConfig levelPowerUpConfig
		{
			get { return round.currentLevel.powerUpConfig; }
			set
			{
				round.currentLevel.powerUpConfig = value;
			}
		}

		PowerUpConfig defaultPowerUpConfig
		{
			get
			{
				return configuration.core.defaultPowerUpConfig;
			}
		}

		bool IsEnabledForLevel
		{
			get
			{
				// Enabled when either the default or the level config is enabled, so a disabled
				// level config does not switch off an enabled default.
				return defaultPowerUpConfig != null && defaultPowerUpConfig.enabled || levelPowerUpConfig != null && levelPowerUpConfig.enabled;
			}
		}


		public void OnLevelInitialized()
		{
			if (IsEnabledForLevel)
			{
				if (view != null)
				{
					view.Show();
				}
				entitiesOfLastMoves.Clear();
				Reset();
			}
			else
			{
				if (view != null)
				{
					view.Hide();
				}
			}
		}

		/// <summary>
		/// Always returns false; it only records the match for later charge lookups.
		/// </summary>
		[Priority(-1000)]
		public bool OnTrigger(Entity subject, TriggerType type, Match match)
		{
			if (IsEnabledForLevel)
			{
				if (type == TriggerType.Init || type == TriggerType.Tap)
				{
					AddMatchEntities(match);
				}
			}
			return false;
		}

		public void OnEntityDestroyed(Entity e)
		{
			if (IsEnabledForLevel)
			{
				// A level-specific charge config for this type takes precedence; the default is
				// consulted only when the level has none.
				PowerUpConfig.ChargeConfig chargeConfig = levelPowerUpConfig.TryGetChargeConfig(e.type) ?? defaultPowerUpConfig.TryGetChargeConfig(e.type);
				if (chargeConfig != null)
				{
					// Entities not found among the recent moves' ids use the multi table when one
					// exists, and the single table otherwise.
					bool lookForMulti = !CheckIfDestroyedEntityPartOfMove(e);
					int[] charge = lookForMulti && chargeConfig.multi != null ? chargeConfig.multi : chargeConfig.single;
					int chargeValue;
					if (TryGetChargeValue(charge, e.configuration, out chargeValue))
					{
						Engine.Log("PowerUp", "Charging " + chargeValue + " from " + e.type + (lookForMulti ? " (multi)" : " (single)"));
						Charge(chargeValue, e.view != null ? e.view.transform.position : Vector3.zero);
					}
				}
			}
		}

		/// <summary>
		/// Each entry holds the entity ids of one recorded match, newest last. Entries are cleared
		/// only on level initialization while the feature is enabled.
		/// </summary>
		List<int[]> entitiesOfLastMoves = new List<int[]>();

		private void AddMatchEntities(Match match)
		{
			int[] entityIds = null;
			// Prefers the match's entity list. A match with no entities but an active entity
			// records just that id; a match with neither adds nothing.
			if (match.entities.Count > 0)
			{
				entityIds = new int[match.entities.Count];
				for (int j = 0; j < entityIds.Length; j++)
				{
					entityIds[j] = match.entities[j].id;
				}
			}
			else if (match.activeEntity != null)
			{
				entityIds = new[] { match.activeEntity.id };
			}

			if (entityIds != null)
			{
				entitiesOfLastMoves.Add(entityIds);
			}
		}

		private bool CheckIfDestroyedEntityPartOfMove(Entity e, int lookupLastMoves = 4)
		{
			// Scans backwards from the newest entry, looking at no more than lookupLastMoves
			// entries.
			for (int i = 0; i < lookupLastMoves && i < entitiesOfLastMoves.Count; i++)
			{
				int[] entityIds = entitiesOfLastMoves[entitiesOfLastMoves.Count - 1 - i];
				for (int j = 0; j < entityIds.Length; j++)
				{
					if (entityIds[j] == e.id)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// The configuration string picks an index into the table, and null or empty means index 0.
		/// Index 0 is the fallback when the index is past the end or holds -1. E.g. with {10, -1,
		/// 30}, "2" gives 30, while "1" and "5" both give 10; a non-numeric string gives 0. Only a
		/// positive result counts as success.
		/// </summary>
		private bool TryGetChargeValue(int[] charge, string configuration, out int chargeValue)
		{
			chargeValue = 0;
			if (charge != null && charge.Length > 0)
			{
				int configurationIndex = 0;
				if (string.IsNullOrEmpty(configuration) || int.TryParse(configuration, out configurationIndex))
				{
					chargeValue = charge[0];
					if (charge.Length > configurationIndex && charge[configurationIndex] != -1)
					{
						chargeValue = charge[configurationIndex];
					}
				}
			}

			return chargeValue > 0;
		}

		public PowerUpConfig GetOrCreateLevelPowerUpConfig()
		{
			if (levelPowerUpConfig == null)
			{
				levelPowerUpConfig = new PowerUpConfig();
				levelPowerUpConfig.enabled = true;
			}
			return levelPowerUpConfig;
		}

		public void Charge(float value, Vector3 globalSourcePosition = new Vector3())
		{
			// E.g. a value of 90 charged with 25 becomes 100 rather than 115, and it takes the
			// full-charge path.
			this.value = Mathf.Min(targetValue, this.value + value);
			if (view != null)
			{
				view.Charge(this.value / targetValue, globalSourcePosition);
			}
			if (this.value >= targetValue)
			{
				// The reset comes before the event, so listeners see an emptied meter.
				Reset();
				events.PowerUpCharged();
				sounds.powerUpCharged.Play();
			}
		}

		void Reset()
		{
			value = 0;
			if (view != null)
			{
				view.AnimateTo(0, 0.4f);
			}
		}
	}
}
