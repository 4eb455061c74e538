/*
 * Concrete horizontal scroll bar; all state, defaults and saving come unchanged from
 * DiagramScrollBar, so only the type tells it apart.
 */
namespace Ralbevio.LannoRex.Dna.Diagram
{
    public class DiagramHorizontalScrollBar : DiagramScrollBar
   {
		internal DiagramHorizontalScrollBar()
		{
		}

		internal DiagramHorizontalScrollBar(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
		}

		public DiagramHorizontalScrollBar(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}
	}
}
