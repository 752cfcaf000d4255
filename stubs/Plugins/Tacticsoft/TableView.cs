// Stand-in for the Tacticsoft TableView plug-in (TableView, TableViewCell, ITableViewDataSource): builds every row from its data source under the table's transform; nothing is drawn or culled.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Tacticsoft
{
	public interface ITableViewDataSource
	{
		int GetNumberOfRowsForTableView(TableView tableView);
		float GetHeightForRowInTableView(TableView tableView, int row);
		TableViewCell GetCellForRowInTableView(TableView tableView, int row);
	}

	public class TableViewCell : MonoBehaviour
	{
		public virtual string reuseIdentifier { get { return GetType().Name; } }
	}

	public class TableView : MonoBehaviour
	{
		private readonly List<TableViewCell> _rows = new List<TableViewCell>();
		private readonly List<float> _rowTops = new List<float>();
		private readonly Dictionary<string, List<TableViewCell>> _reusableCells = new Dictionary<string, List<TableViewCell>>();

		public ITableViewDataSource dataSource { get; set; }

		/// <summary>
		/// Setting this only stores the value and moves nothing, whereas the plug-in's setter
		/// scrolls its ScrollRect to that position.
		/// </summary>
		public float scrollY { get; set; }

		/// <summary>Every row counts as visible, since the stand-in has no viewport.</summary>
		public Range visibleRowRange { get { return new Range(0, _rows.Count); } }

		public void ReloadData()
		{
			foreach (TableViewCell cell in _rows)
			{
				if (cell == null)
				{
					continue;
				}
				List<TableViewCell> pool;
				if (!_reusableCells.TryGetValue(cell.reuseIdentifier, out pool))
				{
					_reusableCells[cell.reuseIdentifier] = pool = new List<TableViewCell>();
				}
				cell.gameObject.SetActive(false);
				pool.Add(cell);
			}
			_rows.Clear();
			_rowTops.Clear();
			scrollY = 0f;
			if (dataSource == null)
			{
				return;
			}
			int count = dataSource.GetNumberOfRowsForTableView(this);
			float top = 0f;
			for (int row = 0; row < count; row++)
			{
				_rowTops.Add(top);
				top += dataSource.GetHeightForRowInTableView(this, row);
				TableViewCell cell = dataSource.GetCellForRowInTableView(this, row);
				if (cell != null)
				{
					cell.transform.SetParent(transform, false);
					cell.gameObject.SetActive(true);
				}
				_rows.Add(cell);
			}
		}

		public TableViewCell GetReusableCell(string reuseIdentifier)
		{
			List<TableViewCell> pool;
			if (!_reusableCells.TryGetValue(reuseIdentifier, out pool) || pool.Count == 0)
			{
				return null;
			}
			TableViewCell cell = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
			return cell;
		}

		/// <summary>
		/// Any built row is returned here, since every row exists; the plug-in returns a cell only
		/// for a currently visible row, else null.
		/// </summary>
		public TableViewCell GetCellAtRow(int row)
		{
			return row >= 0 && row < _rows.Count ? _rows[row] : null;
		}

		public float GetScrollYForRow(int row)
		{
			return row >= 0 && row < _rowTops.Count ? _rowTops[row] : 0f;
		}
	}

	public static class RangeExtensions
	{
		public static bool Contains(this Range range, int num)
		{
			return num >= range.from && num < range.from + range.count;
		}
	}
}
