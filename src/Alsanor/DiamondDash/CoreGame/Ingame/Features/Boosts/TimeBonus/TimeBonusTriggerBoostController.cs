/*
 * Spawns the time bonus trigger effect under the board view. When the entity has a view, the
 * effect is moved to that entity's world position; otherwise it stays where it was created with
 * Vector3.zero. No reference to the created object is kept.
 */
using PuzzleCore;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.TimeBonus
{
  public class TimeBonusTriggerBoostController : Controller
  {
    [Inject] 
    private BoardView _boardView;

    private readonly AssetProxy<GameObject> _triggerEffectPrefab = 
      PrefabLoader.LoadLater<GameObject>("TimeBonusBoostTriggerEffect");

    public void Run(Entity entity)
    {
      var triggerEffect = PrefabLoader.CreateGameObject(
        _triggerEffectPrefab.asset, 
        _boardView.gameObject, 
        Vector3.zero, 
        new Quaternion());
      if (entity != null && entity.HasView())
      {
        triggerEffect.transform.position = entity.view.transform.position;
      }
    }
  }
}
