/*
 * Supplies two templates for a font picker list, built once in code by the static constructor and
 * shared by every instance. One renders a typeface entry as a preview of itself. The other renders
 * a ComboBoxSeparatorItem as a ComboBoxSeparator that shows the item's Text. The typeface row
 * binds to the item itself and passes it through the private converters below, which give its
 * display text, size, dock side and whether a second, plain name label is visible. Symbol fonts
 * therefore show a preview string in the font itself beside a readable name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using Ralbevio.LannoRex.Dna.UI.Properties;
using Ralbevio.LannoRex.Dna.UI.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI.TemplateSelectors {
	internal class FontListTemplateSelector : DataTemplateSelector {
		private static readonly DataTemplate mTypefaceTemplate;
		private static readonly DataTemplate mSeparatorTemplate;

		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static FontListTemplateSelector() {
			DataTemplate typefaceTemplate = new DataTemplate();
			typefaceTemplate.DataType = typeof(Typeface);
			FrameworkElementFactory containerFactory = new FrameworkElementFactory(typeof(DockPanel));
			containerFactory.SetValue(Control.ForegroundProperty, DynamicBrushes.WindowText);
			FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
			// A Binding with no path binds to the item itself, so the converter receives the whole
			// typeface; the item must be a NamedTypeface, or the converter's cast throws.
			Binding binding = new Binding();
			binding.Converter = new FontNameConverter();
			textBlockFactory.SetBinding(TextBlock.TextProperty, binding);
			binding = new Binding("FontFamily");
			textBlockFactory.SetBinding(TextBlock.FontFamilyProperty, binding);
			binding = new Binding("Weight");
			textBlockFactory.SetBinding(TextBlock.FontWeightProperty, binding);
			binding = new Binding("Style");
			textBlockFactory.SetBinding(TextBlock.FontStyleProperty, binding);
			binding = new Binding("Stretch");
			textBlockFactory.SetBinding(TextBlock.FontStretchProperty, binding);
			// The size is derived from the family's line spacing so that rows in different fonts
			// take a similar height; see FontSizeConverter.
			binding = new Binding();
			binding.Converter = new FontSizeConverter();
			binding.ConverterParameter = 20;
			textBlockFactory.SetBinding(TextBlock.FontSizeProperty, binding);
			// For symbol fonts the preview text docks right, which leaves the plain name label, as
			// the last child, to fill the remaining space; other fonts keep the DockPanel default
			// of Left.
			binding = new Binding();
			binding.Converter = new SymbolDockConverter();
			textBlockFactory.SetBinding(DockPanel.DockProperty, binding);
			// This label has no font bindings, so it shows the name in the inherited font, and it
			// is collapsed unless the typeface is a symbol font.
			FrameworkElementFactory symbolTextBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
			binding = new Binding();
			binding.Converter = new SymbolVisibilityConverter();
			symbolTextBlockFactory.SetBinding(TextBlock.VisibilityProperty, binding);
			binding = new Binding();
			binding.Converter = new AlwaysFontNameConverter();
			symbolTextBlockFactory.SetBinding(TextBlock.TextProperty, binding);
			symbolTextBlockFactory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
			containerFactory.AppendChild(textBlockFactory);
			containerFactory.AppendChild(symbolTextBlockFactory);
			typefaceTemplate.VisualTree = containerFactory;
			mTypefaceTemplate = typefaceTemplate;

			DataTemplate separatorTemplate = new DataTemplate();
			separatorTemplate.DataType = typeof(ComboBoxSeparatorItem);
			FrameworkElementFactory separatorFactory = new FrameworkElementFactory(typeof(ComboBoxSeparator));
			separatorFactory.SetBinding(ComboBoxSeparator.TextProperty, new Binding("Text"));
			separatorTemplate.VisualTree = separatorFactory;
			mSeparatorTemplate = separatorTemplate;
		}

		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			FrameworkElement element = container as FrameworkElement;
			if (element != null) {
				if (item is Typeface)
					return mTypefaceTemplate;
				else if (item is ComboBoxSeparatorItem)
					return mSeparatorTemplate;
			}
			return null;
		}

		private class FontSizeConverter : IValueConverter {
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
				// Divides the requested size by the family's line spacing. With parameter 20 and
				// line spacing 1.25 the font size is 16, so one line is about 20 units tall. A
				// zero spacing is treated as 1, which gives 20 instead of an infinite size. The
				// parameter must be a boxed int for this cast to work.
				int pointSize = (int)parameter;
				Typeface typeface = (Typeface)value;
				double lineSpacing = typeface.FontFamily.LineSpacing;
				if (lineSpacing == 0)
					lineSpacing = 1;
				return pointSize / lineSpacing;
			}
			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
				throw new NotSupportedException();
			}
		}

		private class SymbolDockConverter : IValueConverter {
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
				Typeface typeface = (Typeface)value;
				// UnsetValue leaves DockPanel.Dock at its default for fonts that are not symbol
				// fonts.
				if (DocumentUtility.IsSymbolFont(typeface))
					return Dock.Right;
				else
					return DependencyProperty.UnsetValue;
			}
			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
				throw new NotSupportedException();
			}
		}

		private class SymbolVisibilityConverter : IValueConverter {
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
				Typeface typeface = (Typeface)value;
				if (DocumentUtility.IsSymbolFont(typeface))
					return Visibility.Visible;
				else
					return Visibility.Collapsed;
			}
			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
				throw new NotSupportedException();
			}
		}

		private class FontNameConverter : IValueConverter {
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
				NamedTypeface namedTypeface = (NamedTypeface)value;
				// The template passes no ConverterParameter, so symbol fonts always get the
				// preview string here; any non-null parameter forces the display name.
				if (parameter == null && DocumentUtility.IsSymbolFont(namedTypeface))
					return Resources.FontList_SymbolFontPreview;
				return namedTypeface.DisplayName;
			}
			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
				throw new NotSupportedException();
			}
		}

		private class AlwaysFontNameConverter : IValueConverter {
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
				NamedTypeface namedTypeface = (NamedTypeface)value;
				return namedTypeface.DisplayName;
			}
			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
				throw new NotSupportedException();
			}
		}
	}
}
