namespace Alsanor.DiamondDash.CoreGame.MainMenu.Settings
{
	using Backend;
	using DiamondDash.Services;
	using DiamondDash.Services.Achievements;
	using DiamondDash.Services.Social.Facebook;
	using Utils;
	using Foundation.Commands;
	using Foundation.Injection;
	using Foundation.SceneRoot;
	using MainMenu.Popup;
	using DiamondDash.Services.Helpshift;
	using System.Threading;
	using System.Diagnostics;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;

	/// <summary>
	/// Settings modal that mirrors UserSettings into toggles and dropdowns and writes changes back
	/// through their listeners. It also shows the user id, device id and app version. Configure
	/// sets the initial state and the dropdown callbacks, while Start attaches the toggle and help
	/// listeners. Changing the orientation asks for confirmation, then saves the new screen format
	/// and ends the process.
	/// </summary>
	public class SettingsRoot : ModalSceneRoot
	{
		#region FIELDS

		#region Inject

		[Inject] private IBackend _backend;

		[Inject] private IAchievementManager _achievementManager;

		[Inject] private CommandFactory _commandFactory;

		[Inject] private UserSettings _userSettings;

		[Inject] private AppVersionService _appVersion;

		[Inject] private IFacebookManager _facebookManager;

		#endregion

		[Header("Settings General")]
		[SerializeField]
		private Button _helpBtn;

		[SerializeField]
		private LanguagesDropdown _languagesDropdown;

		[SerializeField]
		private OrientationDropdown _orientationDropdown;

		[SerializeField]
		private Toggle _notificationsToggle;

		[SerializeField]
		private Toggle _soundsToggle;

		[SerializeField]
		private Toggle _adsToggle;

		[Header("Info container")]
		[SerializeField]
		private TextMeshProUGUI _userIdText;

		[SerializeField]
		private TextMeshProUGUI _deviceIdText;

		[SerializeField]
		private TextMeshProUGUI _versionText;

		/// <summary>
		/// Holds the orientation picked in the dropdown until the restart prompt is answered.
		/// </summary>
		private OrientationDropdown.Orientation _orientation;

		#endregion

		#region METHODS
		public void Configure()
		{
			// Toggle values are assigned here, but their listeners are only added in Start.
			// Assignments made before Start therefore do not write back to UserSettings.
			_notificationsToggle.isOn = _userSettings.NotificationsEnabled;
			_soundsToggle.isOn = _userSettings.SoundEnabled;
			_adsToggle.isOn = _userSettings.AdPersonalised;
			_languagesDropdown.Configure(_userSettings.Language, OnLanguageChanged);

			// Appends to the label text already in the scene, keeping the label's existing prefix.
			// A second Configure call would append again.
			_userIdText.text += _backend.GetUserId() ;
			_deviceIdText.text += _backend.GetDeviceId();
			_versionText.text +=  _appVersion.CurrentVersionAsString;

			// The dropdown's initial entry comes from the current screen shape, not from a stored
			// setting.
			OrientationDropdown.Orientation orientation =
					ScreenFormatDetectionHelper.IsPortrait()
						? OrientationDropdown.Orientation.portrait
						: OrientationDropdown.Orientation.landscape;

			_orientationDropdown.Configure(orientation, OnOrientationChanged);
		}

		private void Start()
		{
			_helpBtn.onClick.AddListener(OnHelpPressed);
			_notificationsToggle.onValueChanged.AddListener(OnNotificationsToggled);
			_soundsToggle.onValueChanged.AddListener(OnSoundToggled);
			_adsToggle.onValueChanged.AddListener(OnAdsToggled);
		}

		private void OnOrientationChanged(OrientationDropdown.Orientation newOrientation)
		{

			// Stored before the prompt because the prompt callback runs later and OnRestartPressed
			// reads this field.
			_orientation = newOrientation;
			_commandFactory
				.Get<ShowPromptPopupAsyncCommand>()
				.ShowPrompt(yes =>
				{
					// Declining leaves the dropdown on the new entry but saves nothing.
					if (yes)
					{
						OnRestartPressed();
					}
				});
		}

		private void OnLanguageChanged(LocalizationConstants.Language newLanguage)
		{
			_userSettings.SetLanguage(newLanguage);
		}

		private void OnSoundToggled(bool isSelected)
		{
			_userSettings.SetSounds(isSelected);
		}

		private void OnNotificationsToggled(bool isSelected)
		{
			_userSettings.SetNotifications(isSelected);
		}

		private void OnAdsToggled(bool isSelected)
		{
			_userSettings.SetAdPersonalisation(isSelected);
		}

		private void OnHelpPressed()
		{
			_commandFactory.Get<HelpshiftShowFAQCommand>().ExecuteAsync();
		}

		public void OnAboutPressed()
		{
			_facebookManager.Logout();
		}

		public void OnAchievementsPressed()
		{
			_achievementManager.ShowNativeAchievementUi();
		}
		private void OnRestartPressed()
		{
			// Maps the chosen value to the saved screen format: portrait to Portrait, anything
			// else to Landscape.
			ScreenFormatDetectionHelper.SetSavedScreenFormat(_orientation == OrientationDropdown.Orientation.portrait
										 ? ScreenFormatDetectionHelper.ScreenFormat.Portrait
										 : ScreenFormatDetectionHelper.ScreenFormat.Landscape);
			ScreenFormatDetectionHelper.GetSavedScreenFormat();
			// Blocks the calling thread for half a second before the process is terminated.
			Thread.Sleep(500);
			// Ends the running app immediately, after the screen format has been saved.
			Process.GetCurrentProcess().Kill();
		}

		#endregion
	}
}
