/*
 * Clears gems in a heart shape around a processed diamond in three timed stages. DissolveEffect
 * freezes the game, plays a pooled particle effect at the diamond, removes the diamond and runs
 * DissolvePattern once per stage. Each stage looks at the diamond's grid position plus each offset
 * and takes any "Gem" there. It triggers the gem's boost or collects the gem, then scores, reports
 * and removes the collected gems and pauses. A boost that reports blocking sets _hitActionBlocker,
 * which ends the current stage and makes the later stages do nothing. The diamond is then reported
 * as dissolved and the game unfreezes.
 */
using System.Collections;
using System.Collections.Generic;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds.LoveBurst;
using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds.Plasma;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds
{
    public class LoveBurstDiamond : Diamond
    {
        [Inject] Pool _pool;
        [Inject] Grid _grid;
        [Inject] BoardView _board;
        [Inject] Events _events;
        [Inject] PlasmaBallEffectController _plasmaBallDissolveController;
        [Inject] GemGroupController _gemGroupController;
        [Inject] ScoreSystem _scoreSystem;
        [Inject] BoostSystem _boostSystem;
        [Inject] BoostController _boostController;
        [Inject] LevelConfigModel _config; 

        /// <summary>
        /// Reused by every stage and cleared at the start of each DissolvePattern.
        /// </summary>
        private List<Entity> _dissolvedGemsList;
        private DynamicAssetPool _assetPoolParticleSystem;
        /// <summary>
        /// Reset at the start of each DissolveEffect and written by each boost trigger.
        /// </summary>
        bool _hitActionBlocker;

        private readonly AssetProxy<LoveBurstDiamondParticleSystemView> _particleSystemPrefab = PrefabLoader.LoadLater<LoveBurstDiamondParticleSystemView>("LoveBurstDiamondParticleSystem");

        /// <summary>
        /// Pause after each stage that was not blocked. Three full stages add about 0.3 s.
        /// </summary>
        private const float TimeDissolvedStageRemain = 0.1f;
        
        /// <summary>
        /// Offsets added to the diamond's grid position. Stage 1 has 11 cells, including (0,0), the
        /// diamond's own cell. Each stage is symmetric in x.
        /// </summary>
        private readonly IntVector2[] _heartOffsetListStage1 = 
        {
            new IntVector2(-1,  2),    new IntVector2( 1, 2), 
            new IntVector2(-2,  1), new IntVector2(-1, 1), new IntVector2( 0,  1), new IntVector2(1,  1),new IntVector2(2,  1),
            new IntVector2(-1,   0),    new IntVector2( 0, 0), new IntVector2( 1,  0),
                                                            new IntVector2( 0, -1)
        };
            
        /// <summary>
        /// Stage 2 has 16 cells, none of which repeat any stage 1 offset.
        /// </summary>
        private readonly IntVector2[] _heartOffsetListStage2 = 
        {
                            new IntVector2(-2,  3),    new IntVector2(-1, 3),       new IntVector2( 1, 3),    new IntVector2( 2, 3),
            new IntVector2(-3,  2), new IntVector2(-2,  2),                         new IntVector2( 0, 2),new IntVector2( 2,  2), new IntVector2( 3,  2),
            
            new IntVector2(-3,  1),                                                                                new IntVector2( 3, 1),
            
            new IntVector2(-2,  0),                                                                                new IntVector2( 2, 0), 
                            new IntVector2(-1, -1),                                             new IntVector2( 1, -1), 
                                                            new IntVector2( 0, -2)
        };

        /// <summary>
        /// Stage 3 has 7 cells on rows y = 3 and y = 4, none of which repeat an earlier stage.
        /// </summary>
        private readonly IntVector2[] _heartOffsetListStage3 = 
        {
                                new IntVector2(-2,  4),    new IntVector2(-1, 4),               new IntVector2( 1, 4),    new IntVector2( 2, 4),
            new IntVector2(-3,  3),                                        new IntVector2( 0,  3),                                          new IntVector2(3,  3)
        };

        /// <summary>
        /// A one-element array, created in OnLevelInitialized, that is reused to hand the diamond
        /// to RemoveGemsFromBoard.
        /// </summary>
        private Entity[] _dissolveDiamondList;

        public LoveBurstDiamond() {}

        public override string Id
        {
            get { return "LoveBurstDiamond"; }
        }

        public override SpawnDiamondsSystem.DiamondTypes DiamondType
        {
            get { return SpawnDiamondsSystem.DiamondTypes.LoveBurstDiamond; }
        }

        protected override string EntityPrefab
        {
            get { return "LoveBurstDiamond"; }
        }

        protected override string EntityDefinition
        {
            get { return "diaLb"; }
        }
                
        protected override string EntityTypeId
        {
            get { return "LoveBurstDiamond"; }
        }

        public override void OnLevelInitialized()
        {
            base.OnLevelInitialized();
            _dissolveDiamondList = new Entity[1];
        }

        public override void OnPostInit()
        {
            base.OnPostInit();
            _dissolvedGemsList = new List<Entity>();
            _assetPoolParticleSystem = new DynamicAssetPool(_board.gameObject, 1);
        }

        protected override void ProcessDiamondInternal(Entity item)
        {
            if (item == null || !item.HasView()) return;
            DissolveEffect(item).RunCoroutine();
        }

        private IEnumerator DissolveEffect(Entity diamond)
        {
            _events.FreezeGame(true);
            _hitActionBlocker = false;
            LoveBurstDiamondParticleSystemView particleSystemView = _assetPoolParticleSystem.CreateAssetFromPool(_particleSystemPrefab);
            particleSystemView.transform.position = diamond.view.transform.position;
           
            AudioManager.PlayOneShot( AudioManager.AvailableSounds.LoveDiamondDissolved );
            particleSystemView.Execute();
            // The diamond is removed before stage 1 looks at any cell.
            DissolveDiamond(diamond);
            // The stages run one after another. Each ends only after its removal and pause.
            yield return DissolvePattern(diamond.gridPosition, _heartOffsetListStage1);
            yield return DissolvePattern(diamond.gridPosition, _heartOffsetListStage2);
            yield return DissolvePattern(diamond.gridPosition, _heartOffsetListStage3);
            _events.DiamondDissolved(DiamondType, diamond);
            _events.FreezeGame(false);
        }

        private void DissolveDiamond(Entity diamond)
        {
            _dissolveDiamondList[0] = diamond;
            _gemGroupController.RemoveGemsFromBoard(_dissolveDiamondList, GemDestroyEffectType.LoveBurstDiamondExplosion );
        }

        private IEnumerator DissolvePattern(IntVector2 origin, IntVector2[] pattern)
        {
            // Cleared even when blocked, so a stage that is skipped reports nothing and scores
            // nothing.
            _dissolvedGemsList.Clear();
            if (!_hitActionBlocker)
            {
                for (int i = 0; i < pattern.Length; i++)
                {
                    IntVector2 pos = origin + pattern[i];
                    // Offsets that fall off the board are skipped. A diamond at x = 0 loses every
                    // negative-x offset.
                    if (_grid.IsValidPosition(pos))
                    {
                        Entity gem = _grid.items[pos.x, pos.y];
                        // Only entities whose type is "Gem" are taken.
                        if (gem != null && gem.type == "Gem")
                        {
                            // The out argument overwrites the flag on every call. The loop breaks
                            // as soon as it turns true, so a later gem can never clear it back to
                            // false.
                            if (_boostController.TriggerBoostOfGem(gem, out _hitActionBlocker) == false)
                            {
                                _dissolvedGemsList.Add(gem);
                            }
                        }
                    }
                    if (_hitActionBlocker)
                    {
                        break;
                    }
                }

                // Scoring and the event still fire for the gems collected before a block, and also
                // when the count is 0.
                _scoreSystem.UpdateScore(_dissolvedGemsList.Count, Calculator);
                _events.DiamondDissolvedGems(SpawnDiamondsSystem.DiamondTypes.LoveBurstDiamond,
                    _dissolvedGemsList.Count);
                // Passes an array copy of the list, which the next stage clears and refills.
                _gemGroupController.RemoveGemsFromBoard(_dissolvedGemsList.ToArray(), GemDestroyEffectType.LoveBurstDiamondExplosion);
                // A blocked stage skips its pause, and the later stages then skip their whole
                // body.
                if (!_hitActionBlocker)
                {
                    yield return new WaitForSeconds(TimeDissolvedStageRemain);
                }
            }
            
        }
    }
}
