/*
 * A horizontal splitter bar. It only turns off vertical sizing and otherwise inherits its border
 * colour, its lack of text and its persistence from DiagramSplitter.
 */
namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramHorizontalSplitter : DiagramSplitter
	{
		#region Internal Constructors

		internal DiagramHorizontalSplitter()
		{
		}

		internal DiagramHorizontalSplitter(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
		}

		#endregion
		#region Public Constructors
		
		public DiagramHorizontalSplitter(DiagramInfo diagramInfo) : this(diagramInfo, true)
		{
		}

		#endregion
		#region Public Properties
		
		public override bool AllowVerticalSizing
		{
			get { return false; }
		}

		#endregion
	}
}
