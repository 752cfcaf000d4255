/*
 * UI view for the in-game pause button: PauseButtonClicked forwards the click to the injected
 * Events, and SetInteractable enables or disables the button.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.PauseMenu
{
    using PuzzleCore;
    using UnityEngine;
    using UnityEngine.UI;

    [RegisterAs(typeof(EnterPauseMenuView))]
    public class EnterPauseMenuView : View
    {
        [Inject] private Events _events;

        [SerializeField] private Button _pauseButton = null;

        public void PauseButtonClicked()
        {
            _events.PauseButtonClicked();
        }

        public void SetInteractable(bool interactable)
        {
            _pauseButton.interactable = interactable;
        }
    }
}
