/*
 * Holds a shared static highlight flag and a test for whether a data grid cell is read-only. A
 * cell counts as editable only when neither the cell nor its column is read-only and its Content
 * binding, single or multi, is TwoWay. Also defines a plain collection of sort infos.
 */
using Xceed.Wpf.DataGrid;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using DevExpress.XtraRichEdit;
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	public class GridSortInfoCollection : System.Collections.ObjectModel.Collection<GridSortInfo>
	{
	}

	internal static class GridUtility
	{
		public static bool HighlightIncompleteRequirements { get { return mHighlightIncompleteRequirements; } set { mHighlightIncompleteRequirements = value; } }

		/// <summary>
		/// Gets a value indicating whether the specified cell can be edited. This takes IsReadOnly settings, 
		/// column ReadOnly settings and data binding mode into account.
		/// </summary>
		internal static bool IsCellReadOnly(DataCell cell)
		{
			if (cell == null)
				throw new System.ArgumentNullException("cell");

			// Worked cases: an unlocked cell whose Content is bound OneWay, or not bound at all,
			// still returns true. Only a TwoWay binding returns false, and a locked cell or column
			// returns true without the binding being checked.
			if (!cell.ReadOnly && !cell.ParentColumn.ReadOnly)
			{
				BindingExpressionBase bindingExpression = BindingOperations.GetBindingExpressionBase(cell, ContentControl.ContentProperty);

				BindingExpression singleBinding = bindingExpression as BindingExpression;
				if (singleBinding != null)
				{
					Binding binding = singleBinding.ParentBinding;
					if (binding != null && binding.Mode == BindingMode.TwoWay)
						return false;
				}
				else
				{
					MultiBindingExpression multiBinding = bindingExpression as MultiBindingExpression;
					if (multiBinding != null)
					{
						MultiBinding binding = multiBinding.ParentMultiBinding;
						if (binding != null && binding.Mode == BindingMode.TwoWay)
							return false;
					}
				}
			}

			return true;
		}

		private static bool mHighlightIncompleteRequirements;
	}
}
