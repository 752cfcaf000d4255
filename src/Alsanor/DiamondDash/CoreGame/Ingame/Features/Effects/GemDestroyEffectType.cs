/*
 * Enumerates the gem destroy effect kinds; Default is 0 and therefore the default value.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;

public enum GemDestroyEffectType
{
    Default,
    GemExplosion,
    BombExplosion,
    FireModeExplosion,
    LoveBurstDiamondExplosion,
    SuperNovaExplosion
}
