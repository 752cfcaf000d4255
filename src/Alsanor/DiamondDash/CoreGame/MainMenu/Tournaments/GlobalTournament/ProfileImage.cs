/*
 * Enumerates profile picture choices, each tagged with an EnumMember string (default, or av1 to
 * av6) and carrying the JsonEnumStringConverter attribute; UpdateMainPlayerProfile takes one.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;

[JsonConverter(typeof(JsonEnumStringConverter))]
public enum ProfileImage
{
    [EnumMember(Value = "default")]
    Default,
    [EnumMember(Value = "av1")]
    Avatar1,
    [EnumMember(Value = "av2")]
    Avatar2,
    [EnumMember(Value = "av3")]
    Avatar3,
    [EnumMember(Value = "av4")]
    Avatar4,
    [EnumMember(Value = "av5")]
    Avatar5,
    [EnumMember(Value = "av6")]
    Avatar6
}
