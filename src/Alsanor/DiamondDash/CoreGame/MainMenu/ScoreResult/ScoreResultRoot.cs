/*
 * Shows the end-of-game result modal. Configure fills the texts and modifier badges from an
 * IngameStatisticsModel and the active regular events. AnimateXPAndCoins later counts the
 * experience and coin rewards up from zero while resource icons fly to the HUD. Configure must run
 * before AnimateXPAndCoins, because the animation coroutines read the stored statistics model.
 * Both coroutines stop early once the modal is dismissed, and Dismiss refreshes the coin and
 * experience view models before handing over to the base modal.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.ScoreResult
{
	using GameResources;
	using Foundation;
	using Foundation.Injection;
	using Foundation.SceneRoot;
	using Foundation.Utils;
	using Ingame.Features.Tracking;
	using RegularEvents;
	using RegularEvents.Enum;
	using Services;
	using DiamondDash.Services;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;

	public abstract class ScoreResultRoot : ModalSceneRoot
	{
		#region Properties

		[Inject]
		protected IRegularEventsModel RegularEventsModel;

		[Inject]
		protected MainPlayer.IMainPlayer MainPlayer;

		[Inject]
		protected HudControllerService HudAnimations;

		#endregion

		#region Fields

		[Header("Score")]
		[SerializeField]
		private TextMeshProUGUI _scorePointTxt;

		[SerializeField]
		public GameObject _scoreBonusContainer;

		[SerializeField]
		private TextMeshProUGUI _scoreBonusTxt;

		[Header("Coins")]
		[SerializeField]
		private GameObject _coinsContainer;

		[SerializeField]
		private TextMeshProUGUI _rewardCoinsTxt;

		[SerializeField]
		private RectTransform _rewardCoinsPos;

		[SerializeField]
		private TextMeshProUGUI _coinsModifierText;

		[Header("Experience")]
		[SerializeField]
		private Hud.ExperienceView _experienceView;

		[SerializeField]
		private TextMeshProUGUI _rewardExpTxt;

		[SerializeField]
		private RectTransform _rewardExpPos;

		[SerializeField]
		private TextMeshProUGUI _expModifierText;

		[SerializeField]
		private TextMeshProUGUI _keepPlayingToEarnXpText;

		[Header("Button")]
		[SerializeField]
		private Button _okButton;

		[SerializeField]
		private TextMeshProUGUI _okButtonText;

		[Inject]
		protected Foundation.Commands.CommandFactory CommandFactory;

		[Inject]
		protected ViewModelController _viewModel;

		[Inject]
		protected Injector _injector;

		[Inject]
		protected EffectManager _effectManager;

		/// <summary>
		/// Set by Configure and read by the animation coroutines; it is null until Configure runs.
		/// </summary>
		protected IngameStatisticsModel IngameStatisticsModel;
		protected int _score;
		#endregion

		#region Methods

		public virtual void Configure(IngameStatisticsModel ingameStatisticsModeldata)
		{
			IngameStatisticsModel = ingameStatisticsModeldata;
			_experienceView.Configure(_injector);
			UpdateScoreBonusText();
			UpdateCoinsModifierText();
			UpdateExpModifierText();

			// Counters start at zero because StartAnimations counts them up from 0 to the earned
			// amounts.
			_scorePointTxt.text = "0";
			_rewardCoinsTxt.text = "0";
			_rewardExpTxt.text = "0";
			// The bonus is passed as a whole percentage, rounded down: a ScoreLevelBonus of 0.157
			// gives 15.
			_scoreBonusContainer.GetComponent<ScoreBonus>()
				.Configure(Mathf.FloorToInt(100 * IngameStatisticsModel.ScoreLevelBonus));

			int coins = IngameStatisticsModel.ObtainedCoins;
			// For zero or positive coins exactly one of the two is shown: the coin row when coins
			// were earned, the keep-playing hint when none were.
			_coinsContainer.SetActive(coins > 0);
			_keepPlayingToEarnXpText.gameObject.SetActive(coins == 0);

			_okButtonText.text = L.Format(LocaKeys.button_ok);
			_okButton.onClick.AddListener(OnCloseButtonPressed);
		}

		public override void Dismiss()
		{
			// Blocks further input while the modal closes.
			_canvasGroup.interactable = false;
			CanvasScaler.StopAllCoroutines();
			// Refreshes the coin and experience displays from the view model before the base
			// dismissal runs.
			_viewModel.Update(ResourceType.Coins);
			_viewModel.Update(ResourceType.Xp);
			base.Dismiss();
		}

		public void AnimateXPAndCoins()
		{
			// Forces the normal time scale, so any scaled-time waits inside the animations advance
			// at regular speed.
			Time.timeScale = 1;
			StartCoroutine(StartAnimations());
		}

		private void UpdateScoreBonusText()
		{
			// The "0" format rounds to a whole number: a bonus of 0.157 becomes 15.7 and is shown
			// as "16".
			var scoreBonus = (100 * IngameStatisticsModel.ScoreLevelBonus).ToString("0");
			_scoreBonusTxt.text = L.Format("ui_percentage", scoreBonus);
		}

		private void UpdateCoinsModifierText()
		{
			string multiple = null;
			// Only the DoubleCoins event produces a badge; otherwise multiple stays null and the
			// badge is hidden.
			if (RegularEventsModel.IsEventActive(RegularEventType.DoubleCoins))
			{
				multiple = "x2";
			}

			bool isActive = !string.IsNullOrEmpty(multiple);
			_coinsModifierText.text = multiple;
			_coinsModifierText.gameObject.SetActive(isActive);
		}

		private void UpdateExpModifierText()
		{
			string multiple = null;
			// A double-XP end date on the main player counts as a separate doubler that stacks
			// with the regular events.
			bool independentEventExists = MainPlayer.DoubleXpEndDateTime.HasValue;
			// Checks run top to bottom and the first match wins. TripleXp with the player doubler
			// gives x6, and DoubleXp with it gives x4. TripleXp alone gives x3, and DoubleXp or
			// the doubler alone gives x2. With none of these the badge is hidden.
			if (RegularEventsModel.IsEventActive(RegularEventType.TripleXp) && independentEventExists)
			{
				multiple = "x6";
			}
			else if (RegularEventsModel.IsEventActive(RegularEventType.DoubleXp) && independentEventExists)
			{
				multiple = "x4";
			}
			else if (RegularEventsModel.IsEventActive(RegularEventType.TripleXp))
			{
				multiple = "x3";
			}
			else if (RegularEventsModel.IsEventActive(RegularEventType.DoubleXp) || independentEventExists)
			{
				multiple = "x2";
			}

			bool isActive = !string.IsNullOrEmpty(multiple);
			_expModifierText.text = multiple;
			_expModifierText.gameObject.SetActive(isActive);
		}

		protected System.Collections.IEnumerator StartAnimations()
		{
			if (Dismissed)
			{
				yield break;
			}

			// FakeExperienceToShow, when set, replaces BaseExperience in the display, and bonus
			// experience is added on top: 120 base plus 30 bonus shows 150.
			var gainedExperience = IngameStatisticsModel.FakeExperienceToShow ?? IngameStatisticsModel.BaseExperience;
			var totalGainedExperience = gainedExperience + IngameStatisticsModel.GainedBonusExperience;
			var coins = IngameStatisticsModel.ObtainedCoins;

			// Both counters are started without waiting, so they run alongside the flying icons.
			StartCoroutine(TextUtils.AnimateAmountChange(_rewardExpTxt, 0, totalGainedExperience));
			StartCoroutine(TextUtils.AnimateAmountChange(_rewardCoinsTxt, 0, coins));

			yield return AnimateResourcesFlying(totalGainedExperience, coins);
		}

		private System.Collections.IEnumerator AnimateResourcesFlying(int totalGainedExperience, int coins)
		{
			if (Dismissed)
			{
				yield break;
			}

			// The loop count is the reward divided by the step size, rounded down and capped. For
			// example, 250 coins with a step of 50 and a cap of 10 gives 5 loops, and fewer coins
			// than one step give 0.
			int coinsLoops = Mathf.Min(Mathf.FloorToInt(coins / DdConfiguration.Menu.ScoreResult.ConsumptionStepCoins), DdConfiguration.Menu.Animations.MaxFlyAnimationLoops);
			int xpLoops = Mathf.Min(Mathf.FloorToInt(totalGainedExperience / DdConfiguration.Menu.ScoreResult.ConsumptionStepXp), DdConfiguration.Menu.Animations.MaxFlyAnimationLoops);

			// Both fly animations start before either is awaited, so they play together and this
			// coroutine ends only when both have finished.
			Coroutine coinsAnimationCoroutine =
				StartCoroutine(_effectManager.AnimateResourceToHudFrom(ResourceType.Coins, _rewardCoinsPos, coinsLoops));
			Coroutine xpCoroutine =
				 StartCoroutine(_effectManager.AnimateResourceToHudFrom(ResourceType.Xp, _rewardExpPos, xpLoops));
			yield return coinsAnimationCoroutine;
			yield return xpCoroutine;
		}
		#endregion
	}
}
