/*
 * Turns a LayoutSize into board dimensions: SevenByEight gives (7, 8), and every other layout
 * value falls back to (10, 9).
 */
using PuzzleCore;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Utils
{
    public static class LayoutHelper
    {
        public static IntVector2 ConvertLayoutToSize ( LayoutSize layout )
        {
            if ( layout == LayoutSize.SevenByEight )
            {
                return new IntVector2 ( 7, 8 );
            }
            return new IntVector2 ( 10, 9 );
        }
    }
}
