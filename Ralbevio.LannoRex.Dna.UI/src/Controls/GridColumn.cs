/*
 * Grid column with a MinimumVisiblePosition that acts as a floor. Its visible position is coerced
 * up to that value, and changing the floor re-coerces the current position at once.
 */
using System;
using System.Linq;
using Xceed.Wpf.DataGrid;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	/// <summary>
	/// DataGrid column that can't be moved to before a certain position
	/// </summary>
	internal class GridColumn : Column
	{
		public int MinimumVisiblePosition
		{
			get
			{
				return ( int )GetValue( MinimumVisiblePositionProperty );
			}
			set
			{
				SetValue( MinimumVisiblePositionProperty, value );
			}
		}


		public static readonly DependencyProperty MinimumVisiblePositionProperty;

		[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline" )]
		static GridColumn()
		{
			MinimumVisiblePositionProperty = DependencyProperty.Register( "MinimumVisiblePosition", typeof( int ), typeof( GridColumn ), new FrameworkPropertyMetadata( OnMinimumVisiblePositionChanged ) );
			Xceed.Wpf.DataGrid.ColumnBase.VisiblePositionProperty.AddOwner(
				typeof( GridColumn ),
				new System.Windows.FrameworkPropertyMetadata( null, new System.Windows.CoerceValueCallback( OnCoerceVisiblePosition ) ) );
		}

		private static object OnCoerceVisiblePosition( DependencyObject d, object baseValue )
		{
			GridColumn column = ( GridColumn )d;
			int pos = ( int )baseValue;
			// E.g. a requested position of 1 with a minimum of 3 becomes 3, while a requested 5
			// stays 5.
			return Math.Max( pos, column.MinimumVisiblePosition );
		}

		private static void OnMinimumVisiblePositionChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			// Without this, a raised minimum would only take effect on the next change of
			// VisiblePosition.
			d.CoerceValue( Xceed.Wpf.DataGrid.ColumnBase.VisiblePositionProperty );
		}
	}
}
