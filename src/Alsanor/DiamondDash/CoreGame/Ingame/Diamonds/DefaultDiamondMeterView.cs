/*
 * Concrete meter view that uses the base class behaviour unchanged.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds
{
    public class DefaultDiamondMeterView : BaseDiamondMeterView
    {
    }
}
