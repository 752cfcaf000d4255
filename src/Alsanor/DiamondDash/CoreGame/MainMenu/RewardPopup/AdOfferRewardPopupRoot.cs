/*
 * An empty RewardPopupRoot subtype that gives the ad-offer popup its own modal scene type.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup
{
    public class AdOfferRewardPopupRoot : RewardPopupRoot
    {
    }
}
