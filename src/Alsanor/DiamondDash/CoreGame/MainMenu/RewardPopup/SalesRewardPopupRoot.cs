namespace Alsanor.DiamondDash.CoreGame.MainMenu.RewardPopup
{
    public class SalesRewardPopupRoot : RewardPopupRoot
    {
    }
}
