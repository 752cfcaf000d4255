/*
 * Starts the Adjust SDK with the device id attached to sessions, then tracks named events,
 * purchases with revenue and an event on each Facebook login. Initialize needs the injected
 * Facebook service, because it subscribes to that service's login signal.
 */
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.Services
{
	public class AdjustService : UnityEngine.MonoBehaviour, IAdjustService
	{
		#region Dependency injection

		[Inject] private IFacebookIntegrationService _facebookIntegrationService;

		#endregion

		public void Initialize()
		{
			// Only the production environment reports to Adjust production; every other
			// environment goes to sandbox.
			com.adjust.sdk.AdjustEnvironment environment = SbsEnvironment.Env == SbsEnvironment.Type.PRODUCTION ?  com.adjust.sdk.AdjustEnvironment.Production : com.adjust.sdk.AdjustEnvironment.Sandbox ;
			string mid = Alsanor.DeviceInfo.DeviceId.uniqueIdentifier;

			com.adjust.sdk.Adjust.addSessionCallbackParameter("mid", mid);
			com.adjust.sdk.Adjust.addSessionPartnerParameter ("mid", mid);
			// The true argument allows the Suppress log level set below to take effect.
			com.adjust.sdk.AdjustConfig adjustConfig = new com.adjust.sdk.AdjustConfig("YOUR_ADJUST_APP_TOKEN", environment, true);
			adjustConfig.setLogLevel(com.adjust.sdk.AdjustLogLevel.Suppress);

			com.adjust.sdk.Adjust.start(adjustConfig);
			_facebookIntegrationService.LoginCompleteSignal.AddListener (OnFacebookLogin);
		}

		public void Track(string eventName)
		{
			com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent(eventName));
		}

		public void TrackPurchase(double amount, string currencyCode)
		{
			// The revenue is attached to a fixed event token.
			var purchaseEvent = new com.adjust.sdk.AdjustEvent("2rejvp");
			purchaseEvent.setRevenue(amount, currencyCode);
			com.adjust.sdk.Adjust.trackEvent(purchaseEvent);
		}

		void OnFacebookLogin() {
			Track ("5vgjpm");
		}
	}
}
