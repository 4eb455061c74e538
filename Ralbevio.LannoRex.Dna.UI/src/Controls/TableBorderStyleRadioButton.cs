/*
 * A radio button of the table borders editor's preset choices (none, box, all, grid, custom);
 * it keeps the standard radio button behaviour and is styled by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	public class TableBorderStyleRadioButton : RadioButton
	{
		static TableBorderStyleRadioButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TableBorderStyleRadioButton), new FrameworkPropertyMetadata(typeof(RadioButton)));
		}
	}
}
