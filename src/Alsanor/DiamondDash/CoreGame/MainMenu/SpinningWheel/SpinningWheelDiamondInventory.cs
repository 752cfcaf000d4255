/*
 * Diamond wheel inventory, reusing the shared ticket and jackpot fields unchanged.
 */
using Newtonsoft.Json;
namespace Alsanor.DiamondDash.CoreGame.MainMenu.SpinningWheel
{
    [JsonObject(MemberSerialization.Fields)]
    public class SpinningWheelDiamondInventory : SpinningWheelInventory, ISpinningWheelDiamondInventory
    {
    }

}
