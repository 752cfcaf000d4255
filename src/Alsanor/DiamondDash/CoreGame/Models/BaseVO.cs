/*
 * An empty base class with no members, so its subclasses inherit nothing from it.
 */
namespace Alsanor.DiamondDash.CoreGame.Models {
    public class BaseVO {
    }
}
