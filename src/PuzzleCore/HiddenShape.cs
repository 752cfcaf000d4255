/*
 * Tracks groups of board fields that share a nonzero hidden-shape id, and counts a group as
 * collected once all of its cells are destroyed. On load, each "H" field's id is parsed out.
 * OnLevelInitialized groups cells into models by id, and OnAssetsLoaded sorts each model's cells
 * row by row so they can be matched against a fixed template list that also picks the sprite. When
 * the last cell of a shape is destroyed, the objective count rises at once and its visual count
 * rises after the reveal-and-fly animation. In the level editor, brushes paint whole shapes, and
 * the replace and paint callbacks dissolve or restore shapes as the fields under them change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace PuzzleCore
{
	public class HiddenShapeModel
	{
		public int id;
		public GameObject view;
		public List<IntVector2> hiddenPositions = new List<IntVector2>();

		public HiddenShapeModel(int id)
		{
			this.id = id;
		}

		/// <summary>
		/// BottomLeft and TopRight are the componentwise min and max of the cells, so they are
		/// bounding-box corners and need not be occupied cells; LINQ Min and Max throw on an empty
		/// list.
		/// </summary>
		public IntVector2 BottomLeft
		{
			get
			{
				return GetBottomLeftPosition(hiddenPositions);
			}
		}

		public IntVector2 TopRight
		{
			get
			{
				return new IntVector2(hiddenPositions.Max(p => p.x), hiddenPositions.Max(p => p.y));
			}
		}

		public Vector2 Center
		{
			get
			{
				var sum = BottomLeft + TopRight;
				// Example: BottomLeft (2,3) and TopRight (4,4) give sum (6,7), so the center is
				// (3, 3.5).
				return new Vector2((float)sum.x / 2, (float)sum.y / 2);
			}
		}

		public static IntVector2 GetBottomLeftPosition(IEnumerable<IntVector2> positions)
		{
			return new IntVector2(positions.Min(p => p.x), positions.Min(p => p.y));
		}
	}

	public class HiddenShape : Feature
	{
		public const string ObjectiveType = "HiddenShape";

		[Inject]
		protected ViewFactory viewFactory;
		[Inject]
		protected Pool pool;
		[Inject]
		protected Round round;
		[Inject]
		protected IObjectiveListView objectiveListView;
		[Inject]
		protected Grid grid;
		[Inject]
		protected Configuration configuration;
		[Inject]
		protected DelayedActionSystem delayedActionSystem;
		[Inject]
		protected BoardView boardView;

		/// <summary>
		/// Cached by FindAndUpdateObjective; while it is null, destroyed cells are not removed from
		/// their models and nothing is counted.
		/// </summary>
		private Objective objective;
		private Camera objectiveCanvasCamera;
		
		/// <summary>
		/// The same dictionary instance is handed to every editor brush, so shapes painted in the
		/// editor land directly in the feature's state.
		/// </summary>
		public Dictionary<int, HiddenShapeModel> hiddenShapes = new Dictionary<int, HiddenShapeModel>();
		/// <summary>
		/// Shapes dissolved in the editor are kept here so the next paint on their area can restore
		/// them.
		/// </summary>
		private List<HiddenShapeModel> hiddenShapesToRemove = new List<HiddenShapeModel>();
		
		private readonly AssetProxy<GameObject> hiddenShapeView = AssetLoader.LoadLater("Entities/HiddenShape");

		protected HiddenShapeAnimationConfig animationConfig
		{
			get
			{
				return configuration.core.animations.hiddenShape;
			}
		}

		public void OnInitField(Entity e)
		{
			if (e.definition == "H")
			{
				// Configuration such as "12b1" splits at its first letter: id 12, definition "b",
				// configuration "1". A configuration without a letter makes First throw, and one
				// without leading digits makes int.Parse throw.
				var index = e.configuration.IndexOf(e.configuration.First(char.IsLetter));
				e.hiddenShape.id = int.Parse(e.configuration.Substring(0, index));
				e.definition = e.configuration.Substring(index, 1);
				e.configuration = e.configuration.Substring(index + 1);
			}
		}

		public void OnLevelInitialized()
		{
			// Clearing both collections first lets a level be initialized again without leftover
			// shapes.
			hiddenShapes.Clear();
			hiddenShapesToRemove.Clear();
			
			for (int i = 0; i < pool.entities.Count; i++)
			{
				var f = pool.entities[i];
				
				// An id of 0 means the entity belongs to no hidden shape.
				if (f.hiddenShape.id != 0)
				{
					HiddenShapeModel model;
					
					if (!hiddenShapes.TryGetValue(f.hiddenShape.id, out model))
					{
						hiddenShapes[f.hiddenShape.id] = model = new HiddenShapeModel(f.hiddenShape.id);
					}

					model.hiddenPositions.Add(f.gridPosition);
				}
			}
			
			FindAndUpdateObjective();
		}

		public void OnAssetsLoaded()
		{
			foreach (var model in hiddenShapes.Values)
			{
				// Sorting row by row puts the cells in the same order as the template offsets,
				// which FindShapeIndex compares index by index.
				model.hiddenPositions.Sort(SortPositions);
				
				CreateView(model);
			}
		}

		private void FindAndUpdateObjective()
		{
			objective = round.objectiveProgress.Find((o) => o.type == ObjectiveType);

			if (objective != null)
			{
				// With autoAmount every shape on the board is required; otherwise the configured
				// target is capped to the number of shapes that exist.
				if (objective.autoAmount)
				{
					objective.targetAmount = hiddenShapes.Count;
				}
				else
				{
					objective.targetAmount = Mathf.Min(objective.targetAmount, hiddenShapes.Count);
				}
			}
		}

		private int SortPositions(IntVector2 x, IntVector2 other)
		{
			// Orders by y, then by x, so (1,0) comes before (0,1).
			var dy = x.y - other.y;

			if (dy != 0)
			{
				return dy;
			}

			return x.x - other.x;
		}
		
		private void CreateView(HiddenShapeModel model)
		{
			model.view = Obj.CreateGameObject(hiddenShapeView, boardView, model.BottomLeft);
			// The template index doubles as the sprite index; no template match gives -1.
			model.view.GetComponentInChildren<SpriteView>().SetSprite(FindShapeIndex(model));

			CenterSprite(model);
		}

		private int FindShapeIndex(HiddenShapeModel model)
		{
			// A shape matches only when it has the same cell count and each sorted cell, made
			// relative to the bounding-box corner, equals the template offset at the same
			// position. Example: cells (3,5),(4,5),(3,6),(4,6) become (0,0),(1,0),(0,1),(1,1),
			// which matches the 2x2 entry.
			for (int i = 0; i < possibleShapes.Length; i++)
			{
				var match = false;
				var shape = possibleShapes[i];

				if (shape.Length == model.hiddenPositions.Count)
				{
					match = true;
					
					var bottomLeft = model.BottomLeft;
					
					for (int j = 0; j < model.hiddenPositions.Count; j++)
					{
						var pos = model.hiddenPositions[j] - bottomLeft;
						
						if (pos != shape[j])
						{
							match = false;
							break;
						}
					}
				}
				
				if (match)
				{
					return i;
				}
			}
			
			return -1;
		}

		public void OnEntityDestroyed(Entity e)
		{
			if (objective != null && e.hiddenShape.id != 0)
			{
				// Throws KeyNotFoundException if the id was never registered in
				// OnLevelInitialized.
				var model = hiddenShapes[e.hiddenShape.id];
				model.hiddenPositions.Remove(e.gridPosition);

				if (model.hiddenPositions.Count == 0)
				{
					// The logical count rises immediately, while the displayed count waits for the
					// animation callback.
					objective.currentAmount++;
					
					ScaleHiddenShapeAndFlyToObjectiveView(model.view, () => objective.currentAmountVisual++);
				}
			}
		}

		protected virtual void ScaleHiddenShapeAndFlyToObjectiveView(GameObject view, Action done)
		{
			if (view != null)
			{
				// The canvas camera is looked up lazily on the first reveal and reused afterwards.
				if (objectiveCanvasCamera == null)
				{
					objectiveCanvasCamera = objectiveListView.ObjectivesContainer.GetComponentInParent<Canvas>().worldCamera;
				}

				// The objective icon's position goes from canvas world space to screen space
				// through the canvas camera, then into board world space through the board camera,
				// so the view can fly to where the icon appears.
				var objectiveShapeWorldPos = objectiveListView.GetPositionOfObjectiveView(objective);
                var objectiveShapeScreenPos = RectTransformUtility.WorldToScreenPoint(objectiveCanvasCamera, objectiveShapeWorldPos);
                var boardPos = boardView.boardCamera.ScreenToWorldPoint(objectiveShapeScreenPos);

				SortingLayerConstants.MoveToEffectsLayer(view.GetComponentInChildren<SpriteRenderer>());

				var animation = view.GetComponent<Animation>();
				
				if (animation != null)
				{
                    animation.Play(Animations.UncoverHiddenShape);
				}
				else
				{
					// Without an animation clip, a scale-up tween lasting uncoverLength stands in
					// for the uncover animation.
					view.transform.DOScale(Vector3.one * 1.5f, animationConfig.uncoverLength).SetEase(Ease.InBack, 2f);
				}
				
                // Both the shrink and the move start only after uncoverLength, so they follow the
                // uncover step; the move always lasts 0.5 seconds and destroys the view when it
                // finishes.
                view.transform.DOScale(Vector3.one * 0.5f, animationConfig.flyingLength)
                    .SetEase(Ease.InBack, 2f)
					.SetDelay(animationConfig.uncoverLength);
                
                view.transform.DOMove(boardPos, 0.5f)
					.SetDelay(animationConfig.uncoverLength)
					.OnComplete(() => Obj.Destroy(view));
			}
			
			// Scheduled even when the view is null, so the visual count still catches up. With the
			// defaults this happens after 0.5 + 1.0 = 1.5 seconds.
			delayedActionSystem.After(animationConfig.uncoverLength + animationConfig.flyingLength, done);
		}

		private void CenterSprite(HiddenShapeModel model)
		{
			var spriteRenderer = model.view.GetComponentInChildren<SpriteRenderer>();

			// Only sprites pivoted at their bottom-left corner are shifted.
			if (spriteRenderer != null && spriteRenderer.sprite != null && spriteRenderer.sprite.pivot == Vector2.zero)
			{
				// Half the bounding-box span; for BottomLeft (2,3) and TopRight (4,4) that is (1,
				// 0.5).
				var offset = (Vector3)(model.TopRight - model.BottomLeft) / 2f;
				spriteRenderer.transform.parent.localPosition -= offset;
				// Moving the root forward and the sprite's parent back by the same offset leaves
				// the sprite where it was drawn. The root then sits at the shape's center, so
				// scale tweens on it pivot there.
				model.view.transform.localPosition += offset;
			}
		}

		/// <summary>
		/// Offsets from the bottom-left corner, each listed in row-by-row sorted order so
		/// FindShapeIndex can compare them in sequence; the array index also selects the editor and
		/// board sprite.
		/// </summary>
		private static readonly IntVector2[][] possibleShapes = 
		{
			// 1x2
			new [] { IntVector2.zero, IntVector2.right }, //**
			new [] { IntVector2.zero, IntVector2.up }, //* vertical
			// 1x3
			new [] { IntVector2.zero, IntVector2.right, IntVector2.right * 2 }, //***
			new [] { IntVector2.zero, IntVector2.up, IntVector2.up * 2 }, //* vertical
			// 1x4 
			new [] { IntVector2.zero, IntVector2.right, IntVector2.right * 2, IntVector2.right * 3 }, //****
			new [] { IntVector2.zero, IntVector2.up, IntVector2.up * 2 , IntVector2.up * 3 }, //* vertical
			// 1x5
			new [] { IntVector2.zero, IntVector2.right, IntVector2.right * 2, IntVector2.right * 3, IntVector2.right * 4}, //*****
			new [] { IntVector2.zero, IntVector2.up, IntVector2.up * 2 , IntVector2.up * 3, IntVector2.up * 4 }, //* vertical
			// 2x2
			new [] { IntVector2.zero, IntVector2.right, IntVector2.up, IntVector2.up + IntVector2.right }, //**/**
			// 2x3
			new [] { IntVector2.zero, IntVector2.right, IntVector2.right * 2, IntVector2.up, IntVector2.up + IntVector2.right, IntVector2.up + IntVector2.right * 2 }, //***/***
			new [] { IntVector2.zero, IntVector2.right, IntVector2.up, IntVector2.up + IntVector2.right, IntVector2.up * 2, IntVector2.up * 2 + IntVector2.right }, //**/**/**
			// 3x3
			new [] { IntVector2.zero, IntVector2.right, IntVector2.right * 2, IntVector2.up, IntVector2.up + IntVector2.right, IntVector2.up + IntVector2.right * 2, IntVector2.up * 2, IntVector2.up * 2 + IntVector2.right , IntVector2.up * 2 + IntVector2.right * 2}, //***/***/***
			
			// T
			// o
			new [] { IntVector2.zero, IntVector2.up, IntVector2.up + IntVector2.right, IntVector2.up * 2 }, //*oo
			//  *
			new [] { IntVector2.up * 0 + IntVector2.right, IntVector2.up, IntVector2.up * 1 + IntVector2.right, IntVector2.up * 2 + IntVector2.right }, //o*oo
			
			// L
			new [] { IntVector2.zero, IntVector2.up * 0 + IntVector2.right, IntVector2.right * 2, IntVector2.up * 1 + IntVector2.right }, //*o
			//  o
			new [] { IntVector2.up * 0 + IntVector2.right, IntVector2.up, IntVector2.up * 1 + IntVector2.right, IntVector2.up + IntVector2.right * 2 }, //o*o
			//    o
			new [] { IntVector2.up * 0 + IntVector2.right, IntVector2.up, IntVector2.up * 1 + IntVector2.right, IntVector2.up + IntVector2.right * 2, IntVector2.up * 2 + IntVector2.right }, //o*oo
			
			// C
			new [] { IntVector2.zero, IntVector2.right, IntVector2.right * 2, IntVector2.up, IntVector2.up * 2 }, //***/*o/***
			new [] { IntVector2.zero, IntVector2.right, IntVector2.up * 0 + IntVector2.right * 2, IntVector2.up * 1 + IntVector2.right * 2, IntVector2.up * 2 + IntVector2.right * 2 }, //***/o*/***
			new [] { IntVector2.zero, IntVector2.up, IntVector2.up * 2, IntVector2.up * 2 + IntVector2.right, IntVector2.up * 2 + IntVector2.right * 2 }, //*oo/***
			new [] { IntVector2.up * 0 + IntVector2.right * 2, IntVector2.up * 1 + IntVector2.right * 2, IntVector2.up * 2, IntVector2.up * 2 + IntVector2.right, IntVector2.up * 2 + IntVector2.right * 2 }, //oo*/***
		};
		
		// Editor stuff:
		[Inject]
		private LevelEditorViewConfig levelEditorViewConfig;
		
		public class HiddenShapeBrush : ABrush
		{
			public HiddenShapeBrush(IntVector2[] shape, Sprite shapeSprite, Dictionary<int, HiddenShapeModel> shapes)
				: base(shapeSprite.name, shapeSprite)
			{ 
				// Each brush carries one fixed template, and its component writes into the shared
				// shape dictionary.
				brushComponents.Add(new HiddenShapeBrushComponent(shape, shapes));
			}
			
			public class HiddenShapeBrushComponent : BrushComponent
			{
				[Inject]
				private HiddenShape hiddenShapeFeature;
				
				private readonly IntVector2[] shape;
				private readonly Dictionary<int, HiddenShapeModel> shapes;
				
				public HiddenShapeBrushComponent(IntVector2[] shape, Dictionary<int, HiddenShapeModel> shapes)
					: base(Layer.Field, string.Empty, string.Empty, false)
				{
					this.shape = shape;
					this.shapes = shapes;
					// The base constructor gets empty definition and configuration, because Paint
					// sets both for every cell.
					layerIdForFadeSortingLayers = -1;
				}
				
				public override bool Paint(IntVector2 gridPosition)
				{
					var id = GetFirstOpenId();
					var model = new HiddenShapeModel(id);
					
					model.hiddenPositions.AddRange(shape
						.Select(s => gridPosition + s)
					);
					
					// The view is created straight away in the editor, before the field entities
					// are painted.
					hiddenShapeFeature.CreateView(model);

					shapes[id] = model;
					
					definition = "H";

					foreach (IntVector2 hiddenPosition in model.hiddenPositions)
					{
						// Prefixes the id to the existing background field's text, or "b1" when no
						// background field is there. For example, id 3 over "b2" gives "3b2",
						// which OnInitField splits back apart.
						configuration = id + GetFieldConfig(hiddenPosition);
						
						// Runs once per cell with the configuration just set; the result of each
						// base paint is ignored and the method reports success.
						base.Paint(hiddenPosition);
					}

					return true;
				}

				private string GetFieldConfig(IntVector2 gridPosition)
				{
					var field = grid.GetFieldIfValid(gridPosition);

					if (field != null && field.type == "BackgroundField")
					{
						return field.definition + field.configuration;
					}
					
					return "b1";
				}
				
				private int GetFirstOpenId()
				{
					// Returns the first gap in the sorted ids: {1,2,4} gives 3, {2} gives 1, an
					// empty dictionary gives 1, and {1,2} gives 3.
					var ids = shapes.Keys.OrderBy(id => id);

					var lastId = 0;
					
					foreach (var id in ids)
					{
						if (id - lastId > 1) break;
						lastId = id;
					}

					return lastId + 1;
				}
			}
		}
		
		public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
		{
			var brushes = new List<ABrush>();
			var shapeSprites = levelEditorViewConfig.hiddenShapesSpriteView.sprites;
			
			for (int i = 0; i < possibleShapes.Length; i++)
			{
				// A brush exists only for templates that have a non-null sprite at the same index.
				if (shapeSprites.Length > i && shapeSprites[i] != null)
				{
					brushes.Add(new HiddenShapeBrush(possibleShapes[i], shapeSprites[i], hiddenShapes));
				}
			}
			
			// Falls back to the first non-null sprite; First throws if all of them are null.
			var sprite = levelEditorViewConfig.hiddenShapeBrushGroupSprite ?? levelEditorViewConfig.hiddenShapesSpriteView.sprites.First(s => s != null);
			var brushGroup = new BrushGroup("HiddenShape BrushGroup", sprite, brushes);
			brushGroups.Add(brushGroup);
		}
		
		public void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives)
		{
			possibleObjectives.Add(new Objective()
			{
				type = ObjectiveType,
				autoAmount = true
			});
		}
		
		public void OnLevelEditorInitField(Entity e)
		{
			FindAndUpdateObjective();
		}

		public bool OnLevelEditorSerializeEntity(Entity e, ref string serialized)
		{
			if (e.hiddenShape.id != 0)
			{
				// This is the inverse of OnInitField: id 3 over "b" with "2" serializes as "H3b2".
				// Returning true reports that this entity was serialized here.
				serialized = "H" + e.hiddenShape.id + e.definition + e.configuration;
				return true;
			}
			
			return false;
		}
		
		public void OnLevelEditorEntityReplaced(Entity old, Entity newEntity)
		{
			if (old.layer == Layer.Field && old.hiddenShape.id != 0)
			{
				// A plain background field without a shape inherits the old id, so the shape
				// survives the replacement.
				if (IsBackgroundFieldWithoutHiddenShape(newEntity))
				{
					newEntity.hiddenShape.id = old.hiddenShape.id;
				}
				else
				{
					// Any other replacement dissolves the whole shape. The model leaves the
					// dictionary but is kept in hiddenShapesToRemove, the id is cleared from every
					// entity on its cells, and its view is destroyed.
					var model = hiddenShapes[old.hiddenShape.id];
					
					hiddenShapes.Remove(old.hiddenShape.id);
					hiddenShapesToRemove.Add(model);

					foreach (var shapePos in model.hiddenPositions)
					{
						var shapesFields = pool.entities.FindAll(a => a.position == shapePos);
						
						foreach (var shapeField in shapesFields)
						{
							if (shapeField.hiddenShape.id == model.id)
							{
								shapeField.hiddenShape.id = 0;
							}
						}
					}

					if (model.view != null)
					{
						Obj.Destroy(model.view);
						model.view = null;
					}
				}
			}
		}

		[Priority(100)]
		public void OnLevelEditorPainted(IntVector2 gridPosition)
		{
			// Runs after a paint. A dissolved shape touching the painted cell is restored only if
			// every one of its cells is again a background field with no shape. It is dropped from
			// the pending list either way.
			var shapeToRemove = hiddenShapesToRemove.FirstOrDefault(m => m.hiddenPositions.Contains(gridPosition));
			
			if (shapeToRemove != null)
			{
				// Check if all fields of the paint area still match - if so we can simply restore them as they were before the paint
				var checkFields = shapeToRemove.hiddenPositions.All(p =>
				{
					var field = grid.GetFieldIfValid(p);
					return field != null && IsBackgroundFieldWithoutHiddenShape(grid.GetField(p));
				});

				if (checkFields)
				{
					CreateView(shapeToRemove);
					hiddenShapes[shapeToRemove.id] = shapeToRemove;
					
					foreach (var field in shapeToRemove.hiddenPositions.Select(p => grid.GetField(p)))
					{
						field.hiddenShape.id = shapeToRemove.id;
					}
				}

				hiddenShapesToRemove.Remove(shapeToRemove);
			}

			// If the painted cell now belongs to a live shape, any pending shape overlapping it is
			// discarded so it can no longer be restored. List.Remove with null simply returns
			// false.
			var toRemove = hiddenShapes.Values.FirstOrDefault(m => m.hiddenPositions.Contains(gridPosition));
			
			if (toRemove != null)
			{
				var intersect = hiddenShapesToRemove.FirstOrDefault(m => m.hiddenPositions.Intersect(toRemove.hiddenPositions).Any());
				hiddenShapesToRemove.Remove(intersect);
			}
			
			// Uses a local lookup rather than the cached field, and only resets the target when it
			// is automatic.
			var objective = round.objectiveProgress.Find((o) => o.type == ObjectiveType);

			if (objective != null && objective.autoAmount)
			{
				objective.targetAmount = hiddenShapes.Count;
			}
		}

		public void OnLevelEditorBoardViewCreated()
		{
			// Regroups the grid's field positions by shape id to find where each shape actually
			// sits now.
			var shapeDictionary = grid.fields.Flatten()
			                                 .Where(f => f != null && f.hiddenShape.id != 0)
			                                 .GroupBy(f => f.hiddenShape.id)
			                                 .ToDictionary(g => g.Key, g => g.Select(f => f.gridPosition).ToList());
			
			foreach (var kv in shapeDictionary)
			{
				// Update shape's bottom left corner in case it was moved between scene loads
				var diff = HiddenShapeModel.GetBottomLeftPosition(kv.Value) - hiddenShapes[kv.Key].BottomLeft;					

				// When the grid's bottom-left differs from the model's, both the view and every
				// stored cell move by that difference. Example: stored (2,3) and grid (2,5) give a
				// shift of (0,2).
				if (diff != IntVector2.zero)
				{
					hiddenShapes[kv.Key].view.transform.Translate(diff);

					var positions = hiddenShapes[kv.Key].hiddenPositions;
					
					for (int i = 0; i < positions.Count; i++)
					{
						positions[i] += diff; // Yay C# value types
					}
				}
			}
		}
		
		public bool OnLevelEditorUpdateAutoAmountObjective(Objective progressObjective)
		{
			if (progressObjective.type == ObjectiveType)
			{
				// Returning true reports that this objective type was handled here.
				progressObjective.targetAmount = hiddenShapes.Count;

				return true;
			}

			return false;
		}

		private bool IsBackgroundFieldWithoutHiddenShape(Entity field)
		{
			return field != null && field.type == "BackgroundField" && field.hiddenShape.id == 0;
		}
	}
}
