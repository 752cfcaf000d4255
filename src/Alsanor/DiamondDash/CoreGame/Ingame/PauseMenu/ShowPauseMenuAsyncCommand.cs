/*
 * Loads the pause menu scene additively, configures it for the current game mode and waits for it
 * to close, then copies the player's choice into PauseResult. Callers yield on the coroutine from
 * ExecuteAsync and read PauseResult afterwards.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.PauseMenu
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using Alsanor.DiamondDash.Foundation.Commands;
    using Alsanor.DiamondDash.Foundation.Injection;
    using Alsanor.DiamondDash.Foundation.SceneRoot;
    using Alsanor.DiamondDash.MainPlayer;
    using Alsanor.DiamondDash.Services;

    public class ShowPauseMenuAsyncCommand : BaseAsyncCommand
    {
        [Inject] private GameFeatures _gameFeatures;

        [Inject] private IMainPlayer _mainPlayer;

        /// <summary>
        /// Defaults to Resume, and stays Resume if the scene root fails to load.
        /// </summary>
        public PauseMenuRoot.Result PauseResult = PauseMenuRoot.Result.Resume;

        public Coroutine ExecuteAsync(GameMode mode)
        {
            return StartCoroutine(Run(mode));
        }

        private IEnumerator Run(GameMode mode)
        {
            var pauseMenuLoadCommand = CommandFactory.Get<LoadModalSceneCommand<PauseMenuRoot>>();
            yield return pauseMenuLoadCommand.ExecuteAsync(LoadSceneMode.Additive);
            var pauseMenuRoot = pauseMenuLoadCommand.LoadedSceneRoot;

            if (pauseMenuRoot == null) yield break;

            // Config
            var normalGame = mode == GameMode.Normal;
            var isMainMenuUnlocked = _gameFeatures.IsUnlocked(GameFeature.MainMenu);
            // Restart needs a normal game, an unlocked main menu and at least one life; Exit needs
            // only the first two.
            var showRestart = normalGame && isMainMenuUnlocked &&
                              _mainPlayer.Lives.Amount > 0; //NOT the exit button in the hud
            var showExit = normalGame && isMainMenuUnlocked; //NOT the exit button in the hud
            pauseMenuRoot.Configure(showRestart, showExit);

            // Waits until the modal is dismissed, so the menu's PauseResult is final when it is
            // copied.
            yield return pauseMenuLoadCommand.ShowModal();

            PauseResult = pauseMenuRoot.PauseResult;
        }
    }
}
