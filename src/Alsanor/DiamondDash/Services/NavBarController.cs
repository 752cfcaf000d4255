/*
 * A plain class that forwards nav-bar requests to a MainMenuNavBarRoot, which may be absent. Every
 * method does nothing while sceneRoot is null. Transitions come from the scene root as coroutines
 * and are started through the injected CoroutineRunner. The home-button helpers replace or clear
 * its listeners and toggle whether it can be pressed.
 */
using UnityEngine.Events;
using Alsanor.DiamondDash.CoreGame.MainMenu.Hud;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Transitions;

namespace Alsanor.DiamondDash.Services
{
    public class NavBarController
    {
        [Inject]
        private CoroutineRunner _coroutineRunner;
        /// <summary>
        /// Assigned from outside this class. Each method checks it for null before using it.
        /// </summary>
        public MainMenuNavBarRoot sceneRoot;

        public void Hide()
        {
            TransitionPlay(SceneTransition.Hide);
        }

        public void Show()
        {
            TransitionPlay(SceneTransition.Show);
        }
        
        public void TransitionPlay(SceneTransition transition)
        {
            if (sceneRoot != null)
            {
                var routine = sceneRoot.TransitionPlay(transition);
                // The injected runner starts the routine, so the transition plays over the
                // following frames.
                _coroutineRunner.StartRoutine(routine);
            }
        }
        
        
        public void UpdateView()
        {
            if (sceneRoot != null)
            {
                sceneRoot.UpdateView();
            }
        }

        public void SetHomeTo(UnityAction action)
        {
            if (sceneRoot != null)
            {
                // Clearing first means only the given action runs on a press.
                sceneRoot._homeButton.onClick.RemoveAllListeners();
                sceneRoot._homeButton.onClick.AddListener(action);
                
                sceneRoot._homeButton.interactable = true;
            }
        }

        /// <summary>
        /// Disables the home button and drops all its listeners until SetHomeTo is called again.
        /// </summary>
        public void DactivateHome()
        {
            if (sceneRoot != null)
            {
                sceneRoot._homeButton.interactable = false;
                sceneRoot._homeButton.onClick.RemoveAllListeners();
            }
        }
    }
}
