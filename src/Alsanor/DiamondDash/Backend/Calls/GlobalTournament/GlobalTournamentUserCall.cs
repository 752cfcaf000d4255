/*
 * Sends the player's country and profile image to the /gt/user path as a non-mergeable call, and
 * reads the reply root as a tournament player model.
 */
using Newtonsoft.Json;
using System;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;

namespace Alsanor.DiamondDash.Backend.Calls.GlobalTournament {
	public class GlobalTournamentUserCall : BackendCall {
		/// <summary>
		/// Both fields are private yet serialized through their JsonProperty attributes; they are
		/// set only in the constructor.
		/// </summary>
		[JsonProperty("country")]
		private string _country;

		[JsonProperty("profile_image")]
		private ProfileImage _profileImage;

		public GlobalTournamentUserCall(string country, ProfileImage profileImage) {
			_country = country;
			_profileImage = profileImage;
		}

		public override string BasePath {
			get {
				return "/gt/user";
			}
		}

		public override bool Mergable {
			get {
				return false;
			}
		}

		/// <summary>
		/// Throws on error responses; the whole JSON root, not a child object, becomes the player
		/// model.
		/// </summary>
		public GlobalTournamentPlayerModel.BackendPlayerModel ParseResponse() {
			if (IsError) {
				throw new Exception("Response can't be parsed if errors are present");
			}

			return Response.JsonObject.ToObject<GlobalTournamentPlayerModel.BackendPlayerModel>();
		}
	}
}
