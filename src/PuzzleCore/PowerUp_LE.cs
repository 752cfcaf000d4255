/*
 * Builds the level editor panel for the power-up: an enable toggle and, when the level has its own
 * enabled config, controls to override charge values for each entity type and configuration.
 * Candidate types and configurations are collected from editor brushes whose name starts with a
 * known entity type constant and whose configuration is empty or an integer. Each add, delete and
 * toggle action edits the level's charge tables and then calls
 * levelEditor.InitAdditionalConfigViews, so the panel is rebuilt from the data. Input fields write
 * straight into the shared charge arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PuzzleCore
{
	public partial class PowerUp : Feature
	{
		#region Editor

		[Inject]
		LevelEditor levelEditor;

		[Inject]
		Brushes brushes;

		int definitionDropdownIndex;

		int configDropdownIndex;

		public void OnLevelEditorInitAdditionalConfigViews(LevelEditorAdditionalConfigView configView)
		{
			var group = configView.CreateVerticalGroup(null, typeof(PowerUp).Name);

			var toggle = configView.CreateToggle(group.gameObject, "Enabled");
			toggle.isOn = IsEnabledForLevel;
			toggle.onValueChanged.AddListener(EnablePowerupForLevel);

			// Override controls appear only for a level config that exists and is enabled; an
			// enabled default on its own shows just the toggle.
			if (levelPowerUpConfig != null && levelPowerUpConfig.enabled)
			{
				configView.CreateLabel(group.gameObject, "Overwrite default values for PowerUpConfig");

				var addRow = configView.CreateHorizontalGroup(null, group.gameObject);

				var entityTypeBrushMap = new Dictionary<string, OptionDataGroup>();

				var possibleEntityTypes = ReflectionUtil.GetConstantsValues(typeof(EntityType)).Cast<string>().ToArray();
				foreach (var brushGroup in brushes.brushGroups)
				{
					foreach (var brush in brushGroup.brushes)
					{
						// The entity type is the first space-separated word of the brush name, and
						// it must match one of the EntityType constants.
						var entityType = brush.name.Split(' ')[0];
						var brushComponent = brush.brushComponents.FirstOrDefault(c => c is BrushComponent && possibleEntityTypes.Contains(entityType)) as BrushComponent;
						if (brushComponent != null)
						{
							int config = 0;
							// An empty configuration maps to config 0; non-numeric configurations
							// are skipped.
							if (brushComponent.configuration == String.Empty || int.TryParse(brushComponent.configuration, out config))
							{
								OptionDataGroup optionDataGroup;
								if (!entityTypeBrushMap.TryGetValue(entityType, out optionDataGroup))
								{
									optionDataGroup = new OptionDataGroup(brushGroup.sprite);
									entityTypeBrushMap[entityType] = optionDataGroup;
								}
								optionDataGroup.list.Add(new OptionData { type = entityType, config = config, sprite = brush.sprite });
							}
						}
					}
				}

				// Types that already have a level charge entry are left out of the type dropdown.
				var higLevelOptionsToAdd = entityTypeBrushMap.Where(c => !levelPowerUpConfig.charge.Keys.Contains(c.Key)).Select(c => new TMP_Dropdown.OptionData(c.Key, c.Value.sprite)).ToArray();
				if (defaultPowerUpConfig != null)
				{
					var charges = defaultPowerUpConfig.charge;
					// Puts types that have a default charge entry first; multiplying by -1 flips
					// the boolean CompareTo so that true sorts ahead of false.
					Array.Sort(higLevelOptionsToAdd, (d1, d2) => -1 * charges.ContainsKey(d1.text).CompareTo(charges.ContainsKey(d2.text)));
				}

				var highLevelDropdown = configView.CreateDropdownWithImages(addRow.gameObject, higLevelOptionsToAdd);
				var highLevelAddButton = configView.CreateButton(addRow.gameObject, "+");
				highLevelAddButton.onClick.AddListener(() =>
				{
					// The dropdown value indexes higLevelOptionsToAdd, so the array must keep the
					// order the dropdown was built from.
					var optionData = higLevelOptionsToAdd[highLevelDropdown.value];
					var chargeConfig = new PowerUpConfig.ChargeConfig();
					// A newly added type starts with an empty ChargeConfig; its configurations are
					// added through the per-type dropdown below.
					GetOrCreateLevelPowerUpConfig().charge[optionData.text] = chargeConfig;
					levelEditor.InitAdditionalConfigViews();
				});


				var levelPowerUpConfigCharges = levelPowerUpConfig.charge;
				foreach (var chargeKey in levelPowerUpConfigCharges.Keys)
				{
					var chargeGroup = configView.CreateVerticalGroup(group.gameObject, chargeKey, true);
					chargeGroup.GetComponentInChildren<Button>().onClick.AddListener(() =>
					{
						levelPowerUpConfig.charge.Remove(chargeKey);
						levelEditor.InitAdditionalConfigViews();
					});

					var chargeConfig = levelPowerUpConfigCharges[chargeKey];

					// A configuration can still be added when the single table is missing, too
					// short for it, or holds a negative marker at its index; -1 is written as that
					// marker.
					var existingOptions =
						entityTypeBrushMap.ContainsKey(chargeKey) ? entityTypeBrushMap[chargeKey].list.Where(c => chargeConfig.single == null || chargeConfig.single.Length <= c.config || chargeConfig.single[c.config] < 0).ToArray() : Array<OptionData>.Empty;

					var lowLevelOptionsToAdd = existingOptions.Select(c => new DropdownOptionWithObject<int>(c.config, chargeKey + " " + c.config, c.sprite)).ToArray();
					if (lowLevelOptionsToAdd.Length > 0)
					{
						var lowLevelAddRow = configView.CreateHorizontalGroup(null, chargeGroup.gameObject);
						var lowLevelDropdown = configView.CreateDropdownWithImages(lowLevelAddRow.gameObject, lowLevelOptionsToAdd);
						var lowLevelAddButton = configView.CreateButton(lowLevelAddRow.gameObject, "+");
						lowLevelAddButton.onClick.AddListener(() =>
						{
							// When the single table is too short, both tables are rebuilt with
							// config + 1 entries, passing -1 as the fill value, so the chosen
							// index exists in each.
							if (chargeConfig.single == null || chargeConfig.single.Length <= lowLevelOptionsToAdd[lowLevelDropdown.value].value)
							{
								chargeConfig.single = chargeConfig.single.CreateExpandedArray(lowLevelOptionsToAdd[lowLevelDropdown.value].value + 1, -1);
								chargeConfig.multi = chargeConfig.multi.CreateExpandedArray(lowLevelOptionsToAdd[lowLevelDropdown.value].value + 1, -1);
							}

							// The new slot starts at 0 and is replaced by the default config's
							// single and multi amounts when those resolve to positive values.
							chargeConfig.single[lowLevelOptionsToAdd[lowLevelDropdown.value].value] = 0;
							chargeConfig.multi[lowLevelOptionsToAdd[lowLevelDropdown.value].value] = 0;

							if (defaultPowerUpConfig != null)
							{
								PowerUpConfig.ChargeConfig chargeConfigFromDefault = defaultPowerUpConfig.GetChargeConfig(chargeKey);
								int defaultCharge;
								if (chargeConfigFromDefault != null)
								{
									// Resolved with the same index-0 fallback used at runtime, so
									// a default that lacks this configuration supplies its first
									// entry.
									if (TryGetChargeValue(chargeConfigFromDefault.single, lowLevelOptionsToAdd[lowLevelDropdown.value].value.ToString(), out defaultCharge))
									{
										chargeConfig.single[lowLevelOptionsToAdd[lowLevelDropdown.value].value] = defaultCharge;
									}
									if (TryGetChargeValue(chargeConfigFromDefault.multi, lowLevelOptionsToAdd[lowLevelDropdown.value].value.ToString(), out defaultCharge))
									{
										chargeConfig.multi[lowLevelOptionsToAdd[lowLevelDropdown.value].value] = defaultCharge;
									}
								}
							}

							levelEditor.InitAdditionalConfigViews();
						});
					}

					// Configurations already set in the level tables become editable rows: an
					// icon, single (S) and multi (M) fields, and a delete button.
					var items = entityTypeBrushMap.ContainsKey(chargeKey) ? entityTypeBrushMap[chargeKey].list.Except(existingOptions).ToArray() : Array<OptionData>.Empty;
					foreach (var existing in items)
					{
						var labelRow = configView.CreateHorizontalGroup(null, chargeGroup.gameObject);
						configView.CreateImage(labelRow.gameObject, existing.sprite).GetComponent<LayoutElement>().minWidth = 30;
						CreateInputField(configView, labelRow.gameObject, chargeConfig.single, existing.config, "S");
						CreateInputField(configView, labelRow.gameObject, chargeConfig.multi, existing.config, "M");
						var deleteButton = configView.CreateButton(labelRow.gameObject, "x");
						deleteButton.GetComponent<LayoutElement>().minWidth = 40;
						deleteButton.onClick.AddListener(() =>
						{
							// Deleting the only entry removes the whole type. Deleting the last
							// index trims both tables with CreateShrinkedArray. Any other index is
							// marked -1 so the later indices keep their positions.
							if (chargeConfig.single.Length == 1)
							{
								levelPowerUpConfig.charge.Remove(existing.type);
							}
							else
							{
								if (chargeConfig.single.Length == existing.config + 1)
								{
									chargeConfig.single = chargeConfig.single.CreateShrinkedArray(1);
									chargeConfig.multi = chargeConfig.multi.CreateShrinkedArray(1);
								}
								else
								{
									chargeConfig.single[existing.config] = -1;
									chargeConfig.multi[existing.config] = -1;
								}
							}
							levelEditor.InitAdditionalConfigViews();
						});
					}
				}
			}
		}

		/// <summary>
		/// Binds one slot of a charge table to a text field. The array itself is captured, so
		/// end-edit writes go straight into the level's config.
		/// </summary>
		private static void CreateInputField(LevelEditorAdditionalConfigView configView, GameObject container, int[] charge, int index, String label)
		{
			var inputField = configView.CreateInputField(container, label, charge[index].ToString());
			inputField.GetComponent<LayoutElement>().minWidth = 40;
			// The parent row reuses targetValue (100) as its minimum layout width.
			inputField.transform.parent.GetComponent<LayoutElement>().minWidth = targetValue;
			inputField.onEndEdit.AddListener((String value) =>
			{
				charge[index] = int.Parse(value);
			});
		}

		/// <summary>
		/// Disabling keeps a level config that still has charge entries, so the overrides survive
		/// toggling. Only an empty config is removed, and only then is the panel rebuilt.
		/// </summary>
		private void EnablePowerupForLevel(bool enable)
		{
			if (enable)
			{
				GetOrCreateLevelPowerUpConfig().enabled = true;
				levelEditor.InitAdditionalConfigViews();
			}
			else
			{
				if (!enable && levelPowerUpConfig != null)
				{
					levelPowerUpConfig.enabled = false;
					if (levelPowerUpConfig.charge.Count == 0)
					{
						levelPowerUpConfig = null;
						levelEditor.InitAdditionalConfigViews();
					}
				}
			}
		}

		#endregion
	}
}
