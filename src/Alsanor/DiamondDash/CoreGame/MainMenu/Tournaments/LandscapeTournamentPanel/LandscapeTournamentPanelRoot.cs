/*
 * Controls the landscape tournament panel: a carousel of tournament images, a sliding title, and
 * the play and Facebook-login buttons. Configure sets the initial view. StartTournamentTransition
 * locks the buttons and animates toward a target tournament, and FinishTournamentTransition
 * unlocks them and records the scene root that Play and Login forward to. Once a scene root is
 * known, a loop started in Awake rechecks every second which buttons to show, unless a transition
 * is in progress.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainPlayer;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.LandscapeTournamentPanel
{
    public class LandscapeTournamentPanelRoot : AnimatedSceneRoot
    {
        [SerializeField] 
        private Button _loginToFacebookButton;
        [SerializeField] 
        private Button _playButton;

        [SerializeField]
        private Button _leftButton;
        [SerializeField] 
        private Button _rightButton;

        [SerializeField] 
        private TournamentCarousel _tournamentCarousel;
        [SerializeField] 
        private TextSlideAnimation _titleTextSlideAnimation;

        [Inject] 
        private Injector _injector;
        
        [Inject] 
        private TournamentNavigation _tournamentNavigation;

        [Inject] 
        private IMainPlayer _mainPlayer;
        
        private TournamentSceneRoot _tournamentSceneRoot;

        private AllTournamentsRoot _mainMenuRoot;

        /// <summary>
        /// True between StartTournamentTransition and FinishTournamentTransition. It keeps MainLoop
        /// from changing button visibility mid-animation.
        /// </summary>
        private bool _inTransition;

        /// <summary>
        /// Duration in seconds shared by the carousel and title animations, so both finish
        /// together.
        /// </summary>
        private const float SwitchAnimationTime = 0.4f;
        private const int TitleAnimationXOffset = 50;

        public LandscapeTournamentPanelRoot()
        {
        }

        /// <summary>
        /// The carousel is injected here because it needs TournamentNavigation. Its Configure fills
        /// the sprite mapping, which must happen before ReconfigureView builds its slots.
        /// </summary>
        public void Configure(AllTournamentsRoot mainMenuRoot, TournamentModel initialTournamentModel)
        {
            _mainMenuRoot = mainMenuRoot;
            _injector.Inject(_tournamentCarousel);

            _tournamentCarousel.Configure();

            ReconfigureView(initialTournamentModel);
        }
        
        public void StartTournamentTransition(TournamentModel targetTournamentModel, TournamentSwitchDirection? tournamentSwitchDirection)
        {
            _inTransition = true;
            
            SetButtonsInteractable(false);
            // Visibility is based on the target tournament, so the buttons already match it while
            // locked.
            UpdateButtonsActiveness(targetTournamentModel);
            
            _tournamentCarousel.Switch(targetTournamentModel.TournamentMode, SwitchAnimationTime, tournamentSwitchDirection);

            _titleTextSlideAnimation.ExecuteAsync(GetTournamentTitle(targetTournamentModel.TournamentMode), TitleAnimationXOffset, SwitchAnimationTime);
        }

        public void FinishTournamentTransition(TournamentSceneRoot tournamentSceneRoot)
        {
            SetButtonsInteractable(true);
            
            _tournamentSceneRoot = tournamentSceneRoot;

            // The play button's visibility is set from CanUserPlay here. The next MainLoop tick
            // recomputes it from the model's requirements.
            _playButton.gameObject.SetActive(tournamentSceneRoot.CanUserPlay());

            _inTransition = false;
        }

        public bool AreNavigationAnimationsRunning()
        {
            // True while either the carousel sequence or the title slide is still running.
            return _tournamentCarousel.AreNavigationAnimationsRunning() || _titleTextSlideAnimation.AreNavigationAnimationsRunning();
        }

        protected override void Awake()
        {
            base.Awake();
            
            _leftButton.onClick.AddListener(SwitchToPreviousTournament);
            _rightButton.onClick.AddListener(SwitchToNextTournament);
            _playButton.onClick.AddListener(OnPlayPressed);
            _loginToFacebookButton.onClick.AddListener(OnLoginToFacebookPressed);

            StartCoroutine(MainLoop());
        }

        private IEnumerator MainLoop()
        {
            WaitForSeconds wait = new WaitForSeconds(1.0f);
            
            while (true)
            {
                // Until FinishTournamentTransition supplies a scene root, the loop only waits.
                if (!_inTransition && _tournamentSceneRoot != null)
                {
                    UpdateButtonsActiveness(_tournamentSceneRoot.TournamentModel);
                }

                yield return wait;
            }
        }

        private void ReconfigureView(TournamentModel tournamentModel)
        {
            _tournamentCarousel.Reconfigure(tournamentModel.TournamentMode);
            // A zero duration places the title at once, with no visible slide.
            _titleTextSlideAnimation.ExecuteAsync(GetTournamentTitle(tournamentModel.TournamentMode), TitleAnimationXOffset, 0.0f);

            SetButtonsInteractable(true);
            UpdateButtonsActiveness(tournamentModel);
        }

        private void UpdateButtonsActiveness(TournamentModel tournamentModel)
        {
            bool shouldDisplayLoginToFacebookButton = ShouldDisplayLoginToFacebookButton(tournamentModel);
            _loginToFacebookButton.gameObject.SetActive(shouldDisplayLoginToFacebookButton);

            // The check reads the login button's state set just above, so Play is never shown
            // together with Login. It also requires the tournament's minimum requirements to be
            // met.
            _playButton.gameObject.SetActive(!_loginToFacebookButton.IsActive() && tournamentModel.MeetsMinimumRequirements());
        }

        private void SetButtonsInteractable(bool interactable)
        {
            _leftButton.interactable = interactable;
            _rightButton.interactable = interactable;

            _playButton.interactable = interactable;
            _loginToFacebookButton.interactable = interactable;
        }

        private void OnPlayPressed()
        {
            // Forwards to the scene root stored by FinishTournamentTransition.
            _tournamentSceneRoot.OnPlayPressed();
        }

        private void OnLoginToFacebookPressed()
        {
            _tournamentSceneRoot.OnFacebookLoginPressed();
        }

        private void SwitchToPreviousTournament()
        {
            TournamentMode currentTournamentMode = _tournamentSceneRoot.TournamentMode;
        }

        private void SwitchToNextTournament()
        {
            TournamentMode currentTournamentMode = _tournamentSceneRoot.TournamentMode;
        }
        
        /// <summary>
        /// The title is a localization key per mode, formatted through L. A mode outside these
        /// three throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetTournamentTitle(TournamentMode tournamentMode)
        {
            string titleKey;
            switch (tournamentMode)
            {
                case TournamentMode.Weekly:
                    titleKey = "headerTournament";
                    break;
                case TournamentMode.GlobalTournament:
                    titleKey = "gt_globaltournament";
                    break;
                case TournamentMode.TeamBattle:
                    titleKey = "tb_name";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(tournamentMode), tournamentMode, null);
            }

            return L.Format(titleKey);
        }

        private bool ShouldDisplayLoginToFacebookButton(TournamentModel tournamentModel)
        {
            return !tournamentModel.MeetsFacebookRequirement();
        }
    }
}
