/*
 * Scene root for the ingame scene. Configure stores the model and returns the Initialize
 * coroutine, which does nothing until the caller iterates it. Initialize loads a basic default
 * configuration when none was given and feeds it to the shared LevelConfigModel. It then
 * cross-injects the metagame proxy into the UI injector and yields until the game flow has
 * initialized. Destroying the root clears every binding in the global PuzzleCore injector.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Flow;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score.Calculator;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.Ingame {
  public class IngameRoot : SceneRoot {
    [SerializeField]
    private GameConfigurationProvider _gameConfigProvider;

    [Inject]
    private Injector _uiInjector;

    public Injector UiInjector {
      get { return _uiInjector; }
    }

    public GameConfigurationModel ConfigurationModel { get; private set; }

    /// <summary>
    /// Resolved from the global injector on every access.
    /// </summary>
    public static Injector MetagameInjector {
      get { return PuzzleCore.Injector.Get<MetagameIngameInjectionProxy>().Injector; }
    }

    public IEnumerator Configure(GameConfigurationModel config) {
      ConfigurationModel = config;
      return Initialize();
    }

    private void Start() {
    }

    /// <summary>
    /// Global bindings are cleared after the base teardown, so a later scene load starts with an
    /// empty injector.
    /// </summary>
    protected sealed override void OnDestroy() {
      base.OnDestroy();

      PuzzleCore.Injector.ClearAll();
    }

    private IEnumerator Initialize() {
      // Captured before ConfigurationModel is overwritten by the fallback below.
      var generateConfiguration = ConfigurationModel == null;

      var levelConfig = PuzzleCore.Injector.Get<LevelConfigModel>();
      if (generateConfiguration) {
        Debug.LogWarning("No game configuration found - load default one.");
        ConfigurationModel = GameScenario.CreateBasicGameConfiguration();
        levelConfig.ConfigureWithGameConfiguration(ConfigurationModel);
      } else {
        levelConfig.ConfigureWithGameConfiguration(ConfigurationModel);
      }

      Debug.Log(string.Format("Level \"{0}\" with mode \"{1}\" successfully initialized!",
        ConfigurationModel.Id, ConfigurationModel.Mode));

      // Cross-inject the mediator that wraps the metagame with the ingame
      _uiInjector.Inject(PuzzleCore.Injector.Get<MetagameIngameInjectionProxy>());

      // Initialize the game flow
      var flow = PuzzleCore.Injector.Get<DiamondDashFlow>();
      yield return flow.Initialize();
    }
  }
}
