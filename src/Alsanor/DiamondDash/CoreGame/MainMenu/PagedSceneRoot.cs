/*
 * Hosts a horizontally paged menu where each page holds an additively loaded scene root,
 * positioned and animated by a Pagination component. A subclass calls SetupPages once it knows the
 * page count. The first call subscribes to the pagination's snap and slide signals and starts
 * LoadScenes, which subclasses override to call LoadAndConfigureAsync for each page. Each loaded
 * root is moved under its PageScene and the pages are repositioned. Snapping updates Page, and in
 * endless mode also rotates page ids through _pageOffset. A transition to Supsend cleans up every
 * page except the one at Page.
 */
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Transitions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alsanor.DiamondDash.CoreGame.MainMenu
{
	public class PagedSceneRoot : ModalSceneRoot
	{
		[Header("PagedSceneRoot")]
		[SerializeField]
		protected Pagination _pagination;
		
		public int Page { get; private set; }
		
		/// <summary>
		/// Rotation applied to page ids in endless mode, kept within 0..NumPages-1 by
		/// HandleSnappedToPage.
		/// </summary>
		private int _pageOffset;
		/// <summary>
		/// Count of _pages already registered with the pagination, so SetPages adds only new ones.
		/// </summary>
		private int _pageId;
		private bool _setup;
	
		[SerializeField]
		private List<PageScene> _pages = new List<PageScene>();

		[Inject]
		protected CommandFactory _commandFactory;

		/// <summary>
		/// Later calls can grow the page count, but the listeners and LoadScenes are set up only on
		/// the first call, guarded by _setup.
		/// </summary>
		protected void SetupPages(int numPages)
		{
			SetPages(numPages);
			
			if (!_setup)
			{
				_setup = true;
				_pagination.SnappedToPage.AddListener(HandleSnappedToPage);
				_pagination.CurrentPageIndexSignal.AddListener(OnSlidePage);
				
				StartCoroutine(LoadScenes());
			}
		}

		private void SetPages(int numPages)
		{
			// The count is capped at the serialized list size, and pages are added from _pageId
			// onward, so a count at or below the number already added adds nothing.
			numPages = Mathf.Min(numPages, _pages.Count);
			while (_pageId < numPages)
			{
				var page = _pages[_pageId];
				page.Setup(_pagination, _pageId);
				_pagination.AddPage(page.transform);
				_pageId++;
			}
			RepositonPages();
		}
		
		public virtual void OnGotoButtonPressed(int page)
		{
			AudioManager.PlayOneShot(AudioManager.AvailableSounds.Click);
			_pagination.ScrollToPage(page);
		}
		
		public void OnPrevButtonPressed()
		{
			AudioManager.PlayOneShot(AudioManager.AvailableSounds.Click);
			_pagination.ScrollToPage(_pagination.GetCurrentPage() - 1);
		}

		public void OnNextButtonPressed()
		{
			AudioManager.PlayOneShot(AudioManager.AvailableSounds.Click);
			_pagination.ScrollToPage(_pagination.GetCurrentPage() + 1);
		}

		protected virtual IEnumerator LoadScenes()
		{
			yield return null;
		}
		
		protected void LoadAndConfigureAsync<T>(int pageId, Action <T> configure) where T : AnimatedSceneRoot
		{
			// Only NotLoaded pages start a load. The coroutine marks the page Loading before its
			// first yield, so a second call in the same frame is ignored.
			if (_pages[pageId].LoadingState != PageLoadingState.NotLoaded ) return;
			StartCoroutine(LoadAndConfigure(pageId, configure));
		}
		
		protected IEnumerator LoadAndConfigure<T>(int pageId, Action <T> configure) where T : AnimatedSceneRoot
		{
			_pages[pageId].LoadingState = PageLoadingState.Loading;
			var loadCmd = _commandFactory.Get<LoadSceneCommand<T>>();
			yield return loadCmd.ExecuteAsync(LoadSceneMode.Additive);
			T sceneRoot = loadCmd.LoadedSceneRoot;


			Scene scene = sceneRoot.gameObject.scene;
            // This only starts unloading the source scene; AddSceneRoot moves the root under the
            // page in the same frame.
            SceneManager.UnloadSceneAsync(scene);
			
			AddSceneRoot(sceneRoot, pageId);
			
			configure(sceneRoot);
			
			SplashScreen.Dismiss();
			// The page is marked Loaded only after configure has run; PageScene.Cleanup later
			// resets it to NotLoaded.
			_pages[pageId].LoadingState = PageLoadingState.Loaded;
		}
		
		protected void AddSceneRoot(AnimatedSceneRoot sceneRoot, int pageId)
		{
			if (sceneRoot != null)
			{
				_pages[pageId].AddSceneRoot(sceneRoot);
				sceneRoot.SetZIndex(GetZIndex());
                // Puts the UI camera one step below this root's canvas, e.g. sorting order 10
                // gives depth 9.
                DontEverDestroyServices.FindInstance().UiCamera.depth = _canvas.sortingOrder - 1;
				RepositonPages();
			}
		}

		protected virtual void OnSlidePage(float pageSlide)
		{
		}
		
		private void HandleSnappedToPage(int page)
		{
			if (_pagination.IsEndless)
			{
				// Endless mode recentres the pagination on page 1 after every snap, so the snapped
				// page's distance from 1 rotates the offset. Example with 3 pages and offset 0:
				// snapping to page 2 gives -1, wrapped to 2, and Page = (4 - 2) % 3 = 2; snapping
				// to page 0 instead gives offset 1 and Page = 3 % 3 = 0.
				_pageOffset -= page - 1;
				if (_pageOffset < 0) _pageOffset += _pagination.NumPages;
				_pageOffset %= _pagination.NumPages;
				RepositonPages();
				Page = ((_pagination.NumPages + 1) - _pageOffset) % _pagination.NumPages;
                
			}
			else
			{
				Page = page;
			}

			OnSnappedToPage(Page);
		}

		protected virtual void OnSnappedToPage(int page)
		{
		}

		private void RepositonPages()
		{
			int i = 0;
			foreach (var page in _pages)
			{
				// Each entry's id is its list index shifted by _pageOffset, modulo the page count,
				// and its position is recalculated from that id.
				page.PageId = (i + _pageOffset) % _pagination.NumPages;
				_pagination.CalculatePagePostion(page.transform, page.PageId);
				i++;
			}
		}

		protected void UnloadUnused()
		{
			int i = 0;
			foreach (var page in _pages)
			{
				// Compares the list index with Page, so only that entry keeps its scene; cleaned
				// pages return to NotLoaded and can be loaded again.
				if (i != Page)
				{
					page.Cleanup();
				}
				i++;
			}
		}

		public override void SetActive(bool active)
		{
			_pages[Page].SetActive(active);
		}

		protected override void AfterTransition(SceneTransition from, SceneTransition to)
		{
			base.AfterTransition(from, to);
			// Pages other than the current one are released once this root is suspended.
			if(to == SceneTransition.Supsend) UnloadUnused();
		}
	}
}
