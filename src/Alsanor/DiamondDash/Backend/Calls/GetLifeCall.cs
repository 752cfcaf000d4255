/*
 * Sends a number of lives under the "lives" key to the get-life path; the call is not merged and
 * not mocked.
 */
using Newtonsoft.Json;


namespace Alsanor.DiamondDash.Backend.Calls {

	public class GetLifeCall : BackendCall {

		/// <summary>
		/// Private but still serialized, because the JsonProperty attribute opts it in.
		/// </summary>
		[JsonProperty("lives")]
		private int _livesToAdd;

		public GetLifeCall(int livesToAdd) {
			_livesToAdd = livesToAdd;
		}

		public override string BasePath {
			get {
				return "/game/get_life";
			}
		}

		public override bool Mergable { get { return false; } }

		public override bool ShouldMock { get { return false; } }

	}
}
