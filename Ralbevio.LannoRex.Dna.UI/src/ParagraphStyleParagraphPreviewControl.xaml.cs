/*
 * Shows a single-paragraph preview whose only run holds the PreviewText value, which coercion
 * limits to 255 characters. The paragraph takes the alignment, indents, spacing and line spacing of
 * PreviewStyle, and follows the style's changes while it is set.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI
{
	public partial class ParagraphStyleParagraphPreviewControl : System.Windows.Controls.UserControl
	{
		public ParagraphStyleParagraphPreviewControl()
		{
			InitializeComponent();
			// WPF does not call the changed callback for a property's default value, so without
			// this call the paragraph would stay empty until PreviewText is first set; passing the
			// current value fills it with the resource default text.
			OnPreviewTextChanged(this, new DependencyPropertyChangedEventArgs(PreviewTextProperty, null, this.PreviewText));
		}

		public static readonly System.Windows.DependencyProperty PreviewStyleProperty = System.Windows.DependencyProperty.Register("PreviewStyle", typeof(Ralbevio.LannoRex.Dna.ParagraphStyleInfo), typeof(Ralbevio.LannoRex.Dna.UI.ParagraphStyleParagraphPreviewControl), new System.Windows.FrameworkPropertyMetadata(OnPreviewStyleChanged));

		private static void OnPreviewStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ParagraphStyleParagraphPreviewControl control = (ParagraphStyleParagraphPreviewControl)d;
			if (e.OldValue != null)
				((ParagraphStyleInfo)e.OldValue).PropertyChanged -= control.previewStyle_PropertyChanged;
			if (e.NewValue != null)
				((ParagraphStyleInfo)e.NewValue).PropertyChanged += control.previewStyle_PropertyChanged;
			control.updatePreviewFormatting();
		}

		private void previewStyle_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			updatePreviewFormatting();
		}

		/// <summary>
		/// Lengths go from twips to pixels; an unset value counts as none, and a negative indent
		/// leaves no margin (a margin can't be negative). Multiple line spacing scales the font's
		/// own line height; at least lets taller lines grow.
		/// </summary>
		private void updatePreviewFormatting()
		{
			ParagraphStyleInfo style = this.PreviewStyle;
			if (style == null)
				return;

			switch (style.Alignment)
			{
				case ParagraphAlignment.Center: previewParagraph.TextAlignment = TextAlignment.Center; break;
				case ParagraphAlignment.Right: previewParagraph.TextAlignment = TextAlignment.Right; break;
				case ParagraphAlignment.Justify: previewParagraph.TextAlignment = TextAlignment.Justify; break;
				default: previewParagraph.TextAlignment = TextAlignment.Left; break;
			}
			previewParagraph.Margin = new Thickness(
				System.Math.Max(0, DocumentUtility.TwipsToPixels(style.LeftIndent ?? 0)),
				System.Math.Max(0, DocumentUtility.TwipsToPixels(style.TopSpacing ?? 0)),
				System.Math.Max(0, DocumentUtility.TwipsToPixels(style.RightIndent ?? 0)),
				System.Math.Max(0, DocumentUtility.TwipsToPixels(style.BottomSpacing ?? 0)));
			previewParagraph.TextIndent = DocumentUtility.TwipsToPixels(style.FirstLineIndent ?? 0);

			if (style.LineSpacing == null || style.LineSpacing.Value.Amount <= 0)
			{
				previewParagraph.ClearValue(Block.LineHeightProperty);
				previewParagraph.ClearValue(Block.LineStackingStrategyProperty);
			}
			else if (style.LineSpacing.Value.Mode == LineSpacingMode.Percentage)
			{
				previewParagraph.LineHeight = previewParagraph.FontSize * previewParagraph.FontFamily.LineSpacing * style.LineSpacing.Value.Amount;
				previewParagraph.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
			}
			else
			{
				previewParagraph.LineHeight = DocumentUtility.TwipsToPixels(style.LineSpacing.Value.Amount);
				previewParagraph.LineStackingStrategy = style.LineSpacing.Value.Mode == LineSpacingMode.AtLeast ? LineStackingStrategy.MaxHeight : LineStackingStrategy.BlockLineHeight;
			}
		}

		public Ralbevio.LannoRex.Dna.ParagraphStyleInfo PreviewStyle
		{
			get
			{
				return (Ralbevio.LannoRex.Dna.ParagraphStyleInfo)this.GetValue(Ralbevio.LannoRex.Dna.UI.ParagraphStyleParagraphPreviewControl.PreviewStyleProperty);
			}
			set
			{
				this.SetValue(Ralbevio.LannoRex.Dna.UI.ParagraphStyleParagraphPreviewControl.PreviewStyleProperty, value);
			}
		}

		public static readonly System.Windows.DependencyProperty PreviewTextProperty = System.Windows.DependencyProperty.Register("PreviewText", typeof(string), typeof(Ralbevio.LannoRex.Dna.UI.ParagraphStyleParagraphPreviewControl), new System.Windows.FrameworkPropertyMetadata(Ralbevio.LannoRex.Dna.UI.Properties.Resources.ParagraphStyle_ParagraphPreviewText, OnPreviewTextChanged, OnCoercePreviewText));

		public string PreviewText
		{
			get
			{
				return (string)this.GetValue(Ralbevio.LannoRex.Dna.UI.ParagraphStyleParagraphPreviewControl.PreviewTextProperty);
			}
			set
			{
				this.SetValue(Ralbevio.LannoRex.Dna.UI.ParagraphStyleParagraphPreviewControl.PreviewTextProperty, value);
			}
		}

		private static void OnPreviewTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Paragraph paragraph = ((ParagraphStyleParagraphPreviewControl)d).previewParagraph;
			// Old runs are cleared first so each change replaces the text instead of appending to
			// it; a null value leaves the paragraph empty.
			paragraph.Inlines.Clear();
			if (e.NewValue != null)
				paragraph.Inlines.Add(new Run((string)e.NewValue));
		}

		private static object OnCoercePreviewText(DependencyObject d, object baseValue)
		{
			string str = (string)baseValue;
			// For example, a 300-character string is cut to its first 255 characters, while null
			// and shorter strings pass through unchanged.
			return str != null && str.Length > 255 ? str.Substring(0, 255) : str;
		}
	}
}
