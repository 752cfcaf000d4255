/*
 * Defines a single-method contract for playing an animation preview.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Utils;

public interface IAnimationPreview
{
    void PreviewPlay();
}
