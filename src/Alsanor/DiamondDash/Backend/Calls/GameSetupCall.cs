/*
 * Calls the game setup path with no fields of its own; it is not merged, and mocking is off.
 */
namespace Alsanor.DiamondDash.Backend.Calls {
	public class GameSetupCall : BackendCall {

		public override string BasePath { get { return "/game/setup"; } }

		public override bool Mergable { get { return false; } }

		public override bool ShouldMock { get { return false; } }
	}
}
