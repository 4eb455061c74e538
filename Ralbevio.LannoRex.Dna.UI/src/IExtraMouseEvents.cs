/*
 * Implemented by a control that raises its own left-button preview events after it has handled
 * the originals itself (FlatGrid), so GridDragController can still see the clicks it needs.
 */
using System.Windows.Input;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Extra preview mouse events raised by a control for its drag controller.
	/// </summary>
	internal interface IExtraMouseEvents
	{
		event MouseButtonEventHandler ExtraPreviewMouseLeftButtonDown;

		event MouseButtonEventHandler ExtraPreviewMouseLeftButtonUp;
	}
}
