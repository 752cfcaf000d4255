/*
 * Runs the paged home screen: it sets up pages and navigation buttons from the settings asset
 * minus locked features, loads and configures a HomeRoot whenever the pager settles on a page, and
 * polls every frame for newly synchronized notifications. Configure runs first and leaves a single
 * page with paging off. The Show transition then records the current sync time, displays pending
 * notifications, enables polling, and either opens tournaments or brings in the nav bar. Later
 * Show or Resume transitions resync the child scene with the current page, and Hide turns polling
 * off.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.MainMenu.Home;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Transitions;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;

namespace Alsanor.DiamondDash.CoreGame.MainMenu
{
	public class NewHomeRoot : PagedSceneRoot
	{
		[Header("NewHomeRoot")]
		[SerializeField] private NewHomeButtonSettings		_buttonSettings;
		public GameObject[] _navigationButtons;

		[Inject] protected IPendingNotifications        PendingNotifications;
		[Inject] protected GameSynchronizationTracker GameSynchronizationTracker;
		[Inject] private GameFeatures _gameFeatures;
		[Inject] private Injector _injector;
		[Inject] private GameSynchronizationTracker _syncManager;

		private NewHomeButtonSettings _activeButtonSettings;
		/// <summary>
		/// Static, so the last handled sync time survives this root being destroyed and recreated.
		/// </summary>
		private static DateTime _lastSynchronizationDateTime = DateTime.MinValue;
		/// <summary>
		/// Gate for polling in Update; set during Show and Resume, cleared on Hide.
		/// </summary>
		private bool _canUpdateNotifications = false;

		/// <summary>
		/// Index of the Missions entry in the filtered list, or -1 when Missions is locked.
		/// </summary>
		private int _missionsPage;
		private bool _openTournaments = false;
		/// <summary>
		/// Set after the first Show, so a Resume only resyncs pages once the screen has been shown.
		/// </summary>
		private bool _showOnce = false;

		public NewHomeRoot() { }

		/// <summary>
		/// Starts with paging disabled and one page; the tournament flag is read later, when the
		/// Show transition runs.
		/// </summary>
		public void Configure(bool openTournaments)
		{
			_openTournaments = openTournaments;
			_pagination.enabled = false;
			SetupPages(1);
		}

		private void Refresh()
		{
			var buttonSettings = ScriptableObject.CreateInstance<NewHomeButtonSettings>();
			buttonSettings.Setup (_buttonSettings);

			if (!_gameFeatures.IsUnlocked(GameFeature.MultiFriendSelector)) {
				buttonSettings.Remove (NewHomeButtonType.Inbox);	
			}

			if (!_gameFeatures.IsUnlocked(GameFeature.WoodenWheel)) {
				buttonSettings.Remove (NewHomeButtonType.Wheel);	
			}

			if (!_gameFeatures.IsUnlocked(GameFeature.Missions)) {
				buttonSettings.Remove (NewHomeButtonType.Missions);	
			}

			// Rebuilds pages and buttons only on the first call or when the number of entries
			// changed; a change that keeps the count keeps the old buttons. After a rebuild the
			// pager jumps to page 0 without animation.
			if (_activeButtonSettings == null || _activeButtonSettings.Entries.Count != buttonSettings.Entries.Count) {
				_activeButtonSettings = buttonSettings;
				_missionsPage = _activeButtonSettings.Entries.FindIndex (setting => {
					return setting.ButtonType == NewHomeButtonType.Missions;
				});
				SetupPages(_activeButtonSettings.Entries.Count);
				SetupButtons();

				_pagination.ScrollToPageNoAnimation(0);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		private void SetupButtons()
		{
			for (int i = 0; i < _navigationButtons.Length; i++)
			{
				bool valid = i < _activeButtonSettings.Entries.Count;
				_navigationButtons[i].gameObject.SetActive(valid);
				if (valid)
				{
					var navButton = _navigationButtons[i].GetComponent<NewHomeButton>();
					var setting = _activeButtonSettings.GetEntry(i);
					_injector.Inject(navButton);
					navButton.Configure(setting);
				}
			}
		}

		private void LocalizeButtons()
		{
			for (int i = 0; i < _activeButtonSettings.Entries.Count; i++)
			{
				var navButton = _navigationButtons[i].GetComponent<NewHomeButton>();
				var setting = _activeButtonSettings.GetEntry(i);
				navButton.Localize(setting);
			}
		}

		public Coroutine ShowTournament(TournamentMode? tournamentMode)
		{
			return _commandFactory.Get<ShowTournamentAsyncCommand>().ExecuteAsync(tournamentMode);
		}

		protected override IEnumerator LoadScenes()
		{
			yield break;			
		}

		public override void OnGotoButtonPressed(int page)
		{
			// Tracks a missions visit before the base class handles the page change.
			if (page == _missionsPage)
			{
				TrackingCalls.TrackingCalls.TrackMission("open_missions");
			}
			base.OnGotoButtonPressed(page);
		}

		public void GoToMissions()
		{
			// Does nothing when Missions is locked, since the index is then -1.
			if (_missionsPage >= 0)
			{
				_openTournaments = false;
				TrackingCalls.TrackingCalls.TrackMission("open_missions");
				_pagination.ScrollToPageNoAnimation(_missionsPage);
			}
		}

		private void OnLanguageChanged()
		{
			UnloadUnused();
			LocalizeButtons();
		}

		protected override void Update()
		{
			base.Update();
			UpdateNotifications();
		}

		private void UpdateNotifications()
		{
			if (!_canUpdateNotifications) {
				return;
			}

			DateTime? backendDateTimeUTC = GameSynchronizationTracker.LatestBackendSynchronizationUTCDateTime;
			// Fires once per newer backend sync: with T1 stored and a sync at T2 > T1,
			// notifications show if allowed and T2 is stored, so later frames skip. The time is
			// stored even when display isn't allowed, so that sync is passed over for good.
			if (backendDateTimeUTC.HasValue && _lastSynchronizationDateTime < backendDateTimeUTC.Value) {
				if (PendingNotifications.CanDisplayNotifications ())
				{
					PendingNotifications.DisplayNotifications();
				}
				UpdateTime();
			}
		}

		private void UpdateTime()
		{
			// A missing backend time resets the stored time to DateTime.MinValue, so the next sync
			// counts as new.
			_lastSynchronizationDateTime = GameSynchronizationTracker.LatestBackendSynchronizationUTCDateTime.HasValue ? GameSynchronizationTracker.LatestBackendSynchronizationUTCDateTime.Value : DateTime.MinValue;
		}

		protected override void OnSlidePage(float pageSlide)
		{
			base.OnSlidePage(pageSlide);
			// Maps the pager slide to a 0–1 HudMinimal sample; with 5 buttons a slide value of 2
			// gives 0.5.
			float offset = pageSlide / (_navigationButtons.Length-1);
			TransitionSample(SceneTransition.HudMinimal, offset);
		}

		protected override void OnSnappedToPage(int page)
		{
			base.OnSnappedToPage(page);

			// Loads the HomeRoot for this page and configures it once loaded.
			this.LoadAndConfigureAsync<HomeRoot>(page, (root) => {
				root.Configure();
			});
		}

		protected override IEnumerator CustomTransition(SceneTransition from, SceneTransition to)
		{			
			if (to == SceneTransition.Show)
			{
				_navBarTransition = SceneTransition.Show;

				// while we're logging in, get the latest time
				// this avoids "old" notifications to be displayed by accident
				UpdateTime();
				// process PendingNotifications first to show Modals ASAP
				yield return PendingNotifications.DisplayNotifications();

				// start handle notifications now
				_canUpdateNotifications = true;

				// When tournaments were requested, the tournament scene is shown and awaited in
				// place of the nav bar transition.
				if (_openTournaments)
				{
					yield return ShowTournament(null);
				} else
				{
					_hudAnimations.TransitionNavBar(_navBarTransition);
				}
				_navBarTransition = SceneTransition.Show;

				_showOnce = true;
			}

			// A Resume before the first Show leaves the child scenes and polling as they are.
			if (to == SceneTransition.Show || (to == SceneTransition.Resume && _showOnce))
			{
				//Synchronize all child scenes with PagedSceneRoot's current page
				OnSnappedToPage (Page);
				_canUpdateNotifications = true;
			}

			// Paging turns off on both Hide and Suspend, but polling stops only on Hide, so it
			// goes on while suspended.
			if (to == SceneTransition.Hide || to == SceneTransition.Supsend)
			{
				_pagination.enabled = false;
			}
			if (to == SceneTransition.Hide)
			{
				_canUpdateNotifications = false;
			}

			yield return base.CustomTransition(from, to);
		}

		protected override void AfterTransition (SceneTransition from, SceneTransition to)
		{
			base.AfterTransition (from, to);

			// Re-enables HUD input after Show or Resume; the HUD page resets to 0 except on a Show
			// that opened tournaments.
			if (to == SceneTransition.Show || to == SceneTransition.Resume) {
				if (_hudAnimations.hudRoot != null) {
					_hudAnimations.hudRoot._canvasGroup.interactable = true;
				}
				if (to == SceneTransition.Resume || !_openTournaments){
					_hudAnimations.SetPage (0, true);
				}
			}
		}

		public override void OnBackButton()
		{
			// Acts only while this screen accepts input; a confirmed prompt calls moveTaskToBack
			// on the current UnityPlayer activity, which sends the app to the background instead
			// of quitting.
			if (_canvasGroup.interactable)
			{
				_commandFactory.Get<ShowPromptPopupAsyncCommand>().ShowPrompt((yes) =>
				{
					if (yes) {
						AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
						AndroidJavaObject activity= activityClass.GetStatic<AndroidJavaObject>("currentActivity");
						activity.Call<bool>("moveTaskToBack", true);
						
					}
				});
			}
		}

		public void OnCheatPressed()
		{
		}
	}
}
