/*
 * Paged popup that switches between the weekly, global and team battle tournament views, with page
 * indices matching the integer values of TournamentMode. Configure picks the starting mode, wires
 * the play button and sets up three pages, and LoadScenes then scrolls to that page and back to
 * page 1. Each snap records the mode, refreshes the side icons and play button, and loads that
 * mode's root asynchronously. The loaded root then stores itself in roots and returns the pager to
 * page 1, so sliding is measured around the middle page.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Transitions;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments
{
    public class AllTournamentsRoot : PagedSceneRoot
    {
        #region Inject Attributes
        
        [Inject] CoroutineRunner _coroutineRunner;
        [Inject] IMainPlayer _mainPlayer;
        
        #endregion
        const int WT_PAGE = 0;
        const int GT_PAGE = 1;
        const int TB_PAGE = 2;

        /// <summary>
        /// Holds the loaded root per mode, null until its page has loaded. The three fixed slots
        /// are indexed by mode.
        /// </summary>
        List<TournamentSceneRoot> roots = new List<TournamentSceneRoot>(){ null, null, null };

        [Header("AllTournamentsRoot")]
        public CanvasGroup navigationGroup;
        public List<Sprite> TournamentIcons;
        public Image NavLeftImage;
        public Image NavRightImage;
        public Button PlayButton;

        public TournamentMode _tournamentMode;
        /// <summary>
        /// Static, so the last mode is remembered across instances of this popup.
        /// </summary>
        static TournamentMode? _lastActiveTournamentMode;

        int _tournamentModeNav;

        public void Configure(TournamentMode? tournamentMode)
		{
            if ( !tournamentMode.HasValue )
            {
                // With no mode given, the remembered mode is used, or Weekly if none is
                // remembered.
                _tournamentMode = _lastActiveTournamentMode.HasValue ? _lastActiveTournamentMode.Value : TournamentMode.Weekly;
            } else
            {
                _tournamentMode = tournamentMode.Value;
                // Store that information for the next time this popup pops up.
                _lastActiveTournamentMode = _tournamentMode;
            }

            PlayButton.AddClickListener(OnPlayPressed);

            SetupPages(3);
        }

        private void OnPlayPressed() 
        {
            // Does nothing while the current mode's root has not loaded yet.
            TournamentSceneRoot controller = TournamentSceneRootForMode((int)_tournamentMode);
            if ( controller != null )
                controller.OnPlayPressed();
        }

        void UpdateButtons(int mode)
        {
            // Adding 3 wraps the neighbours around. Mode 0 gives left 2 and right 1, and a slide
            // mode of 3 gives left 2, right 1 and controller 0.
            int left = (mode - 1 + 3) % 3;
            int right = (mode + 1 + 3) % 3;

            NavLeftImage.sprite = TournamentIcons[left];
            NavRightImage.sprite = TournamentIcons[right];

            TournamentSceneRoot controller = TournamentSceneRootForMode((mode + 3) % 3);
            // The play button shows only when that mode's root is loaded and reports that the user
            // can play.
            PlayButton.gameObject.SetActive(controller != null && controller.CanUserPlay());
        }

        protected TournamentSceneRoot TournamentSceneRootForMode(int mode)
        {
                return roots[mode];

        }

        protected override void OnSlidePage(float pageSlide)
        {
            base.OnSlidePage(pageSlide);

            {
                // Transition
                float transitionOffset = (pageSlide - Mathf.Floor(pageSlide)) * 2 - 1;
                // Maps the fractional position to -1..1 and makes it absolute, giving 1 at a whole
                // page and 0 halfway. For example, 1.25 gives 0.5.
                float transitionSample = Mathf.Abs(transitionOffset);
                TransitionSample(SceneTransition.HudMinimal, transitionSample);
            }

            int mode = (int)_tournamentMode;
            // Past halfway toward page 2 or page 0, the neighbouring mode is shown. This can yield
            // -1 or 3, which UpdateButtons wraps.
            if (pageSlide > 1.5f)
                ++mode;
            if (pageSlide < .5f)
                --mode;


            if (_tournamentModeNav != mode)
            {
                // The cached nav mode is not updated while resting exactly on page 1, unless it
                // holds -1.
                if ( _tournamentModeNav == -1 || pageSlide != 1 )
                {
                    _tournamentModeNav = mode;
                    UpdateButtons(mode);
                }
            }
        }

        protected override void OnSnappedToPage(int page)
        {
            base.OnSnappedToPage(page);
            // Reads the base class's Page rather than the argument and casts it straight to
            // TournamentMode.
            _tournamentMode = (TournamentMode) Page;

            // Store that information for the next time this popup pops up.
            _lastActiveTournamentMode = _tournamentMode;

            UpdateButtons((int) _tournamentMode);

            if (page == WT_PAGE)
            {
                LoadAndConfigureAsync<WeeklyTournamentRoot>(WT_PAGE, root =>
                {
                    roots[WT_PAGE] = root;
                    root.Configure(this);
                    // Returns the pager to page 1 without animation once this root is stored and
                    // configured.
                    _pagination.ScrollToPageNoAnimation(1);
                });
            }
            else if (page == GT_PAGE)
            {
                LoadAndConfigureAsync<GlobalTournamentRoot>(GT_PAGE, root =>
                {
                    roots[GT_PAGE] = root;
                    root.Configure(this);
                    _pagination.ScrollToPageNoAnimation(1);
                });
            }
            else if (page == TB_PAGE)
            {
                LoadAndConfigureAsync<TeamBattleRoot>(TB_PAGE, root =>
                {
                    roots[TB_PAGE] = root;
                    root.Configure(this);
                    _pagination.ScrollToPageNoAnimation(1);
                });
            }
        }

        protected override IEnumerator LoadScenes()
        {
            int mode = (int)_tournamentMode;

            _pagination.ScrollToPageNoAnimation(mode);
            // This is to trigger the scroll action on local var changed event!!!
            _pagination.ScrollToPageNoAnimation(1);

            yield break;
        }

        protected override void BeforeTransition(SceneTransition from, SceneTransition to)
        {
            base.BeforeTransition(from, to);
            if (to == SceneTransition.Show)
            {
                AudioManager.PlayOneShot(AudioManager.AvailableSounds.Click);
            }
        }

        protected override void AfterTransition(SceneTransition from, SceneTransition to)
        {
            base.AfterTransition(from, to);

            if (to == SceneTransition.Show || to == SceneTransition.Resume)
            {
                // Runs on both show and resume, and the flag passed is true only for a fresh show.
                _hudAnimations.SetPage(-1, to == SceneTransition.Show);
            }
        }

        public override void OnBackButton()
        {
            // Back presses are ignored while the canvas group is not interactable.
            if (_canvasGroup.interactable)
            {
                OnCloseButtonPressed();
            }
        }
    }
}
