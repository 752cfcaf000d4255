/*
 * Holds the main menu HUD, nav bar and experience star that other code assigns to its public
 * fields, and forwards resource lookups, scene transitions, page changes and view refreshes to
 * them. Each forwarding method checks its target for null, so a call made while the target is
 * unassigned does nothing or returns null.
 */
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.MainMenu.Hud;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Transitions;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services
{
	public class HudControllerService
	{
		[Inject] private CoroutineRunner _coroutineRunner;
		public MainMenuHudRoot hudRoot;
		public MainMenuNavBarRoot navBarRoot;
		public RectTransform experienceStar;		
		
		public RectTransform GetResourcePosition(ResourceType type)
		{
            // Xp is answered only by experienceStar and never falls back to the HUD root, while
            // every other type goes to hudRoot.
            if (type == ResourceType.Xp) {
                if (experienceStar != null) {
                    return experienceStar;
                }
            } else if (hudRoot != null) {
                return hudRoot.GetResourcePosition(type);
            }
            return null;
		}

		public void TransitionHud(SceneTransition transition)
		{
			if ( hudRoot != null )
			{
				// The transition coroutine runs on the injected runner rather than on the HUD
				// object.
				_coroutineRunner.StartRoutine(hudRoot.TransitionPlay(transition));
			}
		}

		public void TransitionNavBar(SceneTransition transition)
		{
			if ( navBarRoot != null )
			{
				_coroutineRunner.StartRoutine(navBarRoot.TransitionPlay(transition));
			}
		}

		public void SetPage(int page, bool animated = true)
		{
			if (navBarRoot != null)
			{
				navBarRoot.SetPage(page, animated);
			}
		}

        public void UpdateView()
        {
            if (hudRoot != null)
            {
                hudRoot.UpdateView();
            }
        }

		public void Initialize()
		{
		}

		/// <summary>The HUD's counter of a resource; null while no HUD is there.</summary>
		public ResourceView GetTargetResourceView(ResourceType type)
		{
			return hudRoot != null ? hudRoot.GetResourceView(type) : null;
		}
	}
}
