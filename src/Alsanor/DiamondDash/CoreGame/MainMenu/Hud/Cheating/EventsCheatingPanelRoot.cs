/*
 * A modal panel root holding a toggle-button prefab, a grid layout and the injected player and
 * events model. Start and UpdateEvents have empty bodies, so it adds no behaviour beyond
 * ModalSceneRoot.
 */
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.RegularEvents;

using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud.Cheating {
    public class EventsCheatingPanelRoot : ModalSceneRoot {
        /// <summary>
        /// Warning 0649 (field never assigned) is suppressed because Unity fills these serialized
        /// fields from the scene.
        /// </summary>
        [SerializeField]
#pragma warning disable 0649
        private ToggleButton _toggleButtonPrefab;
        [SerializeField]
        private GridLayoutGroup _layoutGroup;
#pragma warning restore 0649

        [Inject]
        private IMainPlayer _mainPlayer;
        [Inject]
        private IRegularEventsModel _regularEvents;

        private List<ToggleButton> _eventButtons;

        public void Start() {
        }

        private void UpdateEvents(bool active) {
        }
    }
}
