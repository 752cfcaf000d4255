/*
 * Runs the missions modal: three mission slots for easy, medium and hard, a points progress bar,
 * and a special level that the play button starts. Configure works in a fixed order: it lets the
 * manager replace completed missions if a day has passed, configures the progress bar and slots,
 * and hands each slot its active mission. It then draws the points and special-level views and
 * only afterwards synchronizes the manager's previous animation counters. A slot calls back into
 * OnMissionCompletedByPaying, which repeats the points and view updates after a paid completion.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.Ingame;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.GameTracking;
using Alsanor.DiamondDash.Transitions;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Missions
{
    public class MissionsRoot : ModalSceneRoot
    {
        [SerializeField]
        private ProgressController _progressController;
        [SerializeField]
        private MissionContainerController _easyMissionContainerController;
        [SerializeField]
        private MissionContainerController _mediumMissionContainerController;
        [SerializeField]
        private MissionContainerController _hardMissionContainerController;
        [SerializeField]
        private GameObject _missionsProgress;
        [SerializeField]
        private GameObject _levelUnlocked;
        [SerializeField]
        private GameObject _searchLights;
        [SerializeField]
        private Button _playButton;
        [SerializeField]
        private TextMeshProUGUI _specialLevelName;
        [SerializeField]
        private TextMeshProUGUI _specialLevelDescription;

        [Inject]
        public IMissionsManager MissionsManager;
        [Inject]
        public IMainPlayer _mainPlayer;
        [Inject]
        public CoroutineRunner _coroutineRunner;
        [Inject]
        private CommandFactory _commandFactory;
        /// <summary>
        /// Read-only access to the injected command factory, used by OnPlayPressed.
        /// </summary>
        public CommandFactory CommandFactory
        {
            get { return _commandFactory; }
        }
        [Inject]
        private GameFeatures _gameFeatures;
        [Inject]
        private IFunnelTracking _funnelTracking;
        [Inject] private IRegularEventsModel _regularEventsModel;

        public void Configure(bool hideNavBar = false)
        {
            if (hideNavBar)
            {
                // Only changes the nav bar transition when hiding is requested; otherwise the base
                // class's transition stays as it is.
                _navBarTransition = SceneTransition.Hide;
            }
            
            // Has to come before ActiveMissions is read, so the slots show any replacement
            // missions.
            MissionsManager.ReplaceActiveCompletedMissionsIfDayPassed();
            _progressController.Configure();
            // Slots are configured before they get models, so their button listeners and root link
            // are already in place.
            _easyMissionContainerController.Configure(this);
            _mediumMissionContainerController.Configure(this);
            _hardMissionContainerController.Configure(this);

            // Each slot gets the active mission for its own difficulty.
            MissionModel easyMission = MissionsManager.ActiveMissions[MissionDifficulty.Easy];
            MissionModel mediumMission = MissionsManager.ActiveMissions[MissionDifficulty.Medium];
            MissionModel hardMission = MissionsManager.ActiveMissions[MissionDifficulty.Hard];
            _easyMissionContainerController.UpdateModelAndView(easyMission);
            _mediumMissionContainerController.UpdateModelAndView(mediumMission);
            _hardMissionContainerController.UpdateModelAndView(hardMission);
            UpdatePointsSlider();
            Localize();
            
            UpdateView();
            // Runs after the slots and slider have read the previous and current values, so their
            // animations use the values from before this call.
            MissionsManager.SynchronizePreviousAnimationCounters();

            _playButton.onClick.AddListener(OnPlayPressed);

            // The missions feature-open event is tracked only when the feature unlocked at this
            // level.
            if (_gameFeatures.IsUnlockedThisLevel(GameFeature.Missions))
            {
                _funnelTracking.TrackFeatureOpened("missions");
            }
        }

        /// <summary>
        /// The empty override means the base OnDestroy does not run for this root.
        /// </summary>
        protected override void OnDestroy()
        {

        }

        /// <summary>
        /// Called by a slot after a paid completion. It refreshes the points bar, synchronizes the
        /// counters after that, and re-checks whether the special level is unlocked.
        /// </summary>
        public void OnMissionCompletedByPaying(MissionModel completedMissionModel)
        {
            UpdatePointsSlider();
            MissionsManager.SynchronizePreviousAnimationCounters();
            UpdateView();
        }

        private void OnPlayPressed()
        {
            GameMode specialLevel = MissionsManager.CurrentSpecialLevel();
            
            LoadIngameAsyncCommand loadIngame = CommandFactory.Get<LoadIngameAsyncCommand>();
            // Builds a special-mission game configuration for the manager's current special level
            // and starts the in-game load without waiting for it.
            loadIngame.ExecuteAsync(GameScenario.CreateSpecialMissionGameConfiguration(_gameFeatures, _regularEventsModel,
                    specialLevel));
        }

        private void UpdateView()
        {
            // Exactly one of the progress panel and the unlocked panel is visible, and the search
            // lights follow the unlocked panel.
            bool levelUnlocked = MissionsManager.IsSpecialLevelUnlocked;
            _missionsProgress.SetActive(!levelUnlocked);
            _levelUnlocked.gameObject.SetActive(levelUnlocked);
            _searchLights.gameObject.SetActive(levelUnlocked);
        }

        private void UpdatePointsSlider()
        {
            // Passes both previous and current points so the progress controller gets both ends of
            // the change.
            _progressController.UpdateProgress(MissionsManager.PreviousPoints, MissionsManager.Points);
        }

        private void Localize()
        {
            // Maps each listed special game mode to its own pair of label and text keys; any mode
            // not listed leaves both texts unchanged.
            switch (MissionsManager.CurrentSpecialLevel()){
                case GameMode.DiamondsAsGold:
                    _specialLevelName.text = L.Format(LocaKeys.labelMissionsSpecialTutorial3);
                    _specialLevelDescription.text = L.Format(LocaKeys.textMissionsSpecialTutorial3);
                    break;
                case GameMode.GoldDrop:
                    _specialLevelName.text = L.Format(LocaKeys.labelMissionsSpecialTutorial5);
                    _specialLevelDescription.text = L.Format(LocaKeys.textMissionsSpecialTutorial5);
                    break;
                case GameMode.GemsAsCoins:
                    _specialLevelName.text = L.Format(LocaKeys.labelMissionsSpecialTutorial2);
                    _specialLevelDescription.text = L.Format(LocaKeys.textMissionsSpecialTutorial2);
                    break;
                case GameMode.CollectAllColors:
                    _specialLevelName.text = L.Format(LocaKeys.labelMissionsSpecialTutorial1);
                    _specialLevelDescription.text = L.Format(LocaKeys.textMissionsSpecialTutorial1);
                    break;
                case GameMode.PushPanic:
                    _specialLevelName.text = L.Format(LocaKeys.labelMissionsSpecialTutorial4);
                    _specialLevelDescription.text = L.Format(LocaKeys.textMissionsSpecialTutorial4);
                    break;
                case GameMode.BiggestGroup:
                    _specialLevelName.text = L.Format(LocaKeys.labelMissionsSpecialTutorial6);
                    _specialLevelDescription.text = L.Format(LocaKeys.textMissionsSpecialTutorial6);
                    break;
                case GameMode.CollectGoldDust:
                    _specialLevelName.text = L.Format(LocaKeys.labelMissionsSpecialTutorial8);
                    _specialLevelDescription.text = L.Format(LocaKeys.textMissionsSpecialTutorial8);
                    break;
            }
        }
    }
}
