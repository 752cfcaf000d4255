/*
 * Keeps a stack of additively loaded modal scenes, gives each new one a z-index above the current
 * top, and plays their show, suspend, resume and hide transitions. Run suspends the current top,
 * pushes the new scene and moves the shared modal background and UI camera just below it. When
 * asked to wait, it polls the scene's Dismissed flag, removes the scene, plays its hide
 * transition, unloads its scene and resumes whatever is now on top. Initialize must finish first,
 * because every layering call uses the background root it loads.
 */
using System;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Transitions;
using Alsanor.DiamondDash.Foundation.Utils.Coroutines;
using Alsanor.DiamondDash.Services;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Alsanor.DiamondDash.CoreGame.UiElements
{
	/// <summary>
	/// Modal scene manager keeps track of the modal scene and animates it's appearance according to the chosen
	/// <see cref="SceneTransition"/>. Top scene is animated according to the same transition type.
	/// </summary>
	public class ModalSceneManager
	{
		private const int SCENE_Z_SIZE_FRONT = 4; 
		private const int SCENE_Z_SIZE_BACK = 4;
		/// <summary>
		/// A new modal is placed SCENE_Z_SIZE (8) above the current top, and the background sits
		/// SCENE_Z_SIZE_FRONT + 1 below the top.
		/// </summary>
		private const int SCENE_Z_SIZE = SCENE_Z_SIZE_FRONT + SCENE_Z_SIZE_BACK;
		
		[Inject]
		private CommandFactory _commandFactory;

		[Inject]
		private CoroutineRunner _coroutineRunner;

		[Inject]
		private HudControllerService _hudController;

		private ModalBackgroundRoot _modalBackgroundRoot;
		private ModalSceneStack _sceneStack = new ModalSceneStack();
		public int MinLevel;
		private AnimatedSceneRoot _keepSuspended;

		public IEnumerator Initialize()
		{
			return LoadModalBackground();
		}

		public IEnumerator Run(AnimatedSceneRoot modalSceneRoot, bool waitForDismiss)
		{
			yield return RunShow(modalSceneRoot);
			if (waitForDismiss)
			{
				yield return RunWaitForDismissal(modalSceneRoot);
				yield return RunHide(modalSceneRoot);
			}
		}

		private IEnumerator RunShow(AnimatedSceneRoot modalSceneRoot)
		{
			SuspendTop();
			// TopZIndex is read before the push, so the offset is taken from the scene underneath;
			// with an empty stack the first modal gets 0 + 8 = 8.
			modalSceneRoot.SetZIndex(TopZIndex() + SCENE_Z_SIZE);
			_sceneStack.Push(modalSceneRoot);
			// Runs after the push so that the camera and background follow the new top.
			MoveModalLayerBelowTopScene();
			yield return modalSceneRoot.TransitionPlay(SceneTransition.Show);
		}

		private IEnumerator RunWaitForDismissal(AnimatedSceneRoot modalSceneRoot)
		{
			// Waits until the scene root reports Dismissed; this class never sets that flag.
			return new WaitUntil(() => modalSceneRoot.Dismissed);
		}

		private IEnumerator RunHide(AnimatedSceneRoot modalSceneRoot)
		{
			// The scene leaves the stack before its hide plays, so ResumeTop after the unload sees
			// the scene beneath it as the top.
			_sceneStack.Remove(modalSceneRoot);

			yield return modalSceneRoot.TransitionPlay(SceneTransition.Hide);
			yield return SceneManager.UnloadSceneAsync(modalSceneRoot.gameObject.scene);
			ResumeTop();
		}

		private void SuspendTop()
		{
			AnimatedSceneRoot topSceneRoot = _sceneStack.Top();
			if (topSceneRoot != null)
			{
				_coroutineRunner.StartRoutine(topSceneRoot.TransitionPlay(SceneTransition.Supsend));
			}
		}

		public void PauseResume(bool pause)
		{
			// Pausing pins whichever scene is on top now; unpausing only clears the pin and
			// resumes nothing by itself.
			_keepSuspended = pause ? _sceneStack.Top() : null;
		}
		
		public void ResumeTop()
		{
			AnimatedSceneRoot topSceneRoot = _sceneStack.Top();
			// While the pinned scene is on top it stays suspended, and the camera and background
			// are left where they are.
			if (_keepSuspended != null && topSceneRoot == _keepSuspended)
			{
				return;
			}

			MoveModalLayerBelowTopScene();
			if (topSceneRoot != null && topSceneRoot.TransitionState != SceneTransition.Show)
			{
				_coroutineRunner.StartRoutine(topSceneRoot.TransitionPlay(SceneTransition.Resume));
			}
		}

		public void SetModalLayerZIndex(int sortOrder = -10)
		{
			_modalBackgroundRoot.SetZIndex(sortOrder);
		}

		public void MoveModalLayerBelowTopScene()
		{
			if (_sceneStack.Count == 0)
			{
				// An empty stack resets all layering, including any pin.
				Clear();
				return;
			}

			int topZIndex = TopZIndex();
			// The UI camera renders one step below the top scene's z-index.
			DontEverDestroyServices.FindInstance().UiCamera.depth = topZIndex - 1f;

			// The background is deactivated at MinLevel scenes or fewer; with MinLevel 0, the else
			// branch runs for any non-empty stack.
			if (_sceneStack.Count <= MinLevel)
			{
				_modalBackgroundRoot.Deactivate();
			}
			else
			{
				// Example: a top at 16 puts the background at 16 - 4 - 1 = 11, above the previous
				// modal at 8.
				SetModalLayerZIndex(topZIndex - SCENE_Z_SIZE_FRONT - 1);
			}
		}
		
		private int TopZIndex()
		{
			AnimatedSceneRoot topSceneRoot = _sceneStack.Top();
			// An empty stack counts as z-index 0.
			return topSceneRoot != null ? topSceneRoot.GetZIndex() : 0;
		}

		private void Clear()
		{
			_keepSuspended = null;
			_sceneStack.Clear();
			_modalBackgroundRoot.Deactivate();
			DontEverDestroyServices.FindInstance().UiCamera.depth = -10;
		}

		public void Reset()
		{
			Clear();
			_modalBackgroundRoot.Reset();
		}

		public bool IsInModalScene()
		{
			return _sceneStack.Count > 0;
		}
		
		/// <summary>
		/// Loads the modal background and saves a reference
		/// </summary>
		private IEnumerator LoadModalBackground()
		{
			var modalBackgroundCommand = _commandFactory.Get<LoadSceneCommand<ModalBackgroundRoot>>();
			yield return modalBackgroundCommand.ExecuteAsync(LoadSceneMode.Additive, null);
			_modalBackgroundRoot = modalBackgroundCommand.LoadedSceneRoot;
			// Kept across scene loads, so the single background outlives the modal scenes it sits
			// behind.
			UnityEngine.Object.DontDestroyOnLoad(_modalBackgroundRoot.gameObject);
			_modalBackgroundRoot.Blur();
		}
	}
}
