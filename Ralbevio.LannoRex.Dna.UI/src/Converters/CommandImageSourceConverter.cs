/*
 * Gives the small image a command button shows for its command: the one registered for the
 * command with the ribbon, else the command's own when it is a ribbon command; null when there is
 * none.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class CommandImageSourceConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			ICommand command = value as ICommand;
			if (command == null)
			{
				return null;
			}
			IRibbonCommandUIProvider provider = RibbonCommandUIManager.GetUIProvider(command) ?? command as IRibbonCommandUIProvider;
			return provider == null ? null : provider.ImageSourceSmall;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
