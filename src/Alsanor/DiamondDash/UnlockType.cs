/*
 * Enumerates the unlockable feature kinds; Xp is 0 and therefore the default value.
 */
namespace Alsanor.DiamondDash;

public enum UnlockType
{
    Xp,
    MagicFire,
    WeaklyTournament,
    Bomb
}
