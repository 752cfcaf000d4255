/*
 * Modal popup that shows a localized body text, an OK button and a decoration sprite chosen by
 * popup type from a PopupSprites asset. Pressing the button plays a click, blocks further input
 * and dismisses the popup.
 */
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Services.PopupMappings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Popup
{
	public class PopupRoot : ModalSceneRoot
	{
		[Header("Popup")]
		[SerializeField]
		private Image _decorationImage;
		
		[SerializeField]
		private TextMeshProUGUI _bodyText;

		[SerializeField]
		private TextMeshProUGUI _buttonText;

		[SerializeField]
		private Button _button;

		[SerializeField]
		private PopupSprites _popupSprites;

		public void Configure(string bodyText, PopupType popupType)
		{
			_bodyText.text = bodyText;
			_buttonText.text = L.Format("button_ok");
			_button.onClick.AddListener(OnButtonPressed);
			_decorationImage.sprite = _popupSprites.GetPopupSpriteMapping(popupType).PopupImage;
		}

		private void OnButtonPressed()
		{
			AudioManager.PlayOneShot(AudioManager.AvailableSounds.Click);
			// Input is disabled before Dismiss so that repeated presses during the dismiss are
			// ignored.
			_canvasGroup.interactable = false;
			Dismiss();
		}
	}
}
