/*
 * Turns a reward type and amount into display text through localized string keys.
 * ShowRewardAmountText hides the amount for unlimited and double-XP rewards, whose value is
 * treated as a duration in seconds. GetSubheaderText picks a key per type. Count-based rewards use
 * an income key with a plural suffix, while unlimited and double-XP rewards are rendered by
 * GetTimeText as whole minutes or hours of a localized label.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.Services.SpinningWheel
{
    public static class RewardTypeLocalizer
    {
        public static bool ShowRewardAmountText(RewardType rewardType)
        {
            // Any type not listed, including all count-based boosts, keeps the default and shows
            // its amount.
            bool showText = true;
            switch (rewardType)
            {
                case RewardType.UnlimitedLife:
                case RewardType.UnlimitedBomb:
                case RewardType.UnlimitedTime:
                case RewardType.UnlimitedColor:
                case RewardType.UnlimitedHole:
                case RewardType.UnlimitedSort:
                case RewardType.DoubleXp:
                    showText = false;
                    break;
            }
            return showText;
        }

        public static string GetSubheaderText(RewardType rewardType, int rewardValue)
        {
            string rewardText = string.Empty;

            // Only values above 1 are plural: 1 gives income_bomb, 3 gives income_bomb_pl, and 0
            // or negative values also stay singular.
            string plural = rewardValue > 1 ? "_pl" : string.Empty;

            switch (rewardType)
            {
                case RewardType.UnlimitedLife:
                case RewardType.UnlimitedBomb:
                case RewardType.UnlimitedTime:
                case RewardType.UnlimitedColor:
                case RewardType.UnlimitedHole:
                case RewardType.UnlimitedSort:
                    rewardText = GetUnlimitedSubHeaderText(rewardType, rewardValue);
                    break;
                case RewardType.Bomb:
                    rewardText = L.Format("income_bomb" + plural, rewardValue);
                    break;
                case RewardType.Time:
                    rewardText = L.Format("income_time" + plural, rewardValue);
                    break;
                case RewardType.Color:
                // Enhanced variants share their base type's text keys, so the text does not tell
                // them apart.
                case RewardType.EnhancedColor:
                    rewardText = L.Format("income_color" + plural, rewardValue);
                    break;
                case RewardType.Hole:
                case RewardType.EnhancedHole:
                    rewardText = L.Format("income_hole" + plural, rewardValue);
                    break;
                case RewardType.Sort:
                case RewardType.EnhancedSort:
                    rewardText = L.Format("income_sort" + plural, rewardValue);
                    break;
                case RewardType.DoubleXp:
                    rewardText = GetTimeText(L.Format("text_DoubleXP"), rewardValue);
                    break;
                default:
                    // Other types build the key from the lower-cased enum name plus the same
                    // plural rule.
                    rewardText = L.Format("income_" + rewardType.ToString().ToLower() + (rewardValue > 1 ? "_pl" : string.Empty)
                        , rewardValue);
                    break;
            }

            return rewardText;
        }

        private static string GetUnlimitedSubHeaderText(RewardType rewardType, int rewardValue)
        {
            string appendText = string.Empty;

            // A type with no case here leaves the label empty, though only unlimited types reach
            // this method.
            switch (rewardType)
            {
                case RewardType.UnlimitedLife:
                    appendText = L.Format("label_ul_lives");
                    break;
                case RewardType.UnlimitedBomb:
                    appendText = L.Format("label_ul_bombs");
                    break;
                case RewardType.UnlimitedTime:
                    appendText = L.Format("label_ul_time");
                    break;
                case RewardType.UnlimitedColor:
                    appendText = L.Format("label_ul_color_splash");
                    break;
                case RewardType.UnlimitedHole:
                    appendText = L.Format("label_ul_blackhole");
                    break;
                case RewardType.UnlimitedSort:
                    appendText = L.Format("label_ul_supercubes");
                    break;
            }

            return GetTimeText(appendText, rewardValue);
        }

        /// <summary>
        /// Formats a duration in seconds with its label, choosing the largest whole unit. 1800
        /// gives minutes 30 and hours 0, so label_minutesof with 30. 5400 gives hours 1, so
        /// label_hourof_singular with 1, dropping the extra half hour. 7200 gives hours 2 and
        /// label_hoursof. Values under 60 show 0 minutes.
        /// </summary>
        private static string GetTimeText(string appendText, int value)
        {
            string subHeaderText;
            int minutes = Mathf.FloorToInt(value / 60f);
            int hours = Mathf.FloorToInt(value / 3600f);
            if (hours <= 0)
            {
                subHeaderText = L.Format("label_minutesof", minutes, appendText);
            }
            else if (hours == 1)
            {
                subHeaderText = L.Format("label_hourof_singular", hours, appendText);
            }
            else
            {
                subHeaderText = L.Format("label_hoursof", hours, appendText);
            }

            return subHeaderText;
        }
    }
}
