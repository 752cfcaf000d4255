/*
 * Describes one boost's shop entry: which boost it is, its price and the resource it is paid with.
 * The JsonProperty attributes let Newtonsoft.Json fill the properties despite their private
 * setters. GetRequiredLevel maps the boost's base type to the matching game feature and returns
 * that feature's unlock level as an int.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Services;

namespace Alsanor.DiamondDash.Boosts
{
    public class BoostConfiguration
    {
        public BoostConfiguration(BoostType.BaseType boostBaseType, int price, ResourceType resourceType)
        {
            BaseType = boostBaseType;
            Price = price;
            ResourceType = resourceType;
        }

        [JsonProperty] public BoostType.BaseType BaseType { get; private set; }
        [JsonProperty] public int Price { get; private set; }
        [JsonProperty] public ResourceType ResourceType { get; private set; }

        public int GetRequiredLevel(GameFeatures gameFeatures)
        {
            // Any base type without a case here throws ArgumentOutOfRangeException, so a new
            // BoostType.BaseType needs its own feature mapping added to this switch.
            switch (BaseType)
            {
                case BoostType.BaseType.MysticBomb:
                    return (int) gameFeatures.GetUnlockLevel(GameFeature.BombBoost);
                case BoostType.BaseType.TimeBonus:
                    return (int) gameFeatures.GetUnlockLevel(GameFeature.TimeBoost);
                case BoostType.BaseType.ColorSplash:
                    return (int) gameFeatures.GetUnlockLevel(GameFeature.ColorBoost);
                case BoostType.BaseType.BlackHole:
                    return (int) gameFeatures.GetUnlockLevel(GameFeature.HoleBoost);
                case BoostType.BaseType.SuperCube:
                    return (int) gameFeatures.GetUnlockLevel(GameFeature.SuperCubeBoost);
                // Lucky is the one case whose feature is named LuckyGem rather than following the
                // ...Boost naming.
                case BoostType.BaseType.Lucky:
                    return (int) gameFeatures.GetUnlockLevel(GameFeature.LuckyGem);
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
