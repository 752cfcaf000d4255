/*
 * Runs the ingame loader with the tutorial configuration and returns its enumerator, so whoever
 * iterates this command drives the load.
 */
using System.Collections;
using Alsanor.DiamondDash.Foundation.Commands;

namespace Alsanor.DiamondDash.CoreGame.Ingame {
  public class LoadIngameWithWelcomeTutorialAsyncCommand : AsyncCommand {
    public override IEnumerator Run() {
      var gameConfigurationModel = GameScenario.CreateTutorialGameConfiguration();
      return CommandFactory
        .Get<LoadIngameAsyncCommand>()
        .Run(gameConfigurationModel);
    }
  }
}
