/*
 * Adds a supernova blast to the black hole boost. The boost hands its item to a dissolve
 * controller, which first starts a pooled trigger effect at the item that runs on its own. The
 * controller then runs the inherited black hole dissolve. Finally it removes every gem within
 * Manhattan distance 3 of the item and scores the base controller's AffectedGemsList count plus a
 * configured bonus. Flow is paused around that extra removal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.BlackHole;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.SuperNovaBlackHole
{
  public class SuperNovaBlackHoleBoost : Boost
  {
    [Inject]
    private SuperNovaBlackHoleBoostDissolveController _dissolveController;

    public override bool IsActionBlocker => false;
        
    public override BoostType Type => BoostType.BlackHoleSuperNova();

    public override string PrefabKey => "SuperNovaBlackHoleBoostIcon";

    protected override void DissolveBoost(Entity item, GemGroup group, out HashSet<Entity> additionalGems)
    {
      additionalGems = new HashSet<Entity>();
      // The coroutine runs detached, so DissolveBoost returns at once with no extra gems.
      CoroutineExtensions.RunCoroutine(_dissolveController.Execute(item, group, Calculator));
    }
  }
  
  public class SuperNovaBlackHoleBoostDissolveController : BlackHoleBoostDissolveController
  {
    /// <summary>
    /// Reused across calls and cleared before each fill, so gems from one Execute never carry into
    /// the next.
    /// </summary>
    private HashSet<Entity> _extendedGroup;
    
    private readonly DynamicAssetPool _poolSuperNovaBlackHoleView;
    private readonly AssetProxy<SuperNovaBlackHoleBoostTriggerEffectView> _superNovatriggerEffectViewPrefab =
      PrefabLoader.LoadLater<SuperNovaBlackHoleBoostTriggerEffectView>("SuperNovaEffect");

    /// <summary>
    /// 25 offsets, all (dx, dy) with |dx| + |dy| ≤ 3, centre included. For an item at (5,5) they
    /// reach from (5,2) to (5,8) and from (2,5) to (8,5).
    /// </summary>
    private static readonly IntVector2[] _superNovaOffset =
    {
      new IntVector2(0, -3),
      new IntVector2(-1, -2), new IntVector2(0, -2), new IntVector2(1, -2),
      new IntVector2(-2, -1), new IntVector2(-1, -1), new IntVector2(0, -1), new IntVector2(1, -1), new IntVector2(2, -1),
      new IntVector2(-3, 0), new IntVector2(-2, 0), new IntVector2(-1, 0), new IntVector2(0, 0), new IntVector2(1, 0), new IntVector2(2, 0), new IntVector2(3, 0),
      new IntVector2(-2, 1), new IntVector2(-1, 1), new IntVector2(0, 1), new IntVector2(1, 1), new IntVector2(2, 1),
      new IntVector2(-1, 2), new IntVector2(0, 2), new IntVector2(1, 2),
      new IntVector2(0, 3)
    };

    public SuperNovaBlackHoleBoostDissolveController()
    {
      _extendedGroup = new HashSet<Entity>();
      _poolSuperNovaBlackHoleView = new DynamicAssetPool(BoardView.gameObject, 1);
    }

    public override IEnumerator Execute(Entity item, GemGroup group, IScoreCalculator calculator)
    {
      // Without a view there is no position for the effect, so neither the effect nor any removal
      // runs.
      if (item == null || !item.HasView())
      {
        yield break;
      }

      var superNovaOverlay = _poolSuperNovaBlackHoleView.CreateAssetFromPool(_superNovatriggerEffectViewPrefab);
      superNovaOverlay.transform.position = item.view.transform.position;
      // Not yielded: the overlay plays alongside the black hole dissolve and returns itself to the
      // pool when it finishes.
      CoroutineExtensions.RunCoroutine(superNovaOverlay.Play()).Then(() =>
      {
        _poolSuperNovaBlackHoleView.Release(superNovaOverlay);
      });
      
      yield return base.Execute(item, group, calculator);
      
      DiamondDashFlow.SetPauseMode(true);
      _extendedGroup.Clear();
      BoardAccessor.GetNeighbourGemsOfGem(Grid, item, _superNovaOffset, ref _extendedGroup);
      GemGroupController.RemoveGemsFromBoard(_extendedGroup.ToArray(), GemDestroyEffectType.SuperNovaExplosion);
      // Score counts the base controller's AffectedGemsList, and then the configured supernova
      // bonus is added once.
      ScoreSystem.UpdateScore(AffectedGemsList.Count, calculator);
      ScoreSystem.UpdateScore(DdConfiguration.InGame.SuperNovaBlackHoleScoreBonus);

      DiamondDashFlow.SetPauseMode(false);
    }
  }
}
