/*
 * Moves and spawns climbing gems once per player move. OnMoveMade sets a flag, and the next
 * OnEntitiesSettled clears it and runs one wave. In that wave, spawner fields are first picked for
 * this move, then every climbing gem and spawner is scheduled row by row from the top down. A
 * scheduled gem either flies off the board or swaps upward with a neighbouring gem. A scheduled
 * spawner turns the plain gem above it into a climbing gem, limited per move, by the number on the
 * board and, unless a subclass turns it off, by the climbing gem objective. The level editor hooks
 * register the brushes, the objective, the spawner view and the config fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace PuzzleCore {
	public class ClimbingGemWithCapNoLoss : Feature
	{
		[Inject]
		protected Grid grid;
		[Inject]
		protected Pool pool;
		[Inject]
		protected Swapper swapper;
		[Inject]
		protected ExecuteMoveController executeMoveController;
		[Inject]
		protected Round round;
		[Inject]
		protected ViewFactory viewFactory;
		[Inject]
		protected DelayedActionSystem delayedActionSystem;
		[Inject]
		protected Sounds sounds;
		[Inject]
		private LevelEditorViewConfig levelEditorViewConfig;
		[Inject]
		private BoardView boardView;
		protected readonly AssetProxy<GameObject> climbingGemSpawnPrefab = 
			AssetLoader.LoadLater("FX/fx_climbinggem_spawn", ".prefab", false);
		/// <summary>
		/// Every "&amp;" spawner field on the level, gathered once per level in OnLevelInitialized.
		/// </summary>
		protected List<Entity> spawners = new List<Entity>();
		/// <summary>
		/// Spawners allowed to spawn in the current wave; SpawnNewClimbingGem ignores any spawner
		/// not in this list.
		/// </summary>
		protected List<Entity> spawnersActiveThisMove = new List<Entity>();
		/// <summary>
		/// Two orders of climb attempts: straight up always comes first, then the two upward
		/// diagonals in either order, so neither side is favoured.
		/// </summary>
		private readonly List<List<IntVector2>> alternativeClimbDirections = new List<List<IntVector2>>
		{
			new List<IntVector2>{IntVector2.up, new IntVector2(-1, 1), new IntVector2(1, 1)},
			new List<IntVector2>{IntVector2.up, new IntVector2(1, 1), new IntVector2(-1, 1)},
		};
		/// <summary>
		/// Set by a move and consumed on the next settle, so settles not caused by a move trigger
		/// no climbing.
		/// </summary>
		private bool shouldMoveClimbingGemsAfterSettle;



		public void OnLevelInitialized() {
			spawners.Clear();
			spawners = grid.fields.Find((field) => field != null && field.type == "ClimbingGemSpawner");
		}
	    
	    public void OnInitItem(Entity e)
	    {
		    // Items defined as "C" become climbing gems; ConvertToClimbingGem also goes through
		    // here after changing a gem's definition.
		    if(e.definition == "C")
		    {
				ConfigureClimbingGem(e);
		    }
	    }

	    void ConfigureClimbingGem(Entity e)
	    {
		    // Starts from the normal gem setup, then overrides the type and blocks reshuffling.
		    Gem.Configure(e);

		    e.type = "ClimbingGem";
		    e.canBeReshuffled = false;
		    
		    // A Random color is resolved later by smart assignment, looked up under definition
		    // "o".
		    e.needsSmartAssignment = e.color == EntityColor.Random;
		    e.lookupDefinitionForSmartAssignment = "o";
	    }
	    
	    public void OnInitField(Entity e)
	    {
		    // A "&" field blocks the cell and cannot be hit or destroyed.
		    if(e.definition == "&")
		    {
			    e.type = "ClimbingGemSpawner";
			    e.blocking = true;
			    e.hitable = false;
			    e.destroyOnZeroHitpoints = false;
			    e.destructable = false;
		    }
	    }

	    public void OnMoveMade()
	    {
		    shouldMoveClimbingGemsAfterSettle = true;
	    }

	    public void OnEntitiesSettled()
	    {
		    if( shouldMoveClimbingGemsAfterSettle )
		    {
			    // Active spawners must be chosen before any delayed spawn runs, because
			    // SpawnNewClimbingGem checks that list when it fires.
			    SelectActiveSpawners();
			    MoveAndSpawnClimbingGems();
		    }
		    shouldMoveClimbingGemsAfterSettle = false;
	    }
	    
	    private void MoveAndSpawnClimbingGems()
	    {
		    // counter becomes the y of the highest row holding a climbing gem or a spawner. The
		    // delay then grows by 0.144 s per row below it, so upper rows act first. Example: the
		    // first hit is at y=7, so a gem at y=5 waits (7-5)*0.144 = 0.288 s.
		    int counter = -1;
		    for( int y = grid.size.y - 1; y >= 0; y-- )
		    {
			    for( int x = 0; x < grid.size.x; x++ )
			    {
				    IntVector2 gridPosition = new IntVector2(x, y);
				    Entity item = grid.GetItemIfValid( gridPosition );
				    bool isClimbingGem = item != null && item.type == "ClimbingGem";
				    Entity field = grid.GetFieldIfValid(gridPosition);
				    bool isSpawner = field != null && field.type == "ClimbingGemSpawner";

				    if(isClimbingGem || isSpawner)
				    {
					    if(counter == -1)
						    counter = y;
					    float delay = (counter - y) * 0.12f * 1.2f;
					    
					    if(isClimbingGem)
							item.After( delay, MoveClimbingGem );
					    if(isSpawner)
						    field.After( delay, SpawnNewClimbingGem );
				    }
			    }
		    }
	    }
	    
	    /// <summary>
	    /// Runs after the row delay: a gem with a clear column above it leaves the board, and any
	    /// other gem tries to climb.
	    /// </summary>
	    private void MoveClimbingGem(Entity climbingGem) {
		    bool leftBoard = TryLeavingTheBoard(climbingGem);
		    if( leftBoard ) {
				HandleClimbingGemLeavingBoard();
		    }
		    else {
				TrySwappingWithGemAbove( climbingGem );
		    }
	    }

		/// <summary>
		/// Hook for subclasses; the base class does nothing when a gem leaves.
		/// </summary>
		protected virtual void HandleClimbingGemLeavingBoard() {}

		private bool TryLeavingTheBoard( Entity climbingGem )
	    {
			// Only "EmptyField" and "Spawner" entities in the column above count as clear. A gem
			// in the top row has nothing above it and always leaves.
			bool canBeRemoved = true;
		    IntVector2 gridPosition = climbingGem.gridPosition;
		    for( int y = gridPosition.y+1; y < grid.size.y; y++ )
		    {
			    Entity item = grid.GetLowestEntityIfValid( new IntVector2(gridPosition.x, y) );
			    if( item != null && item.type != "EmptyField" && item.type != "Spawner" ) 
			    {
				    canBeRemoved = false;
				    break;
			    }
		    }

		    if( canBeRemoved )
		    {
			    // The entity is destroyed at once, and its view flies 2 units up and fades to 0.2
			    // over 0.24 s before the view itself is destroyed.
			    pool.DestroyEntity( climbingGem );
			    if(climbingGem.view != null) 
			    {
				    const float flyDuration = 0.24f;
				    climbingGem.view.transform.DOLocalMoveY(2, flyDuration).SetRelative();
				    climbingGem.view.GetComponentInChildren<SpriteRenderer>().DOFade(0.2f, flyDuration).OnComplete(() => Obj.Destroy(climbingGem.view));
				    sounds.climbingGemLeaving.Play();
			    }
			    return true;
		    }
		    return false;
	    }

		private void TrySwappingWithGemAbove( Entity climbingGem ) 
	    {
		    // No climbing once the round has stopped, for example after the subclass declared a
		    // loss.
		    if( round.playing == false ) return;

		    IntVector2 gridPosition = climbingGem.gridPosition;
		    List<IntVector2> moveDirections = alternativeClimbDirections.Random();
		    for( int i = 0; i < moveDirections.Count; i++ ) {
			    IntVector2 relativePosition = gridPosition + moveDirections[i];
			    if( grid.IsValidPosition( relativePosition ) ) 
			    {
				    Entity gem = grid.GetItem( relativePosition );
				    Entity field = grid.GetField( relativePosition );
				    // The gem swaps with the first valid, non-climbing item that the swapper
				    // accepts; if none qualifies, it stays put this move.
				    if( gem != null && gem.type != "ClimbingGem" && swapper.IsSwappable(climbingGem, gem, field) ) 
				    {
						const float climbDuration = 0.12f;
					    climbingGem.Move( gridPosition, relativePosition, climbDuration );
					    gem.Move( relativePosition, gridPosition, climbDuration );

					    sounds.climbingGemMoving.Play();
					    break;
				    }
			    }
		    }
	    }

	    private void SelectActiveSpawners()
	    {
		    // Only spawners that have a convertible gem above them right now are candidates.
		    spawnersActiveThisMove = spawners.FindAll( (Entity s) => GetGemToConvert( s ) != null );

		    int maxSpawn = round.currentLevel.climbingGemConfig.maxSpawn;
		    // maxSpawn of zero or less means no per-move limit.
		    if( maxSpawn <= 0 ) return;

		    // Random candidates are dropped until maxSpawn remain. Example: 5 candidates with
		    // maxSpawn 2 lose 3 at random.
		    while( spawnersActiveThisMove.Count > maxSpawn ) {
			    spawnersActiveThisMove.PopRandom();
		    }
	    }

	    private void SpawnNewClimbingGem(Entity climbingGemSpawner)
	    {
		    // These checks run when the delayed spawn fires, so climbing gems spawned earlier in
		    // the same wave already count.
		    if( IsUsingObjectiveAsSpawnCap() && DidSpawnEnoughToReachObjective() ) return;
		    if( MaxOnBoardReached() ) return;
		    if( spawnersActiveThisMove.Contains(climbingGemSpawner) == false ) return;

		    // The gem above is looked up again because the board may have changed since the
		    // spawners were selected.
		    Entity gem = GetGemToConvert( climbingGemSpawner );
		    if( gem != null ) {
				ConvertToClimbingGem( gem );
		    }
	    }

		protected virtual bool IsUsingObjectiveAsSpawnCap() { return true; }
	    
	    private bool DidSpawnEnoughToReachObjective()
	    {
		    // Only the first "ClimbingGem" objective is used. Spawning stops once the climbing
		    // gems on the board reach its needed amount. Example: needed 5 with 5 on board gives 0
		    // left, so no spawn.
		    foreach( Objective objective in round.objectiveProgress ) {
			    if( objective.type == "ClimbingGem" ) {
				    int climbingGems = ClimbingGemsCount();
				    int climbingGemsLeft = objective.NeededAmountActual - climbingGems;
				    return climbingGemsLeft <= 0;
			    }
		    }
		    return false;
	    }

	    private bool MaxOnBoardReached()
	    {
		    if( round.currentLevel.climbingGemConfig.maxOnBoard <= 0 )
				return false; //= infinite climbing gems!

			// The count covers only climbing gems currently on the grid.
			return ClimbingGemsCount() >= round.currentLevel.climbingGemConfig.maxOnBoard;
	    }

	    private Entity GetGemToConvert(Entity climbingGemSpawner)
	    {
		    // The candidate is the item directly above the spawner, and it must be a plain "Gem"
		    // that can interact.
		    IntVector2 position = climbingGemSpawner.gridPosition + IntVector2.up;
		    Entity gem = grid.GetItem(position);
		    return gem != null && gem.type == "Gem" && gem.canInteract ? gem : null;
	    }

	    private int ClimbingGemsCount()
	    {
		    int climbingGemOnBoard = grid.items.Flatten().Count(e => e != null && e.type == "ClimbingGem");
		    return climbingGemOnBoard;
	    }
	    
	    /// <summary>
	    /// The same entity is reused: its view is dropped, and its definition switches to "C"
	    /// before OnInitItem applies the climbing gem setup.
	    /// </summary>
	    private void ConvertToClimbingGem( Entity gem )
	    {
		    gem.view.DestroyView( );
		    gem.view = null;
		    gem.prefab = null;
		    gem.definition = "C";
		    OnInitItem( gem );
		    // The new view slides in from one unit below and gets the spawn effect attached.
		    viewFactory.Create( gem );

		    if(gem.view != null) {
				Obj.CreateGameObject( climbingGemSpawnPrefab, gem.view.gameObject, Vector3.zero );
				gem.view.transform.DOLocalMoveY( gem.view.transform.localPosition.y-1f, 0.12f ).From();
				sounds.climbingGemSpawning.Play();
		    }
	    }
		
		public void OnLevelEditorInitPossibleObjectives(List<Objective> possibleObjectives) {
			possibleObjectives.Add(new Objective{type = "ClimbingGem", color = EntityColor.Random});
		}
	    
	    public void OnLevelEditorInitBrushes(List<BrushGroup> brushGroups)
	    {
		    List<ABrush> brushes = new List<ABrush>();
			// One brush is made per climbing gem sprite, indexed by i; the group icon uses the
			// first sprite, so the sprite array must not be empty.
			Sprite[] gemSprites = levelEditorViewConfig.climbingGem.spriteView.sprites;
		    for( int i = 0; i < gemSprites.Length; i++ )
		    {
				brushes.Add( Gem.CreateBrush("ClimbingGem", "C", i, gemSprites[i], false) );
		    }
		    brushes.Add(new SimpleBrush(Layer.Field, "ClimbingGemSpawner", "&", string.Empty, levelEditorViewConfig.climbingGem.spawnerPrefab.GetComponent<SpriteRenderer>().sprite, 
					FilterRule.Create(Layer.Item, null, FilterRule.Type.Allowed), FilterRule.Create(Layer.Cover, null, FilterRule.Type.Allowed)));

		    BrushGroup brushGroup = new BrushGroup("ClimbingGem BrushGroup", gemSprites[0], brushes);
		    brushGroups.Add(brushGroup);
	    }
	    
	    public void OnLevelEditorInitField(Entity e) 
		{
			// The "&" spawner gets the spawner prefab as its view, replacing any existing one.
			if(e.definition == "&")
			{
				if(e.view)
					Obj.Destroy(e.view);
				e.view = Obj.Create<EntityView> (levelEditorViewConfig.climbingGem.spawnerPrefab, boardView.gameObject, e.position);
				e.view.entity = e;
			}
		}
	    
	    public void OnLevelEditorInitAdditionalConfigViews(LevelEditorAdditionalConfigView configView)
	    {
		    VerticalLayoutGroup verticalGroup = configView.CreateVerticalGroup(null, "ClimbingGem", false);
		    // Integer fields come from climbingGemConfig, which holds maxSpawn and maxOnBoard.
		    configView.AddIntegerFieldsFromConfig(round.currentLevel.climbingGemConfig, verticalGroup);
	    }
	}
}
