/*
 * A tournament player entry with optional Facebook data. Two overloads decide whether the entry is
 * the local player, one via the backend user id and one via the Facebook manager.
 */
using Newtonsoft.Json;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Services.Social.Facebook;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments
{
    public class Player
    {
        [JsonProperty]
        public FacebookUserData FacebookUserData;

        /// <summary>
        /// With no Facebook data the entry is never the main player. Otherwise the backend user id
        /// must equal the Facebook user id.
        /// </summary>
        public bool IsMainPlayer(IBackend backend)
        {
            if (FacebookUserData == null)
            {
                return false;
            }

            return backend.GetUserId().Equals(FacebookUserData.UserId);
        }
        
        public bool IsMainPlayer(IFacebookManager facebookManager)
        {
            return facebookManager.IsMainPlayer(FacebookUserData);
        }
    }
}
