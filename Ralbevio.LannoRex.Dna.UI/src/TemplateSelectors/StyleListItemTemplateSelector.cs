/*
 * Picks the list row template for a document style item, looked up as a resource from the
 * container. When replacement is switched on and a replacement style is set, the standard
 * TocNumber style gets the current-paragraph or current-character template, chosen by the
 * replacement style's kind. Every other style gets the character, paragraph or unknown template by
 * its runtime type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI.TemplateSelectors {
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
	internal class StyleListItemTemplateSelector : DataTemplateSelector {
		public EditableStyle TocNumberReplacementStyle { get; set; }
		public bool UseReplacementStyle { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			DocumentStyle documentStyle = item as DocumentStyle;
			if (documentStyle != null) {
				FrameworkElement element = container as FrameworkElement;
				if (element != null) {
					if (UseReplacementStyle && TocNumberReplacementStyle != null) {
						if (documentStyle.StandardId == StandardStyleId.TocNumber) {
							if (TocNumberReplacementStyle.IsParagraphStyle)
								return element.FindResource("CurrentParagraphStyleTemplate") as DataTemplate;
							else
								return element.FindResource("CurrentCharacterStyleTemplate") as DataTemplate;
						}
					}
					if (documentStyle is CharacterStyle)
						return element.FindResource("CharacterStyleTemplate") as DataTemplate;
					if (documentStyle is ParagraphStyle)
						return element.FindResource("ParagraphStyleTemplate") as DataTemplate;
					return element.FindResource("UnknownStyleTemplate") as DataTemplate;
				}
			}
			// Items that are not DocumentStyle, and containers that are not FrameworkElement, get
			// null.
			return null;
		}
	}
}
