/*
 * Loads the mission-unlocked modal scene additively, configures it and waits while it is shown.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;


namespace Alsanor.DiamondDash.CoreGame.MainMenu.Missions.Unlocked
{
	public class ShowMissionUnlockedsAsyncCommand : BaseAsyncCommand
	{
		public Coroutine ExecuteAsync() => StartCoroutine(Run());

		private IEnumerator Run()
		{
			var command = CommandFactory.Get<LoadModalSceneCommand<MissionUnlockedRoot>>();
			yield return command.ExecuteAsync(LoadSceneMode.Additive);

			var unlockedRoot = command.LoadedSceneRoot;

			// A missing scene root ends the command before Configure or ShowModal.
			if (unlockedRoot == null)
				yield break;

			unlockedRoot.Configure();
			yield return command.ShowModal();
		}
	}
}
