/*
 * Chooses the editor template for a custom document property by its declared value type, looking
 * the template up as a resource from the container.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI.TemplateSelectors {
	internal class PropertyListItemTemplateSelector : DataTemplateSelector {
		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			CustomPropertyDefinition customPropertyDefinition = item as CustomPropertyDefinition;
			if (customPropertyDefinition != null) {
				FrameworkElement element = container as FrameworkElement;
				if (element != null) {
					switch (customPropertyDefinition.PropertyType) {
						case CustomPropertyType.Text:
							return element.FindResource("TextPropertyTemplate") as DataTemplate;
						case CustomPropertyType.WholeNumber:
							return element.FindResource("WholeNumberPropertyTemplate") as DataTemplate;
						case CustomPropertyType.Number:
							return element.FindResource("NumberPropertyTemplate") as DataTemplate;
						case CustomPropertyType.Boolean:
							return element.FindResource("BooleanPropertyTemplate") as DataTemplate;
						// Any value not listed gets the unknown-property template, so
						// a new property type appears there until a case is added for it.
						default:
							return element.FindResource("UnknownPropertyTemplate") as DataTemplate;
					}
				}
			}
			// Null is returned for items that are not CustomPropertyDefinition and for containers
			// that are not FrameworkElement.
			return null;
		}
	}
}
