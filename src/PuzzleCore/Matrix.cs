using System;

namespace PuzzleCore
{
	/// <summary>
	/// A view of a 2D array indexed [x, y] or by IntVector2. It shares the array it wraps (a T[,]
	/// converts to it implicitly); the default value wraps nothing and has size zero.
	/// </summary>
	public struct Matrix<T>
	{
		private readonly T[,] cells;

		public Matrix(int width, int height)
		{
			cells = new T[width, height];
		}

		public Matrix(T[,] cells)
		{
			this.cells = cells;
		}

		public IntVector2 size
		{
			get { return cells == null ? IntVector2.zero : new IntVector2(cells.GetLength(0), cells.GetLength(1)); }
		}

		public T this[int x, int y]
		{
			get { return cells[x, y]; }
			set { cells[x, y] = value; }
		}

		public T this[IntVector2 position]
		{
			get { return cells[position.x, position.y]; }
			set { cells[position.x, position.y] = value; }
		}

		/// <summary>
		/// Sets every cell to default(T).
		/// </summary>
		public void Clear()
		{
			if (cells != null)
			{
				Array.Clear(cells, 0, cells.Length);
			}
		}

		public static implicit operator Matrix<T>(T[,] cells)
		{
			return new Matrix<T>(cells);
		}

		public static implicit operator T[,](Matrix<T> matrix)
		{
			return matrix.cells;
		}

		/// <summary>
		/// Every cell, x within y, as a foreach over T[,] gives them.
		/// </summary>
		public System.Collections.Generic.IEnumerator<T> GetEnumerator()
		{
			if (cells == null)
			{
				yield break;
			}
			foreach (T cell in cells)
			{
				yield return cell;
			}
		}
	}
}
