/*
 * Sorts the board by color when this boost fires. DissolveBoost only records the clicked group,
 * and a coroutine started once in InitializeSubsystem picks it up: it freezes game and input,
 * resets the board, removes and scores the group, and slides each of five colors into its own
 * region, filled diagonal by diagonal from a corner. Diamonds keep their cells. Input stays frozen
 * until the move system reports no moving entities, and clearing the recorded group re-arms the
 * loop.
 */
using System.Collections;
using System.Collections.Generic;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.SuperCube
{
  public class SuperCubeBoost : Boost
  {
    [Inject]
    private Events _events;
    
    [Inject]
    private InitLevel _initLevel;

    [Inject]
    private MoveSystem _moveSystem;

    [Inject]
    private ViewFactory _viewFactory;

    public override BoostType Type => BoostType.SuperCube();

    public override bool IsActionBlocker => true;

    /// <summary>
    /// Static, so all instances share this list. Shuffle reorders it in place on each activation,
    /// which decides which color claims free cells first.
    /// </summary>
    private static List<EntityColor> _affectedColors = new List<EntityColor>
    {
      EntityColor.Red,
      EntityColor.Green,
      EntityColor.Blue,
      EntityColor.Yellow,
      EntityColor.Purple
    };
        

    private readonly float SortMovementDurationInSeconds = 0.12f;

    private GemGroup _clickedGemGroupWithBoost;
            
    private Dictionary<EntityColor, List<Entity>> _cachedGroupedGemsByColor;

    public override string PrefabKey => "SuperCubeBoostIcon";

    /// <summary>
    /// Selects the start corner and direction (0 to 3). It advances once per color and is never
    /// reset, so five colors run through 0,1,2,3,0 and the next activation starts at 1.
    /// </summary>
    private int _mode;

    /// <summary>
    /// Diagonal step per mode as (column, row): 0 is (+1,−1), 1 is (−1,−1), 2 is (−1,+1), 3 is
    /// (+1,+1).
    /// </summary>
    private int ColumnIncrement => 
      _mode == 0 ? 1 :
      _mode == 1 ? -1 :
      _mode == 2 ? -1 : 1;

    private int RowIncrement => 
      _mode == 0 ? -1 :
      _mode == 1 ? -1 :
      _mode == 2 ? 1 : 1;

    protected override float AdditionTimeOnActivation => DdConfiguration.InGame.SuperCubeBoostTimeBonus;

    /// <summary>
    /// Only hands the group to ProcessBoostLoop, which removes and scores it later.
    /// </summary>
    protected override void DissolveBoost(Entity item, GemGroup group, out HashSet<Entity> additionalGems)
    {
      additionalGems = new HashSet<Entity>();
      _clickedGemGroupWithBoost = group;
    }

    protected override void InitializeSubsystem()
    {
      base.InitializeSubsystem();
      _cachedGroupedGemsByColor = new Dictionary<EntityColor, List<Entity>>();
      for (int i = 0; i < _affectedColors.Count; ++i)
      {
        // Capacity equals the sortable cells, because the last row is never a sort target.
        _cachedGroupedGemsByColor[_affectedColors[i]] = new List<Entity>(Grid.size.x * (Grid.size.y - 1));
      }
                
      CoroutineExtensions.RunCoroutine(ProcessBoostLoop());
    }

    private IEnumerator ProcessBoostLoop()
    {
      var waitForClick = new WaitUntil(() => _clickedGemGroupWithBoost != null);
      while (true)
      {
        yield return waitForClick;
                    
        _events.FreezeGame(true);
        _events.FreezeInput(true);
                    
        BoardManager.ResetBoard(Grid, _initLevel, _moveSystem, _viewFactory);
                    
        GemGroupController.RemoveSubObjectsFromGemGroup(_clickedGemGroupWithBoost);
        Scoring.UpdateScore(_clickedGemGroupWithBoost.Items.Length, Calculator);
        AudioManager.PlayOneShot(AudioManager.AvailableSounds.BoostSuperCubeDissolve);
                    
        _affectedColors.Shuffle();

        ClearCachedGroupedGemsByColorCache();
        BoardAccessor.GroupGemsByColor(Grid, ref _cachedGroupedGemsByColor);

        // Diamond cells are marked taken first. The same dictionary then collects each color's
        // cells, so later colors flow around earlier ones.
        var usedGemPositions = LockDiamondsGemPositions();
        for (var i = 0; i < _affectedColors.Count; ++i)
        {
          var color = _affectedColors[i];
          SetGemPositions(_cachedGroupedGemsByColor[color], usedGemPositions);

          _mode = (_mode + 1) % 4;
        }

        yield return new WaitUntil(() => !_moveSystem.HasMovingEntities);
                    
        _events.FreezeGame(false);
        _events.FreezeInput(false);
                    
        // Setting this back to null re-arms waitForClick for the next activation.
        _clickedGemGroupWithBoost = null;
      }
            
      // ReSharper disable once IteratorNeverReturns
    }

    /// <summary>
    /// Walks rows 0 to Grid.size.y − 2 diagonal by diagonal from the _mode corner, giving each free
    /// cell to the next gem taken from the end of the list; off-grid steps are skipped but still
    /// advance the walk. Example for mode 0 with 3 columns and 3 sortable rows: it visits (0,0);
    /// then (0,1),(1,0); then (0,2),(1,1),(2,0); then it skips (0,3) and continues with
    /// (1,2),(2,1).
    /// </summary>
    private void SetGemPositions(List<Entity> gems, Dictionary<int, bool> usedGemPositions)
    {
      var diagonalIndex = 0;
      var columnCount = Grid.size.x;
      var sortableRowCount = Grid.size.y - 1;

      var column = GetInitialSortingColumn();
      var row    = GetInitialSortingRow(diagonalIndex);

      var index = gems.Count;
      
      while (index > 0)
      {
        // Once every sortable cell is taken no free cell can appear, so without this break the
        // walk would never end.
        if (usedGemPositions.Count >= sortableRowCount * columnCount)
        {
          WooDebug.LogWarning("Could not sort groups properly. No available sort position available");
          break;
        }
        
        if (column >= 0 && row >= 0 && column < columnCount && row < sortableRowCount)
        {
          // Row-major index: column 1, row 2 on 3 columns gives 1 + 2·3 = 7.
          var positionIndex = column + row * columnCount;
          if (!usedGemPositions.ContainsKey(positionIndex))
          {
            index--;
            gems[index].Move(new IntVector2(column, row), SortMovementDurationInSeconds);
            usedGemPositions[positionIndex] = true;
          }
        }
        
        // A diagonal ends on row 0 in modes 0 and 1, or on row Grid.size.y − 2 in modes 2 and 3;
        // the next diagonal starts one row further from that edge.
        if (isLastInRow(row))
        {
          diagonalIndex++;
          column = GetInitialSortingColumn();
          row    = GetInitialSortingRow(diagonalIndex);
        }
        else
        {
          column += ColumnIncrement;
          row    += RowIncrement;
        }
      }
    }

    private Dictionary<int, bool> LockDiamondsGemPositions()
    {
      var usedGemPositions = new Dictionary<int, bool>();
      var availableDiamonds = BoardAccessor.GetAvailableDiamondEntities(Grid);
      for (int i = 0; i < availableDiamonds.Count; ++i)
      {
        var columnCount = Grid.size.x;
        var position = availableDiamonds[i].gridPosition;
        
        var positionIndex = position.x + position.y * columnCount;
        usedGemPositions[positionIndex] = true;
      }

      return usedGemPositions;
    }

    private void ClearCachedGroupedGemsByColorCache()
    {
      for (int i = 0; i < _affectedColors.Count; ++i)
      {
        _cachedGroupedGemsByColor[_affectedColors[i]].Clear();
      }
    }
    private int GetInitialSortingColumn()
    {
      return _mode == 0 ? 0 :
             _mode == 1 ? Grid.size.x - 1 : 
             _mode == 2 ? Grid.size.x - 1 : 0;
    }
    
    private int GetInitialSortingRow(int actualRowCount)
    {
      return _mode == 0 ? actualRowCount :
             _mode == 1 ? actualRowCount : 
             _mode == 2 ? Grid.size.y - 2 - actualRowCount : Grid.size.y - 2 - actualRowCount;
    }
    private bool isLastInRow(int y)
    {
      return _mode == 0 ? y == 0 :
             _mode == 1 ? y == 0 : 
             _mode == 2 ? y == Grid.size.y - 2 : y == Grid.size.y - 2;
    }
  }
}
