/*
 * Holds one Facebook user's id and names. Json.NET reads and writes them through the marked
 * private-set properties, using the empty constructor when deserializing.
 */
using Alsanor.DiamondDash.Foundation.Signals;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.DiamondDash.Services.Social.Facebook
{
    public class FacebookUserData
    {
        [JsonProperty]
        public string UserId { get; private set; }

        [JsonProperty]
        public string Name { get; private set; }

        [JsonProperty]
        public string FirstName { get; private set; }

        [JsonProperty]
        public string LastName { get; private set; }

        [JsonConstructor]
        public FacebookUserData()
        { }

        public FacebookUserData(string userId, string name, string firstName, string lastName)
        {
            UserId = userId;

            Name = name;
            FirstName = firstName;

            // When the name is empty but an id exists, both Name and FirstName become "Panda"
            // followed by the id's last four characters, or all of them if fewer. For example,
            // "123456789" gives "Panda6789" and "12" gives "Panda12". A supplied first name is
            // overwritten, while LastName is always kept.
            if (string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(userId))
            {
                string fallbackName = "Panda" + UserId.Substring(UserId.Length - Mathf.Min(UserId.Length, 4));

                Name = fallbackName;
                FirstName = fallbackName;
            }

            LastName = lastName;
        }
    }
}
