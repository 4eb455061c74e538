/*
 * Picks the SectionTemplate resource for a Section item and the PlaceholderTemplate resource for a
 * NewSectionPlaceholder, looking each one up from the container. Any other item, or a container
 * that is not a FrameworkElement, gets null.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.TemplateSelectors
{
    internal class UncategorizedSectionTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (container is FrameworkElement)
            {
                if (item is Section)
                {
                    // FindResource searches upward from the container and throws if the key is not
                    // found.
                    return (DataTemplate)((FrameworkElement)container).FindResource("SectionTemplate");
                }
                else if (item is NewSectionPlaceholder)
                {
                    return (DataTemplate)((FrameworkElement)container).FindResource("PlaceholderTemplate");
                }
            }

            return null;
        }
    }
}
