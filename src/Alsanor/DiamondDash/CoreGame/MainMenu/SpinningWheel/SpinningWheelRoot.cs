/*
 * Runs the modal spinning-wheel scene that holds a wooden and a diamond wheel controller, only one
 * of which is shown at a time. Configure wires both controllers to this root, hides them, and lets
 * ChangeWheel or ChangeToWheelWithFreeSpins pick the wheel to show, taking feature unlocks and
 * spin tickets into account. A spin request starts SpinRoutine, which checks the network, locks
 * input, asks a command to grant the spin, computes the result locally, takes any gold cost at
 * once, and runs the backend grant alongside the wheel animation. A failed grant refunds the gold;
 * a successful one updates inventory and missions and shows reward popups. The input lock token
 * and the interaction blocker are shared by every exit path of a spin and by Dismiss.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.CoreGame.MainMenu.Hud;
using Alsanor.DiamondDash.CoreGame.MainMenu.Popup;
using Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup;
using Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel.SWJackpotInfo;
using Alsanor.DiamondDash.CoreGame.Services;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Missions;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Helpshift;
using Alsanor.DiamondDash.Services.SpinningWheel;
using Alsanor.DiamondDash.Services.VideoAds;
using Alsanor.DiamondDash.Services.GameTracking;
using Alsanor.DiamondDash.SpinningWheel;
using Alsanor.DiamondDash.Utils;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using System;
using Alsanor.DiamondDash.Transitions;
using Alsanor.Tracking;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel
{
	public class SpinningWheelRoot : ModalSceneRoot
	{
		/// <summary>
		/// Both controllers stay hidden and non-interactable until ChangeWheel turns on exactly one
		/// of them.
		/// </summary>
		[SerializeField]
		private SpinningWheelController _woodenWheelController;
		[SerializeField]
		private SpinningWheelController _diamondWheelController;
		[SerializeField]
		private SpinningWheelJackpotView _jackpotView;
		[SerializeField]
		private Button _jackpotInfoButton;
		/// <summary>
		/// Active from the start of a spin (after the offline check) until every exit path of
		/// SpinRoutine clears it again.
		/// </summary>
		[SerializeField]
		private GameObject _interactionBlocker;
		/// <summary>
		/// These views get their dependencies from _injector.Inject in Configure and have their
		/// ViewType set there.
		/// </summary>
		public SpinsNotificationView SpinAmountWoodenWheel;
		public SpinsNotificationView SpinAmountDiamondWheel;

		[Inject]
		private SpinningWheelConfiguration _spinningWheelConfiguration;

		[Inject]
		private CommandFactory _commandFactory;

		[Inject]
		private IMainPlayer _mainPlayer;

		[Inject]
		private IVideoAdsService _videoAdsService;

		[Inject]
		private IRegularEventsModel _regularEvents;

		[Inject]
		private GameFeatures _gameFeatures;

		[Inject]
		private IFunnelTracking _funnelTracking;

		[Inject]
		private IMissionsManager _missionsManager;

		[Inject]
		private EffectManager _effectManager;

		[Inject]
		private Injector _injector;

		[Inject]
		private NetworkStateChangeManager _networkStateChangeManager;

		/// <summary>
		/// Non-null only between LockInput in SpinRoutine and UnlockInputIfRequired, which nulls it
		/// so one lock is released at most once.
		/// </summary>
		private BlockInputToken _activeBlockInputToken;

		#region Init

		/// <summary>
		/// Needs the injected fields, so it must run after injection and before any spin or wheel
		/// switch.
		/// </summary>
		public void Configure(WheelType? initialWheelType = null, bool hideNavBar = false)
		{
			if (hideNavBar)
				_navBarTransition = SceneTransition.Hide;

			// Each controller gets this root, its wheel type and the shared services, then its
			// reward entries, and stays non-interactable until ChangeWheel enables it after its
			// delay.
			_woodenWheelController.Setup(this, WheelType.WoodenWheel, _mainPlayer, _videoAdsService, _regularEvents, _commandFactory, _gameFeatures);
			_woodenWheelController.requestWheelSwitchSignal.AddListener(OnWheelSwitchRequested);
			_woodenWheelController.ConfigureWheelEntries(_spinningWheelConfiguration.WoodenWheelRewards);
			_woodenWheelController.IsInteractable = false;

			_diamondWheelController.Setup(this, WheelType.DiamondWheel, _mainPlayer, _videoAdsService, _regularEvents, _commandFactory, _gameFeatures);
			_diamondWheelController.requestWheelSwitchSignal.AddListener(OnWheelSwitchRequested);
			_diamondWheelController.ConfigureWheelEntries(_spinningWheelConfiguration.DiamondWheelRewards);
			_diamondWheelController.IsInteractable = false;

			// Hiding both here leaves ChangeWheel as the only place that shows a wheel.
			_woodenWheelController.gameObject.SetActive(false);
			_diamondWheelController.gameObject.SetActive(false);

			_interactionBlocker.SetActive(false);

			// An explicit wheel type still passes through ChangeWheel, which replaces it when only
			// one wheel is unlocked.
			if (initialWheelType != null)
			{
				StartCoroutine(ChangeWheel(initialWheelType.Value));
			}
			else
			{
				// The returned coroutine is not awaited; without an explicit type the wooden wheel
				// is only the fallback when no tickets decide.
				ChangeToWheelWithFreeSpins(WheelType.WoodenWheel);
			}

			var isWoodenWheelUnlocked = _gameFeatures.IsUnlocked(GameFeature.WoodenWheel);
			var isDiamondWheelUnlocked = _gameFeatures.IsUnlocked(GameFeature.DiamondWheel);

			// When neither wheel is unlocked, ChangeWheel also shows nothing, so the jackpot view
			// is hidden to match.
			if (!isWoodenWheelUnlocked && !isDiamondWheelUnlocked)
			{
				_jackpotView.gameObject.SetActive(false);
			}

			// At most one feature-opened event is sent per call; the wooden wheel wins if both
			// unlocked this level.
			if (_gameFeatures.IsUnlockedThisLevel(GameFeature.WoodenWheel))
			{
				_funnelTracking.TrackFeatureOpened("woodenwheel");
			}
			else if (_gameFeatures.IsUnlockedThisLevel(GameFeature.DiamondWheel))
			{
				_funnelTracking.TrackFeatureOpened("diamondwheel");
			}
			_injector.Inject(SpinAmountWoodenWheel);
			SpinAmountWoodenWheel.ViewType = SpinsNotificationView.SpinsAmountViewType.Wood;

			_injector.Inject(SpinAmountDiamondWheel);
			SpinAmountDiamondWheel.ViewType = SpinsNotificationView.SpinsAmountViewType.Diamond;

			// Removed again in OnDestroy.
			_networkStateChangeManager.OnNetworkReachabilityChange.AddListener(OnNetworkStateChanged);
		}

		/// <summary>
		/// Going offline closes the scene through the back-button path, whether or not a spin is
		/// running.
		/// </summary>
		private void OnNetworkStateChanged(NetworkStateChangeManager.OnlineState state)
		{
			if (state == NetworkStateChangeManager.OnlineState.Offline)
			{
				OnBackButton();
			}
		}

		/// <summary>
		/// Undoes the listeners added in Configure and the jackpot info listener that
		/// UpdateJackpotView adds.
		/// </summary>
		protected override void OnDestroy()
		{
			_woodenWheelController.requestWheelSwitchSignal.RemoveListener(OnWheelSwitchRequested);
			_diamondWheelController.requestWheelSwitchSignal.RemoveListener(OnWheelSwitchRequested);
			_networkStateChangeManager.OnNetworkReachabilityChange.RemoveListener(OnNetworkStateChanged);
			_jackpotInfoButton.onClick.RemoveAllListeners();

			base.OnDestroy();
		}

		/// <summary>
		/// Does nothing when no token is held, so every spin exit path and Dismiss can call it
		/// without tracking whether input was already released.
		/// </summary>
		private void UnlockInputIfRequired()
		{
			if (_activeBlockInputToken != null)
			{
				_blockInput.UnlockInput(_activeBlockInputToken);
				_activeBlockInputToken = null;
			}
		}

		/// <summary>
		/// Fire-and-forget command; the FAQ identifier is passed as given.
		/// </summary>
		public void OnHelpPressed()
		{
			_commandFactory.Get<HelpshiftShowFAQCommand>().ExecuteAsync("2467");
		}

		/// <summary>
		/// Releases a lock held by a running spin so closing mid-spin does not leave input locked.
		/// </summary>
		public override void Dismiss()
		{
			UnlockInputIfRequired();
			base.Dismiss();
		}
		#endregion

		#region RewardSpinning

		/// <summary>
		/// Runs the spin as a coroutine on this root; cheatOverrideResult is forwarded unchanged to
		/// the result calculation.
		/// </summary>
		public void OnSpinRequested(WheelType wheelType, SpinningWheelSpinningType spinType, float initialVelocity, int? cheatOverrideResult = null)
		{
			StartCoroutine(SpinRoutine(wheelType, spinType, initialVelocity, cheatOverrideResult));
		}

		/// <summary>
		/// Diamond wheel costs 5 gold; every other type, including the wooden wheel, costs 2.
		/// </summary>
		public static int GetRequiredGoldToSpin(WheelType spinningWheelType)
		{
			int costs = spinningWheelType == WheelType.DiamondWheel ? 5 : 2;
			return costs;
		}

		/// <summary>
		/// Order matters: grant check, result, local gold deduction, backend grant started in
		/// parallel with the wheel animation, wait for the grant, then either roll back or apply
		/// rewards.
		/// </summary>
		private IEnumerator SpinRoutine(WheelType wheelType, SpinningWheelSpinningType spinType, float initialVelocity, int? cheatOverrideResult = null)
		{
			// The offline path returns before the blocker and input lock are set, so nothing needs
			// undoing.
			if (NetworkHelper.IsOffline())
			{
				_commandFactory.Get<ShowOfflinePopupAsyncCommand>().ExecuteAsync();
				yield break;
			}

			_interactionBlocker.SetActive(true);

			// Kept in a field so every exit path below and Dismiss can release it.
			_activeBlockInputToken = _blockInput.LockInput("spin");

			SpinningWheelController targetWheelController = GetTargetWheelController(wheelType);
			var handleSpinRequirementsCommand = _commandFactory.Get<GrantSpinAsyncCommand>();
			// Waits for the grant command; on timeout it is discarded from the queue rather than
			// retried.
			yield return handleSpinRequirementsCommand.Run(wheelType, spinType, TimeoutBehaviourType.DiscardFromQueue);
			// A denied spin has spent nothing yet, so it only re-enables the wheel and releases
			// the blocker and input.
			if (!handleSpinRequirementsCommand.SpinGranted)
			{
				targetWheelController.IsInteractable = true;
				_interactionBlocker.SetActive(false);

				UnlockInputIfRequired();
				yield break;
			}
			var spinResult = _commandFactory.Get<CalculateNextSpinResultCommand>().Execute(wheelType, cheatOverrideResult);
			int requiredGold = 0;
			// For gold spins the cost goes into the result's backend rewards delta as a negative
			// gold delta (e.g. diamond wheel: GoldDelta -5) and is also taken locally before the
			// gold flies to the wheel.
			if (spinType == SpinningWheelSpinningType.SpendGold)
			{
				requiredGold = GetRequiredGoldToSpin(wheelType);
				spinResult.RewardBE.RewardsDelta.AddNullables(new MissionEoRCall.RewardsDelta { GoldDelta = -requiredGold });
				//instant update local inventory
				_mainPlayer.ExecuteTransaction(new UpdateResourcesTransaction(RewardType.Gold, -requiredGold));

				yield return _effectManager.AnimateResourceFromHudTo(ResourceType.Gold, targetWheelController.GetFlyToTransform(), requiredGold);
			}

			if (wheelType == WheelType.DiamondWheel)
			{
				AudioManager.PlayOneShot(AudioManager.AvailableSounds.DiamondWheelChimes);
			}

			// The jackpot view shows the result's state before the wheel spins; clearing the info
			// button stops presses during the spin until UpdateJackpotView rebinds it.
			UpdateJackpotViewBySpinResult(spinResult);
			var grantResultCommand = _commandFactory.Get<GrantSpinResultAsyncCommand>();
			// Started without waiting, so the backend grant runs while the wheel animates; the
			// WaitUntil below joins the two.
			grantResultCommand.ExecuteAsync(spinResult, wheelType);
			yield return targetWheelController.SpinToResult(spinResult.RewardIndex, initialVelocity);

			// Realtime wait, so the pause after the wheel stops does not depend on Time.timeScale.
			yield return new WaitForSecondsRealtime(0.5f);

			yield return new WaitUntil(() => grantResultCommand.Finished);

			// On failure input and the wheel are released first, then the gold taken above is
			// returned locally with a reverse fly animation; requiredGold is above zero only for
			// gold spins.
			if (!grantResultCommand.Successful)
			{
				UnlockInputIfRequired();
				_commandFactory.Get<ShowErrorPopupAsyncCommand>().ExecuteAsync();

				targetWheelController.IsInteractable = true;
				_interactionBlocker.SetActive(false);

				if (requiredGold > 0)
				{
					//rollback transaction
					_mainPlayer.ExecuteTransaction(new UpdateResourcesTransaction(RewardType.Gold, requiredGold));

					yield return _effectManager.AnimateResourceToHudFrom(ResourceType.Gold, targetWheelController.GetFlyToTransform(), requiredGold);
				}

				yield break;
			}

			// From here the grant succeeded: track, apply the spin transaction locally, count one
			// mission step for this wheel's type and save missions.
			Track(wheelType, spinType, spinResult);

			//instant update local inventory
			_mainPlayer.ExecuteTransaction(new SpinningWheelSpinTransaction(wheelType, spinType));
			_missionsManager.ProgressTracker.TrackProgress(wheelType == WheelType.DiamondWheel ? MissionType.MissionSpinWheelDiamond : MissionType.MissionSpinWheelWood, 1);
			_missionsManager.SaveIfDirty();

			AudioManager.PlayOneShot(AudioManager.AvailableSounds.HighcoreGain);

			yield return targetWheelController.PlayFlashEntryAnimation(spinResult.RewardIndex);

			// Input is released after the flash animation but before the reward popups, which are
			// awaited below.
			UnlockInputIfRequired();

			// A jackpot exists when JackpotDelta is non-null; the first popup then skips its outro
			// sound and a second jackpot popup follows.
			bool wonJackpot = spinResult.JackpotDelta != null;
			yield return ShowRewardOverlay(spinResult.RewardType, spinResult.Reward.GetRewardValue(), playOutroSound: !wonJackpot);

			if (wonJackpot)
			{
				AudioManager.PlayOneShot(AudioManager.AvailableSounds.FriendPassed);
				yield return ShowRewardOverlay(spinResult.JackpotType, spinResult.JackpotDelta.GetUnlimitedTime(), isJackpot: true);
			}
			// After the popups the jackpot view is reloaded from inventory and its info button
			// rebound, then the wheel may switch to one that still has tickets.
			UpdateJackpotView(wheelType);
			_interactionBlocker.SetActive(false);
			targetWheelController.IsInteractable = true;

			yield return ChangeToWheelWithFreeSpins(wheelType);
		}

		/// <summary>
		/// Returns the popup command's coroutine so callers can wait for the popup to close; the
		/// amount shown is 0 when the localizer says this reward type shows no amount text.
		/// </summary>
		private Coroutine ShowRewardOverlay(RewardType rewardType, int rewardValue, bool isJackpot = false, bool playOutroSound = true)
		{
			var title = isJackpot ? L.Format("income_jackpot") : L.Format("income_won");
			var subHeader = RewardTypeLocalizer.GetSubheaderText(rewardType, rewardValue);
			int targetPopupRewardAmount = RewardTypeLocalizer.ShowRewardAmountText(rewardType) ? rewardValue : 0;

			var showRewardPopupCommand = _commandFactory.Get<ShowSpinningWheelRewardPopupAsyncCommand>();
			return showRewardPopupCommand.ExecuteAsync(title, subHeader, new Dictionary<RewardType, int> { { rewardType, targetPopupRewardAmount } }, false, playOutroSound);
		}
		#endregion

		#region WheelSwitching
		/// <summary>
		/// The request carries the wheel being shown, and the switch goes to the other one.
		/// </summary>
		private void OnWheelSwitchRequested(WheelType wheelType)
		{
			WheelType switchToWheelType = wheelType == WheelType.DiamondWheel? WheelType.WoodenWheel:WheelType.DiamondWheel;
			AudioManager.PlayOneShot(AudioManager.AvailableSounds.WheelChange);
			StartCoroutine(ChangeWheel(switchToWheelType));
		}

		/// <summary>
		/// Tickets decide first (diamond before wooden, else defaultWheel), then unlock state
		/// overrides: e.g. diamond tickets 1 with only the wooden wheel unlocked still gives the
		/// wooden wheel. Returns null and switches nothing when neither wheel is unlocked.
		/// </summary>
		Coroutine ChangeToWheelWithFreeSpins(WheelType defaultWheel)
		{
			WheelType switchToWheelType = defaultWheel;

			var spinTicketsDiamond = _mainPlayer.GetSpinningWheelInventory(WheelType.DiamondWheel).GetSpinTickets();
			var spinTicketsWood = _mainPlayer.GetSpinningWheelInventory(WheelType.WoodenWheel).GetSpinTickets();
			if (spinTicketsDiamond > 0)
			{
				switchToWheelType = WheelType.DiamondWheel;
			}
			else if (spinTicketsWood > 0)
			{
				switchToWheelType = WheelType.WoodenWheel;
			}

			var isWoodenWheelUnlocked = _gameFeatures.IsUnlocked(GameFeature.WoodenWheel);
			var isDiamondWheelUnlocked = _gameFeatures.IsUnlocked(GameFeature.DiamondWheel);
			if (isWoodenWheelUnlocked && !isDiamondWheelUnlocked)
			{
				switchToWheelType = WheelType.WoodenWheel;
			}
			else if (!isWoodenWheelUnlocked && isDiamondWheelUnlocked)
			{
				switchToWheelType = WheelType.DiamondWheel;
			}
			else if (!isWoodenWheelUnlocked && !isDiamondWheelUnlocked)
			{
				return null;
			}

			return StartCoroutine(ChangeWheel(switchToWheelType));
		}

		/// <summary>
		/// Repeats the unlock override so a direct call can never show a locked wheel while the
		/// other is unlocked.
		/// </summary>
		IEnumerator ChangeWheel(WheelType wheelTargetType)
		{
			var isWoodenWheelUnlocked = _gameFeatures.IsUnlocked(GameFeature.WoodenWheel);
			var isDiamondWheelUnlocked = _gameFeatures.IsUnlocked(GameFeature.DiamondWheel);
			if (isWoodenWheelUnlocked && !isDiamondWheelUnlocked)
			{
				 wheelTargetType = WheelType.WoodenWheel;
			}
			else if (!isWoodenWheelUnlocked && isDiamondWheelUnlocked)
			{
				wheelTargetType = WheelType.DiamondWheel;
			}
			else if (!isWoodenWheelUnlocked && !isDiamondWheelUnlocked)
			{
				yield break;
			}

			// The wheel not targeted is always the one hidden, even if it was already hidden.
			SpinningWheelController fromWheel = wheelTargetType == WheelType.DiamondWheel ? _woodenWheelController : _diamondWheelController;
			SpinningWheelController toWheel = wheelTargetType == WheelType.DiamondWheel ? _diamondWheelController : _woodenWheelController;

			// Both are disabled during the switch; only the target is re-enabled after the
			// scaled-time delay below.
			fromWheel.IsInteractable = false;
			toWheel.IsInteractable = false;

			fromWheel.gameObject.SetActive(false);
			toWheel.gameObject.SetActive(true);

			SwitchCloseButton(toWheel);
			UpdateJackpotView(wheelTargetType);

			yield return new WaitForSeconds(0.25f);
			toWheel.IsInteractable = true;
		}
		#endregion

		#region WatchVideo

		/// <summary>
		/// Only the wooden controller is notified, and it is notified whatever the command's
		/// outcome.
		/// </summary>
		public void WatchVideo()
		{
			StartCoroutine(WatchVideoEnumerator());
		}

		private IEnumerator WatchVideoEnumerator()
		{
			var handleSpinRequirementsCommand = _commandFactory.Get<GrantVideoSpinAsyncCommand>();
			yield return handleSpinRequirementsCommand.Run();
			_woodenWheelController.AfterWatchVideo();
		}
		#endregion

		#region JackpotInfo
		/// <summary>
		/// Rebinds only when a close button is already set: the target wheel's close button
		/// replaces it and its listeners are reset to OnCloseButtonPressed.
		/// </summary>
		private void SwitchCloseButton(SpinningWheelController toWheel)
		{
			if(_closeButton != null){
				_closeButton = toWheel._closeButton;
				_closeButton.onClick.RemoveAllListeners();
				_closeButton.onClick.AddListener(OnCloseButtonPressed);
				_closeButton.gameObject.SetActive(true);
			}
		}

		private void UpdateJackpotViewBySpinResult(SpinningWheelSpinResult spinResult)
		{
			_jackpotView.UpdateState(spinResult.JackpotCount, spinResult.JackpotType);
			_jackpotInfoButton.onClick.RemoveAllListeners(); //Instant spin: This button might be pressed during spin.
		}

		/// <summary>
		/// The jackpot reward type comes from the configuration, keyed by the wheel's jackpots-won
		/// counter, while the bar shows the jackpot bar counter. The info button gets one listener
		/// for this wheel; an unknown type logs an error and leaves it with none.
		/// </summary>
		private void UpdateJackpotView(WheelType wheelType)
		{
			ISpinningWheelInventory targetInventory = _mainPlayer.GetSpinningWheelInventory(wheelType);
			var jackpotBarReward = _spinningWheelConfiguration.GetJackpotDelta(targetInventory.GetJackpotsWonCounter(), wheelType);
			RewardType jackpotRewardType = SpinningWheelReward.GetRewardType(_regularEvents, jackpotBarReward);

			_jackpotView.UpdateState(targetInventory.GetJackpotBarCounter(), jackpotRewardType);
			_jackpotInfoButton.onClick.RemoveAllListeners();
			switch (wheelType)
			{
				case WheelType.DiamondWheel:
					_jackpotInfoButton.onClick.AddListener(OnShowDiamondJackpotInfo);
					break;
				case WheelType.WoodenWheel:
					_jackpotInfoButton.onClick.AddListener(OnShowWoodenJackpotInfo);
					break;
				default:
					WooDebug.LogError("Jackpot info button: Found unknown wheel type. (" + wheelType + ")");
					break;
			}
		}

		/// <summary>
		/// Recomputes the jackpot reward from current inventory at press time, the same way
		/// UpdateJackpotView does.
		/// </summary>
		private void ShowJackpotInfo(WheelType wheelType)
		{
			var command = _commandFactory.Get<ShowSWJackpotInfoAsyncCommand>();
			var targetInventory = _mainPlayer.GetSpinningWheelInventory(wheelType);
			var jackpotRewardDelta = _spinningWheelConfiguration.GetJackpotDelta(targetInventory.GetJackpotsWonCounter(), wheelType);
			var jackpotRewardType = SpinningWheelReward.GetRewardType(_regularEvents, jackpotRewardDelta);
			command.ExecuteAsync(jackpotRewardType, jackpotRewardDelta.GetUnlimitedTime());

		}

		private void OnShowDiamondJackpotInfo()
		{
			ShowJackpotInfo(WheelType.DiamondWheel);
		}

		private void OnShowWoodenJackpotInfo()
		{
			ShowJackpotInfo(WheelType.WoodenWheel);
		}
		#endregion

		#region Tracking

		/// <summary>
		/// Builds the spinner tracking event. Lives add the reward value for an unlimited-life
		/// reward plus JackpotCount when the jackpot is also unlimited life; booster is set only
		/// for the five booster types, else "NULL"; gold and coins stay 0 unless the reward is that
		/// type.
		/// </summary>
		private void Track(WheelType wheelType, SpinningWheelSpinningType spinType, SpinningWheelSpinResult spinResult)
		{
			var totalLives = 0;
			var booster = "NULL";
			var gold = 0;
			var coins = 0;
			//lives
			if (spinResult.RewardType == RewardType.UnlimitedLife)
			{
				totalLives += spinResult.Reward.GetRewardValue();
			}
			if (spinResult.JackpotDelta != null && spinResult.JackpotType == RewardType.UnlimitedLife)
			{
				totalLives += spinResult.JackpotCount;
			}
			//booster
			if (spinResult.RewardType == RewardType.Bomb)
			{
				booster = "bomb";
			}
			else if (spinResult.RewardType == RewardType.Time)
			{
				booster = "time";
			}
			else if (spinResult.RewardType == RewardType.Color)
			{
				booster = "color";
			}
			else if (spinResult.RewardType == RewardType.Hole)
			{
				booster = "hole";
			}
			else if (spinResult.RewardType == RewardType.Sort)
			{
				booster = "sort";
			}
			//gold
			if (spinResult.RewardType == RewardType.Gold)
			{
				gold = spinResult.Reward.GetRewardValue();
			}
			//coins
			if (spinResult.RewardType == RewardType.Coins)
			{
				coins = spinResult.Reward.GetRewardValue();
			}
			//param def
			var paramDic = new Dictionary<string, object> {
				{"spinner_type",  wheelType == WheelType.WoodenWheel? "wood":"diamond"},

				{"jackpot_bar_percentage", GetTargetWheelInventory(wheelType).GetJackpotBarCounter() / 5f },
				{"reward_id", spinResult.RewardIndex},
				{"reward_type", spinResult.RewardType },
				{ "reward_amount", spinResult.Reward.GetRewardValue() },

				// Spinner Specific Parameters
				{"net_unlimited_lives", totalLives <= 0? "NULL": totalLives.ToString()},
				{"net_boost_type", booster},
				{"net_coins", coins},
				{"net_gold", gold},
			};

			// A spin type outside these three throws ArgumentOutOfRangeException, so no event is
			// sent.
			switch (spinType)
			{
				case SpinningWheelSpinningType.FreeSpin:
					paramDic["spin_type"] = "free";
					break;
				case SpinningWheelSpinningType.WatchVideo:
					paramDic["spin_type"] = "video";
					break;
				case SpinningWheelSpinningType.SpendGold:
					paramDic["spin_type"] = "gold";
					break;
				default:
					throw new ArgumentOutOfRangeException("spinType", spinType, null);
			}

			Alsanor.Tracking.Tracking.Track("spinner", paramDic);
		}
		#endregion

		#region UsedForProxyCallsInTimelineClip
		/// <summary>
		/// Returns null for a wheel type that is neither wooden nor diamond.
		/// </summary>
		ISpinningWheelInventory GetTargetWheelInventory(WheelType wheelType)
		{
			if (wheelType == WheelType.WoodenWheel)
			{
				return _mainPlayer.SpinningWheelWoodInventory;
			}
			if (wheelType == WheelType.DiamondWheel)
			{
				return _mainPlayer.SpinningWheelDiamondInventory;
			}

			return null;
		}

		/// <summary>
		/// Every non-diamond type maps to the wooden controller.
		/// </summary>
		SpinningWheelController GetTargetWheelController(WheelType wheelType)
		{
			return wheelType == WheelType.DiamondWheel ? _diamondWheelController : _woodenWheelController;
		}
		#endregion

		public void OnCheatButtonPressed()
		{
		}
	}
}
