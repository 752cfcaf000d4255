/*
 * Marks a scene root and adds nothing to its SceneRoot base.
 */
using Alsanor.DiamondDash.Foundation.SceneRoot;

namespace Alsanor.DiamondDash.CoreGame.Start
{
    public class StartRoot : SceneRoot
    {
    }
}
