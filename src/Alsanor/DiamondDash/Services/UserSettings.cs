/*
 * Keeps the player's sound, notification and ad-personalisation choices and persists them under
 * one storage key through the shared serializer base class. Each setter updates its field and
 * saves at once; the notification and personalisation setters also pass the change on to the
 * injected notification or ad service. Language is handled differently: it is read from and
 * written to the localization service rather than stored here.
 */
using Alsanor.DiamondDash.Foundation.Injection;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Services.VideoAds;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services
{
    /// <summary>
	/// User settings service.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class UserSettings : CommonSerializer<UserSettings>
    {
        private const string PlayerPrefsKey = "UserSettingsService";

        [Inject]
	    private LocalNotifications _localNotifications;

	    [Inject]
	    private IVideoAdsService _videoAdService;

        /// <summary>
        /// Only members marked JsonProperty are written because the class opts in, so the injected
        /// services are never serialized. All three flags start true until stored values are
        /// loaded.
        /// </summary>
        [JsonProperty]
		private bool _soundEnabled = true;

        [JsonProperty]
		private bool _notificationsEnabled = true;

        [JsonProperty]
		private bool _adPersonalised = true;

        public LocalizationConstants.Language Language
		{
			get { return LocalizationService.GetCurrentLanguage(); }
		}

		public bool SoundEnabled
		{
			get{ return _soundEnabled; }
		}

		public bool NotificationsEnabled
		{
			get{ return _notificationsEnabled; }
		}

		public bool AdPersonalised
		{
			get{ return _adPersonalised; }
		}

		public void Initialize ()
		{
			LoadInto (PlayerPrefsKey);
		}

		/// <summary>
		/// Sets the language.
		/// </summary>
		/// <param name="newLanguage">New language.</param>
		public void SetLanguage (LocalizationConstants.Language newLanguage)
		{
			Tracking.Tracking.Track ("event", new System.Collections.Generic.Dictionary<string, object>()
			{
                {"type", "language_change"},
                {"param", newLanguage.ToString()}
            });

			// Language is not a field of this class, so instead of the private Save this flushes
			// PlayerPrefs directly.
			LocalizationService.Instance.PreferredLanguage = newLanguage;

			UnityEngine.PlayerPrefs.Save();
		}

		/// <summary>
		/// Sets the notifications.
		/// </summary>
		/// <param name="enabled">If set to <c>true</c> enabled.</param>
		public void SetNotifications (bool enabled)
		{
			_notificationsEnabled = enabled;
			if (!enabled)
			{
			    // Disabling cancels every scheduled local notification; enabling again does not
			    // schedule anything here.
			    _localNotifications.CancelAllNotifications();
			}
			Save ();
		}

		/// <summary>
		/// Sets the sounds.
		/// </summary>
		/// <param name="enabled">If set to <c>true</c> enabled.</param>
		public void SetSounds (bool enabled)
		{
			_soundEnabled = enabled;
			Save ();
		}


		/// <summary>
		/// Sets ad personalisation
		/// </summary>
		/// <param name="enabled">If set to <c>true</c> enabled.</param>
		public void SetAdPersonalisation(bool enabled)
		{
			_adPersonalised = enabled;
			Save();
		    _videoAdService.SetGdprConsent(enabled);
		}

		private void Save ()
		{
			Save(PlayerPrefsKey);
		}
	}
}
