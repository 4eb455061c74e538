/*
 * Cancelable event arguments that carry the mouse position of a drag-scroll, so handlers can set
 * Cancel to stop it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class DragScrollEventArgs : CancelEventArgs
	{
		public DragScrollEventArgs(Point mousePosition)
		{
			this.mMousePosition = mousePosition;
		}

		public Point MousePosition { get { return mMousePosition; } }
		
		Point mMousePosition;
	}
}
