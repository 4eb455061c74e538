/*
 * A vertical separator line. It only turns off horizontal sizing and inherits its solid border and
 * its lack of text from DiagramSeparator; its public constructor always passes isNew as true.
 */
namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramVerticalSeparator : DiagramSeparator
	{
		#region Internal Constructors

		internal DiagramVerticalSeparator()
		{
		}

		internal DiagramVerticalSeparator(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
		}

		#endregion
		#region Public Constructors
		
		public DiagramVerticalSeparator(DiagramInfo diagramInfo) : this(diagramInfo, true)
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
