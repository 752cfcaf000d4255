/*
 * Gives gold per level in bands, from 0 below level 4 up to 5 from level 100, and sums it over
 * each level gained.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.MainPlayer
{
    public static class GoldCalculator
    {
        public static int CalculateGoldForLevel(int level)
        {
            if (level >= 100)
                return 5;
            if (level >= 75)
                return 4;
            if (level >= 50)
                return 3;
            if (level >= 20)
                return 2;
            if (level >= 4)
                return 1;
            return 0;
        }

        public static int CalculateGoldWon(int fromLevel, int toLevel)
        {
            int gold = 0;

            // Counts the levels after fromLevel up to and including toLevel: going from 3 to 5
            // adds levels 4 and 5, for 1 + 1 = 2. Equal or reversed levels give 0.
            while(fromLevel < toLevel)
            {
                fromLevel++;
                gold += CalculateGoldForLevel(fromLevel);
            }

            return gold;
        }
    }
}
