/*
 * Shows mission progress as five hook markers and an "n/5" label. Configure must run first,
 * because it fills the hook list in order and the update loops index that list from 0 to 4.
 */
using System.Collections.Generic;

using TMPro;

using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Missions
{
	public class ProgressController : MonoBehaviour
	{
		[SerializeField]
		private GameObject _hook1Complete;
		[SerializeField]
		private GameObject _hook2Complete;
		[SerializeField]
		private GameObject _hook3Complete;
		[SerializeField]
		private GameObject _hook4Complete;
		[SerializeField]
		private GameObject _hook5Complete;
		[SerializeField]
		private TextMeshProUGUI _missionProgressText;

		private readonly List<GameObject> _completedHooks = new List<GameObject>();


		public void Configure()
		{
			_completedHooks.Clear();
			_completedHooks.Add(_hook1Complete);
			_completedHooks.Add(_hook2Complete);
			_completedHooks.Add(_hook3Complete);
			_completedHooks.Add(_hook4Complete);
			_completedHooks.Add(_hook5Complete);
		}

		public void UpdateProgress(int previousPoints, int points)
		{
			UpdateCompletedHooks(points);
			Debug.Log($"points: {points}");
		}

		public void ResetProgress()
		{
			UpdateCompletedHooks(0);
		}


		/// <summary>
		/// Points are clamped to 5 for the label, so 7 points shows "5/5".
		/// </summary>
		private void UpdateCompletedHooks(int points)
		{
			_missionProgressText.text = $"{L.FormatNumber(Mathf.Min(points, 5))}/{L.FormatNumber(5)}";

			// Zero or fewer points hides every hook.
			if (points <= 0)
			{
				foreach (var item in _completedHooks)
				{
					item.SetActive(false);
				}
			}
			else
			{
				// Example: 3 points gives maxIndex 2, so hooks 0 to 2 turn on and hooks 3 and 4
				// turn off; 9 points gives 4, so all five turn on.
				var maxIndex = Mathf.Min(points - 1, 4);

				for (var i = 0; i <= maxIndex; i++)
				{
					_completedHooks[i].SetActive(true);
				}

				for (var i = maxIndex + 1; i <= 4; i++)
				{
					_completedHooks[i].SetActive(false);
				}
			}
		}
	}
}
