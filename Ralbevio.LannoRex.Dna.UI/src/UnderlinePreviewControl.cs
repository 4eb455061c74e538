/*
 * Draws a small sample of an underline style. The style property is typed object so it can hold
 * either this application's UnderlineStyle or the rich edit library's UnderlineType. None in
 * either type draws the localized none label in the inherited font; anything else is passed to
 * DocumentUtility.DrawUnderlineStyle to paint into the rendered size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Globalization;
using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
	class UnderlinePreviewControl : FrameworkElement
	{
		static UnderlinePreviewControl()
		{
			// AffectsRender makes any change of style repaint the control; the default is this
			// application's None.
			UnderlineStyleProperty =
				DependencyProperty.Register("UnderlineStyle",
					typeof(object),
					typeof(UnderlinePreviewControl),
					new FrameworkPropertyMetadata(Ralbevio.LannoRex.Dna.UnderlineStyle.None,
						FrameworkPropertyMetadataOptions.AffectsRender));

			// A default height of 16 means measuring uses 16 unless Height is cleared or set
			// otherwise.
			HeightProperty.OverrideMetadata(typeof(UnderlinePreviewControl), new FrameworkPropertyMetadata(16.0));
		}

		public object UnderlineStyle
		{
			get
			{
				return GetValue(UnderlineStyleProperty);
			}
			set
			{
				SetValue(UnderlineStyleProperty, value);
			}
		}

		public static DependencyProperty UnderlineStyleProperty;

		protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
		{
			// An explicit size wins; otherwise the available size is used, and an unbounded one
			// becomes 0. Inside a horizontal StackPanel with no Width set, the width measures as
			// 0.
			double width = Width;
			if (Double.IsNaN(width))
			{
				width = availableSize.Width;
				if (Double.IsNaN(width) || Double.IsInfinity(width))
					width = 0.0;
			}

			double height = Height;
			if (Double.IsNaN(height))
			{
				height = availableSize.Height;
				if (Double.IsNaN(height) || Double.IsInfinity(height))
					height = 0.0;
			}

			return new Size(width, height);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			if (
				(UnderlineStyle is Ralbevio.LannoRex.Dna.UnderlineStyle && (Ralbevio.LannoRex.Dna.UnderlineStyle)UnderlineStyle == Ralbevio.LannoRex.Dna.UnderlineStyle.None) ||
				(UnderlineStyle is DevExpress.XtraRichEdit.API.Native.UnderlineType && (DevExpress.XtraRichEdit.API.Native.UnderlineType)UnderlineStyle == UnderlineType.None)
				)
			{
				// Render a "None" string for it.
				Typeface typeFace = new Typeface(TextElement.GetFontFamily(this), TextElement.GetFontStyle(this), TextElement.GetFontWeight(this), TextElement.GetFontStretch(this));

				FormattedText formattedText = new FormattedText(
					Properties.Resources.Underline_NoneName,
					CultureInfo.CurrentCulture,
					FlowDirection.LeftToRight,
					typeFace,
					TextElement.GetFontSize(this),
					TextElement.GetForeground(this));

				drawingContext.DrawText(formattedText, new Point());
				return;
			}

			DocumentUtility.DrawUnderlineStyle(drawingContext, UnderlineStyle, RenderSize.Width, RenderSize.Height, TextElement.GetForeground(this));
		}
	}
}
