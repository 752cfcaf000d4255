/*
 * Maps board cells to entities on four layers, each a 2D array indexed [x, y]: fields, items,
 * covers and a flying layer. Update rebuilds all layers from the pool using each entity's layer
 * and move.target, so cells show where entities are heading rather than where they are drawn.
 * Initialize or the array constructor must run before the accessors. The plain getters and setters
 * do no bounds checks, while the IfValid variants return null off the board.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore {
	public class Grid : Model, System.IDisposable {
		[Inject]
		private Pool pool;

		public const int layerCount = 4;
		public static readonly IntVector2 maxSize = new IntVector2(16, 16);

		/// <summary>
		/// Ordered (1,0), (0,1), (-1,0), (0,-1), each a quarter turn from the previous one.
		/// </summary>
		public readonly IntVector2[] allDirections = new[] {
			new IntVector2(1,  0), new IntVector2(0,  1), new IntVector2(-1,  0), new IntVector2(0, -1)
		};

		public IntVector2 size;
		public IntBound bounds;

		private Entity[][,] entities = new Entity[layerCount][,];

		public Grid() {}

		/// <summary>
		/// Size comes from the first layer, and the arrays are kept as given, not copied. For 9 by
		/// 10 arrays, bounds span (0,0) to (8,9) inclusive.
		/// </summary>
		public Grid(params Entity[][,] entities) {
			size = new IntVector2(entities[0].GetLength(0), entities[0].GetLength(1));
			bounds = new IntBound { min = new IntVector2(0, 0), max = new IntVector2(size.x - 1, size.y - 1) };
			this.entities = entities;
		}

		public Entity[,] fields => entities[0];
		public Entity[,] items => entities[1];
		public Entity[,] covers => entities[2];

		public Entity GetEntity(int layer, IntVector2 pos) { return entities[layer][pos.x, pos.y]; }
		public Entity GetEntity(Layer layer, IntVector2 pos) { return entities[(int)layer][pos.x, pos.y]; }

		public Entity GetField(IntVector2 pos) { return entities[0][pos.x, pos.y]; }
		public Entity GetField(int x, int y) { return entities[0][x, y]; }

		public Entity GetItem(IntVector2 pos) { return entities[1][pos.x, pos.y]; }
		public Entity GetItem(int x, int y) { return entities[1][x, y]; }

		public Entity GetCover(IntVector2 pos) { return entities[2][pos.x, pos.y]; }
		public Entity GetCover(int x, int y) { return entities[2][x, y]; }

		public Entity GetFlying(IntVector2 pos) { return entities[3][pos.x, pos.y]; }
		public Entity GetFlying(int x, int y) { return entities[3][x, y]; }

		public void SetEntity(int layer, IntVector2 pos, Entity e) { entities[layer][pos.x, pos.y] = e; }
		public void SetEntity(Layer layer, IntVector2 pos, Entity e) { entities[(int)layer][pos.x, pos.y] = e; }

		public void SetField(IntVector2 pos, Entity e) { entities[0][pos.x, pos.y] = e; }
		public void SetField(int x, int y, Entity e) { entities[0][x, y] = e; }

		public void SetItem(IntVector2 pos, Entity e) { entities[1][pos.x, pos.y] = e; }
		public void SetItem(int x, int y, Entity e) { entities[1][x, y] = e; }

		public void SetCover(IntVector2 pos, Entity e) { entities[2][pos.x, pos.y] = e; }
		public void SetCover(int x, int y, Entity e) { entities[2][x, y] = e; }

		public void SetFlying(IntVector2 pos, Entity e) { entities[3][pos.x, pos.y] = e; }
		public void SetFlying(int x, int y, Entity e) { entities[3][x, y] = e; }

		public Entity[,] GetEntitiesForLayer(Layer layer) {
			return entities[(int)layer];
		}

		/// <summary>
		/// After this the layers are null, so unchecked accessors throw until Initialize runs. Size
		/// zero makes every IsValidPosition check fail, so the IfValid methods and Update still run
		/// without touching the arrays.
		/// </summary>
		public void Dispose() {
			entities = new Entity[layerCount][,];
			size = IntVector2.zero;
		}

		/// <summary>
		/// Only the new layer's cell at move.target is written; the entity's old cell stays filled
		/// until the next Update.
		/// </summary>
		public void SetEntityLayer(Entity subject, Layer layer) {
			subject.layer = layer;
			SetEntity(layer, subject.move.target, subject);
		}

		public IEnumerable<Entity> GetEntitiesAtPosition(IntVector2 pos) {
			if (IsValidPosition(pos)) {
				for (var layer = 0; layer < layerCount; layer++) {
					var entity = entities[layer][pos.x, pos.y];
					if (entity != null) {
						yield return entity;
					}
				}
			}
		}

		/// <summary>
		/// Unlike the overload above, this one checks no bounds and yields all four layers, with
		/// empty cells as null.
		/// </summary>
		public IEnumerable<Entity> GetEntitiesAtPosition(int x, int y) {
			for (var layer = 0; layer < layerCount; layer++) {
				yield return entities[layer][x, y];
			}
		}

		public Entity GetEntityIfValid(int layer, IntVector2 pos) {
			return IsValidPosition(pos) ? entities[layer][pos.x, pos.y] : null;
		}

		public Entity GetFieldIfValid(IntVector2 pos) {
			return GetEntityIfValid(0, pos);
		}

		public Entity GetItemIfValid(IntVector2 pos) {
			return GetEntityIfValid(1, pos);
		}

		public Entity GetCoverIfValid(IntVector2 pos) {
			return GetEntityIfValid(2, pos);
		}

		/// <summary>
		/// Searches fields, then items, then covers; the flying layer is not consulted. For a cell
		/// with a field and a cover, this returns the field and GetHighestEntityIfValid returns the
		/// cover.
		/// </summary>
		public Entity GetLowestEntityIfValid(IntVector2 pos) {
			if (IsValidPosition(pos)) {
				return entities[0][pos.x, pos.y]
				       ?? entities[1][pos.x, pos.y]
				       ?? entities[2][pos.x, pos.y];
			}
			return null;
		}

		public Entity GetHighestEntityIfValid(IntVector2 pos) {
			if (IsValidPosition(pos)) {
				return entities[2][pos.x, pos.y]
				       ?? entities[1][pos.x, pos.y]
				       ?? entities[0][pos.x, pos.y];
			}
			return null;
		}

		/// <summary>
		/// Rounds a world position to the nearest cell, so (2.6, -0.4) reads cell (3, 0); positions
		/// outside the board return null.
		/// </summary>
		public Entity GetItem(Vector2 pos) {
			var x = Mathf.RoundToInt(pos.x);
			var y = Mathf.RoundToInt(pos.y);

			if (x >= 0 && x < size.x && y >= 0 && y < size.y) {
				return entities[1][x, y];
			}

			return null;
		}

		public bool IsValidPosition(IntVector2 pos) {
			return pos.x >= 0 && pos.x < size.x && pos.y >= 0 && pos.y < size.y;
		}

		public bool IsValidPositionOnVisibleBoard(IntVector2 pos) {
			var actualSize = size.NewWithDeltaY(-1);

			return pos.x >= 0 && pos.x < actualSize.x && pos.y >= 0 && pos.y < actualSize.y;
		}

		public void Initialize(IntVector2 size) {
			this.size = new IntVector2(size.x, size.y);

			for (var layer = 0; layer < layerCount; layer++) {
				var entities = new Entity[this.size.x, this.size.y];
				this.entities[layer] = entities;
			}

			Update();
		}

		/// <summary>
		/// Clears every cell, then places each pool entity at move.target on its layer. Off-board
		/// targets are skipped, and when two entities share a cell on one layer the later one in
		/// pool.entities wins.
		/// </summary>
		public void Update() {
			for (var layer = 0; layer < layerCount; layer++) {
				for (var y = 0; y < size.y; y++) {
					for (var x = 0; x < size.x; x++) {
						entities[layer][x, y] = null;
					}
				}
			}

			foreach (var e in pool.entities) {
				var pos = e.move.target;

				if (IsValidPosition(pos)) {
					entities[(int)e.layer][pos.x, pos.y] = e;
				}
			}
		}
	}
}
