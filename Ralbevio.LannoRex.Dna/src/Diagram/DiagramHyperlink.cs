/*
 * A label styled as a link: new instances get underlined blue text, and everything else comes from
 * DiagramLabel.
 */
#region Using Directives

using System.Windows.Media;

#endregion

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public sealed class DiagramHyperlink : DiagramLabel
	{
		#region Internal Constructors
		
		internal DiagramHyperlink()
		{
		}

		internal DiagramHyperlink(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
			// Diagram.FontStyles names the type in this namespace, which keeps it apart from the
			// FontStyles property being set.
			this.FontStyles = Diagram.FontStyles.Underline;
			this.ContentColor = System.Windows.Media.Colors.Blue;
		}

		#endregion
		#region Public Constructors
		
		public DiagramHyperlink(DiagramInfo diagramInfo) : this(diagramInfo, true)
		{
		}

		#endregion
	}
}
