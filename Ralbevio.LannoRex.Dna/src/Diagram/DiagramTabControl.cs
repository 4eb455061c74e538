/*
 * Concrete tab control element that adds nothing to DiagramTabbedParent; every property, default
 * and saved value comes from that base.
 */

namespace Ralbevio.LannoRex.Dna.Diagram
{

    public class DiagramTabControl : DiagramTabbedParent
   {
		internal DiagramTabControl()
		{
		}

		internal DiagramTabControl(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
		}

		public DiagramTabControl(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}
	}
}
