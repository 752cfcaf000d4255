/*
 * Lose dialog: retry raises LevelLost, and buying moves raises BuyExtraMoves and resumes play by
 * setting round.playing; either choice hides the panel.
 */
using UnityEngine;

namespace PuzzleCore
{
	public class LosePanelView : View
	{
		[Inject] private InitLevel initLevel;
		[Inject] private Round round;
		[Inject] private Events events;

		public void Show()
		{
			gameObject.SetActive (true);
		}

		public void OnRetryLevel()
		{
			events.LevelLost();
			gameObject.SetActive (false);
		}

		public void OnBuyExtraMoves()
		{
			events.BuyExtraMoves();
			round.playing = true;
			gameObject.SetActive (false);
		}
	}
}
