/*
 * Base for the two line separators: a solid bordered item that shows no text and offers no content
 * alignment. Each subclass only locks one sizing direction.
 */
#region Using Directives

using System.Drawing;

#endregion

namespace Ralbevio.LannoRex.Dna.Diagram
{
	/// <summary>
	/// Serves as an abstract base class for <see cref="DiagramHorizontalSeparator"/> and 
	/// <see cref="DiagramVerticalSeparator"/>, the two concrete separator classes.
	/// </summary>
	public abstract class DiagramSeparator : DiagramBorderedItem
	{
		#region Internal Constructors
		
		internal DiagramSeparator()
		{
		}

		internal DiagramSeparator(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
			BorderStyle = LineStyle.Solid;
		}

		#endregion
		#region Public Properties

		public override ContentAlignment SupportedContentAlignments
		{
			// 0 matches none of the ContentAlignment values, so no alignment is offered.
			get { return 0; }
		}

		public override TextSupportModes TextSupport
		{
			get { return TextSupportModes.None; }
		}

		#endregion
	}
}
