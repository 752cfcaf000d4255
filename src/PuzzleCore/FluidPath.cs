/*
 * Holds one fluid route: its id, the spawner and receiver at its ends, the visited grid points,
 * the current head position and direction, and its display color.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleCore
{
    public class FluidPath
    {
        public int id;
        public Entity spawner;
        public Entity receiver;
        public List<IntVector2> points = new List<IntVector2>();
        public IntVector2 CurrentPosition { get; set; }
        public Direction CurrentDirection { get; set; }
        public Color Color { get; set; }
    }
}
