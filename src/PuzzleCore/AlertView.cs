/*
 * Shows a message by activating this object and setting its label text, and Hide deactivates the
 * object again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PuzzleCore
{
	public class AlertView : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI label;

		public void Show(string text)
		{
			gameObject.SetActive(true);
			label.text = text;
		}
		
		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
