/*
 * The panel of the diagram control's template. It raises ScaleChanged whenever its Scale changes,
 * so the zoom slider and the diagram control can follow zooming done by the panel itself (for
 * example with the mouse wheel).
 */
using System;
using System.Windows;
using Northwoods.GoXam;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	public class CustomPanel : DiagramPanel
	{
		public new event EventHandler ScaleChanged;

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == ScaleProperty)
			{
				EventHandler handler = ScaleChanged;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			}
		}
	}
}
