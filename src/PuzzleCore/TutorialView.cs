/*
 * Write-only text property that passes its value to the serialized TextMeshPro label.
 */
using UnityEngine;
using TMPro;

namespace PuzzleCore
{
	public class TutorialView : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI textLabel;
		public string text {
			set {
				textLabel.text = value;
			}
		}
	}
}
