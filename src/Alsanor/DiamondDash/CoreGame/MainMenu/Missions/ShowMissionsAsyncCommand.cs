/*
 * Records that the missions screen was opened, loads the missions modal scene additively, passes
 * it the nav-bar flag and waits while it is shown.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.TrackingCalls;


namespace Alsanor.DiamondDash.CoreGame.MainMenu.Missions
{
	public class ShowMissionsAsyncCommand : AsyncCommand
	{
		/// <summary>
		/// The parameterless override keeps the nav bar visible.
		/// </summary>
		public override IEnumerator Run() => Run(false);
		public IEnumerator Run(bool hideNavBar = false)
		{
			// Tracking fires before the load, so the open is recorded even if no scene root comes
			// back.
			TrackingCalls.TrackingCalls.TrackMission("open_missions");

			var getMissionsCommand = CommandFactory.Get<LoadModalSceneCommand<MissionsRoot>>();
			yield return getMissionsCommand.ExecuteAsync(LoadSceneMode.Additive);

			var missionsRoot = getMissionsCommand.LoadedSceneRoot;

			// A null root ends the command without configuring or showing the modal.
			if (missionsRoot == null)
				yield break;

			missionsRoot.Configure(hideNavBar);
			yield return getMissionsCommand.ShowModal();
		}
	}
}
