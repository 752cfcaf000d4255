/*
 * Drives the main-menu navigation bar: it builds the buttons from a settings asset minus locked
 * features, tracks the selected page, and opens or closes the scene behind each button. Configure
 * must run once after injection; it performs the first Refresh and subscribes to language and
 * mission changes, which OnDestroy removes. A press goes through OnGotoButtonPressed, which closes
 * the current page's scene, moves the highlight through SetPage and AnimateButtonTo, rebuilds the
 * buttons with Refresh and then opens the new page's scene. The highlight position is a single 0–1
 * sample of the HudMinimal transition, kept in _tSample so each tween starts where the last one
 * stopped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Transitions;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.CoreGame.MainMenu.Inbox;
using Alsanor.DiamondDash.CoreGame.MainMenu.Settings;
using Alsanor.DiamondDash.CoreGame.MainMenu.Missions;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.Social.Facebook.LifeRequests;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud
{
	public class MainMenuNavBarRoot : AnimatedSceneRoot
	{
		[Header("NavBar")]
		[SerializeField] private NewHomeButtonSettings	_buttonSettings;
		/// <summary>
		/// Slot order matches entry index in _activeButtonSettings; slots beyond the entry count
		/// are hidden.
		/// </summary>
		public GameObject[] _navigationButtons;
		public Button _homeButton;
		[SerializeField] private Image _missionsFill;
		[SerializeField] private Image _missionsFillHighlighted;
		/// <summary>
		/// Indexed by the tournament mode's integer value to replace the first entry while the
		/// tournaments scene is open.
		/// </summary>
		[SerializeField] private NewHomeButtonSettings _tournamentButtonSettings;

		[Inject] private CommandFactory _commandFactory;
		[Inject] private ILifeRequestsService _liveLifeRequestsService;
		[Inject] private IMainPlayer _mainPlayer;
		[Inject] private IMissionsManager _missionManager;
		[Inject] private IFacebookManager _facebookManager;
		[Inject] private GameFeatures _gameFeatures;
		[Inject] private HudControllerService _hudAnimations;
		[Inject] private Injector _injector;

		/// <summary>
		/// Filtered copy rebuilt on each Refresh; _page indexes into it, so page numbers follow the
		/// filtered order, not the asset's order.
		/// </summary>
		private NewHomeButtonSettings _activeButtonSettings;
		/// <summary>
		/// -1 means no entry is selected; it is used when the first slot is pressed while
		/// tournaments are open, and it gives sample 0.
		/// </summary>
		private int _page = 0;
		
		public MainMenuNavBarRoot() { }

		public override void OnPostConstruct()
		{
			_hudAnimations.navBarRoot = this;

			base.OnPostConstruct();
		}

		protected override void OnDestroy()
		{
			LocalizationService.Instance.LanguageChanged -= OnLanguageChanged;
			_missionManager.MissionChanged.RemoveListener(OnMissionChanged);
			base.OnDestroy();
		}

		protected override IEnumerator CustomTransition(SceneTransition from, SceneTransition to)
		{
			// Going from None straight to Hide ends at once, without running the base transition.
			if (from == SceneTransition.None && to == SceneTransition.Hide)
			{
				yield break;
			}
			yield return base.CustomTransition(from, to);
		}

		/// <summary>
		/// Must be called after injection, because Refresh reads the injected feature and mission
		/// services; each call adds another pair of listeners.
		/// </summary>
		public void Configure()
		{
			Refresh();
			LocalizationService.Instance.LanguageChanged += OnLanguageChanged;
			_missionManager.MissionChanged.AddListener (OnMissionChanged);
		}
	public void SetPage(int page, bool animated = true)
		{
			_page = page;
			AnimateButtonTo(page, animated);
		}

		float _tSample = 0.0f;

		public void AnimateButtonTo(int page, bool animated)
		{		
			// With 5 slots, page 0 gives 0.2, page 4 gives 1.0 and page -1 gives 0.
			float t = (page+1) / (float)_navigationButtons.Length;

			if (animated)
				DOTween.To(() => _tSample, (val) => {
					_tSample = val;
					TransitionSample(SceneTransition.HudMinimal, _tSample);
				}, t, 0.25f);
			else
			{
				_tSample = t;
				TransitionSample(SceneTransition.HudMinimal, _tSample);
			}
		}

		public void OnGotoButtonPressed(int toPage)
		{
			// Pressing the first slot while the tournaments scene is open and a page is selected
			// maps to -1, the no-selection state.
			if(_page != -1 && toPage == 0 && Foundation.SceneRoot.SceneRoot.GetInstance<AllTournamentsRoot>() != null)
			{
				toPage = -1;
			}

			if (toPage == _page)
			{
				return;
			}

			// Closes the scene of the page being left, using the entry list built by the previous
			// Refresh.
			if (_page >= 0)
			{			
				var clicked = _activeButtonSettings.GetEntry(_page);
				switch (clicked.ButtonType)
				{
				case NewHomeButtonType.Settings:
					this.CloseAny<SettingsRoot>();
					break;
				case NewHomeButtonType.Missions:
					this.CloseAny<MissionsRoot>();
					break;
				case NewHomeButtonType.Wheel:
					this.CloseAny<SpinningWheelRoot>();
					break;
				case NewHomeButtonType.Inbox:
					this.CloseAny<InboxRoot>();
					break;
				}
			}

			// Animation is skipped when entering -1, or when leaving -1 for any page but 0; e.g.
			// -1 to 2 jumps, while 1 to 0 slides.
			bool animated = !(toPage == -1 || (_page == -1 && toPage != 0));
			SetPage(toPage,animated);

			// Rebuilds the entries for the new page; the lookup below reads the rebuilt list.
			Refresh();

			if (_page >= 0)
			{			
				var clicked = _activeButtonSettings.GetEntry(_page);
				switch (clicked.ButtonType)
				{
				case NewHomeButtonType.Settings:
					OnSettingsPressed();
					break;
				case NewHomeButtonType.Missions:
					OnMissionsPressed();
					break;
				case NewHomeButtonType.Wheel:
					OnWheelPressed();
					break;
				case NewHomeButtonType.Inbox:
					OnInboxPressed();
					break;
				// Home opens nothing and closes the tournaments scene instead.
				case NewHomeButtonType.Home:
					this.CloseAny<AllTournamentsRoot>();
					break;
				}
			}
		}

		public void UpdateView()
		{
			Refresh();
		}

		private void Refresh()
		{
			// Works on a fresh copy, so the substitution and the removals never change the
			// serialized asset.
			var buttonSettings = ScriptableObject.CreateInstance<NewHomeButtonSettings>();
			buttonSettings.Setup (_buttonSettings);

			// While a later page is selected and tournaments are open, the first slot shows the
			// entry for the current tournament mode.
			if (_page > 0 && Foundation.SceneRoot.SceneRoot.GetInstance<AllTournamentsRoot>() != null)
			{
				var currentRoot = Foundation.SceneRoot.SceneRoot.GetInstance<AllTournamentsRoot>();
				buttonSettings.Entries[0] = _tournamentButtonSettings.GetEntry ((int)currentRoot._tournamentMode);
			}

			// Each removal makes the remaining entries move up to fill the gap, which shifts the
			// page numbers of later buttons.
			if (!_gameFeatures.IsUnlocked(GameFeature.MultiFriendSelector)) {
				buttonSettings.Remove (NewHomeButtonType.Inbox);	
			}

			if (!_gameFeatures.IsUnlocked(GameFeature.WoodenWheel)) {
				buttonSettings.Remove (NewHomeButtonType.Wheel);	
			}

			if (!_gameFeatures.IsUnlocked(GameFeature.Missions)) {
				buttonSettings.Remove (NewHomeButtonType.Missions);	
			}

			_activeButtonSettings = buttonSettings;
			SetupButtons();
			RefreshMissions(false);
		}

		private void SetupButtons()
		{
			for (int i = 0; i < _navigationButtons.Length; i++)
			{
				// Injection comes before Configure because the button uses its injected services
				// while configuring.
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
			// Iterates entries, not slots, so it needs at least as many slots as entries.
			for (int i = 0; i < _activeButtonSettings.Entries.Count; i++)
			{
				var navButton = _navigationButtons[i].GetComponent<NewHomeButton>();
				var setting = _activeButtonSettings.GetEntry(i);
				navButton.Localize(setting);
			}
		}

		private void OnLanguageChanged()
		{
			LocalizeButtons();
		}

		private void OnSettingsPressed()
		{
			var showSettings = _commandFactory.Get<ShowSettingsAsyncCommand>();
			showSettings.ExecuteAsync();
		}

		private void OnMissionsPressed()
		{
			var showMission = _commandFactory.Get<ShowMissionsAsyncCommand>();
			showMission.ExecuteAsync();
		}

		private void OnInboxPressed()
		{
			var showInbox = _commandFactory.Get<ShowInboxAsyncCommand>();
			showInbox.ExecuteAsync();
		}

		private void OnWheelPressed()
		{
			// When offline, the offline popup is shown in place of the wheel.
			if (NetworkHelper.IsOnline())
			{
				var showWheel = _commandFactory.Get<ShowSpinningWheelAsyncCommand>();
				showWheel.ExecuteAsync();
			}
			else
			{
				_commandFactory.Get<ShowOfflinePopupAsyncCommand>().ExecuteAsync();
			}
		}

		private void OnMissionChanged(MissionModel missionModel)
		{
			RefreshMissions(true);
		}

		private void RefreshMissions(bool animated)
		{
			var points = _missionManager.Points;
			// Five points fill the bar, and Lerp clamps its input: 3 points give 0.6, 7 points
			// still give 1.0; a duration of 0 sets the fill at once.
			float segmentFill = points / 5.0f;

			float amount = Mathf.Lerp(0.0f, 1.0f, segmentFill);
			_missionsFill.DOFillAmount(amount, animated ? 0.2f : 0f);
			_missionsFillHighlighted.DOFillAmount(amount, animated ? 0.2f : 0f);
		}
	}
}
