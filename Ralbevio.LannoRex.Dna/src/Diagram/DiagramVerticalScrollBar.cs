/*
 * Concrete vertical scroll bar; all state, defaults and saving come unchanged from
 * DiagramScrollBar, so only the type tells it apart.
 */
namespace Ralbevio.LannoRex.Dna.Diagram
{
    public class DiagramVerticalScrollBar : DiagramScrollBar
   {
		internal DiagramVerticalScrollBar()
		{
		}

		internal DiagramVerticalScrollBar(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
		}

		public DiagramVerticalScrollBar(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}
	}
}
