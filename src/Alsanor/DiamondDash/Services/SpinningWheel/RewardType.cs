/*
 * Lists spinning wheel reward kinds in groups: currencies, boosts with enhanced variants,
 * unlimited variants, spins and multipliers.
 */
namespace Alsanor.DiamondDash.Services.SpinningWheel
{
    public enum RewardType
    {
        None,
        Lives,
        Gold,
        Coins,

        Bomb,
        Time,
        Color,
        EnhancedColor,
        Hole,
        EnhancedHole,
        Sort,
        EnhancedSort,

        /// <summary>
        /// Implicit numbering makes UnlimitedLife 12, so inserting any earlier member shifts it.
        /// </summary>
        UnlimitedLife,
        UnlimitedBomb,
        UnlimitedTime,
        UnlimitedColor,
        UnlimitedHole,
        UnlimitedSort,

        WoodSpin,
        DiamondSpin,

        DoubleXp,
        LivesMult
    }
}
