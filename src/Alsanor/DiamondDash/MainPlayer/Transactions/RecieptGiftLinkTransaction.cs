/*
 * Credits a claimed gift link to the player. The gift type picks the resource or boost, and the
 * stored amount is added to it. Gold, coins and lives go to their resource data, and the Bomb,
 * Time, Color and Sort gifts go to the mystic bomb, time bonus, color splash and super cube
 * boosts.
 */
namespace Alsanor.DiamondDash.MainPlayer.Transactions
{
    using Alsanor.DiamondDash.Backend.Calls;
    using Alsanor.DiamondDash.CoreGame.Models;

    public class RecieptGiftLinkTransaction : MainPlayerModelTransaction
    {
        private readonly ClaimFacebookGiftCall.GiftType _giftType;
        private readonly int _amount;

        public RecieptGiftLinkTransaction(ClaimFacebookGiftCall.GiftType giftType, int amount)
        {
            _giftType = giftType;
            _amount = amount;
        }

        public override void Execute(MainPlayer mainPlayer)
        {
            // The amount is added to the current count, not set, so claiming twice adds twice.
            switch (_giftType)
            {
                case ClaimFacebookGiftCall.GiftType.Gold:
                    mainPlayer.GoldData.Add(_amount);
                    break;
                case ClaimFacebookGiftCall.GiftType.Coins:
                    mainPlayer.CoinsData.Add(_amount);
                    break;
                case ClaimFacebookGiftCall.GiftType.Life:
                    mainPlayer.LivesData.Add(_amount);
                    break;
                case ClaimFacebookGiftCall.GiftType.Bomb:
                    mainPlayer.GetBoostData(BoostType.BaseType.MysticBomb).Add(_amount);
                    break;
                case ClaimFacebookGiftCall.GiftType.Time:
                    mainPlayer.GetBoostData(BoostType.BaseType.TimeBonus).Add(_amount);
                    break;
                case ClaimFacebookGiftCall.GiftType.Color:
                    mainPlayer.GetBoostData(BoostType.BaseType.ColorSplash).Add(_amount);
                    break;
                case ClaimFacebookGiftCall.GiftType.Sort:
                    mainPlayer.GetBoostData(BoostType.BaseType.SuperCube).Add(_amount);
                    // A GiftType with no case here falls through the switch and leaves the player
                    // unchanged.
                    break;
            }
        }
    }
}
