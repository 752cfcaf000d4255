/*
 * Displays one wheel segment's reward icon and amount and plays its flash effect. Configure writes
 * the icon and label, turning time-based unlimited rewards into a whole number of hours or
 * minutes. PlayFlashAnimation restarts the particle system, pulses the icon scale and waits for
 * the particles to finish.
 */
using System.Collections;
using DG.Tweening;
using Alsanor.DiamondDash.Services.SpinningWheel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel
{
	public class SpinningWheelSegmentBehaviour : MonoBehaviour
	{
		[SerializeField]
		private Image _icon;
		[SerializeField]
		private TextMeshProUGUI _amountLabel;
		[SerializeField]
		private ParticleSystem _flashParticleSystem;
		[SerializeField]
		private Button _debugGetThisReward;

		/// <summary>
		/// Unlimited rewards treat rewardValue as seconds and floor it: 5400 gives hours 1, so
		/// "1H"; 1800 gives hours 0, so "30M". Other types show the raw value.
		/// </summary>
		public void Configure(RewardType rewardType, int rewardValue, Sprite rewardSprite, SpinningWheelRewardRarity rarity, int rewardSlot)
		{
			_icon.sprite = rewardSprite;
			switch (rewardType)
			{
				case RewardType.UnlimitedLife:
				case RewardType.UnlimitedBomb:
				case RewardType.UnlimitedTime:
				case RewardType.UnlimitedColor:
				case RewardType.UnlimitedHole:
				case RewardType.UnlimitedSort:
					int minutes = Mathf.FloorToInt(rewardValue / 60f);
					int hours = Mathf.FloorToInt(rewardValue / 3600f);
					if (hours <= 0)
					{
						_amountLabel.text = minutes + "M";
					}
					else
					{
						_amountLabel.text = hours + "H";
                    }
					break;
				default:
					_amountLabel.text = rewardValue.ToString();
                    break;
			}
		}

		private void OnGetThisRewardCheatPressed()
		{
		}

		public virtual Coroutine PlayFlashAnimation()
		{
			return StartCoroutine(FlashAnimationRoutine());
		}

		/// <summary>
		/// Stop then Play restarts the particles from the beginning; the scale tweens use
		/// SetUpdate(true) so they run regardless of Time.timeScale, 2x over 0.05s then back to 1x
		/// over 0.2s, before waiting for the particles.
		/// </summary>
		protected IEnumerator FlashAnimationRoutine()
		{
			_flashParticleSystem.Stop(true);
			_flashParticleSystem.Play(true);
			yield return _icon.transform.DOScale(2f, 0.05f).SetEase(Ease.InOutSine).SetUpdate(true).WaitForCompletion();
			yield return _icon.transform.DOScale(1f, 0.2f).SetEase(Ease.InOutSine).SetUpdate(true).WaitForCompletion();
			yield return new WaitForParticleSystem(_flashParticleSystem, true);
		}
	}
}
