/*
 * Yes/no modal whose Successful flag ShowPromptPopupAsyncCommand reads after the popup closes. Yes
 * also sends the Android task to the background, and the back button acts as no.
 */
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Popup
{
	public class PromptPopupRoot : ModalSceneRoot
	{
		[SerializeField]
		private Button _yesButton;

		[SerializeField]
		private Button _noButton;

		public bool Successful = false;

		public void Configure()
		{
			_yesButton.onClick.AddListener(OnYesButtonPressed);
			_noButton.onClick.AddListener(OnNoButtonPressed);
		}
		
		private void OnYesButtonPressed()
		{
			Successful = true;
			Dismiss();
			// Calls the current Android activity's moveTaskToBack(true) through JNI, which
			// backgrounds the app after the prompt is dismissed.
			AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			currentActivity.Call<bool>("moveTaskToBack", true);
		}
		
		private void OnNoButtonPressed()
		{
			Successful = false;
			Dismiss();
		}

		public override void OnBackButton()
		{
			// Back counts as no only while both the popup and its no button accept input.
			if (_canvasGroup.interactable && _noButton != null && _noButton.interactable)
			{
				OnNoButtonPressed();
			}
		}
	}
}
