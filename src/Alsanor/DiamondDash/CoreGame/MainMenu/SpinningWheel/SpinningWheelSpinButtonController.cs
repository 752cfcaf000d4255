/*
 * Shows one of four spin-button states for a wheel and forwards each button press to the wheel
 * controller as the matching spin type. Setup must run before any press, since every click handler
 * calls the stored controller. Listeners are attached while the object is enabled and cleared when
 * it is disabled.
 */
using Alsanor.DiamondDash.Foundation.Commands;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel
{
	public class SpinningWheelSpinButtonController : MonoBehaviour
	{
		[Header("SpinDefault")]
		[SerializeField]
		private RectTransform _defaultSpinningWheelTransform;
		[SerializeField]
		private Button _spinButtonDefault;

		[Header("SpinViaVideoWatch")]
		[SerializeField]
		private RectTransform _watchVideoSpinningWheelTransform;
		[SerializeField]
		private Button _spinButtonViaVideoWatch;

		[Header("SpinViaGold")]
		[SerializeField]
		private RectTransform _viaGoldSpinningWheelTransform;
		[SerializeField]
		private TextMeshProUGUI _spinViaGoldText;
		[SerializeField]
		private Button _spinButtonViaGold;
		public RectTransform GoldIcon;

		[Header("SpinDisabled")]
		[SerializeField]
		private RectTransform _disabledSpinningWheelTransform;

		/// <summary>
		/// SetSpinState keeps exactly one of the four state transforms active, matching this value.
		/// </summary>
		public enum SpinButtonType { Normal, WatchVideo, SpendGold, Disabled }

		private SpinningWheelController _wheelController;

		/// <summary>
		/// goldCosts is only used to fill the localized "spin_for" label; it does not affect what a
		/// gold spin charges.
		/// </summary>
		public void Setup(SpinningWheelController wheelController, int goldCosts)
		{
			_wheelController = wheelController;
			_spinViaGoldText.text = L.Format("spin_for", goldCosts);
		}

		public void SetSpinState(SpinButtonType type)
		{
			// Each transform is compared against the type separately, so switching states needs no
			// knowledge of the previous one.
			_disabledSpinningWheelTransform.gameObject.SetActive(type == SpinButtonType.Disabled);
			_defaultSpinningWheelTransform.gameObject.SetActive(type == SpinButtonType.Normal);
			_watchVideoSpinningWheelTransform.gameObject.SetActive(type == SpinButtonType.WatchVideo);
			_viaGoldSpinningWheelTransform.gameObject.SetActive(type == SpinButtonType.SpendGold);
		}

		/// <summary>
		/// Paired with OnDisable so re-enabling does not stack duplicate listeners.
		/// </summary>
		private void OnEnable()
		{
			_spinButtonDefault.onClick.AddListener(StartSpinByDefault);
			_spinButtonViaVideoWatch.onClick.AddListener(StartSpinByVideWatch);
			_spinButtonViaGold.onClick.AddListener(StartSpinByGold);
		}

		/// <summary>
		/// RemoveAllListeners also drops any listener added to these buttons elsewhere.
		/// </summary>
		private void OnDisable()
		{
			_spinButtonDefault.onClick.RemoveAllListeners();
			_spinButtonViaVideoWatch.onClick.RemoveAllListeners();
			_spinButtonViaGold.onClick.RemoveAllListeners();
		}

		/// <summary>
		/// Default button maps to FreeSpin, video button to WatchVideo, gold button to SpendGold.
		/// </summary>
		private void StartSpinByDefault()
		{
			_wheelController.OnSpinButtonClicked(SpinningWheelSpinningType.FreeSpin);
		}

		private void StartSpinByVideWatch()
		{
			_wheelController.OnSpinButtonClicked(SpinningWheelSpinningType.WatchVideo);
		}

		private void StartSpinByGold()
		{
			_wheelController.OnSpinButtonClicked(SpinningWheelSpinningType.SpendGold);
		}
	}
}
