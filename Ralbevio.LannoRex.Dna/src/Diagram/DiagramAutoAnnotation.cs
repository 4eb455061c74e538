/*
 * A numbered marker: an ellipse-shaped item that, once assigned to a diagram, labels itself with
 * the next whole number after the highest numeric label found on any marker already in that
 * diagram. Routing is turned off for it, and new markers get an opaque fill, a two-unit border and
 * empty text.
 */
#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Media;

#endregion

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public sealed class DiagramAutoAnnotation : DiagramShape
	{
		#region Internal Constructors
		
		internal DiagramAutoAnnotation()
		{
		}

		internal DiagramAutoAnnotation(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
			BackgroundColor = Color.FromArgb(255, 248, 255, 61);
			BorderThickness = 2;
			Text = string.Empty;
			Shape = Shape.Ellipse;
		}

		#endregion
		#region Public Constructors

		public DiagramAutoAnnotation(DiagramInfo diagramInfo) : this(diagramInfo, true)
		{
		}

		#endregion
		#region Public Properties

		public override bool SupportsRouting
		{
			get { return false; }
		}

		[Styling(StylingTypes.All)]
		public override Color BackgroundColor
		{
			get { return base.BackgroundColor; }

			set { base.BackgroundColor = value; }
		}

		protected override void HandleDiagramAssigned(DiagramInfo diagram)
		{
			if (diagram == null)
			{
				throw new ArgumentNullException("diagram");
			}

			// Example: markers with the texts "1", "2.5" and "A" give max 2.5 and a new number of
			// Ceiling(3.5) = 4. With no numeric markers, max stays 0 and the number is 1. Negative
			// labels never bring max below 0.
			double max = 0;

			foreach (DiagramItem item in diagram.Items)
			{
				DiagramAutoAnnotation annotation = item as DiagramAutoAnnotation;

				double curValue;

				if (annotation != null && double.TryParse(annotation.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out curValue))
				{
					max = Math.Max(max, curValue);
				}
			}

			{
				int newNumber = (int)Math.Ceiling(max + 1);

				// A marker that already has text keeps it; only a marker with null or empty text
				// gets a number.
				if (string.IsNullOrEmpty(Text))
				{
					Text = newNumber.ToString(CultureInfo.InvariantCulture);
				}
			}
		}

		#endregion
	}
}
