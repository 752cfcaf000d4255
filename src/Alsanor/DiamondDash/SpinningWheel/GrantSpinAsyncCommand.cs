/*
 * Decides whether the player may spin the wheel and records the answer in SpinGranted. Offline
 * shows the offline popup and grants nothing, and a free spin is granted outright. A gold spin is
 * granted only when the balance covers it; otherwise the gold shop opens.
 */
using System.Collections;
using JetBrains.Annotations;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.SpinningWheel
{
	public class GrantSpinAsyncCommand : BaseAsyncCommand
	{
		[Inject]
		[UsedImplicitly]
		private CommandFactory _commandFactory;

		[Inject]
		[UsedImplicitly]
		private IMainPlayer _mainPlayer;

		/// <summary>
		/// Stays false unless a branch grants the spin; any other spin type leaves it false.
		/// </summary>
		public bool SpinGranted;

		public IEnumerator Run(WheelType wheelType, SpinningWheelSpinningType spinType, TimeoutBehaviourType timeoutBehaviourType)
		{
			if (NetworkHelper.IsOffline())
			{
				_commandFactory.Get<ShowOfflinePopupAsyncCommand>().ExecuteAsync();
				yield break;
			}

			if (spinType == SpinningWheelSpinningType.FreeSpin)
			{
				SpinGranted = true;
			}
			else if (spinType == SpinningWheelSpinningType.SpendGold)
			{
				yield return RunSpendGold(wheelType, timeoutBehaviourType);
			}
		}

		public IEnumerator RunSpendGold(WheelType wheelType, TimeoutBehaviourType timeoutBehaviourType) {
			if (HasEnoughGoldToSpin(wheelType)) {
				SpinGranted = true;
				yield break;
			}

			// The shop is opened without being awaited, and SpinGranted stays false.
			ShowShopGoldAsyncCommand command = _commandFactory.Get<ShowShopGoldAsyncCommand>();
			command.ExecuteAsync();
		}

		private bool HasEnoughGoldToSpin(WheelType wheelType)
		{
			// Needs 5 gold for the diamond wheel and 2 for any other wheel; this only compares the
			// balance and subtracts nothing.
			int requiredGold = wheelType == WheelType.DiamondWheel
				? 5
				: 2;

			return _mainPlayer.Gold.Amount >= requiredGold;
		}
	}
}
