/*
 * Lets the user toggle each edge of a table's border set from a row of buttons. Each click handler
 * reads the pending width, line style and colour from NewBorderSize, NewBorderStyle and
 * NewBorderColor. It then writes them into the matching edge of the ITableBordersInfo held in
 * PreviewStyle, or clears that edge if it already carries all three values. All values are
 * dependency properties set by the owner, and while PreviewStyle is null every handler returns
 * without doing anything. Inner edges are touched only when PreviewStyle reports IsMultirow or
 * IsMulticolumn, and Fill gives the background, with a null brush replaced by the window brush.
 */
#region using

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using DevExpress.XtraRichEdit.API.Native;
using Image = System.Windows.Controls.Image;

#endregion

namespace Ralbevio.LannoRex.Dna.UI
{
	///<summary>
	///	Interaction logic for TableBordersPreviewControl.xaml
	///</summary>
	internal partial class TableBordersPreviewControl
	{
		/// <summary>
		/// Coerces Fill: a null brush becomes DynamicBrushes.Window and any other brush is returned
		/// unchanged, so clearing Fill shows the window background instead of nothing.
		/// </summary>
		private static object OnCoerceFill( DependencyObject d, object baseValue )
		{
			if( baseValue == null )
			{
				return DynamicBrushes.Window;
			}
			return baseValue;
		}

		public TableBordersPreviewControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The border set the buttons edit. The handlers change this object's properties in place
		/// and never replace it, so whoever supplied it sees every change through the same
		/// reference.
		/// </summary>
		public ITableBordersInfo PreviewStyle
		{
			get
			{
				return (ITableBordersInfo) GetValue( PreviewStyleProperty );
			}

			set
			{
				SetValue( PreviewStyleProperty, value );
			}
		}

		/// <summary>
		/// Width written to an edge by the next click. It defaults to 0, which is also the width a
		/// cleared edge gets.
		/// </summary>
		public int NewBorderSize
		{
			get
			{
				return (int) GetValue( NewBorderSizeProperty );
			}

			set
			{
				SetValue( NewBorderSizeProperty, value );
			}
		}

		/// <summary>
		/// Line style for the next click. It defaults to None, the same style a cleared edge gets.
		/// </summary>
		public TableBorderLineStyle NewBorderStyle
		{
			get
			{
				return (TableBorderLineStyle) GetValue( NewBorderStyleProperty );
			}

			set
			{
				SetValue( NewBorderStyleProperty, value );
			}
		}

		/// <summary>
		/// Colour for the next click. It defaults to default(ColorInfo), the same colour a cleared
		/// edge gets.
		/// </summary>
		public ColorInfo NewBorderColor
		{
			get
			{
				return (ColorInfo) GetValue( NewBorderColorProperty );
			}

			set
			{
				SetValue( NewBorderColorProperty, value );
			}
		}

		public System.Windows.Media.Brush Fill
		{
			get
			{
				return (System.Windows.Media.Brush) GetValue( FillProperty );
			}

			set
			{
				SetValue( FillProperty, value );
			}
		}

		private void btnLeft_Click( object sender, RoutedEventArgs e )
		{
			if( PreviewStyle == null )
			{
				return;
			}
			// A difference in any one of width, style or colour is enough to apply all three. For
			// example, an edge at 1/Single/black with a new 2/Single/black becomes 2/Single/black.
			// Only an exact match on all three takes the clearing branch.
			if( ( PreviewStyle.LeftBorderSize != NewBorderSize )
				|| ( PreviewStyle.LeftBorderStyle != NewBorderStyle )
				|| ( PreviewStyle.LeftBorderColor != NewBorderColor ) )
			{
				PreviewStyle.LeftBorderSize = NewBorderSize;
				PreviewStyle.LeftBorderStyle = NewBorderStyle;
				PreviewStyle.LeftBorderColor = NewBorderColor;
			}
			else
			{
				// Clearing writes width 0, style None and the default ColorInfo. These equal the
				// new-border defaults, so with untouched defaults both branches produce the same
				// result.
				PreviewStyle.LeftBorderSize = 0;
				PreviewStyle.LeftBorderStyle = TableBorderLineStyle.None;
				PreviewStyle.LeftBorderColor = default( ColorInfo );
			}
		}

		/// <summary>
		/// Same apply-or-clear toggle as the left edge, applied to the top edge.
		/// </summary>
		private void btnTop_Click( object sender, RoutedEventArgs e )
		{
			if( PreviewStyle == null )
			{
				return;
			}
			if( ( PreviewStyle.TopBorderSize != NewBorderSize )
				|| ( PreviewStyle.TopBorderStyle != NewBorderStyle )
				|| ( PreviewStyle.TopBorderColor != NewBorderColor ) )
			{
				PreviewStyle.TopBorderSize = NewBorderSize;
				PreviewStyle.TopBorderStyle = NewBorderStyle;
				PreviewStyle.TopBorderColor = NewBorderColor;
			}
			else
			{
				PreviewStyle.TopBorderSize = 0;
				PreviewStyle.TopBorderStyle = TableBorderLineStyle.None;
				PreviewStyle.TopBorderColor = default( ColorInfo );
			}
		}

		private void btnRight_Click( object sender, RoutedEventArgs e )
		{
			if( PreviewStyle == null )
			{
				return;
			}
			if( ( PreviewStyle.RightBorderSize != NewBorderSize )
				|| ( PreviewStyle.RightBorderStyle != NewBorderStyle )
				|| ( PreviewStyle.RightBorderColor != NewBorderColor ) )
			{
				PreviewStyle.RightBorderSize = NewBorderSize;
				PreviewStyle.RightBorderStyle = NewBorderStyle;
				PreviewStyle.RightBorderColor = NewBorderColor;
			}
			else
			{
				PreviewStyle.RightBorderSize = 0;
				PreviewStyle.RightBorderStyle = TableBorderLineStyle.None;
				PreviewStyle.RightBorderColor = default( ColorInfo );
			}
		}

		private void btnBottom_Click( object sender, RoutedEventArgs e )
		{
			if( PreviewStyle == null )
			{
				return;
			}
			if( ( PreviewStyle.BottomBorderSize != NewBorderSize )
				|| ( PreviewStyle.BottomBorderStyle != NewBorderStyle )
				|| ( PreviewStyle.BottomBorderColor != NewBorderColor ) )
			{
				PreviewStyle.BottomBorderSize = NewBorderSize;
				PreviewStyle.BottomBorderStyle = NewBorderStyle;
				PreviewStyle.BottomBorderColor = NewBorderColor;
			}
			else
			{
				PreviewStyle.BottomBorderSize = 0;
				PreviewStyle.BottomBorderStyle = TableBorderLineStyle.None;
				PreviewStyle.BottomBorderColor = default( ColorInfo );
			}
		}

		private void btnInsideVertical_Click( object sender, RoutedEventArgs e )
		{
			if( PreviewStyle == null )
			{
				return;
			}
			// A table that is not multi-column has no inner vertical line, so the click is ignored
			// unless IsMulticolumn is true.
			if( PreviewStyle.IsMulticolumn )
			{
				if( ( PreviewStyle.InnerVerticalBorderSize != NewBorderSize )
					|| ( PreviewStyle.InnerVerticalBorderStyle != NewBorderStyle )
					|| ( PreviewStyle.InnerVerticalBorderColor != NewBorderColor ) )
				{
					PreviewStyle.InnerVerticalBorderSize = NewBorderSize;
					PreviewStyle.InnerVerticalBorderStyle = NewBorderStyle;
					PreviewStyle.InnerVerticalBorderColor = NewBorderColor;
				}
				else
				{
					PreviewStyle.InnerVerticalBorderSize = 0;
					PreviewStyle.InnerVerticalBorderStyle = TableBorderLineStyle.None;
					PreviewStyle.InnerVerticalBorderColor = default( ColorInfo );
				}
			}
		}

		private void btnInsideHorizontal_Click( object sender, RoutedEventArgs e )
		{
			if( PreviewStyle == null )
			{
				return;
			}
			// Likewise, the inner horizontal line is toggled only when IsMultirow is true.
			if( PreviewStyle.IsMultirow )
			{
				if( ( PreviewStyle.InnerHorizontalBorderSize != NewBorderSize )
					|| ( PreviewStyle.InnerHorizontalBorderStyle != NewBorderStyle )
					|| ( PreviewStyle.InnerHorizontalBorderColor != NewBorderColor ) )
				{
					PreviewStyle.InnerHorizontalBorderSize = NewBorderSize;
					PreviewStyle.InnerHorizontalBorderStyle = NewBorderStyle;
					PreviewStyle.InnerHorizontalBorderColor = NewBorderColor;
				}
				else
				{
					PreviewStyle.InnerHorizontalBorderSize = 0;
					PreviewStyle.InnerHorizontalBorderStyle = TableBorderLineStyle.None;
					PreviewStyle.InnerHorizontalBorderColor = default( ColorInfo );
				}
			}
		}

		/// <summary>
		/// The horizontal and vertical checks run separately, so one click can set one direction
		/// and clear the other. If the inner horizontal border already matches the new border but
		/// the inner vertical one does not, horizontal is cleared while vertical is set.
		/// </summary>
		private void btnInsideBoth_Click( object sender, RoutedEventArgs e )
		{
			if( PreviewStyle == null )
			{
				return;
			}
			if( PreviewStyle.IsMultirow )
			{
				if( ( PreviewStyle.InnerHorizontalBorderSize != NewBorderSize )
					|| ( PreviewStyle.InnerHorizontalBorderStyle != NewBorderStyle )
					|| ( PreviewStyle.InnerHorizontalBorderColor != NewBorderColor ) )
				{
					PreviewStyle.InnerHorizontalBorderSize = NewBorderSize;
					PreviewStyle.InnerHorizontalBorderStyle = NewBorderStyle;
					PreviewStyle.InnerHorizontalBorderColor = NewBorderColor;
				}
				else
				{
					PreviewStyle.InnerHorizontalBorderSize = 0;
					PreviewStyle.InnerHorizontalBorderStyle = TableBorderLineStyle.None;
					PreviewStyle.InnerHorizontalBorderColor = default( ColorInfo );
				}
			}
			// Runs whatever the horizontal step did. A table that is multi-column but not
			// multi-row only has its vertical lines toggled.
			if( PreviewStyle.IsMulticolumn )
			{
				if( ( PreviewStyle.InnerVerticalBorderSize != NewBorderSize )
					|| ( PreviewStyle.InnerVerticalBorderStyle != NewBorderStyle )
					|| ( PreviewStyle.InnerVerticalBorderColor != NewBorderColor ) )
				{
					PreviewStyle.InnerVerticalBorderSize = NewBorderSize;
					PreviewStyle.InnerVerticalBorderStyle = NewBorderStyle;
					PreviewStyle.InnerVerticalBorderColor = NewBorderColor;
				}
				else
				{
					PreviewStyle.InnerVerticalBorderSize = 0;
					PreviewStyle.InnerVerticalBorderStyle = TableBorderLineStyle.None;
					PreviewStyle.InnerVerticalBorderColor = default( ColorInfo );
				}
			}
		}

		/// <summary>
		/// Registered without metadata, so PreviewStyle starts null and every button stays inert
		/// until it is set.
		/// </summary>
		public static readonly DependencyProperty PreviewStyleProperty =
			DependencyProperty.Register( "PreviewStyle", typeof(ITableBordersInfo), typeof(TableBordersPreviewControl) );

		public static readonly DependencyProperty NewBorderSizeProperty =
			DependencyProperty.Register( "NewBorderSize", typeof(int), typeof(TableBordersPreviewControl), new FrameworkPropertyMetadata( 0 ) );

		public static DependencyProperty NewBorderStyleProperty =
			DependencyProperty.Register( "NewBorderStyle", typeof(TableBorderLineStyle), typeof(TableBordersPreviewControl), new FrameworkPropertyMetadata( TableBorderLineStyle.None ));

		public static DependencyProperty NewBorderColorProperty =
			DependencyProperty.Register( "NewBorderColor", typeof(ColorInfo), typeof(TableBordersPreviewControl), new FrameworkPropertyMetadata( default( ColorInfo ) ));

		/// <summary>
		/// Registered with a null default together with OnCoerceFill, the method that swaps a null
		/// brush for DynamicBrushes.Window.
		/// </summary>
		public static readonly DependencyProperty FillProperty =
			DependencyProperty.Register( "Fill", typeof(System.Windows.Media.Brush), typeof(TableBordersPreviewControl),
			                             new FrameworkPropertyMetadata( null, OnCoerceFill ) );
	}
}
