/*
 * Maps a mission, or its type, to a sprite from the SpriteDatabase singleton and to a description
 * string built by L.Format. Both switch on MissionConfigModel.Type, so the mission's config must
 * already be attached. Several types share one sprite. Types with no case get a mystery-box sprite
 * or a "MISSING:" text, so neither method throws for an unlisted type. The description picks
 * between a plural and a low-plural key from the mission's Goal for some types and passes Goal as
 * the format argument.
 */
using UnityEngine;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.Missions.Core
{
    /// <summary>
    /// Stateless, so it can be called from any screen without setup beyond SpriteDatabase.Instance
    /// existing.
    /// </summary>
    public static class MissionsInfoHelper
    {
        /// <summary>
        /// Only the mission itself is null-checked; a null mission gives a null sprite, and the
        /// lookup then goes by type alone.
        /// </summary>
        public static Sprite GetSpriteForMission(MissionModel data)
        {
            return data == null ? null : GetSpriteForMissionType(data.MissionConfigModel.Type);
        }
        
        /// <summary>
        /// Every branch reads SpriteDatabase.Instance at call time, so the sprite comes from
        /// whatever database instance is current when the call is made.
        /// </summary>
        public static Sprite GetSpriteForMissionType(MissionType type)
        {
            switch (type)
            {
                // Both bomb missions, the gem-exploding one and the plain-use one, share the bomb
                // sprite.
                case MissionType.MissionBoostBombExplodeGems:
                case MissionType.MissionBoostBombUse:
                    return SpriteDatabase.Instance.MissionBomb;
                
                case MissionType.MissionBoostColorUse:
                    return SpriteDatabase.Instance.MissionColor;
                
                case MissionType.MissionBoostHoleUse:
                    return SpriteDatabase.Instance.MissionHole;
                
                case MissionType.MissionBoostSortUse:
                    return SpriteDatabase.Instance.MissionSort;
                
                // These two time-boost types share MissionTime with MissionPlayTime further down.
                case MissionType.MissionBoostTimeGetExtraTime:
                case MissionType.MissionBoostTimeUse:
                    return SpriteDatabase.Instance.MissionTime;
                
                case MissionType.MissionBoostUseFull:
                    return SpriteDatabase.Instance.MissionBoost;
                
                case MissionType.MissionCoinsEarn:
                case MissionType.MissionCoinsSpend:
                    return SpriteDatabase.Instance.MissionCoins;

                // MissionDiamonds takes MissionDiamondFire, while MissionDiamondsExplodeGems takes
                // MissionDiamonds. The sprite names do not line up one-to-one with the enum names.
                case MissionType.MissionDiamonds:
                    return SpriteDatabase.Instance.MissionDiamondFire;
                
                case MissionType.MissionDiamondsExplodeGems:
                    return SpriteDatabase.Instance.MissionDiamonds;
                
                // All two-colour gem missions and the group-size missions share the generic gem
                // sprite. Only the single-colour missions below get a colour-specific sprite.
                case MissionType.MissionExplodeGems:
                case MissionType.MissionExplodeGemsBlueRed:
                case MissionType.MissionExplodeGemsBlueYellow:
                case MissionType.MissionExplodeGemsGreenRed:
                case MissionType.MissionExplodeGemsGreenYellow:
                case MissionType.MissionExplodeGemsRedYellow:
                case MissionType.MissionExplodeGroupsBig:
                case MissionType.MissionExplodeGroupsFive:
                case MissionType.MissionExplodeGroupsSmall:
                    return SpriteDatabase.Instance.MissionGems;
                
                case MissionType.MissionExplodeGemsBlue:
                    return SpriteDatabase.Instance.MissionGemBlue;
                
                case MissionType.MissionExplodeGemsGreen:
                    return SpriteDatabase.Instance.MissionGemGreen;
                
                case MissionType.MissionExplodeGemsPurple:
                    return SpriteDatabase.Instance.MissionGemPurple;
                
                case MissionType.MissionExplodeGemsRed:
                    return SpriteDatabase.Instance.MissionGemRed;
                
                case MissionType.MissionExplodeGemsYellow:
                    return SpriteDatabase.Instance.MissionGemYellow;
                
                case MissionType.MissionFireMode:
                    return SpriteDatabase.Instance.MissionFire;
                
                case MissionType.MissionLivesAsk:
                case MissionType.MissionLivesReceive:
                    return SpriteDatabase.Instance.MissionLife;

                // MissionPlayNoMistake, MissionPlayScore and the default case all end on
                // MissionMysteryBox.
                case MissionType.MissionPlayNoMistake:
                    return SpriteDatabase.Instance.MissionMysteryBox;
                
                case MissionType.MissionPlayRounds:
                    return SpriteDatabase.Instance.MissionRounds;
                
                case MissionType.MissionPlayScore:
                    return SpriteDatabase.Instance.MissionMysteryBox;
                
                case MissionType.MissionPlayTime:
                    return SpriteDatabase.Instance.MissionTime;
                
                // Both diamond-wheel missions, the jackpot and the plain spin, share one sprite.
                // The wooden pair below does the same.
                case MissionType.MissionSpinDiamondJackpot:
                case MissionType.MissionSpinWheelDiamond:
                    return SpriteDatabase.Instance.MissionDiamondWheel;
                
                case MissionType.MissionSpinWheelWood:
                case MissionType.MissionSpinWoodJackpot:
                    return SpriteDatabase.Instance.MissionWoodenWheel;
                
                case MissionType.MissionXpEarn:
                    return SpriteDatabase.Instance.MissionXP;
                
                // Any type without a case, including values added to the enum later, falls back to
                // the mystery box instead of returning null.
                default:
                    return SpriteDatabase.Instance.MissionMysteryBox;                
            }
        }

        /// <summary>
        /// Unlike the sprite method, this has no null check. It dereferences data and its
        /// MissionConfigModel at once, so callers must pass a mission whose config has been
        /// attached.
        /// </summary>
        public static string GetLocalizedDescriptionTextForMission(MissionModel data)
        {
            // Chooses between key variants. A Goal of 3 gives true and selects the "...Plural_iOS"
            // key. A Goal of 1, or 0 or less, selects the "...LowPlural_iOS" key.
            var hasMultipleGoal = data.MissionConfigModel.Goal > 1;
            
            switch (data.MissionConfigModel.Type)
            {
                case MissionType.MissionBoostBombExplodeGems:
                    // Single-key cases ignore hasMultipleGoal and always pass Goal as the only
                    // format argument.
                    return L.Format("textMissionExplodeGemsBomb_iOS", data.MissionConfigModel.Goal); /* textMissionExplodeGemsBomb_iOS */

                case MissionType.MissionBoostBombUse:
                    // Worked case: a bomb-use mission with Goal 2 formats
                    // "textMissionBoostBombUsePlural_iOS" with 2. With Goal 1 it formats
                    // "textMissionBoostBombUseLowPlural_iOS" with 1.
                    return L.Format(hasMultipleGoal ? "textMissionBoostBombUsePlural_iOS" : "textMissionBoostBombUseLowPlural_iOS", data.MissionConfigModel.Goal); /* textMissionBoostBombUsePlural_iOS */

                case MissionType.MissionBoostColorUse:
                    return L.Format(hasMultipleGoal ? "textMissionBoostColorUsePlural_iOS" : "textMissionBoostColorUseLowPlural_iOS", data.MissionConfigModel.Goal); /* textMissionBoostColorUsePlural_iOS */

                case MissionType.MissionBoostHoleUse:
                    return L.Format(hasMultipleGoal ? "textMissionBoostHoleUsePlural_iOS" : "textMissionBoostHoleUseLowPlural_iOS", data.MissionConfigModel.Goal); /* textMissionBoostHoleUsePlural_iOS */

                case MissionType.MissionBoostSortUse:
                    return L.Format(hasMultipleGoal ? "textMissionBoostSortUsePlural_iOS" : "textMissionBoostSortUseLowPlural_iOS", data.MissionConfigModel.Goal); /* textMissionBoostSortUsePlural_iOS */

                case MissionType.MissionBoostTimeGetExtraTime:
                    return L.Format("textMissionEarnExtraTime_iOS", data.MissionConfigModel.Goal); /* textMissionEarnExtraTime_iOS */

                case MissionType.MissionBoostTimeUse:
                    return L.Format(hasMultipleGoal ? "textMissionBoostTimeUsePlural_iOS" : "textMissionBoostTimeUseLowPlural_iOS", data.MissionConfigModel.Goal); /* textMissionBoostTimeUsePlural_iOS */

                case MissionType.MissionBoostUseFull:
                    return L.Format(hasMultipleGoal ? "textMissionBoostUseFullPlural_iOS" : "textMissionBoostUseFullLowPlural_iOS", data.MissionConfigModel.Goal); /* textMissionBoostUseFullPlural_iOS */

                case MissionType.MissionCoinsEarn:
                    return L.Format("textMissionEarnCoins_iOS", data.MissionConfigModel.Goal); /* textMissionEarnCoins_iOS */

                case MissionType.MissionCoinsSpend:
                    return L.Format("textMissionSpendCoins_iOS", data.MissionConfigModel.Goal); /* textMissionSpendCoins_iOS */

                case MissionType.MissionDiamonds:
                    return L.Format("textMissionDiamonds_iOS", data.MissionConfigModel.Goal); /* textMissionDiamonds_iOS */

                case MissionType.MissionDiamondsExplodeGems:
                    return L.Format("textMissionExplodeGemsFireball_iOS", data.MissionConfigModel.Goal); /* textMissionExplodeGemsFireball_iOS */

                case MissionType.MissionExplodeGems:
                    return L.Format("textMissionExplodeGems_iOS", data.MissionConfigModel.Goal); /* textMissionExplodeGems_iOS */

                case MissionType.MissionExplodeGemsBlueRed:
                    // The five two-colour missions each map to their own order key with Goal as
                    // the argument. Their sprites, by contrast, are all the generic gem one.
                    return L.Format("textMissionGemOrderBR", data.MissionConfigModel.Goal); /* textMissionGemOrderBR */

                case MissionType.MissionExplodeGemsBlueYellow:
                    return L.Format("textMissionGemOrderBY", data.MissionConfigModel.Goal); /* textMissionGemOrderBY */

                case MissionType.MissionExplodeGemsGreenRed:
                    return L.Format("textMissionGemOrderGR", data.MissionConfigModel.Goal); /* textMissionGemOrderGR */

                case MissionType.MissionExplodeGemsGreenYellow:
                    return L.Format("textMissionGemOrderGY", data.MissionConfigModel.Goal); /* textMissionGemOrderGY */

                case MissionType.MissionExplodeGemsRedYellow:
                    return L.Format("textMissionGemOrderRY", data.MissionConfigModel.Goal); /* textMissionGemOrderRY */

                case MissionType.MissionExplodeGroupsBig:
                    return L.Format("textMissionExplodeBigGroups_iOS", data.MissionConfigModel.Goal); /* textMissionExplodeBigGroups_iOS */

                case MissionType.MissionExplodeGroupsFive:
                    // The only case with a second argument: Goal comes first, then the literal 5.
                    return L.Format("textMissionExplode5GemGroups", data.MissionConfigModel.Goal, 5); /* textMissionExplode5GemGroups */

                case MissionType.MissionExplodeGroupsSmall:
                    return L.Format("textMissionExplodeSmallGroups_iOS", data.MissionConfigModel.Goal); /* textMissionExplodeSmallGroups_iOS */

                case MissionType.MissionExplodeGemsBlue:
                    return L.Format("textMissionExplodeGemsBlue_iOS", data.MissionConfigModel.Goal); /* textMissionExplodeGemsBlue_iOS */

                case MissionType.MissionExplodeGemsGreen:
                    return L.Format("textMissionExplodeGemsGreen_iOS", data.MissionConfigModel.Goal); /* textMissionExplodeGemsGreen_iOS */

                case MissionType.MissionExplodeGemsPurple:
                    return L.Format("textMissionExplodeGemsPurple_iOS", data.MissionConfigModel.Goal); /* textMissionExplodeGemsPurple_iOS */

                case MissionType.MissionExplodeGemsRed:
                    return L.Format("textMissionExplodeGemsRed_iOS", data.MissionConfigModel.Goal); /* textMissionExplodeGemsRed_iOS */

                case MissionType.MissionExplodeGemsYellow:
                    return L.Format("textMissionExplodeGemsYellow_iOS", data.MissionConfigModel.Goal); /* textMissionExplodeGemsYellow_iOS */

                case MissionType.MissionFireMode:
                    return L.Format("textMissionFireMode_iOS", data.MissionConfigModel.Goal); /* textMissionFireMode_iOS */

                case MissionType.MissionLivesAsk:
                    return L.Format("textMissionLivesAsk_iOS", data.MissionConfigModel.Goal); /* textMissionLivesAsk_iOS */

                case MissionType.MissionLivesReceive:
                    return L.Format("textMissionLivesReceive_iOS", data.MissionConfigModel.Goal); /* textMissionLivesReceive_iOS */

                case MissionType.MissionPlayNoMistake:
                    return L.Format("textMissionFlawless", data.MissionConfigModel.Goal); /* textMissionFlawless */

                case MissionType.MissionPlayRounds:
                    return L.Format("textMissionPlayRounds_iOS", data.MissionConfigModel.Goal); /* textMissionPlayRounds_iOS */

                case MissionType.MissionPlayScore:
                    return L.Format("textMissionScoreTotal", data.MissionConfigModel.Goal); /* textMissionScoreTotal */

                case MissionType.MissionPlayTime:
                    return L.Format("textMissionPlayTime_iOS", data.MissionConfigModel.Goal); /* textMissionPlayTime_iOS */

                case MissionType.MissionSpinDiamondJackpot:
                    // Both jackpot missions pass no Goal at all, so their text cannot show a
                    // count.
                    return L.Format("textMissionDiamondJackpot");

                case MissionType.MissionSpinWheelDiamond:
                    return L.Format("textMissionSpinDiamond_iOS", data.MissionConfigModel.Goal); /* textMissionSpinDiamond_iOS */

                case MissionType.MissionSpinWheelWood:
                    // Wooden-wheel spins choose plural or low-plural the same way as the boost-use
                    // missions.
                    return L.Format(hasMultipleGoal ? "textMissionSpinWoodPlural_iOS" : "textMissionSpinWoodLowPlural_iOS", data.MissionConfigModel.Goal); /* textMissionSpinWoodPlural_iOS */

                case MissionType.MissionSpinWoodJackpot:
                    return L.Format("textMissionWoodenJackpot");

                case MissionType.MissionXpEarn:
                    return L.Format("textMissionEarnXP_iOS", data.MissionConfigModel.Goal); /* textMissionEarnXP_iOS */

                default:
                    // Returns visible text made from the enum name, for example
                    // "MISSING:SomeType", instead of throwing for an unmapped type.
                    return "MISSING:" + data.MissionConfigModel.Type;
            }
        }
    }
}
