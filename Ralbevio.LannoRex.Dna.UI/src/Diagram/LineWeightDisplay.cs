/*
 * Draws a black horizontal line across the full width at the element's vertical centre, with a
 * thickness taken from the DataContext.
 */
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// Represents a control that visualizes a line weight in the user interface using custom drawing.
	/// </summary>
	internal class LineWeightDisplay : CustomDrawElement
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LineWeightDisplay"/> class.
		/// </summary>
		public LineWeightDisplay()
			: base()
		{
			this.CustomDraw += new System.EventHandler<ActiproSoftware.Windows.Controls.CustomDrawElementCustomDrawEventArgs>(LineWeightDisplay_CustomDraw);
		}

		private void LineWeightDisplay_CustomDraw(object sender, CustomDrawElementCustomDrawEventArgs e)
		{
			Size size = e.Element.RenderSize;
			// DataContext must be a boxed double; any other value, including null, makes this cast
			// throw.
			double weight = (double)e.Element.DataContext;
			// Calculate inset bounds
			double insetLeftRight = 0;
			// The line sits at half the height, so an element 20 units high gets its line at y =
			// 10.
			double insetTopBottom = size.Height / 2;
			double x1 = insetLeftRight;
			double x2 = size.Width - insetLeftRight;
			double y1 = insetTopBottom;
			double y2 = insetTopBottom;

			DrawingContext dc = e.DrawingContext;
			// Guidelines at x 0.5 and width - 0.5, and half a unit above and below the centre,
			// snap the line's edges to device pixels; for height 20 they fall at y 9.5 and 10.5.
			dc.PushGuidelineSet(new GuidelineSet(new double[] { x1 + 0.5, x2 - 0.5 }, new double[] { y1 - 0.5, y2 + 0.5 }));

			// The line always runs from 0 to the full width; the zero inset affects only the
			// guidelines.
			e.DrawingContext.DrawLine(new Pen(Brushes.Black, weight), new System.Windows.Point(0, insetTopBottom), new System.Windows.Point(size.Width, insetTopBottom));
			e.Handled = true;
		}

	}
}
