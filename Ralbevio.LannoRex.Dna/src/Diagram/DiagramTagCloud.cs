/*
 * A tag cloud element that takes all its styling and persistence from DiagramUIElement. It only
 * changes the supported content alignments, returning 0 so that none is offered.
 */
#region Using Directives

using System.Drawing;

#endregion

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramTagCloud : DiagramUIElement
	{
		#region Internal Constructors
		
		internal DiagramTagCloud()
		{
		}

		internal DiagramTagCloud(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
		}
		
		#endregion
		#region Public Constructors

		public DiagramTagCloud(DiagramInfo diagramInfo) : this(diagramInfo, true)
		{
		}

		#endregion
		#region Public Properties

		public override ContentAlignment SupportedContentAlignments
		{
			get { return 0; }
		}
		
		#endregion
	}
}
