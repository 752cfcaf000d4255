/*
 * Manages one page of a paged menu. It holds the scene root loaded for that page, drives the
 * root's show and hide transition from the pagination's fractional page index, and tracks the
 * page's loading state. AddSceneRoot adopts a loaded root and stretches it to fill the page.
 * Cleanup destroys the root and marks the page NotLoaded again.
 */
using Alsanor.DiamondDash.Transitions;
using UnityEngine;

namespace Alsanor.DiamondDash.Foundation.SceneRoot
{
	public class PageScene : MonoBehaviour
	{
		private AnimatedSceneRoot _sceneRoot;
		[SerializeField]
		public int PageId;

		public PageLoadingState LoadingState { get; set; }

		public void Setup(Pagination pagination, int pageId)
		{
			PageId = pageId;
			pagination.CurrentPageIndexSignal.AddListener(SetPageProgress);
		}
		
		private void SetPageProgress(float currentPageIndexFloat)
		{
			// Example: an index of 1.3 gives t = 0.3 for page 1 (Show sampled at 0.7) and -0.7 for
			// page 2 (Hide sampled at 0.7). It gives 1.3 for page 0, which is deactivated because
			// it is 0.99 or more pages away.
			var relativePageProgress = currentPageIndexFloat - PageId;
			TransitionSample(relativePageProgress);
		}

		private void TransitionSample( float t )
		{
			if (_sceneRoot != null)
			{
				var alpha = Mathf.Abs(t);
				if (alpha < 0.99f)
				{
					SetActive(true);
					if (t >= 0)
						_sceneRoot.TransitionSample(SceneTransition.Show, 1f - (alpha));
					else
						_sceneRoot.TransitionSample(SceneTransition.Hide, (alpha));
				}
				else
				{
					SetActive(false);
				}
			}
		}

		public void SetActive(bool active)
		{
			if (_sceneRoot != null)
			{
				_sceneRoot.SetActive(active);
			}
		}
		
		public void AddSceneRoot(AnimatedSceneRoot sceneRoot)
		{
			_sceneRoot = sceneRoot;
			sceneRoot.CanvasScaler.enabled = false;
			var localizer = sceneRoot.GetComponent<LabelFontsLocalizer>();
			if (localizer != null)
			{
				localizer.Localize();
				Destroy(localizer);
			}
			// Stretches the root, its canvas and its canvas group to fill the parent with zero
			// margins, then reparents without keeping the world position.
			var root = sceneRoot.gameObject.AddComponent<RectTransform>();
			root.anchorMin = Vector2.zero;
			root.anchorMax = Vector2.one;
			root.offsetMin = Vector2.zero;
			root.offsetMax = Vector2.zero;
			var panel = sceneRoot._canvas.transform as RectTransform;
			panel.anchorMin = Vector2.zero;
			panel.anchorMax = Vector2.one;
			panel.offsetMin = Vector2.zero;
			panel.offsetMax = Vector2.zero;
			var background = sceneRoot._canvasGroup.transform as RectTransform;
			background.anchorMin = Vector2.zero;
			background.anchorMax = Vector2.one;
			background.offsetMin = Vector2.zero;
			background.offsetMax = Vector2.zero;
			sceneRoot.transform.SetParent(transform,false);
			sceneRoot._canvas.transform.localScale = Vector3.one;
		}
		
		public void Cleanup()
		{
			if (_sceneRoot != null)
			{
				// The root is deactivated first because Destroy takes effect only at the end of
				// the frame.
				_sceneRoot.gameObject.SetActive(false);
				Destroy(_sceneRoot.gameObject);
				_sceneRoot = null;
				LoadingState = PageLoadingState.NotLoaded;
			}
		}
	}
}
