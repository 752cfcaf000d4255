/*
 * Shows one navigation button: its sprite, its localized title and the notification counter that
 * belongs to its type. The owning bar calls Configure on every rebuild; the button cross-fades to
 * the new sprite and enables only the counter view matching the entry type, after injecting it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Alsanor.DiamondDash.CoreGame.MainMenu.Hud;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Notifications;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu
{
	public class NewHomeButton : MonoBehaviour
	{
		[SerializeField] private GameObject _notificationHudView;
		[SerializeField] private Image _buttonImage;
		[SerializeField] private TextMeshProUGUI _buttonText;
		[SerializeField] private InboxNotificationView InboxAmount;
		[SerializeField] private MissionsNotificationView _missionsAmount;
		[SerializeField] private SpinsNotificationView SpinAmount;

		[Inject] protected IPendingNotifications PendingNotifications;
		[Inject] protected GameSynchronizationTracker GameSynchronizationTracker;
		[Inject] private GameFeatures _gameFeatures;
		[Inject] private Injector _injector;

		private NewHomeButtonType _buttonType;
		private bool _setup = false;
		
		public void Configure(NewHomeButtonSettings.Entry buttonData)
		{
			// Returns early when already configured with the same sprite, so repeated rebuilds
			// don't restart the fade or reset the counters; the title is then left as it was.
			if (_setup && 
				_buttonImage.sprite == buttonData.Sprite) {
				return;
			}
			_setup = true;

			// Counters are switched off first so that only the view matching the new type gets
			// enabled below.
			InboxAmount.enabled = false;
			_missionsAmount.enabled = false;
			_notificationHudView.gameObject.SetActive(false);


			// Fades out over 0.2 s, swaps the sprite at the midpoint, then fades back in over 0.2
			// s.
			DOTween.Sequence()
				.Append(_buttonImage.DOFade(0f, 0.2f))
				.AppendCallback (() => {
					_buttonImage.sprite = buttonData.Sprite;
				})
				.Append(_buttonImage.DOFade(1f, 0.2f));

			
			Localize(buttonData);

			switch(buttonData.ButtonType){

			case NewHomeButtonType.Inbox:
				_notificationHudView.gameObject.SetActive(true);
				// Each counter view is injected before it is enabled.
				_injector.Inject(InboxAmount);
				InboxAmount.enabled = true;
				break;
			case NewHomeButtonType.Missions:
				_notificationHudView.gameObject.SetActive(true);
				_injector.Inject(_missionsAmount);
				_missionsAmount.enabled = true;
				break;
			case NewHomeButtonType.Wheel:
				_notificationHudView.gameObject.SetActive(true);
				_injector.Inject(SpinAmount);
				SpinAmount.enabled = true;
				break;

			}
		}

		public void Localize(NewHomeButtonSettings.Entry buttonData)
		{
			// Resolves the title through L.Format with the entry's key; owners call this alone
			// when the language changes.
			_buttonText.text = L.Format(buttonData.TitleKey);
		}
	}
}
