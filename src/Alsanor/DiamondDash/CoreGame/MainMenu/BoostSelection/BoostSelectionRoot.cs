/*
 * Runs the modal boost selection screen shown before a game, with five entries, one per base boost
 * type, of which up to three go into the game. Configure normalizes the player's saved selection
 * (MainPlayer.LastSelectedBoostIndices, which holds positions in _boostBaseTypes), then injects
 * and configures each entry and sets State to Default. Through OnViewStateChanged, that gives
 * every entry its view. Entry views report clicks through OnSelectionChanged, which edits the
 * saved list and switches to DeselectBoost while more than three are selected. Play checks lives,
 * maps the saved indices to boost types and builds the game configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Alsanor.DiamondDash.Boosts;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.CoreGame.Ingame;
using Alsanor.DiamondDash.CoreGame.MainMenu.AdOffer;
using Alsanor.DiamondDash.CoreGame.MainMenu.GetLives;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.CoreGame.Services;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection
{
    public class BoostSelectionRoot : ModalSceneRoot
    {
        public TournamentMode TournamentMode;

        [Inject]
        public IMainPlayer MainPlayer;

        [Inject]
        public CommandFactory CommandFactory;

        [Inject]
        public GameFeatures GameFeatures;

        [Inject]
        private IRegularEventsModel _regularEventsModel;

        [Inject]
        private IBoostConfigurations _boostConfigurations;
        
        [Inject]
        private TeamBattleModel _tbModel;

        [Inject]
        private EffectManager _effectManager;

        [Inject]
        private Injector _injector;

        [SerializeField]
        private Button _playButton;

        [SerializeField]
        private TextMeshProUGUI _playButtonText;

        [SerializeField]
        private TextMeshProUGUI _headerTxt;

        /// <summary>
        /// Must line up index by index with _boostBaseTypes, so entry i shows base type i; Start
        /// throws if the counts differ.
        /// </summary>
        [SerializeField]
        private List<BoostEntry> _boosterEntries = new List<BoostEntry>();

        /// <summary>
        /// Saved selection indices are positions in this list, so reordering it changes which
        /// boosts a stored selection refers to.
        /// </summary>
        private readonly List<BoostType.BaseType> _boostBaseTypes = new List<BoostType.BaseType>
        {
            BoostType.BaseType.MysticBomb,
            BoostType.BaseType.TimeBonus,
            BoostType.BaseType.ColorSplash,
            BoostType.BaseType.BlackHole,
            BoostType.BaseType.SuperCube
        };

        /// <summary>
        /// Filled by Configure in entry order, so GetSelectedBoosts can map a saved index to the
        /// built boost type, which may carry an empowered variant.
        /// </summary>
        private readonly List<BoostType> _boosterInfoList = new List<BoostType>(5);
        
        private bool _finished;
        
        private bool _isQualificationRound;

        public enum ViewState
        {
            None = -1,
            Default,
            DeselectBoost
        }

        /// <summary>
        /// Starts at None so that the first Default set by Configure always counts as a change and
        /// draws the entries.
        /// </summary>
        private ViewState state = ViewState.None;

        public ViewState State
        {
            get { return state; }

            // OnViewStateChanged runs only when the value differs; assigning the current state
            // again redraws nothing.
            set
            {
                if (state != value)
                {
                    state = value;
                    OnViewStateChanged();
                }
            }
        }

        private void Start()
        {
            if (_boosterEntries.Count != _boostBaseTypes.Count)
            {
                throw new ArgumentException("The booster list count is not equal to the booster type list count.");
            }
        }

        private bool CanBoostBeSelected(BoostConfiguration boostConfiguration, IResource boostModel)
        {
            bool isBoostUnlocked = MainPlayer.Level >= boostConfiguration.GetRequiredLevel(GameFeatures);
            // Example: with a required level of 12 and a player level of 10, this gives false even
            // with 5 owned. At level 12 it also needs an amount above 0 or an unlimited boost.
            return isBoostUnlocked && (boostModel.Amount > 0 || boostModel.IsUnlimited());
        }

        /// <summary>
        /// Edits the list in place, which is the player's own list. It drops indices whose boost
        /// can't be selected, clears everything if more than three remain, then fills up to three
        /// from the last entry backwards. Example: saved [1, 4] with index 1 empty becomes [4],
        /// then gains 3 and 2 to give [4, 3, 2]. An empty saved list also gets three picks this
        /// way.
        /// </summary>
        private void EnsureSelectedBoostsConsistency(List<int> savedBoostIndices)
        {
            savedBoostIndices.Sort();

            for (int index = 0; index < _boosterEntries.Count; index++)
            {
                var boostBaseType = _boostBaseTypes[index];
                var boostConfiguration = _boostConfigurations[boostBaseType];
                var boost = MainPlayer.GetBoost(boostConfiguration.BaseType);

                bool boostCanBeSelected = CanBoostBeSelected(boostConfiguration, boost);
                bool boostIsSelected = savedBoostIndices.Contains(index);
                if (!boostCanBeSelected && boostIsSelected)
                {
                    savedBoostIndices.Remove(index);
                }
            }

            // This body runs at most once, since Clear leaves the count at 0; the refill below
            // then picks afresh.
            while (savedBoostIndices.Count > 3)
            {
                savedBoostIndices.Clear();
            }

            for (int index = _boosterEntries.Count - 1; index >= 0 && savedBoostIndices.Count < 3; index--)
            {
                var boostBaseType = _boostBaseTypes[index];
                var boostConfiguration = _boostConfigurations[boostBaseType];
                var boost = MainPlayer.GetBoost(boostConfiguration.BaseType);

                bool boostCanBeSelected = CanBoostBeSelected(boostConfiguration, boost);
                bool boostIsSelected = savedBoostIndices.Contains(index);

                if (boostCanBeSelected && !boostIsSelected)
                {
                    savedBoostIndices.Add(index);
                }
            }
        }

        public void Configure(TournamentMode tournamentMode, bool isQualificationRound)
        {
            // Cleared first so that a repeated Configure keeps this list index-aligned with the
            // entries.
            _boosterInfoList.Clear();
            _isQualificationRound = isQualificationRound;
            TournamentMode = tournamentMode;

            EnsureSelectedBoostsConsistency(MainPlayer.LastSelectedBoostIndices);

            for (int index = 0; index < _boosterEntries.Count; index++)
            {
                var boostBaseType = _boostBaseTypes[index];
                // The regular events model is passed in here, so this is where it is decided
                // whether the entry's type carries an empowered variant.
                var boostType = BoostType.BuildBoostType(boostBaseType, _regularEventsModel);
                var boostConfiguration = _boostConfigurations[boostBaseType];
                var boost = MainPlayer.GetBoost(boostBaseType);
                // Injection comes before Configure so that the entry's dependencies are present
                // when it configures itself.
                _injector.Inject(_boosterEntries[index]);
                _boosterEntries[index].Configure(boost, boostConfiguration, boostType);
                _boosterInfoList.Add(boostType);
            }

            // Must come after the loop, because OnViewStateChanged reads each entry's Boost and
            // BoostConfiguration, which are set just above.
            State = ViewState.Default;

            _playButtonText.text = L.Format(LocaKeys.button_play);
            _playButton.onClick.AddListener(OnPlayPressed);
        }

        public void OnSelectionChanged(BoostType.BaseType type, SelectionChangeType changeType)
        {
            int selectedIndex = _boostBaseTypes.IndexOf(type);
            if (changeType == SelectionChangeType.Select)
            {
                // The Contains guard keeps the list free of duplicates.
                if (!MainPlayer.LastSelectedBoostIndices.Contains(selectedIndex))
                {
                    MainPlayer.LastSelectedBoostIndices.Add(selectedIndex);
                }
            }
            else
            {
                MainPlayer.LastSelectedBoostIndices.Remove(selectedIndex);
            }

            MainPlayer.MarkDirtyForSaving();
            // Example: with three saved, selecting a fourth gives a count of 4, so the screen
            // switches to DeselectBoost and Play is disabled until one is removed.
            State = MainPlayer.LastSelectedBoostIndices.Count > 3 ? ViewState.DeselectBoost : ViewState.Default;
        }

        private void OnPlayPressed()
        {
            // Disabling the whole canvas group first stops a second press from starting another
            // load while the coroutine waits.
            ChangeSceneButtonsState(false);
            StartCoroutine(PlaySequenceAndLoadGame());
        }

        private void ChangeSceneButtonsState(bool state)
        {
            _canvasGroup.interactable = state;
        }

        private IEnumerator PlaySequenceAndLoadGame()
        {
            bool livesUnlocked = GameFeatures.IsUnlocked(Alsanor.DiamondDash.MainPlayer.GameFeature.LifeConsumption);
            // Play goes ahead when lives are unlimited, when the life feature is still locked, or
            // when at least one life is left; otherwise the get-lives screen is opened.
            if (MainPlayer.Lives.IsUnlimited() || !livesUnlocked || MainPlayer.Lives.Amount > 0)
            {
                if (livesUnlocked)
                {
                    // The life animation plays only when lives are in use, and it is awaited
                    // before the game configuration is built.
                    yield return _effectManager.AnimateResourceFromHudTo(ResourceType.Live,_playButton.transform, 1);
                }

                var usedBoosts = GetSelectedBoosts();

                GameConfigurationModel gameConfiguration = CommandFactory.Get<CreateGameConfigurationCommand>().Execute(TournamentMode, usedBoosts, _isQualificationRound);

                if (gameConfiguration.Mode == GameMode.Normal)
                {
                    TryShowAdOfferAsyncCommand tryShowAdOfferAsyncCommand = CommandFactory.Get<TryShowAdOfferAsyncCommand>();
                    // The ad offer applies only to normal games, and it is awaited before loading
                    // starts.
                    yield return tryShowAdOfferAsyncCommand.Run();
                }

                CommandFactory.Get<LoadIngameAsyncCommand>().ExecuteAsync(gameConfiguration);
            }
            else
            {
                CommandFactory.Get<ShowGetLivesAsyncCommand>().ExecuteAsync();
            }
        }

        private void OnViewStateChanged()
        {
            switch (State)
            {
                    case ViewState.Default:
                        _headerTxt.text = L.Format("selectUpToNBoosts", 3);
                        _playButton.interactable = true;
                        
                        for (int index = 0; index < _boosterEntries.Count; index++)
                        {
                            var boostEntry = _boosterEntries[index];
                            IResource resource = boostEntry.Boost;
                            BoostConfiguration boostConfiguration = boostEntry.BoostConfiguration;
                            // The Locked check comes first, so a saved index for a boost above the
                            // player's level still shows as Locked.
                            if (MainPlayer.Level < boostConfiguration.GetRequiredLevel(GameFeatures))
                            {
                                boostEntry.State = BoostEntry.ViewState.Locked;
                                continue;
                            }

                            // Empty non-unlimited boosts get the Active view, the one with the buy
                            // button, as well as saved selections.
                            boostEntry.State = resource.Amount == 0 && !resource.IsUnlimited() ||
                                               MainPlayer.LastSelectedBoostIndices.Contains(index)
                                ? BoostEntry.ViewState.Active
                                : BoostEntry.ViewState.Unselected;
                        }
                        break;

                    case ViewState.DeselectBoost:
                        _headerTxt.text = L.Format("disableNBoost", 1);
                        _playButton.interactable = false;

                        // Selected entries get the Deselect view and all others get NotSelectable,
                        // so the player can only remove one.
                        for (int index = 0; index < _boosterEntries.Count; index++)
                        {
                            _boosterEntries[index].State = MainPlayer.LastSelectedBoostIndices.Contains(index)
                                ? BoostEntry.ViewState.Deselect
                                : BoostEntry.ViewState.NotSelectable;
                        }
                        break;
            }
        }

        private List<BoostType> GetSelectedBoosts()
        {
            var result = new List<BoostType>();

            // Keeps the saved order, which after EnsureSelectedBoostsConsistency may not be
            // ascending. It relies on Configure having filled _boosterInfoList.
            foreach (int index in MainPlayer.LastSelectedBoostIndices)
            {
                BoostType boostInfo = _boosterInfoList[index];
                result.Add(boostInfo);
            }

            return result;
        }

        /// <summary>
        /// Calls to this method remain only in builds that define CHEAT_MODE. It casts the index to
        /// a scenario type, uses empty boosts, and loads the game directly without the lives check
        /// or ad offer that Play uses.
        /// </summary>
        [Conditional("CHEAT_MODE")]
        public void OnPlayDevScenario(int scenarioIndex)
        {
            GameScenario.ScenarioType scenario = (GameScenario.ScenarioType)scenarioIndex;
            GameConfigurationModel gameConfig = GameScenario.CreateGameConfigurationForScenario(scenario, BoostType.BuildEmptyBoosts(), false, false, false);

            LoadIngameAsyncCommand loadIngameAsyncCommand = CommandFactory.Get<LoadIngameAsyncCommand>();
            loadIngameAsyncCommand.ExecuteAsync(gameConfig);
        }
    }
}
