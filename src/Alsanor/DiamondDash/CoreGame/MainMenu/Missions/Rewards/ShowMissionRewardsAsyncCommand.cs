/*
 * Loads the mission-rewards modal scene additively, configures it with the requested game mode and
 * then waits while it is shown.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Missions;


namespace Alsanor.DiamondDash.CoreGame.MainMenu.Missions.Rewards
{
	public class ShowMissionRewardsAsyncCommand : BaseAsyncCommand
	{
		public Coroutine ExecuteAsync(GameMode mode) => StartCoroutine(Run(mode));


		private IEnumerator Run(GameMode mode)
		{
			var command = CommandFactory.Get<LoadModalSceneCommand<MissionRewardsRoot>>();
			yield return command.ExecuteAsync(LoadSceneMode.Additive);

			var rewardsRoot = command.LoadedSceneRoot;

			// If the load produced no scene root, the command stops without configuring or showing
			// anything.
			if (rewardsRoot == null)
				yield break;

			// Configure runs before ShowModal, so the texts are already set when the modal
			// appears.
			rewardsRoot.Configure(mode);
			yield return command.ShowModal();
		}
	}
}
