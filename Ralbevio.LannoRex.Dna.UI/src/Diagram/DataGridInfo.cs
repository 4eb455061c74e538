/*
 * Builds the rows and cells a data-grid mockup element shows from its text: one row per line of
 * the multi-part text, one cell per semicolon-separated column, each cell with its leading image
 * and trailing drop-down marker taken off. It listens weakly to the control's property changes and
 * passes them to every row; Dispose stops listening.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Diagram;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Represents the contents of a diagram grid.
	/// </summary>
	internal class DataGridInfo : IDisposable, IWeakEventListener
	{
		private DiagramDataGrid mControl;
		private DiagramControl mDiagram;
		private ReadOnlyCollection<DataGridItemInfo> mRows;
		private bool mDisposed;

		public DataGridInfo(DiagramDataGrid control, DiagramControl diagram, string text)
		{
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}
			mControl = control;
			mDiagram = diagram;

			var rows = new List<DataGridItemInfo>();
			int rowIndex = 0;
			foreach (string rowText in DiagramTextHelper.SplitMultitext(text))
			{
				var row = new DataGridItemInfo(this, rowIndex++);
				var cells = new List<DataGridColumnInfo>();
				int columnIndex = 0;
				foreach (string columnText in DiagramDataGrid.SplitColumns(rowText))
				{
					string cellText = columnText;
					ImageSource image = DiagramTextHelper.GetPrefixImage(ref cellText);
					bool showDropDown = DiagramDataGrid.GetShowDropDown(ref cellText);
					cells.Add(new DataGridTextColumn(row, columnIndex++, cellText, image, showDropDown));
				}
				row.Init(cells.ToArray());
				rows.Add(row);
			}
			mRows = rows.AsReadOnly();

			PropertyChangedEventManager.AddListener(mControl, this, string.Empty);
		}

		/// <summary>
		/// Gets the grid element shown.
		/// </summary>
		public DiagramDataGrid Control
		{
			get { return mControl; }
		}

		/// <summary>
		/// Gets the diagram the grid element is in.
		/// </summary>
		public DiagramControl Diagram
		{
			get { return mDiagram; }
		}

		public ReadOnlyCollection<DataGridItemInfo> Rows
		{
			get { return mRows; }
		}

		/// <summary>
		/// Gets the cells of all rows, row by row, as one grid panel lays them out.
		/// </summary>
		public IEnumerable<DataGridColumnInfo> Cells
		{
			get
			{
				foreach (DataGridItemInfo row in mRows)
				{
					foreach (DataGridColumnInfo cell in row.Columns)
					{
						yield return cell;
					}
				}
			}
		}

		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType != typeof(PropertyChangedEventManager))
			{
				return false;
			}
			foreach (DataGridItemInfo row in mRows)
			{
				row.HandlePropertyChanged((PropertyChangedEventArgs)e);
			}
			return true;
		}

		public void Dispose()
		{
			if (!mDisposed)
			{
				mDisposed = true;
				PropertyChangedEventManager.RemoveListener(mControl, this, string.Empty);
			}
		}
	}
}
