/*
 * Flame items turn plain gems into cooked gems. A covered flame passes hits to its cover. Once
 * uncovered, the first hit makes the flame destructable, hits it, and sends its view on a curved
 * flight to a random resting gem. On arrival, that gem gets the CookedGem objective type and a new
 * view. If the target is no longer resting, the flame jumps to a resting neighbour, picks a new
 * random target, or removes its view when no resting gem is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

namespace PuzzleCore {
	public class FlameCooking : Feature
	{
		[Inject]
		private Grid grid;
		[Inject]
		private HitEntity hitEntity;
		[Inject]
		private Round round;
		[Inject]
		private ViewFactory viewFactory;
		[Inject]
		private Pool pool;
		[Inject]
		private Spawner spawner;
		[Inject]
		private LevelEditor levelEditor;
		[Inject]
		private DelayedActionSystem delayedActionSystem;
		[Inject]
		private LevelEditorViewConfig levelEditorViewConfig;
		[Inject]
		private BoardView boardView;

		private readonly AssetProxy<GameObject> smokePrefab = AssetLoader.LoadLater("FX/fx_smoke", ".prefab", false);
		/// <summary>
		/// Flight seconds per unit of distance.
		/// </summary>
		private float durationPerUnit = 0.25f;
		/// <summary>
		/// The eight cells around a target, used when the target stopped being a resting gem.
		/// </summary>
		private IntVector2[] offsets = 
		{
			new IntVector2(-1, -1), new IntVector2(0, -1), new IntVector2(1, -1),
			new IntVector2(-1,  0),                        new IntVector2(1,  0),
			new IntVector2(-1,  1), new IntVector2(0,  1), new IntVector2(1,  1)
		};

		public void OnInitItem( Entity e )
		{
			// Flames are not destructable at first, so only the hit path in OnHit can remove them.
			if( e.definition == "F" )
			{
				e.type = "Flame";
				e.definition = "F";
				e.trickling = true;
				e.hitable = true;
				e.swappable = true;
				e.hittableByNeighbors = true;
				e.destructable = false;
			}
		}

		public void OnHit( Entity e )
		{
			if( e.type == "Flame" )
			{
				// A cover takes the hit and shields the flame, which stays in place.
				Entity cover = grid.GetCover( e.gridPosition );
				if( cover != null )
				{
					hitEntity.Hit( cover, 1 );
				}
				else if( !e.destructable )
				{
					e.destructable = true;
					hitEntity.Hit( e, 1 );
					Entity target = FindTarget();
					if( target != null )
						MoveToTargetCurved( target, e.view, e.position );
				}
			}
		}

		private void MoveToTargetCurved( Entity target, EntityView movingFlame, Vector2 startPos )
		{
			Vector2 targetPos = target.position;
			// The curve's control point is the midpoint between start and target, raised one unit.
			Vector3 control = ( startPos + targetPos ) / 2f;
			control.y += 1;

			// Duration is distance times 0.25 s, with a floor of 0.5 s. Example: distance 4 gives
			// 1 s, and distance 1 gives 0.25 s, raised to 0.5 s.
			float dur = ( targetPos - startPos ).magnitude * durationPerUnit;
			dur = Mathf.Max( 0.5f, dur );
			if(movingFlame) {
				SpriteRenderer flameRenderer = movingFlame.GetComponent<SpriteRenderer>();
				SortingLayerConstants.MoveToFlyingLayer(flameRenderer);
				TrailRenderer trailRenderer = movingFlame.GetComponent<TrailRenderer>();
				trailRenderer.enabled = true;
				SortingLayerConstants.MoveToEffectsLayer(trailRenderer);

				movingFlame.transform.DOLocalPath( new Vector3[] { control, targetPos }, dur, PathType.CatmullRom, PathMode.Full3D, 10 );
				// The flame grows to scale 2 over half the flight and shrinks back over the other
				// half.
				movingFlame.transform.DOScale( 2f, dur / 2 ).SetLoops( 2, LoopType.Yoyo );
			}

			// Arrival is scheduled on its own timer of the same length, so it runs even without a
			// view.
			delayedActionSystem.After( dur, () => HandleArrivedFlame( movingFlame, startPos, targetPos ) );
		}

		private void HandleArrivedFlame( EntityView movingFlame, Vector2 startPos, Vector2 targetPos )
		{
			Entity item = grid.GetItem( targetPos );
			if( IsRestingGem(item) ) {
				ConvertToCookedGem( item, movingFlame );
			}
			else {
				FindTargetCloseByAndDirectlyMoveThere( movingFlame, startPos, targetPos );
			}
		}

		private void FindTargetCloseByAndDirectlyMoveThere( EntityView movingFlame, Vector2 startPos, Vector2 targetPos )
		{
			// Mathf.Sign gives 1 for zero. Multiplying the offsets by the sign mirrors the scan
			// order, so the first cells checked lie on the side away from where the flame came
			// from.
			int direction = (int)Mathf.Sign( startPos.x - targetPos.x );
			for(int i = 0; i < offsets.Length; i++) {
				IntVector2 checkPos = (IntVector2)targetPos + offsets[i] * direction;
				Entity entity = grid.GetItemIfValid( checkPos );
				if( IsRestingGem(entity) ) {
					targetPos = entity.position;
					if(movingFlame) {
						// The flame moves straight to the neighbour in one durationPerUnit and is
						// checked again on arrival. This can repeat until it lands on a resting
						// gem.
						movingFlame.transform.DOLocalMove(targetPos, durationPerUnit);
					}
					delayedActionSystem.After( durationPerUnit, () => HandleArrivedFlame(movingFlame, startPos, targetPos) );
					return;
				}
			}

			Entity target = FindTarget();
			if( target != null ) {
				MoveToTargetCurved( target, movingFlame, targetPos );
			}
			else if(movingFlame) {
				Obj.Destroy( movingFlame );
			}
		}

		private void ConvertToCookedGem( Entity item, EntityView movingFlame )
		{
			if(movingFlame) {
				Obj.Destroy( movingFlame );
			}
			if( item.view ) {
				Obj.Destroy( item.view );
				item.view = null;
			}

			// The CookedGem objective type removes the gem from IsRestingGem, so it cannot be
			// cooked twice.
			item.objectiveType = ObjectiveType.CookedGem;
			item.prefab = "CookedGem";
			item.canBeReshuffled = false;
			viewFactory.Create( item );

			Obj.CreateGameObject( smokePrefab, item.view.gameObject, Vector3.zero );
		}

		private Entity FindTarget()
		{
			//Try 100 times randomly, because random is <3
			for(int i = 0; i < 100; i++) {
				int x = UnityEngine.Random.Range( 0, grid.size.x );
				int y = UnityEngine.Random.Range( 0, grid.size.y );
				Entity item = grid.GetItem( new IntVector2(x, y) );
				if( IsRestingGem(item) ) {
					return item;
				}
			}
			//Take any gem from the board, if nothing was found so far
			return grid.items.Flatten().FirstOrDefault( IsRestingGem );
		}

		private bool IsRestingGem( Entity item )
		{
			if( item == null ) return false;
			Entity field = grid.GetField( item.gridPosition );
			Entity cover = grid.GetCover( item.gridPosition );
			// The item must be an uncooked plain gem that is either still or only approaching its
			// cell, with no blocking field or cover on it.
			return item.type == "Gem" && item.objectiveType != ObjectiveType.CookedGem &&
				( !item.move.active || item.move.approaching ) &&
				( field == null || !field.blocking ) &&
				( cover == null || !cover.blocking );
		}
		
		public virtual void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives) {
			// Ensure is used for the Random color and for each actual color.
			possibleObjectives.Ensure(new Objective{color = EntityColor.Random, type = ObjectiveType.CookedGem});
			foreach(EntityColor color in EntityColorExtensions.GetActualColors()) {
				possibleObjectives.Ensure(new Objective{color = color, type = ObjectiveType.CookedGem});
			}
		}
		
		public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
		{
			brushGroups.AddSimpleBrushGroup(Layer.Item, "Flame", "F", hasHitPoints: true);
		}
	}
}
