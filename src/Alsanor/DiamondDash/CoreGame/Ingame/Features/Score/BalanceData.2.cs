namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;

/// <summary>
/// Plain value struct that is copied on assignment; default leaves every multiplier and both group
/// counts at 0.
/// </summary>
public struct BalanceData
{
    public float ScoreForRemovedGem;
    public float ScoreBigGroupMultiplier;
    public float ScoreMediumGroupMultiplier;
    public float ScoreSmallGroupMultiplier;
    public float BoostBombMultiplier;
    public float MagicFireMultiplier;
    public float SpecialGemMultiplier;
    public float GoldDustMultiplier;
    public float FrenzyCoinMultiplier;
    public int MinNumberOfBigGroupsFallingIn;
    public int MaxNumberOfBigGroupsFallingIn;
}
