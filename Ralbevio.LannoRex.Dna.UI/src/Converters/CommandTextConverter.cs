/*
 * Gives the text a command button shows for its command: the label registered for the command
 * with the ribbon, else the command's own text (see CommandUtility.GetCommandText).
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;

namespace Ralbevio.LannoRex.Dna.UI.Converters
{
	public class CommandTextConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			ICommand command = value as ICommand;
			return command == null ? null : CommandUtility.GetCommandText(command);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
