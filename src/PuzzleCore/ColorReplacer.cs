using System;
using System.Collections.Generic;
using System.Linq;
using PuzzleCore;
using UnityEngine;
using TMPro;
using DG.Tweening;

namespace PuzzleCore {
	/// <summary>
	/// Per-level setting for the colour replaced items take. None means the replacer is not
	/// configured.
	/// </summary>
	[Serializable]
	public class ColorReplacerConfig: ICloneable {
		public EntityColor color = EntityColor.None;

		public ColorReplacerConfig() {}

		public ColorReplacerConfig(EntityColor color) {
			this.color = color;
		}

		public object Clone() {
			return new ColorReplacerConfig {color = color};
		}
	}

	public class ColorReplacer : ColorRemover {
		[Inject]
		ArrivingSystem arrivingSystem;

		[Inject]
		Gem gemFeature;

		[Inject]
		Brushes brushes;

		/// <summary>
		/// Creates the level's config on first read, so it is never null once a level is loaded.
		/// </summary>
		private ColorReplacerConfig config {
			get {
				return round.currentLevel.colorReplacer ?? (round.currentLevel.colorReplacer = new ColorReplacerConfig());
			}
			set {
				round.currentLevel.colorReplacer = value;
			}
		}

		public override string FeatureEntityType { get { return "ColorReplacer"; } }
		public override string FeatureEntityDefinition { get { return "cr"; } }

		/// <summary>
		/// Every trigger path below needs this: without an actual colour, the replacer neither
		/// swaps nor reacts.
		/// </summary>
		public bool IsConfigured { get { return round.IsLevelConfigLoaded() && config.color.IsActualColor(); } }
		
		protected override void Init(Entity e) {
			e.type = FeatureEntityType;
			e.swappable = true;
			e.trickling = true;
			e.triggerBySwapping = true;
			e.triggerByHitting = true;
			// The sprite index equals the numeric value of the target colour.
			e.spriteIndex = (int)config.color;
		}

		public override bool OnCheckForValidTriggerBySwapping(Entity triggeredEntity) {
			if(IsConfigured && triggeredEntity.type == "ColorReplacer") {
				// ColorReplacer can be swapped with all ColorReplacer and normal items
				return true;
			}
			return false;
		}

		/**
        Handle ColorRemover+ColorReplacer for the case where their combination's removal
        count coincidentally results in a swap with a normal colored item.
        */
		public bool OnProcessMatch(Match match) {
			if(IsConfigured) {
				foreach(Entity m in match.entities) {
					if(m.swap.partner != null && m.swap.partner.type == "ColorReplacer") {
						m.swap.partner = null; // Redo the match without a swap this time
						ResetMatch(match);
						return true;
					}
				}
			}
			return false;
		}

		private void ResetMatch(Match match) {
			foreach(Entity e in match.entities) {
				e.matched = false;
			}
			match.entities.Clear();
			match.UpdateStatistic();
		}

		/// <summary>
		/// Runs before ColorRemover.OnTrigger, so this override claims replacer swaps first.
		/// </summary>
		[Priority(-10)] // The highest priority (-10) makes sure that ColorRemover is overridden
		public override bool OnTrigger(Entity triggeredEntity, TriggerType type, Match match) {
			// Also triggers when a different piece was swapped with a replacer.
			if(triggeredEntity.type == "ColorReplacer" ||
				(triggeredEntity.swap.partner != null && triggeredEntity.swap.partner.type == "ColorReplacer")) {
				TriggerColorReplacer(triggeredEntity, type);
				return true;
			}
			return false;
		}

		private void TriggerColorReplacer(Entity triggeredEntity, TriggerType type, int targetCount = -1) {
			EntityColor colorToReplace = EntityColor.None;
			Entity triggeredWith = null;
			if(type == TriggerType.Swap && triggeredEntity.swap.active && triggeredEntity.swap.partner.type != EntityType.Placeholder) {
				// When triggered by swap, use the color of the item used to trigger
				Entity from = grid.GetItemIfValid(triggeredEntity.swap.from); // Use GetItemIfValid as swapped items are temporarily removed from the grid
				if(from != null) {
					// Replacers and rainbows have no usable colour, so the dominant colour is
					// chosen later.
					if(from.type != "ColorReplacer" && from.type != "Rainbow") {
						colorToReplace = from.color;
					}
					triggeredWith = from;
				}
			}
			else {
				// ColorReplacer didn't get swapped, it's trigger by match, remove itself now so it doesn't reemerge after the match refill
				triggeredEntity.view.DestroyView();
			}
			
			// Two replacers swapped together recolour every matchable item that isn't already the
			// goal colour, except the two pieces themselves.
			if(triggeredWith != null && triggeredWith.type == "ColorReplacer" && triggeredEntity.type == "ColorReplacer") {
				targets.Set(item => item.canMatch && item.color != config.color && item != triggeredWith && item != triggeredEntity);
			}
			else {
				// Using the goal colour would recolour items to the colour they already have, so
				// another colour is picked.
				if(colorToReplace == EntityColor.None || colorToReplace == EntityColor.Random || colorToReplace == config.color) {
					// If color isn't set, or it is the goal color we want to pick a color automatically
					colorToReplace = GetDominantColor();
				} 
				
				// Select all normal items of the trigger color
				targets.Set(item => item.canMatch && item.color == colorToReplace);
			}
			ReplaceColor(triggeredEntity, targetCount, triggeredWith, targets);
			sounds.colorRemover.Play();
		}
		
		// Returns the color that has the most items on the board
		private EntityColor GetDominantColor() {
			Dictionary<EntityColor, int> counts = new Dictionary<EntityColor, int>();
			// Create a slot for every valid color
			foreach(EntityColor color in Enum.GetValues(typeof(EntityColor))) {
				if(color.IsActualColor()) {
					counts[color] = 0;
				}
			}

			// Count how many of each color there are
			for(int x = 0; x < grid.size.x; x++) {
				for(int y = 0; y < grid.size.y; y++) {
					var entity = grid.items[x, y];
					if(entity != null && entity.canMatch) {
						// Assumes every matchable item has an actual colour. Any other colour has
						// no slot in counts.
						counts[entity.color]++;
					}
				}
			}

			// Find the color with the most items
			int max = 0;
			EntityColor result = EntityColor.None;
			foreach(var count in counts) {
				// Strictly greater keeps the earliest enum colour on ties.
				if(count.Value > max && count.Key != config.color) {
					result = count.Key;
					max = count.Value;
				}
			}

			return result;
		}

		private void ReplaceColor(Entity triggeredEntity, int maxCount, Entity triggeredWith, EntityList targets) {
			triggeredEntity.interactable = false;
			triggeredEntity.trickling = false;

			int count = maxCount == -1 ? targets.Count : maxCount;

			if(TriggerWithSelfOrRainbow(triggeredWith)) {
				Obj.CreateGameObject(colorRemoverHighlightPrefab, triggeredWith.view.gameObject);
				triggeredWith.interactable = false;
				triggeredWith.trickling = false;
			}

			int delayCount = 0;

			// Same timing as RemoveEntity. Recolouring happens at count*0.15+0.5s, and matches are
			// resolved 0.4s after that.
			float delay = count * delayPerColor + 0.5f;
			for(int i = 0; i < count; i++) {
				Entity target = targets[i];
				// Unlike RemoveEntity, this assumes every target has a view.
				GameObject fx = Obj.CreateGameObject(colorRemoverHighlightPrefab, target.view.gameObject, (triggeredEntity.position - target.position));
				fx.transform.DOLocalMove(Vector3.zero, 0.3f).SetDelay(delayCount++ * delayPerColor);
				target.After(delay, ReplaceEntityColor);
				target.After(delay + 0.2f, dontcare => Obj.Destroy(fx));
			}

			// Computed now, because the entity types change when ReplaceByGem runs later.
			bool includeRainbow = TriggerIncludesRainbow(triggeredEntity, triggeredWith);

			triggeredEntity.After(delay, e => {
				if(TriggerWithSelfOrRainbow(triggeredWith)) {
					ReplaceByGem(triggeredWith);
				}
				ReplaceByGem(triggeredEntity);
				sounds.explosion.Play();
			});
			delayedAction.After(delay + 0.4f, () => {
				// After ColorRemover triggers, rainbows trigger as well, clearing all the entities that were replaced.
				if(includeRainbow) {
					targets.Set(item => item.canMatch && item.color == config.color);
					// Hit each replaced item's position individually
					foreach(var target in targets) {
						hitEntity.HitPosition(target);
					}
				}
				else {
					DetectMatches();
				}
			});
		}

		private bool TriggerWithSelfOrRainbow(Entity triggeredWith) {
			return triggeredWith != null && (triggeredWith.type == "ColorReplacer" || triggeredWith.type == "Rainbow");
		}

		private bool TriggerIncludesRainbow(Entity triggeredEntity, Entity triggeredWith) {
			return (triggeredWith != null && triggeredWith.type == "Rainbow") || triggeredEntity.type == "Rainbow";
		}

		/// <summary>
		/// Turns the piece into a gem ("o") of the goal colour in place, rebuilding its view.
		/// </summary>
		private void ReplaceByGem(Entity colorReplacer) {
			colorReplacer.view.DestroyView();
			colorReplacer.view = null;
			colorReplacer.prefab = null;
			colorReplacer.interactable = true;
			colorReplacer.hitable = true;
			colorReplacer.definition = "o";
			gemFeature.OnInitItem(colorReplacer);
			viewFactory.Create(colorReplacer);
			ReplaceEntityColor(colorReplacer);
		}

		private void ReplaceEntityColor(Entity target) {
			target.color = config.color;
			target.spriteIndex = (int)config.color;
			target.view.UpdateView();
		}

		private void DetectMatches() {
			// Add all matching entites to arrivingSystem, this will trigger the matching algorithm
			var entities = grid.items.Find(e => e != null && e.color == config.color);
			arrivingSystem.arrivingEntities.AddRange(entities);
		}

		[Priority(-1)]
		public void OnLevelEditorInitAdditionalConfigViews(LevelEditorAdditionalConfigView configView) {
			var group = configView.CreateVerticalGroup(null, GetType().Name, false);

			// Search spawningSets for Gem entities and retrieve their configuration
			var colors = round.currentLevel.spawningSets
				.SelectMany(s => s.entries.Where(e => e.definition == "o"))
				.Select(e => ((EntityColor)int.Parse(e.configuration)).ToString())
				.OrderBy(s => s);

			TMP_Dropdown dropdown = configView.CreateDropdown(group.gameObject, new [] {"None"}.Concat(colors));
			if(IsConfigured) {
				dropdown.value = dropdown.options.FindIndex(g => g.text == config.color.ToString());
			}
			else {
				dropdown.value = 0;
			}
			dropdown.onValueChanged.AddListener(value => {
				// Text that can't be parsed, such as "None", becomes Random, which IsConfigured
				// treats as not configured.
				config.color = EnumUtil.Parse(dropdown.options[value].text, EntityColor.Random, false);
			});
		}
	}
}
