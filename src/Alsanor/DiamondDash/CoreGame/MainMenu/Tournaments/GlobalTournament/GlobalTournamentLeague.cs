/*
 * Enumerates league tiers from Bronze to Diamond, each tagged with a lower-case EnumMember name
 * and carrying a JsonEnumStringConverter attribute; IGlobalTournamentModel exposes it as a
 * nullable League.
 */
using Newtonsoft.Json;
using Alsanor.DiamondDash.Foundation.Signals;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;

[JsonConverter(typeof(JsonEnumStringConverter))]
public enum GlobalTournamentLeague
{
    [System.Runtime.Serialization.EnumMember(Value = "bronze")]
    Bronze,
    [System.Runtime.Serialization.EnumMember(Value = "silver")]
    Silver,
    [System.Runtime.Serialization.EnumMember(Value = "gold")]
    Gold,
    [System.Runtime.Serialization.EnumMember(Value = "platinum")]
    Platinum,
    [System.Runtime.Serialization.EnumMember(Value = "diamond")]
    Diamond
}
