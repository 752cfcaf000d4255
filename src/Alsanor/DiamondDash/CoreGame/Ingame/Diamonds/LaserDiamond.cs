/*
 * Runs a laser blast from a processed diamond. Execute freezes the game, hides the diamond behind
 * a center effect and fills one GemList per direction: up, down, left, right and the four
 * diagonals. It then starts one DissolveLaserEffect coroutine per list. Each beam grows gem by
 * gem, triggering a gem's boost or hitting the gem, and then pulls its origin out toward its tip.
 * Execute waits for the beams, hits the diamond, returns the pooled visuals, scores the total gem
 * count and unfreezes. The shared _hitActionBlocker flag cuts every beam and the wait short once a
 * triggered boost reports that it blocks beams.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PuzzleCore;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds.Laser;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds
{
    public class LaserDiamond : Diamond
    {
        [Inject] Grid _grid;
        [Inject] BoardView _board;
        [Inject] Events _events;
        [Inject] HitEntity _hitEntity;
        [Inject] LevelConfigModel _config;
        [Inject] ScoreSystem _scoreSystem;
        [Inject] BoostSystem _boostSystem;
        [Inject] BoostController _boostController;

        /// <summary>
        /// Prefab handles that the pools below turn into instances through CreateAssetFromPool.
        /// </summary>
        private readonly AssetProxy<SpriteAnim> _laserCollision = PrefabLoader.LoadLater<SpriteAnim>("LaserCollision");
        private readonly AssetProxy<LaserDiamondCenterEffectView> _laserDiamondCenterEffect = PrefabLoader.LoadLater<LaserDiamondCenterEffectView>("LaserDiamondCenterEffect");
        private readonly AssetProxy<LaserDiamondLaserBeamView> _laserBeam = PrefabLoader.LoadLater<LaserDiamondLaserBeamView>("LaserBeam");

        /// <summary>
        /// Delay after each step while a beam grows and again while it shrinks. A beam over 4 gems
        /// with views waits 4 + 4 times, about 8 × 0.05 = 0.4 s.
        /// </summary>
        private const float DurationLaserBeamDissolveEffect = 0.05f;
        /// <summary>
        /// Extra pause at the end of a beam, used only when the blocker flag is set.
        /// </summary>
        private const float WaitTimeTillDissolveLaserBeamEffect = 0.5f;

        /// <summary>
        /// Parented to the board's GameObject and created in OnPostInit. Execute returns all beams
        /// and collision sprites in bulk once every beam is done.
        /// </summary>
        private DynamicAssetPool _assetPoolLaserBeams;
        private DynamicAssetPool _assetPoolLaserCollision;
        private DynamicAssetPool _assetPoolCenterEffect;

        /// <summary>
        /// One list per direction, refilled from the diamond's grid position in each Execute. Each
        /// is passed where a List&lt;Entity&gt; is expected, and their Count values make up the
        /// score.
        /// </summary>
        private GemList _gemsUp;
        private GemList _gemsDown;
        private GemList _gemsLeft;
        private GemList _gemsRight;
        private GemList _gemsUpperLeft;
        private GemList _gemsUpperRight;
        private GemList _gemsLowerLeft;
        private GemList _gemsLowerRight;
        /// <summary>
        /// Handles of the eight beam coroutines of the current blast, in the order Execute waits on
        /// them.
        /// </summary>
        private List<Coroutine> _listEffectCoroutines;
        /// <summary>
        /// Shared by Execute and all eight beams. It is reset per blast and set once any triggered
        /// boost reports that it blocks. After that, each beam stops at its next check and Execute
        /// stops waiting.
        /// </summary>
        private bool _hitActionBlocker;

        public LaserDiamond() {}

        public override string Id
        {
            get { return "LaserDiamond"; }
        }

        public override SpawnDiamondsSystem.DiamondTypes DiamondType
        {
            get { return SpawnDiamondsSystem.DiamondTypes.LaserDiamond; }
        }

        protected override string EntityPrefab
        {
            get { return "LaserDiamond"; }
        }

        protected override string EntityDefinition
        {
            get { return "ladia"; }
        }

        protected override string EntityTypeId
        {
            get { return "LaserDiamond"; }
        }

        public override void OnLevelInitialized()
        {
            base.OnLevelInitialized();
        }

        public override void OnPostInit()
        {
            base.OnPostInit();
            // OnPostInit must run before any diamond is processed, because Execute and the beams
            // use these pools and lists.
            _assetPoolLaserBeams = new DynamicAssetPool(_board.gameObject, 8);
            _assetPoolLaserCollision = new DynamicAssetPool(_board.gameObject, 8);
            _assetPoolCenterEffect = new DynamicAssetPool(_board.gameObject, 4);
            _gemsUp = new GemList( _grid ,4);
            _gemsDown = new GemList(_grid, 4);
            _gemsLeft = new GemList(_grid, 4);
            _gemsRight = new GemList(_grid, 4);
            _gemsUpperLeft = new GemList(_grid, 4);
            _gemsUpperRight = new GemList(_grid, 4);
            _gemsLowerLeft = new GemList(_grid, 4);
            _gemsLowerRight = new GemList(_grid, 4);
            _listEffectCoroutines = new List<Coroutine>(8); // one effect per direction
        }

        protected override void ProcessDiamondInternal(Entity item)
        {
            // The beams and the center effect are positioned from view transforms, so a diamond
            // without a view does nothing.
            if (item == null || item.HasView() == false) return;
            // Clears a block left over from an earlier blast, so it cannot stop this one at once.
            _hitActionBlocker = false;
            // Started without waiting, so the caller returns before the blast ends.
            Execute(item).RunCoroutine();
        }

        private IEnumerator Execute(Entity item)
        {
            // Stays frozen for the whole sequence and is released only at the end of Execute.
            _events.FreezeGame(true);
            AudioManager.PlayOneShot( AudioManager.AvailableSounds.LaserDiamondDissolved );
            LaserDiamondCenterEffectView centerView = AddCenterEffect(item, 0.4f);
            // All eight lists are filled from the same origin before any beam starts, so no beam's
            // hits affect what another direction collected.
            _gemsUp.AddVerticalUp(item.gridPosition);
            _gemsDown.AddVerticalDown(item.gridPosition);
            _gemsLeft.AddHorizontalLeft(item.gridPosition);
            _gemsRight.AddHorizontalRight(item.gridPosition);
            _gemsUpperLeft.AddDiagonalUpperLeft(item.gridPosition); 
            _gemsUpperRight.AddDiagonalUpperRight(item.gridPosition);
            _gemsLowerLeft.AddDiagonalLowerLeft(item.gridPosition);
            _gemsLowerRight.AddDiagonalLowerRight(item.gridPosition);
            
            // Drops the handles from the previous blast.
            _listEffectCoroutines.Clear();
            // Every coroutine starts right away, so the eight beams animate at the same time. The
            // list only keeps the handles to wait on.
            _listEffectCoroutines.Add(DissolveLaserEffect(item, _gemsUp).StartCoroutine());
            _listEffectCoroutines.Add(DissolveLaserEffect(item, _gemsDown).StartCoroutine());
            _listEffectCoroutines.Add(DissolveLaserEffect(item, _gemsLeft).StartCoroutine());
            _listEffectCoroutines.Add(DissolveLaserEffect(item, _gemsRight).StartCoroutine());
            _listEffectCoroutines.Add(DissolveLaserEffect(item, _gemsUpperLeft).StartCoroutine());
            _listEffectCoroutines.Add(DissolveLaserEffect(item, _gemsUpperRight).StartCoroutine());
            _listEffectCoroutines.Add(DissolveLaserEffect(item, _gemsLowerLeft).StartCoroutine());
            _listEffectCoroutines.Add(DissolveLaserEffect(item, _gemsLowerRight).StartCoroutine());

            // The beams run at the same time, so waiting on the handles in turn ends after the
            // slowest one. Once the flag is set, the remaining handles are not waited on.
            for (int i = 0; i < _listEffectCoroutines.Count; i++)
            {
                if (_hitActionBlocker) break;
                yield return _listEffectCoroutines[i];
            }

            // hit level core logic
            _hitEntity.Hit(item, 1);
            // The diamond itself is hit only after the beams. ReleaseAll then returns every beam
            // and collision instance at once.
            _assetPoolLaserBeams.ReleaseAll();
            _assetPoolLaserCollision.ReleaseAll();
            _assetPoolCenterEffect.Release(centerView);
            // Counts everything collected, including gems skipped for having no view, gems whose
            // boost fired instead of a hit, and gems never reached because of a block. For
            // example, 3 gems up and 2 right with the rest empty gives 5.
            int dissolvedGems = _gemsUp.Count + _gemsDown.Count + _gemsLeft.Count + _gemsRight.Count +
                                _gemsUpperLeft.Count + _gemsUpperRight.Count + _gemsLowerLeft.Count + _gemsLowerRight.Count;
            _events.DiamondDissolvedGems(SpawnDiamondsSystem.DiamondTypes.LaserDiamond, dissolvedGems);
            _scoreSystem.UpdateScore(dissolvedGems, Calculator);
            _events.FreezeGame(false);
        }

        /// <summary>
        /// Hides the diamond's view, shows a pooled center effect at the same spot for the given
        /// duration and returns it so Execute can release it.
        /// </summary>
        private LaserDiamondCenterEffectView AddCenterEffect(Entity centralGem, float duration)
        {
            centralGem.view.Hide();
            LaserDiamondCenterEffectView laserCentre = _assetPoolCenterEffect.CreateAssetFromPool(_laserDiamondCenterEffect);
            laserCentre.transform.position = centralGem.view.transform.position;
            laserCentre.Play(duration);
            return laserCentre;
        }

        /// <summary>
        /// Places a pooled collision sprite at the given position and returns it to the caller.
        /// </summary>
        private SpriteAnim CreateLaserBorderCollision(Vector3 position)
        {
            SpriteAnim laserBorderCollision = _assetPoolLaserCollision.CreateAssetFromPool(_laserCollision);
            laserBorderCollision.transform.position = position;
            return laserBorderCollision;
        }


        /// <summary>
        /// Does nothing when the list is empty, or when the first gem or the center has no view.
        /// The beam's tip steps to each gem plus half the center-to-first-gem vector. With the
        /// center at (0,0) and the first gem at (1,0), the offset is (0.5,0), so the tip stops
        /// halfway past each gem.
        /// </summary>
        private IEnumerator DissolveLaserEffect(Entity centerGem, List<Entity> gems)
        {
            if (gems != null && gems.Count > 0 && gems[0] != null && gems[0].HasView() && centerGem != null &&
                centerGem.HasView())
            {
                LaserDiamondLaserBeamView laserBeamView = _assetPoolLaserBeams.CreateAssetFromPool(_laserBeam);
                Vector3 startPos = centerGem.view.transform.position;
                Vector3 gemInbetweenDistanceHalfed = (gems[0].view.transform.position - startPos) * .5f;
                List<Vector3> steppingPositions = new List<Vector3>();
                for (int i = 0; i < gems.Count; i++)
                {
                    // Gems without a view get no stepping position, so this list can be shorter
                    // than gems.
                    if (gems[i] == null || !gems[i].HasView()) continue;
                    steppingPositions.Add(gems[i].view.transform.position + gemInbetweenDistanceHalfed);
                }

                // Both ends start at the center, so the line begins with zero length.
                laserBeamView.LineObjectConnector.Origin.gameObject.transform.position = startPos;
                laserBeamView.LineObjectConnector.TargetObject.gameObject.transform.position = startPos;
                int steps = 0;
                for (int i = 0; i < gems.Count; i++)
                {
                    if (gems[i] == null || !gems[i].HasView()) continue; // skip gem dissolve if no view is available
                    // Both loops skip the same gems, so steps is the index of the current gem's
                    // stepping position. The guard keeps the index in range.
                    if (steps < steppingPositions.Count)
                        //only animate one full step further then the gem (not the whole linegroup). Needed because last gem has two vectors
                    {
                        laserBeamView.LineObjectConnector.TargetObject.gameObject.transform.position =
                            steppingPositions[steps];   //extend render line with target
                        steps++;
                    }

                    // A gem that triggers a boost is not hit normally. A blocking boost sets the
                    // shared blocker flag, so one beam's boost stops all the other beams too.
                    bool blocksBeams;
                    if (_boostController.TriggerBoostOfGem(gems[i], out blocksBeams) == false)
                    {
                        _hitEntity.Hit(gems[i], 1);
                    }
                    if (blocksBeams) _hitActionBlocker = true;
                    
                    // On a block, this beam gives its view back and stops extending.
                    if (_hitActionBlocker)
                    {
                        _assetPoolLaserBeams.Release(laserBeamView);
                        break;
                    }
                    yield return new WaitForSeconds(DurationLaserBeamDissolveEffect);
                   
                }
     
                //create collision border at the end of each line
                SpriteAnim laserCollision = CreateLaserBorderCollision(steppingPositions.Last());
                // Moves the beam's origin through the same positions, so the beam shrinks from the
                // center toward its tip, where the collision sprite sits.
                for (int i = 0; i < steppingPositions.Count; i++)
                {
                    laserBeamView.LineObjectConnector.Origin.gameObject.transform.position =
                        steppingPositions[i]; //make laser stretch with each linerenderer target update 
                    if (_hitActionBlocker)
                    {
                        _assetPoolLaserBeams.Release(laserBeamView);
                        _assetPoolLaserCollision.Release(laserCollision);
                        break;
                    }
                    yield return new WaitForSeconds(DurationLaserBeamDissolveEffect);
                }

                // A blocked beam holds for WaitTimeTillDissolveLaserBeamEffect before its
                // coroutine ends.
                if (_hitActionBlocker)
                {
                    yield return new WaitForSeconds(WaitTimeTillDissolveLaserBeamEffect);
                }
             
            }
        }
    }
}
