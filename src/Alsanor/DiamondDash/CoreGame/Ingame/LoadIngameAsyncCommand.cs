/*
 * Coroutine that brings up the ingame scene. It makes the configuration consistent, sets 60 fps,
 * waits for the loading screen, enables multi-touch and, for Normal mode, starts a start-of-round
 * update without waiting for it. It then loads the IngameRoot scene, runs its Configure coroutine
 * to completion and resets the modal background. If the scene root cannot be obtained, it stops
 * before configuring or resetting.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.CoreGame.Loading;
using Alsanor.DiamondDash.CoreGame.UiElements;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame {
  public class LoadIngameAsyncCommand : BaseAsyncCommand {
    [Inject]
    private ModalSceneManager _modalBackground;

    public Coroutine ExecuteAsync(GameConfigurationModel gameConfigurationModel) {
      return StartCoroutine(Run(gameConfigurationModel));
    }

    public IEnumerator Run(GameConfigurationModel gameConfigurationModel) {
      // Runs first, so every later step reads the corrected model.
      gameConfigurationModel.EnsureConsistency();

      UnityEngine.Application.targetFrameRate = 60;
      var showLoadingAsyncCommand = CommandFactory.Get<LoadLoadingAsyncCommand>();
      yield return showLoadingAsyncCommand.ExecuteAsync(false);
      UnityEngine.Input.multiTouchEnabled = true;


      if (gameConfigurationModel.Mode == GameMode.Normal) {
        var requestRoundUpdateCommand = CommandFactory.Get<StartOfRoundUpdateCommand>();
        // The result is not yielded, so the scene load below goes ahead at once.
        requestRoundUpdateCommand.ExecuteAsync(gameConfigurationModel.TournamentMode,
          gameConfigurationModel.EnabledBoosts);
      }

      // GameScene
      var loadIngameCommand = CommandFactory.Get<LoadSceneCommand<IngameRoot>>();
      yield return loadIngameCommand.ExecuteAsync();

      var ingameRoot = loadIngameCommand.LoadedSceneRoot;
      // Ends the coroutine with the modal background left as it is.
      if (ingameRoot == null) {
        yield break;
      }

      // Configure only returns an enumerator; StartCoroutine runs it, and yielding waits until the
      // flow has initialized.
      yield return StartCoroutine(ingameRoot.Configure(gameConfigurationModel));

      _modalBackground.Reset();
    }
  }
}
