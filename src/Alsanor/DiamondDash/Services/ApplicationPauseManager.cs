using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.InterstitialAds;
using Alsanor.DiamondDash.Services.Payment;
using Alsanor.DiamondDash.Services.Social.Facebook;
using Alsanor.DiamondDash.Services.VideoAds;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services
{
    /// <summary>
    /// Application controller.
    /// takes care of application pausing logic. 
    /// </summary>
    public class ApplicationPauseManager
    {
		#region Dependency injection

		[Inject]
	    private CommandFactory _commandFactory;
		[Inject]
		private IFacebookManager _facebookManager;
		[Inject]
		private IAPController _iapController;
		[Inject]
		private IPromotionManager _promotionManager;
		[Inject]
		private IVideoAdsManager _videoManager;

		#endregion

        /// <summary>
        /// Called when [application pause]
        /// </summary>
        /// <param name="paused">If set to <c>true</c> paused.</param>
        public void OnApplicationPause(bool paused)
        {
            WooDebug.Log("[APP] paused: " + paused);
            // Only resuming does work; pausing only logs.
            if (!paused)
            {
                if (ShouldExecuteNewGameSession())
                {
                    ExecuteNewGameSession();
                }

                _commandFactory.Get<RefreshInterstitialAdCommand>().Execute();
            }
        }

        /// <summary>
        /// checks if there is no purchase request, since during purchases application is lost focus, but we want to continue game normally
        /// </summary>
        private bool ShouldExecuteNewGameSession()
        {
            // Store purchase dialogs send the app to the background, so resuming from one
            // continues the current session instead of starting a new one.
            return !_iapController.IsStorePurchasing;
        }

        private void ExecuteNewGameSession()
        {
			// Gift links are handled first, since returning from a link is one way the app gets
			// resumed.
			_facebookManager.HandleGiftLink();

			// Started without waiting; calls that time out are dropped from the queue rather than
			// retried.
			_commandFactory.Get<SynchronizeBackendAsyncCommand>().ExecuteAsync(false, Backend.TimeoutBehaviourType.DiscardFromQueue);           
			
			//should execute after backend session call , since this will change gameSessionCount and causes error in querycall 
			_commandFactory.Get<IncreaseGameSessionCountCommand>().Execute();
			
			// The session count increase comes before the error service is told a new session
			// started.
			ErrorService.Instance.NotifySessionStart();
			
			//notify video manager player is new session
			_videoManager.XpBoostPopupSeen = false;
			
			_commandFactory.Get<RefreshVideoAdsCommand>().Execute();
			
			// AfterLogin promotions are re-checked on every resume, as on a fresh login.
			_promotionManager.CheckForEnqueuablePromotionForTrigger(PromoTrigger.AfterLogin);
        }
    }
}
