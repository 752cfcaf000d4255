/*
 * Lists scene transition kinds, with None as the 0 default.
 */
namespace Alsanor.DiamondDash.Transitions
{
    public enum SceneTransition
    {
        None,
        Show,
        Hide,
        Supsend,
        Resume,
        HudMinimal
    }
}
