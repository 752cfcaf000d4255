/*
 * A level goal identified by type and color. Equality and the hash use only these two, so amounts
 * never affect lookups. currentAmount and currentAmountVisual are runtime counters kept out of
 * serialization, and the copy constructor copies only the serialized settings.
 */
using System;
using UnityEngine;

namespace PuzzleCore {
	[Serializable]
	public class Objective : IEquatable<Objective> {
		public string type;
		public int targetAmount;
		public bool autoAmount;

		[NonSerialized]
		public int currentAmount;

		[NonSerialized]
		public int currentAmountVisual;

		public EntityColor color = EntityColor.None;

		[NonSerialized]
		private Sprite sprite;

		public Objective() { }

		public Objective(Objective source) {
			type = source.type;
			targetAmount = source.targetAmount;
			autoAmount = source.autoAmount;
			color = source.color;
		}

		/// <summary>
		/// Amounts can pass the target: with target 10 and current 12, IsCompleted is true and
		/// NeededAmountActual is -2.
		/// </summary>
		public bool IsCompleted => currentAmount >= targetAmount;

		public int NeededAmountActual => targetAmount - currentAmount;

		public int NeededAmountVisual => targetAmount - currentAmountVisual;

		public Sprite GetSprite(Entity e=null) {
			// A null result is not cached, so the lookup runs again on the next call; once a
			// sprite is found, the entity argument no longer matters.
			return sprite ?? (sprite = FetchSprite(e));
		}

		/// <summary>
		/// Tries a dedicated sprite first, named Objective/ plus ToString with spaces turned into
		/// underscores, so color C and type T give Objective/C_T. Otherwise it reads the given
		/// entity's view object or the Entities/ prefab for the type. From that it takes a
		/// SpriteView sprite at the color's index, where a negative value maps to 0, or else the
		/// first HitpointsView sprite.
		/// </summary>
		private Sprite FetchSprite(Entity entity) {
			var spriteProxy = ProxyForObjectiveSprite(this);
			var sprite = AssetLoader.Load(spriteProxy);

			if (sprite != null) {
				return sprite;
			}

			var prefab = entity != null && entity.view != null
				? entity.view.gameObject
				: AssetLoader.Load(ProxyForObjectiveEntityTypeGameObject(this));

			if (prefab != null) {
				var spriteView = prefab.GetComponentInChildren<SpriteView>();

				if (spriteView != null) {
					var index = Math.Max(0, (int)color);
					return spriteView.sprites[index];
				}

				var hitpointsView = prefab.GetComponentInChildren<HitpointsView>();
				if (hitpointsView != null) {
					return hitpointsView.sprites[0];
				}
			}

			return null;
		}

		public static AssetProxy<Sprite> ProxyForObjectiveSprite(Objective objective) {
			var spriteProxy = AssetLoader.LoadLater<Sprite>("Objective/" + objective.ToString().Replace(" ", "_"));
			return spriteProxy;
		}

		public static AssetProxy<GameObject> ProxyForObjectiveEntityTypeGameObject(Objective objective) {
			return AssetLoader.LoadLater<GameObject>(
				"Entities/" + objective.type
			);
		}

		public override String ToString() {
			return ToString(" ");
		}

		public String ToString(string separator) {
			if (color == EntityColor.None) {
				return type;
			}

			return color + separator + type;
		}

		public bool Equals(Objective other) {
			if (ReferenceEquals(null, other)) {
				return false;
			}
			if (ReferenceEquals(this, other)) {
				return true;
			}
			return string.Equals(type, other.type) && color == other.color;
		}

		public override bool Equals(object obj) {
			if (ReferenceEquals(null, obj)) {
				return false;
			}
			if (ReferenceEquals(this, obj)) {
				return true;
			}
			if (obj.GetType() != GetType()) {
				return false;
			}
			return Equals((Objective)obj);
		}

		public override int GetHashCode() {
			unchecked {
				return ((type != null ? type.GetHashCode() : 0) * 397) ^ (int)color;
			}
		}
	}
}
