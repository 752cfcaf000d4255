/*
 * Lists the reward popup styles; Simple is 0 and the default.
 */
namespace Alsanor.DiamondDash.Services.RewardPopups
{
    public enum RewardPopupType
    {
        Simple,
        Sales,
        SpinningWheel,
        Ads
    }
}
