/*
 * One row of the boost selection menu, built from five state child objects that each carry a
 * BoostEntryState. Awake links every state back to this entry. Configure stores the boost data,
 * configures all states and starts a loop that reconfigures them whenever the boost amount
 * changes. Setting State shows exactly one child and tints the background for the inactive states.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Boosts;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using System.Collections;
using Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold;
using Alsanor.DiamondDash.Foundation.Commands;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection
{
    public class BoostEntry : MonoBehaviour
    {
        [SerializeField]
        private Image _backgroundImg;

        [Header ( "States" )]
        [SerializeField]
        private GameObject _activeState;

        [SerializeField]
        private GameObject _lockState;

        [SerializeField]
        private GameObject _notSelectableState;

        [SerializeField]
        private GameObject _deselectState;

        [SerializeField]
        private GameObject _unselectedState;

        [Inject]
        private Injector _injector;

        /// <summary>
        /// Amount seen at the last poll, compared against the live amount to detect changes.
        /// </summary>
        private int _lastAmount;

        private ViewState _state = ViewState.None;

        public enum ViewState
        {
            /// <summary>
            /// None is the starting value; assigning it hides all five state objects.
            /// </summary>
            None = -1,
            Active,
            Locked,
            Unselected,
            Deselect,
            NotSelectable
        }

        public BoostConfiguration BoostConfiguration { get; private set; }

        public BoostType BoostType { get; private set; }

        public ViewState State
        {
            get { return _state; }
            // The setter reapplies the visuals even when the value has not changed.
            set
            {
                _state = value;
                OnViewStateChanged ( _state );
            }
        }

        public IResource Boost { get; private set; }

        public void Configure(
            IResource playerBoostModel,
            BoostConfiguration boostConfiguration,
            BoostType boostType)
        {
            BoostConfiguration = boostConfiguration;
            BoostType = boostType;
            Boost = playerBoostModel;

            ConfigureStates ();

            // Each call starts another polling loop alongside any earlier one.
            StartCoroutine(MainLoop());
        }

        public void ChangeBoostEntryButtonsState(bool state)
        {
            // Forwards the button state to all five state objects, whether visible or not.
            _activeState.GetComponent<BoostEntryState>().ChangeButtonsState(state);
            _lockState.GetComponent<BoostEntryState>().ChangeButtonsState(state);
            _unselectedState.GetComponent<BoostEntryState>().ChangeButtonsState(state);
            _deselectState.GetComponent<BoostEntryState>().ChangeButtonsState(state);
            _notSelectableState.GetComponent<BoostEntryState>().ChangeButtonsState(state);
        }

        /// <summary>
        /// Polls every 0.25 s instead of subscribing to changes. It runs until Unity stops this
        /// object's coroutines, for example when the object is disabled or destroyed.
        /// </summary>
        private IEnumerator MainLoop()
        {
            var wait = new WaitForSeconds(0.25f);

            _lastAmount = Boost.Amount;

            while (true)
            {
                if (Boost.Amount != _lastAmount)
                {
                    OnBoostAmountChanged();
                    _lastAmount = Boost.Amount;
                }

                yield return wait;
            }
        }

        private void Awake()
        {
            // Links each state object back to this entry when the component wakes.
            _activeState.GetComponent<BoostEntryState> ().BoostEntry = this;
            _lockState.GetComponent<BoostEntryState> ().BoostEntry = this;
            _unselectedState.GetComponent<BoostEntryState> ().BoostEntry = this;
            _deselectState.GetComponent<BoostEntryState> ().BoostEntry = this;
            _notSelectableState.GetComponent<BoostEntryState> ().BoostEntry = this;
        }

        private void ConfigureStates ()
        {
            // Only the default state is injected, which fills its injected EffectManager; the
            // injection repeats on every reconfigure.
            _injector.Inject( _activeState.GetComponent<BoostEntryDefaultState> () );
            _activeState.GetComponent<BoostEntryState> ().Configure ();
            _lockState.GetComponent<BoostEntryState> ().Configure ();
            _unselectedState.GetComponent<BoostEntryState>().Configure();
            _deselectState.GetComponent<BoostEntryState> ().Configure ();
            _notSelectableState.GetComponent<BoostEntryState>().Configure();
        }

        /// <summary>
        /// Exactly one state object stays active for any value other than None. NotSelectable and
        /// Unselected also dim the background with the configured deactivated color, and every
        /// other state uses white.
        /// </summary>
        private void OnViewStateChanged ( ViewState to )
        {
            _activeState.SetActive ( to == ViewState.Active );
            _lockState.SetActive ( to == ViewState.Locked );
            _unselectedState.SetActive ( to == ViewState.Unselected );
            _deselectState.SetActive ( to == ViewState.Deselect );
            _notSelectableState.SetActive ( to == ViewState.NotSelectable );

            _backgroundImg.color = to == ViewState.NotSelectable || to == ViewState.Unselected ? Foundation.DdConfiguration.Menu.Colors.Deactivated : Color.white;
        }

        /// <summary>
        ///     Sets the relevant parts visible / invisible depending on the update boost amount
        /// </summary>
        private void OnBoostAmountChanged()
        {
            // Rebuilds all five states, not only the visible one.
            ConfigureStates();
        }
    }
}
