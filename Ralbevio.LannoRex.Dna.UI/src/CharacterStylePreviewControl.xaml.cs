/*
 * Renders a sample line of text in a CharacterStyleInfo's formatting. Each TextBlock property is
 * bound through a converter to a path under the control's own PreviewStyle, so assigning a new
 * PreviewStyle refreshes the whole preview. The font size and padding bindings also read the font
 * size of the nearest enclosing Control and combine it with the subscript and superscript flags.
 * PreviewText is capped by coercion. InnerRenderHeight reports the laid-out height left inside
 * that padding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.UI.Converters;

namespace Ralbevio.LannoRex.Dna.UI
{
	public partial class CharacterStylePreviewControl : TextBlock
	{
		public CharacterStylePreviewControl()
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
			FloatToScaledDoubleConverter floatToScaledDoubleConverter = new FloatToScaledDoubleConverter();
			ColorInfoToBrushConverter colorInfoBrushConverter = new ColorInfoToBrushConverter();

			// A MultiBinding passes its values to the converter in the order the child bindings
			// are added. Here the text is value 0 and the all-caps flag is value 1, so reordering
			// these or any later Add calls changes what each converter receives.
			MultiBinding textBinding = new MultiBinding();
			textBinding.Converter = new Ralbevio.LannoRex.Dna.UI.Converters.StringAndAllCapsToStringConverter();
			textBinding.Bindings.Add(new Binding("PreviewText"){Source = this});
			textBinding.Bindings.Add(new Binding("PreviewStyle.IsAllCaps"){Source = this});
			this.SetBinding(TextProperty, textBinding);

			this.SetBinding(
				TextBlock.FontFamilyProperty,
				new Binding("PreviewStyle.FontFamily") { Source = this, Converter = new Ralbevio.LannoRex.Dna.UI.Converters.FontFamilyConverter(), ConverterParameter = "Times New Roman" });

			MultiBinding fontSizeBinding = new MultiBinding();
			fontSizeBinding.Converter = new FontSizeSubscriptSuperscriptToSizeConverter();
			fontSizeBinding.Bindings.Add(new Binding("PreviewStyle.FontSize") { Source = this, Converter = floatToScaledDoubleConverter, ConverterParameter = 15.0 });
			// Reads the attached TextElement.FontSize of the first ancestor of type Control. The
			// resulting size therefore also depends on where the preview sits in the visual tree,
			// not only on the style.
			fontSizeBinding.Bindings.Add(new Binding("(TextElement.FontSize)"){RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Control), 1)});
			fontSizeBinding.Bindings.Add(new Binding("PreviewStyle.IsSubscript") { Source = this });
			fontSizeBinding.Bindings.Add(new Binding("PreviewStyle.IsSuperscript") { Source = this });
			this.SetBinding(FontSizeProperty, fontSizeBinding);

			this.SetBinding(
				TextBlock.FontWeightProperty,
				new Binding("PreviewStyle.IsBold") { Source = this, Converter = new BooleanToFontWeightConverter()});

			this.SetBinding(
				TextBlock.FontStyleProperty,
				new Binding("PreviewStyle.IsItalic") { Source = this, Converter = new BooleanToFontStyleConverter() });

			// The shared brush converter gets a black ColorInfo as its parameter here, while the
			// Background binding below passes none.
			this.SetBinding(
				TextBlock.ForegroundProperty,
				new Binding("PreviewStyle.TextColor") { Source = this, Converter = colorInfoBrushConverter, ConverterParameter = DocumentUtility.ToColorInfo(Colors.Black) });

			this.SetBinding(
				TextBlock.BackgroundProperty,
				new Binding("PreviewStyle.BackgroundColor") { Source = this, Converter = colorInfoBrushConverter });

			// The decoration converter receives four values in this order: underline style,
			// strikethrough style, underline colour, then text colour.
			MultiBinding textDecorationsBinding = new MultiBinding();
			textDecorationsBinding.Converter = new StyleToGlobalDecorationsConverter();
			textDecorationsBinding.Bindings.Add(new Binding("PreviewStyle.UnderlineStyle") { Source = this });
			textDecorationsBinding.Bindings.Add(new Binding("PreviewStyle.StrikethroughStyle") { Source = this });
			textDecorationsBinding.Bindings.Add(new Binding("PreviewStyle.UnderlineColor") { Source = this });
			textDecorationsBinding.Bindings.Add(new Binding("PreviewStyle.TextColor") { Source = this });
			this.SetBinding(TextDecorationsProperty, textDecorationsBinding);

			// Uses the same subscript and superscript flags and ancestor font size as the font
			// size binding. The Padding it produces is what InnerRenderHeight subtracts.
			MultiBinding paddingBinding = new MultiBinding();
			paddingBinding.Converter = new SubscriptSuperscriptToPaddingConverter();
			paddingBinding.Bindings.Add(new Binding("PreviewStyle.IsSubscript") { Source = this });
			paddingBinding.Bindings.Add(new Binding("PreviewStyle.IsSuperscript") { Source = this });
			paddingBinding.Bindings.Add(new Binding("PreviewStyle.FontSize") { Source = this, Converter = floatToScaledDoubleConverter, ConverterParameter = 20.0 });
			paddingBinding.Bindings.Add(new Binding("(TextElement.FontSize)") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Control), 1) });
			this.SetBinding(PaddingProperty, paddingBinding);
		}
		/// <summary>
		/// Both dependency properties are assigned here rather than inline. The attribute silences
		/// the analysis rule that asks for inline initialisation.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static CharacterStylePreviewControl()
		{
			PreviewStyleProperty = DependencyProperty.Register("PreviewStyle", typeof(CharacterStyleInfo), typeof(CharacterStylePreviewControl), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnPreviewStyleChanged)));
			// PreviewText starts from a resource string, and every value assigned to it passes
			// through OnCoercePreviewText first.
			PreviewTextProperty = DependencyProperty.Register("PreviewText", typeof(string), typeof(CharacterStylePreviewControl), new FrameworkPropertyMetadata(Properties.Resources.CharacterStyle_PreviewText, null, new CoerceValueCallback(OnCoercePreviewText)));
		}
		/// <summary>
		/// Truncates preview text to 255 characters. A 300-character string coerces to its first
		/// 255 characters; shorter strings and null pass through unchanged.
		/// </summary>
		private static object OnCoercePreviewText(DependencyObject d, object baseValue)
		{
			string text = (string)baseValue;
			if (text != null && text.Length > 255)
			{
				return text.Substring(0, 255);
			}
			return text;
		}
		public CharacterStyleInfo PreviewStyle
		{
			get { return (CharacterStyleInfo)GetValue(PreviewStyleProperty); }
			set { SetValue(PreviewStyleProperty, value); }
		}
		public string PreviewText
		{
			get { return (string)GetValue(PreviewTextProperty); }
			set { SetValue(PreviewTextProperty, value); }
		}
		public static readonly DependencyProperty PreviewStyleProperty;
		public static readonly DependencyProperty PreviewTextProperty;
		private static object OnCoerceDataContext(DependencyObject d, object baseValue)
		{
			return ((CharacterStylePreviewControl)d).PreviewStyle;
		}
		private static void OnPreviewStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			d.CoerceValue(DataContextProperty);
		}

		/// <summary>
		/// Height of the text area after padding. For example, a render height of 30 with top
		/// padding 4 and bottom padding 0 gives 26.
		/// </summary>
		internal double InnerRenderHeight
		{
			get
			{
				return this.RenderSize.Height - this.Padding.Top - this.Padding.Bottom;
			}
		}
	}
}
