/*
 * After the menu opens, clears the private field where WPF's ContextMenu keeps the previously
 * focused element. The field is looked up once by reflection and cached in a static; if it is not
 * found, nothing is cleared.
 */
using System.Windows;
using System.Reflection;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class FocusSafeContextMenu : ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu
	{
		protected override void OnOpened(RoutedEventArgs e)
		{
			base.OnOpened(e);

			if (mLastFocusField == null)
				mLastFocusField = typeof(System.Windows.Controls.ContextMenu).GetField("_weakRefToPreviousFocus", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField);

			if (mLastFocusField != null)
				mLastFocusField.SetValue(this, null);
		}

		private static FieldInfo mLastFocusField;
	}
}
