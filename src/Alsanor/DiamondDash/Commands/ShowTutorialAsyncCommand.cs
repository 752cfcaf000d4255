/*
 * Highlights one UI element for a tutorial step. It places a copy of the element on a tutorial
 * layer, covers the copy with an invisible button, and waits for a tap. The static
 * IsTutorialRunning flag is true from the start of Run until that tap, so other code can check
 * whether a tutorial is active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.GameTracking;
using Alsanor.DiamondDash.Utils.Extensions;

namespace Alsanor.DiamondDash.Commands
{
	public class ShowTutorialAsyncCommand : BaseAsyncCommand
	{
	    [Inject] private GameFeatures _gameFeatures;
	    [Inject] private IFunnelTracking _funnelTracking;
	    
	    public static bool IsTutorialRunning = false;
	    
		public IEnumerator Run(GameObject areaToCopy, GameObject tutorialLayer)
		{
		    IsTutorialRunning = true;
			_funnelTracking.TrackFeatureOpened("globaltournament_clickprofile");
			// One frame passes after tracking before the tutorial layer is shown.
			yield return null;
			tutorialLayer.SetActive(true);

			// Passing true keeps the copy's world position, so it appears exactly over the
			// original element.
			var instantiatedCell = Object.Instantiate(areaToCopy, tutorialLayer.transform, true);

			var tapArea = new GameObject();
			var tapRect = tapArea.AddComponent<RectTransform>();
			// The anchors from 0 to 1 with a zero size delta stretch the tap area over the whole
			// copied element.
			tapRect.SetParent(instantiatedCell.transform, false);
			tapRect.anchoredPosition = new Vector2(0f,0f);
			tapRect.anchorMin = new Vector2(0,0);
			tapRect.anchorMax = new Vector2(1,1);
			tapRect.pivot = new Vector2(0.5f,0.5f);
			tapRect.sizeDelta = Vector2.zero;
			
			// A fully transparent Image gives the Button a surface to receive taps without
			// changing how the copy looks.
			tapArea.AddComponent<Image>().color = new Color(0,0,0,0);
			var button = tapArea.AddComponent<Button>();
			yield return button.WaitTillClicked();

			tutorialLayer.SetActive(false);
			// The tap area is a child of the copy, so destroying the copy removes it as well.
			Object.Destroy(instantiatedCell);
		    IsTutorialRunning = false;
		}
	}
}
