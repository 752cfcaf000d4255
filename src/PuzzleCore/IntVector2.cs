/*
 * Integer board positions and offsets with arithmetic, implicit widening to Unity's Vector2 and
 * Vector3, rounding conversions back from them, and value equality and hashing that let a position
 * serve as a dictionary key. IntBound uses these positions for an inclusive rectangle test.
 */
using System;
using UnityEngine;

namespace PuzzleCore
{
	/// <summary>
	/// A board position or offset: integer x (column) and y (row, up is +1).
	/// </summary>
	[Serializable]
	public struct IntVector2 : IEquatable<IntVector2>
	{
		public int x;
		public int y;

		public static readonly IntVector2 zero = new IntVector2(0, 0);
		public static readonly IntVector2 one = new IntVector2(1, 1);
		/// <summary>
		/// Rows grow upward, so moving up one row adds 1 to y.
		/// </summary>
		public static readonly IntVector2 up = new IntVector2(0, 1);
		public static readonly IntVector2 down = new IntVector2(0, -1);
		public static readonly IntVector2 left = new IntVector2(-1, 0);
		public static readonly IntVector2 right = new IntVector2(1, 0);

		public IntVector2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public static IntVector2 operator +(IntVector2 a, IntVector2 b) { return new IntVector2(a.x + b.x, a.y + b.y); }
		public static IntVector2 operator -(IntVector2 a, IntVector2 b) { return new IntVector2(a.x - b.x, a.y - b.y); }
		public static IntVector2 operator -(IntVector2 a) { return new IntVector2(-a.x, -a.y); }
		public static IntVector2 operator *(IntVector2 a, int s) { return new IntVector2(a.x * s, a.y * s); }
		/// <summary>
		/// Scaling works with the factor on either side, so 2 * v and v * 2 give the same result.
		/// </summary>
		public static IntVector2 operator *(int s, IntVector2 a) { return new IntVector2(a.x * s, a.y * s); }
		public static bool operator ==(IntVector2 a, IntVector2 b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(IntVector2 a, IntVector2 b) { return !(a == b); }
		/// <summary>
		/// Integer division truncates toward zero on each axis: (-3, 5) / 2 gives (-1, 2).
		/// </summary>
		public static IntVector2 operator /(IntVector2 a, int s) { return new IntVector2(a.x / s, a.y / s); }

		/// <summary>
		/// Length of the vector, as Vector2.magnitude.
		/// </summary>
		public float magnitude
		{
			// The squares are summed as ints before the root is taken: (3, 4) sums to 25 and gives
			// 5.
			get { return Mathf.Sqrt(x * x + y * y); }
		}

		public IntVector2 NewWithDeltaY(int dy) { return new IntVector2(x, y + dy); }

		/// <summary>
		/// Chebyshev distance: the larger of the two axis distances (neighbours, diagonals too, are 1 apart).
		/// </summary>
		public int CrudeDistance(IntVector2 other) { return Math.Max(Math.Abs(x - other.x), Math.Abs(y - other.y)); }

		public static implicit operator Vector2(IntVector2 v) { return new Vector2(v.x, v.y); }
		/// <summary>
		/// z is always 0, so the position lies on the board's plane.
		/// </summary>
		public static implicit operator Vector3(IntVector2 v) { return new Vector3(v.x, v.y, 0); }
		/// <summary>
		/// Mathf.RoundToInt sends halves to the even integer, so (1.5, 2.5) becomes (2, 2), not (2,
		/// 3).
		/// </summary>
		public static explicit operator IntVector2(Vector2 v) { return new IntVector2(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)); }
		/// <summary>
		/// The z component is dropped.
		/// </summary>
		public static explicit operator IntVector2(Vector3 v) { return new IntVector2(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)); }

		public bool Equals(IntVector2 other) { return this == other; }
		public override bool Equals(object obj) { return obj is IntVector2 && this == (IntVector2)obj; }
		/// <summary>
		/// Equal vectors always give equal hashes, which dictionaries and hash sets rely on.
		/// </summary>
		public override int GetHashCode() { return x * 397 ^ y; }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	/// <summary>
	/// An inclusive rectangle of board positions, min to max.
	/// </summary>
	[Serializable]
	public struct IntBound
	{
		public IntVector2 min;
		public IntVector2 max;

		public bool Contains(IntVector2 p)
		{
			// Both ends count: with min (0, 0) and max (2, 2), (2, 2) is inside but (3, 0) is not.
			return p.x >= min.x && p.y >= min.y && p.x <= max.x && p.y <= max.y;
		}
	}
}
