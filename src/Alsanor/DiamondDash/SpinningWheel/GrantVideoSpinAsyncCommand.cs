/*
 * Grants a wood spin for watching a video ad. Offline shows the offline popup and grants nothing.
 * Otherwise the video is shown, and only a result of End applies the video reward transaction with
 * the next cooldown and reset times, shows the reward popup and sets SpinGranted.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Services.VideoAds;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.SpinningWheel
{
	public class GrantVideoSpinAsyncCommand : BaseAsyncCommand
	{
		[Inject]
		[UsedImplicitly]
		private CommandFactory _commandFactory;

		[Inject]
		[UsedImplicitly]
		private IMainPlayer _mainPlayer;

		public bool SpinGranted;

		public IEnumerator Run()
		{
			if (NetworkHelper.IsOffline())
			{
				_commandFactory.Get<ShowOfflinePopupAsyncCommand>().ExecuteAsync();
				yield break;
			}

			yield return RunWatchVideo();
		}

		public IEnumerator RunWatchVideo()
		{
			ShowVideoAdCommand watchVideoCommand = _commandFactory.Get<ShowVideoAdCommand>();
			yield return watchVideoCommand.ExecuteAsync("spinner");

			// Any other result leaves SpinGranted false and changes nothing.
			if (watchVideoCommand.Result == ShowVideoAdCommand.ShowResult.End)
			{
				DateTime now = DateTime.UtcNow;
				DateTime nextVideoSpinTime = now.AddSeconds(NormalVideoSpinCooldown);
				// The reset falls at the next UTC midnight: a video at 18:30 UTC sets it to 00:00
				// UTC of the following day. The cooldown counts from the same moment.
				DateTime nextVideosWatchedResetTime = now.AddDays(1).Date;

				var videoRewardTransaction = new SpinningWheelVideoRewardTransaction(nextVideoSpinTime, nextVideosWatchedResetTime);
				_mainPlayer.ExecuteTransaction(videoRewardTransaction);

				yield return _commandFactory.Get<ShowAdOfferRewardPopupAsyncCommand>().ExecuteAsync(
					L.Format("income_earned"),
					RewardTypeLocalizer.GetSubheaderText(RewardType.WoodSpin, 1),
					new System.Collections.Generic.Dictionary<RewardType, int> { { RewardType.WoodSpin, 1 } },
					playIntroSound: true,
					playOutroSound: true
				);

				SpinGranted = true;
			}
		}

		private const int NormalVideoSpinCooldown = DdConfiguration.Menu.SpinningWheel.WatchVideoBlockNextSpinDurationInSeconds; // 10 min
	}
}
