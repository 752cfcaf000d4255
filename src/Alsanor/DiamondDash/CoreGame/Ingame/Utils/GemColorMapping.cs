/*
 * Holds one serialized value per gem color and returns the value for a given EntityColor. The
 * Color subclass is marked serializable so a set of Unity colors can be edited per gem color. Red,
 * green, blue, yellow and purple each map to their own field.
 */
using System;
using PuzzleCore;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Utils
{
    /// <summary>
    ///     Mapping gem colors to real unity colors.
    /// </summary>
    [Serializable]
    public class GemColorToColorMapping : GemColorToTypeMapping<Color>
    {
    }

    /// <summary>
    ///     base class for mapping gems to abstract types.
    /// </summary>
    public class GemColorToTypeMapping<T>
    {
        [SerializeField]
        private T _blue;

        [SerializeField]
        private T _green;

        [SerializeField]
        private T _purple;

        [SerializeField]
        private T _red;

        [SerializeField]
        private T _yellow;

        /// <summary>
        /// Throws NotSupportedException for any EntityColor outside the five cases below, so
        /// callers may only pass those colors.
        /// </summary>
        public T GetMappedTypeOfColor ( EntityColor color )
        {
            switch ( color )
            {
                case EntityColor.Red :
                    return _red;
                case EntityColor.Green :
                    return _green;
                case EntityColor.Blue :
                    return _blue;
                case EntityColor.Yellow :
                    return _yellow;
                case EntityColor.Purple :
                    return _purple;
                default :
                    throw new NotSupportedException ( "color out of range or not supported!" );
            }
        }
    }
}
