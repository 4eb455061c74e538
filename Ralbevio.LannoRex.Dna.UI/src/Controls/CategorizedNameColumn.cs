/*
 * Grid column whose visible position is coerced to 0 whatever value is set, so any drag or
 * assignment that moves it leaves it first.
 */
using Xceed.Wpf.DataGrid;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	/// <summary>
	/// DataGrid column that is always first
	/// </summary>
	internal class CategorizedNameColumn : Column
	{
		static CategorizedNameColumn()
		{
			Xceed.Wpf.DataGrid.ColumnBase.VisiblePositionProperty.AddOwner(
				typeof (CategorizedNameColumn),
				new System.Windows.FrameworkPropertyMetadata(null, new System.Windows.CoerceValueCallback(OnCoerceVisiblePosition)));
		}

		private static object OnCoerceVisiblePosition(DependencyObject d, object baseValue)
		{
			return 0;
		}
	}
}
