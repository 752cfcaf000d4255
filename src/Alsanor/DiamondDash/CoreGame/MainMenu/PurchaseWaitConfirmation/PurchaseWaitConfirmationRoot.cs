/*
 * Declares PurchaseWaitConfirmationRoot, a ModalSceneRoot subclass that adds no members.
 */
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.PurchaseWaitConfirmation
{
    public class PurchaseWaitConfirmationRoot : ModalSceneRoot
    {
    }
}
