/*
 * Offers an interstitial ad at most once per change in the total rounds played. Initialize records
 * the current round total. HasNotification asks the ad service for its state and requires an
 * available offer, the unlocked Interstitials feature, a round total that differs from the stored
 * one, and a network connection. RunNotificationInternal stores the round total and starts the
 * show command.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services.InterstitialAds;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Utils;
using static Alsanor.DiamondDash.Services.Cooldowns;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
	public class InterstitialNotification : NotificationProvider
	{
		[Inject] private GlobalTournamentModel _gtModel;
		[Inject] private CommandFactory _commandFactory;
		[Inject] private GameFeatures _gameFeatures;
		[Inject] private IInterstitialAdsService _interstitialAds;

		private int _lastRoundTriggered;

		public override bool IsMandatory => false;
		public override string TrackingPopupName => "interstitial";
		protected override Type? CooldownType => Cooldowns.Type.Interstitials;

		private int RoundsPlayed { get { return Alsanor.Tracking.Tracking.roundTracker.PersistentRoundData.data.playedRoundsInTotal; } }


		public override void Initialize()
		{
			// Starting from the current total means no ad until a round is played: with 10 rounds
			// at start, checks fail until the total reaches 11.
			_lastRoundTriggered = RoundsPlayed;
		}

		protected override bool HasNotification()
		{
			var adState = _interstitialAds.GetState();
			if (adState != InterstitialAdState.OfferAvailable)
			{
				// When no offer is ready, a refresh is requested and this check fails; a later
				// check reads the state again.
				_commandFactory.Get<RefreshInterstitialAdCommand>().Execute();
				return false;
			}

			UnityEngine.Debug.Log("[InterstitialNotification] Interstitial state: " + adState);

			var currentRounds = RoundsPlayed;
			return _gameFeatures.IsUnlocked(GameFeature.Interstitials)
				&& currentRounds != _lastRoundTriggered
				&& NetworkHelper.IsOnline()
				&& adState == InterstitialAdState.OfferAvailable;
		}

		protected override IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun)
		{
			_lastRoundTriggered = RoundsPlayed;

			// The show command is started and not waited on; returning null hands back no
			// enumerator to wait for.
			_commandFactory.Get<ShowInterstitialAdCommand>().ExecuteAsync("eor");

			return null;
		}
	}
}
