/*
 * Ribbon stack panel that lets the base arrange its children, then re-arranges each framework
 * element in its own slot with only X changed, so it sits horizontally centered in the arranged
 * width.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	/// <summary>
	/// StackPanel that centers its content
	/// </summary>
	internal class CenteredRibbonStackPanel : ActiproSoftware.Windows.Controls.Ribbon.Controls.StackPanel
	{
		protected override System.Windows.Size ArrangeOverride( System.Windows.Size arrangeSize )
		{
			Size result = base.ArrangeOverride( arrangeSize );

			// Center child elements
			// (We have to do this afterward so we'll know their actual sizes.)
			foreach( UIElement child in InternalChildren )
			{
				FrameworkElement element = child as FrameworkElement;
				if( element != null )
				{
					var bounds = LayoutInformation.GetLayoutSlot( element );
					// E.g. a result width of 200 and a slot width of 80 give X = 60; a child wider
					// than the panel gets a negative X.
					bounds.X = ( result.Width - bounds.Width ) / 2;
					child.Arrange( bounds );
				}
			}

			return result;
		}
	}
}
