/*
 * Shows text for two seconds, then hides and destroys its object; each call schedules another
 * Hide.
 */
using UnityEngine;
using TMPro;

namespace PuzzleCore 
{
	public class OverlayTextView : MonoBehaviour
	{
		[SerializeField] private TextMeshPro label;

		public void Show (string text)
		{
			label.text = text;
			gameObject.SetActive (true);
			Invoke("Hide", 2f);
		}

		void Hide ()
		{
			gameObject.SetActive (false);
			Destroy (gameObject);
		}
	}
}
