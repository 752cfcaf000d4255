/*
 * Enumerates two request actions, each tagged with an EnumMember string (send_life, ask_life) and
 * carrying a JsonEnumStringConverter attribute.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Backend.Calls.Facebook;

[JsonConverter(typeof(JsonEnumStringConverter))]
public enum RequestAction
{
    [EnumMember(Value = "send_life")]
    SendLife,
    [EnumMember(Value = "ask_life")]
    AskLife
}
