/*
 * Shows one integer in a TextMeshPro label and rewrites the text only when the value changes,
 * zero-padding it to at least two digits by default.
 */
using UnityEngine;
using System;
using TMPro;

namespace Alsanor.DiamondDash.CoreGame.UiElements
{
	[Serializable]
	public class CountdownTimerDigitGroup : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI _amountText;

		/// <summary>
		/// Starts at -1 so that the first non-negative amount passed in is written.
		/// </summary>
		private int _cachedAmount = -1;

		public CountdownTimerDigitGroup()
		{
		}

		public void UpdateText(int amount, bool doubleDigit = true)
		{
			if (amount != _cachedAmount)
			{
				if (doubleDigit)
				{
					_amountText.text = amount.ToString("00");
				}
				else
				{
					_amountText.text = amount.ToString();
				}
				_cachedAmount = amount;
			}
		}
	}
}
