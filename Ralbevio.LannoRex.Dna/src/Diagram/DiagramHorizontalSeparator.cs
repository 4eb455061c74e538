/*
 * A horizontal separator line. It only turns off vertical sizing and inherits its solid border and
 * its lack of text from DiagramSeparator; its public constructor always passes isNew as true.
 */
namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramHorizontalSeparator : DiagramSeparator
	{
		#region Internal Constructors

		internal DiagramHorizontalSeparator()
		{
		}

		internal DiagramHorizontalSeparator(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
		}

		#endregion
		#region Public Constructors
		
		public DiagramHorizontalSeparator(DiagramInfo diagramInfo) : this(diagramInfo, true)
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
