/*
 * Three rarity levels with explicit values 0 to 2, so reordering them keeps their numbers.
 */
namespace Alsanor.DiamondDash.Services.SpinningWheel
{
    public enum SpinningWheelRewardRarity
    {
        Low = 0,
        Normal = 1,
        High = 2
    }
}
