/*
 * Lists regular event types. The enum is attached to JsonEnumStringConverter, and each member
 * carries an EnumMember value that gives its string form for serializers that honor that
 * attribute.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.RegularEvents.Enum
{
    [JsonConverter(typeof(JsonEnumStringConverter))]
    public enum RegularEventType
    {
        [EnumMember(Value = "double_xp")]
        DoubleXp,

        [EnumMember(Value = "double_coins")]
        DoubleCoins,

        [EnumMember(Value = "triple_xp")]
        TripleXp,

        [EnumMember(Value = "empowered_color")]
        EmpoweredColor,

        /// <summary>
        /// These strings do not follow the member names: empowered_hole1 is EmpoweredHoleBinary and
        /// empowered_hole2 is EmpoweredHoleSuperNova. Renaming a member leaves its string as it is,
        /// but editing the EnumMember value changes what stored or received strings match.
        /// </summary>
        [EnumMember(Value = "empowered_hole1")]
        EmpoweredHoleBinary,

        [EnumMember(Value = "empowered_hole2")]
        EmpoweredHoleSuperNova,

        [EnumMember(Value = "empowered_cube")]
        EmpoweredCube,

        [EnumMember(Value = "empowered_fire")]
        EmpoweredFire,

        [EnumMember(Value = "empowered_plasma")]
        EmpoweredPlasma,

        [EnumMember(Value = "more_lucky_gems")]
        MoreLuckyGems,

        [EnumMember(Value = "laser_diamond")]
        LaserDiamond
    }
}
