/*
 * Enumerates global tournament reward kinds, each tagged with a lower-case EnumMember string and
 * carrying the JsonEnumStringConverter attribute.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;

[JsonConverter(typeof(JsonEnumStringConverter))]
public enum GlobalTournamentReward
{
    [EnumMember(Value = "gold")]
    Gold,
    [EnumMember(Value = "coins")]
    Coins,
    [EnumMember(Value = "bomb")]
    Bomb,
    [EnumMember(Value = "time")]
    Time,
    [EnumMember(Value = "color")]
    Color,
    [EnumMember(Value = "hole")]
    Hole,
    [EnumMember(Value = "sort")]
    Sort
}
