/*
 * Lays out children in a table using their Grid.Row and Grid.Column attached values, sizing each
 * column to its widest child and each row to its tallest. MeasureOverride measures every child and
 * works out column widths and row heights in two sorted passes. It spreads any leftover finite
 * width across the columns and caches one rectangle per child in mChildRects. ArrangeOverride then
 * places each child in its cached rectangle, so a measure pass must come before arrange and the
 * child count must not change in between.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	
	/// <summary>
	/// Computes row heights and column widths in an optimal way.
	/// </summary>
	internal class DataGridColumnGrid: Panel
	{
		/// <summary>
		/// Cell rectangles from the last measure, indexed like InternalChildren; null when measure
		/// found no occupied column, for example with no children.
		/// </summary>
		private Rect[] mChildRects;
		/// <summary>
		/// Per-child data gathered during measure; OriginalIndex keeps the child's position in
		/// InternalChildren so results can be written back after the arrays are sorted.
		/// </summary>
		private struct ChildInfo {
			public int RowIndex;
			public int ColumnIndex;
			public int OriginalIndex;
			public Size Size;
		}

		/// <summary>
		/// Arranges the children of this panel.
		/// </summary>
		/// <param name="finalSize">The final size.</param>
		/// <returns>The size for the presentation.</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			// The cached rectangles are used only if they cover exactly the current children;
			// otherwise layout falls back to the base panel behaviour.
			if ((mChildRects != null) && (mChildRects.Length == this.InternalChildren.Count))
			{
				double totalWidth = 0;
				double totalHeight = 0;
				
				for (int i = 0; i < mChildRects.Length; i++)
				{
					this.InternalChildren[i].Arrange(mChildRects[i]);

					// The returned size is the far corner of all cells, which includes any extra
					// width spread over the columns during measure.
					totalWidth  = Math.Max(totalWidth , mChildRects[i].Right );
					totalHeight = Math.Max(totalHeight, mChildRects[i].Bottom);
				}

				// Don't worry about shrink-wrapping
				return new Size(totalWidth, totalHeight);
			}
			else
			{
				return base.ArrangeOverride(finalSize);
			}
		}

		/// <summary>
		/// Measures the children in the specified available size.
		/// </summary>
		/// <param name="availableSize">An upper limit <see cref="Size"/> that can be consumed by the panel.</param>
		/// <returns>A <see cref="Size"/> that represents the desired, or in fact available, size of the panel and its children.</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			mChildRects = null;

			// Infinite available space counts as zero, so no extra width is distributed and the
			// panel reports only the size its content needs.
			double finiteHeight = availableSize.Height;
			if (double.IsInfinity(finiteHeight))
				finiteHeight = 0;
			double finiteWidth = availableSize.Width;
			if (double.IsInfinity(finiteWidth))
				finiteWidth = 0;

			ChildInfo[] infos = new ChildInfo[this.InternalChildren.Count];

			double maxChildHeight = 0;
			int countColumns = 0;
			int countRows = 0;
			
			// Collect child info
			for (int i = 0; i < infos.Length; i++)
			{
				var child = this.InternalChildren[i];
				
				// Children get the full available size, not a cell size, because the cell sizes
				// are derived from these measurements.
				child.Measure(availableSize);

				var desiredSize = new Size(child.DesiredSize.Width, child.DesiredSize.Height);

				if (desiredSize.Height > maxChildHeight)
					maxChildHeight = desiredSize.Height;

				int columnIndex = Grid.GetColumn(child);
				int rowIndex = Grid.GetRow(child);
				
				if (columnIndex >= countColumns)
					countColumns = columnIndex + 1;
				if (rowIndex >= countRows)
					countRows = rowIndex + 1;

				infos[i] = new ChildInfo { RowIndex = rowIndex, ColumnIndex = columnIndex, OriginalIndex = i, Size = desiredSize };
			}

			// Grouping by column lets one pass take the maximum width of each run of equal column
			// indices.
			System.Array.Sort(infos, (x, y) => x.ColumnIndex.CompareTo(y.ColumnIndex));

			// Measure column widths

			int currentIndex = 0;
			double totalWidth = 0;
			double currentWidth = 0;
			bool hasColumn = false;

			double[] columnWidths = new double[countColumns];
			int countResolvedColumns = 0;

			for (int i = 0; i < infos.Length; i++)
			{
				int columnIndex = infos[i].ColumnIndex;
				// A change of column index closes the previous run. Columns that no child uses are
				// skipped and keep width 0, and countResolvedColumns counts only the columns that
				// have children.
				if (columnIndex != currentIndex)
				{
					if (hasColumn)
					{
						columnWidths[currentIndex] = currentWidth;
						totalWidth += columnWidths[currentIndex];
						countResolvedColumns++;
						
						hasColumn = false;

						currentWidth = 0;
					}
					
					currentIndex = columnIndex;
				}
				hasColumn = true;
					
				currentWidth = Math.Max(infos[i].Size.Width, currentWidth);
			}
			
			// Closes the final run, because the loop never sees a column change after it.
			if (hasColumn)
			{
				columnWidths[currentIndex] = currentWidth;
				totalWidth += columnWidths[currentIndex];
				countResolvedColumns++;
			}

			// Row-then-column order serves both the row-height pass and the placement pass, which
			// walks cells left to right within each row.
			Array.Sort(infos, (x, y) =>
			{
				int result = x.RowIndex.CompareTo(y.RowIndex);

				if (result == 0)
					return x.ColumnIndex.CompareTo(y.ColumnIndex);

				return result;
			});

			// Measure row heights

			currentIndex = 0;
			double totalHeight = 0;
			double currentHeight = 0;
			hasColumn = false;

			double[] rowHeights = new double[countRows];

			for (int i = 0; i < infos.Length; i++)
			{
				int rowIndex = infos[i].RowIndex;
				if (rowIndex != currentIndex)
				{
					if (hasColumn)
					{
						rowHeights[currentIndex] = currentHeight;
						totalHeight += rowHeights[currentIndex];
						hasColumn = false;
						
						currentHeight = 0;
					}
					
					currentIndex = rowIndex;
				}
				hasColumn = true;
					
				currentHeight = Math.Max(infos[i].Size.Height, currentHeight);
			}
			
			if (hasColumn)
			{
				rowHeights[currentIndex] = currentHeight;
				totalHeight += rowHeights[currentIndex];
			}

			// Leftover width is divided by the number of occupied columns and added to every
			// occupied column. Example: widths 40 and 60 with 200 available leave 100 over, so each column
			// gets 50 more and becomes 90 and 110.
			if (countResolvedColumns > 0)
			{
				double additionalWidth = Math.Max(0, finiteWidth - totalWidth) / countResolvedColumns;
				for (int i = 0; i < columnWidths.Length; i++)
				{
					if (Array.Exists(infos, info => info.ColumnIndex == i))
						columnWidths[i] += additionalWidth;
				}

				var sortedChildInfos = new Rect[infos.Length];
				double x = 0;
				double y = 0;
				currentIndex = 0;
				int currentColumn = 0;
				for (int i = 0; i < sortedChildInfos.Length; i++)
				{
					int rowIndex = infos[i].RowIndex;
					int columnIndex = infos[i].ColumnIndex;

					// Moving to a later row adds the heights of every row passed over, including
					// empty ones, and restarts x at the left edge.
					if (rowIndex > currentIndex)
					{
						for (int j = currentIndex; j < rowIndex; j++)
							y += rowHeights[j];

						currentIndex = rowIndex;
						x = 0;
						currentColumn = 0;
					}
					// x likewise sums the widths of all columns left of this one; a child at row
					// 1, column 2 lands at x = width0 + width1 and y = height0.
					if (columnIndex > currentColumn)
					{
						for (int j = currentColumn; j < columnIndex; j++)
							x += columnWidths[j];
						currentColumn = columnIndex;
					}

					// Two children with the same row and column get the same rectangle and
					// overlap.
					sortedChildInfos[infos[i].OriginalIndex] = new Rect(x, y, columnWidths[columnIndex], rowHeights[rowIndex]);
				}
				
				mChildRects = sortedChildInfos;
			}

			// With finite space the desired size is at least the available size; totalWidth here
			// does not include the distributed extra width.
			return new Size(Math.Max(totalWidth, finiteWidth), Math.Max(totalHeight, finiteHeight));
		}
	}
}
