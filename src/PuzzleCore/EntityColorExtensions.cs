/*
 * Helpers for EntityColor: its numeric value as text, and which values count as actual colors.
 */
using System.Collections.Generic;

namespace PuzzleCore
{
    public static class EntityColorExtensions
    {
        public static string IntToString(this EntityColor color)
        {
            return ((int) color).ToString();
        }

        public static bool IsActualColor(this EntityColor color)
        {
            // Zero and negative values are not actual colors.
            return (int) color > 0;
        }

        public static IEnumerable<EntityColor> GetActualColors()
        {
            // Lazily walks every declared value in Enum.GetValues order and yields only the
            // positive ones.
            foreach (EntityColor color in System.Enum.GetValues(typeof(EntityColor)))
            {
                if (IsActualColor(color))
                {
                    yield return color;
                }
            }
        }
    }
}
