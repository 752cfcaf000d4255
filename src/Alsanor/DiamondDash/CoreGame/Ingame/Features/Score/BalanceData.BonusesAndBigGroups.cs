/*
 * Adds to the partial BalanceData struct the bonus multipliers for special gems, gold dust and
 * frenzy coins, plus a min/max count of big groups.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;

public partial struct BalanceData
{
    public float SpecialGemMultiplier;
    public float GoldDustMultiplier;
    public float FrenzyCoinMultiplier;
    public int MinNumberOfBigGroupsFallingIn;
    public int MaxNumberOfBigGroupsFallingIn;
}
