/*
 * Enumerates game features in two explicitly numbered blocks, one from 0 and one from 100. The
 * enum is attached to JsonEnumStringConverter for JSON.
 */
using Newtonsoft.Json;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.MainPlayer
{
    [JsonConverter(typeof(JsonEnumStringConverter))]
    public enum GameFeature
    {
        /// <summary>
        /// The following members count up implicitly, so Firemode is 1 and Missions is 14.
        /// </summary>
        WithUnlockScreen = 0,
        Firemode,
        WeeklyTournament,
        GlobalTournament,
        TeamBattle,
        MagicDiamond,
        BombBoost,
        WoodenWheel,
        TimeBoost,
        ColorBoost,
        HoleBoost,
        SuperCubeBoost,
        DiamondWheel,
        PlasmaBurst,
        Missions,

        /// <summary>
        /// The second block restarts at 100, so MainMenu is 101 and LuckyGame is 113, and the first
        /// block can grow to 99 before values collide.
        /// </summary>
        WithoutUnlockScreen = 100,
        MainMenu,
        VideoAds,
        LastHurrah,
        Coins,
        Gold,
        LifeConsumption,
        Interstitials,
        LevelUpOffer,
        DoubleXpVideoAd,
        LuckyGem,
        MultiFriendSelector,
        BoostSelection,
        LuckyGame
    }
}
