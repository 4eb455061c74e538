/*
 * A mockup element (a list row, a tab, a grid cell) that reacts when its adorner button is
 * clicked in the diagram.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal interface IClickableUIElement
	{
		void PerformClick();
	}
}
