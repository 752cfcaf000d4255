/*
 * Debug panel holding inspector-assigned buttons for spawning diamonds and boosts, together with
 * injected grid, event, gem and boost systems. Diamonds are spawned by raising an event at a
 * random board position. Boosts are placed through the BoostHandler on a gem group that has no
 * spawned boost yet.
 */
using System.Collections.Generic;
using PuzzleCore;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.CheatingPanel {
    public class CheatingPanel : View {

        /// <summary>
        /// Button references are assigned in the Unity inspector: one per diamond or boost type,
        /// plus an open and a close button.
        /// </summary>
        [SerializeField]
        private Button _spawnLaserDiamondButton;
        [SerializeField]
        private Button _spawnLoveBurstDiamondButton;
        [SerializeField]
        private Button _spawnPlasmaDiamondButton;
        [SerializeField]
        private Button _spawnMagicDiamondButton;
        [SerializeField]
        private Button _spawnTripleFireDiamondButton;
        [SerializeField]
        private Button _spawnBinaryBlackHoleBoostButton;
        [SerializeField]
        private Button _spawnEmpoweredColorSplashBoostButton;
        [SerializeField]
        private Button _spawnSuperNovaBoostButton;
        [SerializeField]
        private Button _spawnFlowerCubeBoostButton;
        [SerializeField]
        private Button _spawnSuperCubeBoostButton;
        [SerializeField]
        private Button _spawnLuckyGemButton;
        [SerializeField]
        private Button _openCheatingPanelButton;
        [SerializeField]
        private Button _closeCheatingPanelButton;

        [SerializeField]
        private GameObject _cheatingPanel;

        /// <summary>
        /// These dependencies are set through the [Inject] attribute rather than assigned in this
        /// class.
        /// </summary>
        [Inject] private PuzzleCore.Grid _grid;
        [Inject] private Events _events;
        [Inject] private GemSystem _gemSystem;
        [Inject] private BoostSystem _boostSystem;
        [Inject] private BoostHandler _boostHandler;
        [Inject] private LuckyBoostSystem _luckyBoostSystem;

        private void Start () {
        }

        public void OpenCheatingPanel()
        {
        }

        public void CloseCheatingPanel()
        {
        }

        public void SpawnLaserDiamond()
        {
        }

        public void SpawnLoveBurstDiamond()
        {
        }

        public void SpawnPlasmaDiamond()
        {
        }

        public void SpawnMagicDiamond()
        {
        }

        public void SpawnTripleFireDiamond()
        {
        }

        public void SpawnSuperNovaBoost()
        {
        }

        public void SpawnFlowerCubeBoost()
        {
        }

        public void SpawnLuckyGem()
        {
        }

        private void SpawnDiamond(SpawnDiamondsSystem.DiamondTypes type)
        {
            // Picks a random entity position from the grid through BoardAccessor and raises
            // SpawnDiamond with the requested type; the panel does not place the diamond itself.
            _events.SpawnDiamond(type, BoardAccessor.GetRandomEntityPosition(_grid));
        }

        private void SpawnBinaryBlackHole()
        {
        }

        private void SpawnEmpoweredColorSplash ()
        {
        }

        private void SpawnSuperCubeBoost()
        {
        }

        private void SpawnBoost(Boost boost)
        {
            // Scans every gem group and keeps the last one in dictionary iteration order that has
            // no spawned boost, so which group wins depends on that order, not on the group's key.
            GemGroup group = null;
            foreach (KeyValuePair<string, GemGroup> groups in _gemSystem.GemGroups)
            {
                if (!_boostSystem.HasAnySpawnedBoost(groups.Value))
                {
                    group = groups.Value;
                }
            }
            // With no free group, or no groups at all, the boost is dropped without any message.
            if (group != null)
            {
                _boostHandler.SpawnBoost(boost, group);
            }
        }
    }
}
