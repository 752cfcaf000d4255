/*
 * Sets up "s" fields as spawner fields. The id and direction come from the split definition, and
 * the id is kept as the sprite index. In the level editor, it keeps one brush per spawning set,
 * shows spawners rotated to their direction with their id as a label, and writes them back as "s"
 * plus id plus a direction suffix. OnLevelEditorInitBrushes must run before the spawning sets
 * change, since it creates the brush group that UpdateBrushGroup fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace PuzzleCore {
	public class Spawner : Feature
	{
		[Inject]
		private LevelEditorViewConfig levelEditorViewConfig;
		[Inject]
		private BoardView boardView;
		[Inject]
		private Pool pool;
		[Inject]
		private Round round;

		public const string SPAWNER_BRUSH_GROUP_NAME = "Spawner BrushGroup";
		protected BrushGroup brushGroup;



		public virtual void OnInitField(Entity e) 
		{
			if(e.definition == "s") ConfigureEntity(e);
		}

		public void ConfigureEntity(Entity e) 
		{
			string[] config  = InitLevel.SplitConfiguration(e);
			int id = ParseId(config);
			Direction direction = ParseDirection(config);

			e.type = "Spawner";

			e.spawning = new SpawningComponent()
			{
				id = id,
				direction = direction
			};

			e.hitable = false;
			e.blocking = true;
			e.blockWater = true;
			
			// spriteIndex matches the id, and serialization writes the id back from spriteIndex.
			e.spriteIndex = id;	
		}

		[Priority(-80)]
		public virtual void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
		{
			Sprite spawnerSprite = levelEditorViewConfig.spawnerPrefab.GetComponentInChildren<SpriteRenderer>().sprite;
			brushGroup = new BrushGroup(SPAWNER_BRUSH_GROUP_NAME, spawnerSprite, new List<ABrush>());
			brushGroups.Add(brushGroup);
		}

		public virtual void OnLevelEditorSpawningSetsChanged(List<SpawningSet> spawningSets) {
			UpdateBrushGroup( spawningSets, "Spawner", "s" );
		}

		protected void UpdateBrushGroup(List<SpawningSet> spawningSets, string type, string definition) {

			// Each spawning set gets its own brush, named after its id. Its sprite is the prefab
			// SpriteView sprite at the brush's index. The group icon is used instead when the
			// asset or SpriteView is missing, or when there are more sets than sprites.
			GameObject asset = AssetLoader.Load<GameObject>("Entities/" + type, ".prefab", true);

			brushGroup.brushes.Clear();
			foreach(SpawningSet spawningSet in spawningSets) {
				Sprite sprite;
				if (asset != null) {
					SpriteView view = asset.GetComponent<SpriteView>();
					if(view != null && brushGroup.brushes.Count < view.sprites.Length) {
						sprite = view.sprites[brushGroup.brushes.Count];
					} else {
						sprite = brushGroup.sprite;
					}
				} else {
					sprite = brushGroup.sprite;
				}
				
				SimpleBrush brush = new SimpleBrush(Layer.Field, type, definition, spawningSet.id.ToString(), sprite, 
					FilterRule.Create(Layer.Item, null, FilterRule.Type.Allowed), 
					FilterRule.Create(Layer.Cover, null, FilterRule.Type.Allowed));
				
				brushGroup.brushes.Add(brush);
			}
			// A clear brush always comes last, after the set brushes.
			brushGroup.brushes.Add(new BrushGroupClearBrush(brushGroup));
			brushGroup.MoveDelta(0);
		}

		public virtual void OnLevelEditorInitField(Entity e) 
		{
			if(e.definition == "s") {
				if(e.view) {
					Obj.Destroy(e.view);
				}
				e.view = Obj.Create<EntityView> (levelEditorViewConfig.spawnerPrefab, boardView.gameObject, e.position);
				TextMeshPro text = e.view.GetComponentInChildren<TextMeshPro>();
				if(text) {
					// The label shows the spawning id, not the sprite.
					text.text = e.spawning.id.ToString();
				}
				e.view.entity = e;
				RotateViewFromDirection(e);
			}
		}

		public virtual bool OnLevelEditorSerializeEntity(Entity e, ref string serialized) {
			//s[id][directionConfig]
			if (e.spawning != null && e.type == "Spawner") 
			{
				// Example: id 2 facing Up is written as "s2:u". Direction.None gets no suffix and
				// so reads back as Down.
				serialized = "s" + e.spriteIndex + DirectionToString(e.spawning.direction);
				return true;
			}
			return false;
		}

		public void RotateViewFromDirection(Entity e) {
			if (e == null || e.view == null || e.spawning == null) {
				return;
			}
			
			float angle = 0;
			// Down and None keep the default orientation. Left, Right and Up turn the view 270, 90
			// and 180 degrees.
			switch(e.spawning.direction) {
			case Direction.None:
			case Direction.Down:
			default:
				angle = 0;
				break;
			case Direction.Left:
				angle = 270;
				break;
			case Direction.Right:
				angle = 90;
				break;
			case Direction.Up:
				angle = 180;
				break;
			}
			e.view.RotateView(angle);
		}


		public string DirectionToString(Direction dir) 
		{
			switch(dir) 
			{
			case Direction.None:
			default:
				return string.Empty;
			case Direction.Down:
				return ":d";
			case Direction.Up:
				return ":u";
			case Direction.Right:
				return ":r";
			case Direction.Left:
				return ":l";
			}
		}



		private int ParseId(string[] configs) 
		{
			//s[id][directionConfig]
			int id = 0;

			if(configs != null && configs.Length > 0) 
			{
				// An id that does not parse becomes 0 through TryParse, and negative ids are
				// raised to 0. Example: "-3" becomes 0.
				int.TryParse(configs[0], out id);
				id = Mathf.Max(0, id);
			}

			return id;
		}

		private Direction ParseDirection(string[] configs) 
		{
			//Down is default
			//s[id][directionConfig]
			Direction dir = Direction.Down;

			// The second part must be exactly one of the letters d, u, r or l; anything else, or a
			// missing part, falls back to Down.
			if(configs != null && configs.Length > 1) {
				switch(configs[1]) {
				case "d" :
					return Direction.Down;
				case "u" :
					return Direction.Up;
				case "r" :
					return Direction.Right;
				case "l" :
					return Direction.Left;
				}
			}

			return dir;
		}
	}
}
