/*
 * Removes the clicked group when this boost dissolves, after showing a trigger effect at the item
 * unless the game has ended. While magic fire mode is active, the group's neighbours are blown up
 * with it, returned as additional gems and included in the score. Otherwise only the group is
 * removed and scored.
 */
using System.Collections.Generic;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.MagicFire;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts.TimeBonus
{
  public class TimeBonusBoost : Boost
  {
    [Inject]
    private TimeBonusTriggerBoostController _triggerEffectController;
    
    [Inject]
    private MagicFiremodeSystem _firemodeSystem;

    private bool _disableBoostEffects;

    public override BoostType  Type => BoostType.TimeBonus();

    public override bool IsActionBlocker => false;

    public override string PrefabKey => "TimeBonusBoostIcon";

    protected override float AdditionTimeOnActivation => DdConfiguration.InGame.TimeBoostBonus;

    /// <summary>
    /// One-way switch; nothing in this class sets it back to false.
    /// </summary>
    public void OnGameHasFinished()
    {
      _disableBoostEffects = true;
    }

    protected override void DissolveBoost(Entity item, GemGroup group, out HashSet<Entity> additionalGems)
    {
      if (!_disableBoostEffects)
      {
        _triggerEffectController.Run(item);
      }
      
      if (_firemodeSystem.IsActive)
      {
        var neighbourGems = BoardAccessor.GetNeighbourGemsOfGemGroup(Grid, group);
        // Score uses the length of this combined array, so the neighbours count toward it as well
        // as the group.
        var neighbourGroup = GemGroupController.CreateEntityArrayByCombineWithHashList(group, neighbourGems);
        additionalGems = neighbourGems;
        GemGroupController.RemoveGemsFromBoard(neighbourGroup, GemDestroyEffectType.FireModeExplosion);
        Scoring.UpdateScore(neighbourGroup.Length, Calculator);
      }
      else
      {
        // The click sound plays only when fire mode is neither active nor available.
        if (!_firemodeSystem.IsAvailable)
        {
          AudioManager.PlayOneShot(AudioManager.AvailableSounds.GemClick);
        }
        
        additionalGems = new HashSet<Entity>();
        GemGroupController.RemoveGemGroupFromBoard(group);
        Scoring.UpdateScore(group.Items.Length, Calculator);
      }
    }
  }
}
