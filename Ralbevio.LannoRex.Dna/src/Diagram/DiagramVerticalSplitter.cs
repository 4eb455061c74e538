/*
 * A vertical splitter bar. It only turns off horizontal sizing and otherwise inherits its border
 * colour, its lack of text and its persistence from DiagramSplitter.
 */
namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramVerticalSplitter : DiagramSplitter
	{
		#region Internal Constructors

		internal DiagramVerticalSplitter()
		{
		}

		internal DiagramVerticalSplitter(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
		}

		#endregion
		#region Public Constructors
		
		public DiagramVerticalSplitter(DiagramInfo diagramInfo) : this(diagramInfo, true)
		{
		}

		#endregion
		#region Public Properties
		
		public override bool AllowHorizontalSizing
		{
			get { return false; }
		}

		#endregion
	}
}
