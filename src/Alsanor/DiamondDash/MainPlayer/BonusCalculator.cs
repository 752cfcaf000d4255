/*
 * Turns a player level into a bonus fraction in steps: 0 below level 2, the level plus 2 percent
 * for levels 2 to 7, then one more percent every 2, 3 or 4 levels, reaching 45 percent from level
 * 98.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.MainPlayer
{
    public static class BonusCalculator
    {
        // Calculates the bonus for a level as a fraction (0.45 at most)
        public static float CalculateBonusForLevel( int level )
        {
            float bonus = 0;
            if(level >= 98)
            {
                bonus = 45;
            }
            else if (level >= 78)
            {
                bonus = 40 + Mathf.FloorToInt((level - 78) / 4f);
            }
            else if( level >= 48)
            {
                bonus = 30 + Mathf.FloorToInt((level - 48) / 3f);
            }
            else if( level >= 8)
            {
                bonus = 10 + Mathf.FloorToInt((level - 8) / 2f);
            }
            else if( level >= 2)
            {
                bonus = level + 2;
            }

            // Example: level 60 gives 30 + floor(12 / 3) = 34, returned as 0.34.
            bonus /= 100f;
            return bonus;
        }
    }
}
