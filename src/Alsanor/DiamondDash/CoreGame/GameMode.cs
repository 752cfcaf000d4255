/*
 * Lists the game modes, numbered by default from Normal at 0 to CountScore at 9.
 */
using System.Runtime.CompilerServices;

namespace Alsanor.DiamondDash.CoreGame;

public enum GameMode
{
    Normal,
    DiamondsAsGold,
    GoldDrop,
    GemsAsCoins,
    CollectAllColors,
    PushPanic,
    BiggestGroup,
    CollectGoldDust,
    Grinding,
    CountScore
}
