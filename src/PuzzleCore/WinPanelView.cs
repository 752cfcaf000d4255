/*
 * Win dialog: the next button hides it and runs events.InitAndStartLevel as a coroutine.
 */
using UnityEngine;

namespace PuzzleCore 
{
	public class WinPanelView : View
	{
		[Inject] private InitLevel initLevel;
		[Inject] private Events events;

		public void Show()
		{
			gameObject.SetActive (true);
		}

		public void OnNextClick()
		{
			gameObject.SetActive (false);
			Alsanor.Coroutines.Coroutines.Start(events.InitAndStartLevel());
		}
	}
}
