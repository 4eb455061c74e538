/*
 * Chooses the content template for a button's command item by walking up from the container to the
 * nearest Button and reading its display format from ButtonService. An Auto format is worked out
 * per item: the shared static converters test whether the item yields an image and whether it
 * yields non-empty text, and the matching image-only, text-only or image-and-text resource is then
 * looked up from the button.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Ralbevio.LannoRex.Dna.UI.Converters;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI.TemplateSelectors {
	internal class ButtonContentTemplateSelector : DataTemplateSelector {
		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			Button button = null;
			// The walk includes the container itself and stops at the first Button it meets; with
			// no Button ancestor the method returns null.
			for (DependencyObject parent = container; parent != null && button == null; parent = VisualTreeHelper.GetParent(parent))
				button = parent as Button;

			if (button != null) {
				ButtonDisplayFormat format = ButtonService.GetDisplayFormat(button);
				if (format == ButtonDisplayFormat.Auto) {
					if (ImageSourceConverter.Convert(item, typeof(ImageSource), null, CultureInfo.CurrentCulture) != null)
						format |= ButtonDisplayFormat.Image;
					if (!String.IsNullOrEmpty((string)TextConverter.Convert(item, typeof(string), null, CultureInfo.CurrentCulture)))
						format |= ButtonDisplayFormat.Text;
				}
				// If neither converter finds anything, the format stays Auto, which no case
				// handles, so null is returned.
				switch(format) {
					case ButtonDisplayFormat.Image:
						return button.FindResource("ButtonImageOnlyCommandContent") as DataTemplate;
					case ButtonDisplayFormat.Text:
						return button.FindResource("ButtonTextOnlyCommandContent") as DataTemplate;
					case ButtonDisplayFormat.ImageAndText:
						return button.FindResource("ButtonImageAndTextCommandContent") as DataTemplate;
				}
			}
			return null;
		}

		private static CommandImageSourceConverter ImageSourceConverter = new CommandImageSourceConverter();
		private static CommandTextConverter TextConverter = new CommandTextConverter();
	}
}
