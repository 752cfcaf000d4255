using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.CoreGame.Start;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.Payment;
using Alsanor.DiamondDash.TrackingCalls;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash
{
	/// <summary>
	/// Drives a full restart: it tears down the roots, then reloads the Application scene from a
	/// fresh object.
	/// </summary>
	public class ApplicationRestarter : MonoBehaviour 
	{
		public ApplicationRestarter()
		{

		}

		/// <summary>
		/// Runs application reset process.
		/// </summary>
		public static void Run()
		{
			WooDebug.Log("ApplicationController::Reset");
			// Active tweens are killed first so none keeps running on objects about to be
			// destroyed; false means their completion callbacks don't fire.
			DOTween.KillAll(false);

			// Services on the persistent object survive the scene reload, so their state is reset
			// by hand.
			DontEverDestroyServices services = DontEverDestroyServices.FindInstance();

			if (services != null) {
				TrackingService trackingService = services.trackingService;

				if (trackingService != null) {
					trackingService.Reset ();
				}

				IAPController iapController = services.iapController;

				if (iapController != null) {
					iapController.Reset ();
				}

				LifeRefillManager lifeManager = services.LifeRefillManager;

				if (lifeManager != null) {
					lifeManager.Reset ();
				}
			}
				
			// by destroying game objects application root will release initialized services proccesses:
			StartRoot[] startRoots = FindObjectsOfType<StartRoot>();
			foreach (StartRoot startRoot in startRoots)	
			{
				Destroy(startRoot.gameObject);
			}
			ModalBackgroundRoot[] backgroundRoots = FindObjectsOfType<ModalBackgroundRoot>();
			foreach (ModalBackgroundRoot backgroundRoot in backgroundRoots)
			{
				Destroy(backgroundRoot.gameObject);
			}
			// The registry is cleared now, because the destroyed roots only go away at the end of
			// this frame.
			SceneRoot.ClearRegistry();

			Restart();
		}

		static void Restart()
		{
			// resetting application hast to be done over coroutine cause method Dependenceis.Remove
			// is called at the end of object destroy which happens at the end of current frame
			// and will affect SetupScene will override all registered application services with 
			// dependency injection:... 
			GameObject go = new GameObject("RestartApplication");
			// Must survive the scene load it triggers, so its Start coroutine can finish and then
			// destroy the object.
			GameObject.DontDestroyOnLoad(go);		
			go.AddComponent<ApplicationRestarter>();
		}

		IEnumerator Start()
		{
			// reload initial application scene
			yield return SceneManager.LoadSceneAsync("Application");

			// Destroys the helper after the load, so each Run leaves no object behind.
			Destroy(gameObject);
		}
	}
}
