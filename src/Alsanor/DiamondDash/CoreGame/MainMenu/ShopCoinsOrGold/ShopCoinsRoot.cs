/*
 * Coins shop root that inherits all ShopGoldRoot fields and Configure behaviour unchanged.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold
{
    public class ShopCoinsRoot : ShopGoldRoot
    {
    }
}
