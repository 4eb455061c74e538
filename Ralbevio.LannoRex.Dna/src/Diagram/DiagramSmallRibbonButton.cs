/*
 * A small ribbon button that adds nothing to DiagramRibbonButton. Its constructors only forward,
 * so its settings, defaults and saving all come from the base.
 */
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramSmallRibbonButton : DiagramRibbonButton
	{

		#region Constructors (3)

		internal DiagramSmallRibbonButton()
		{

		}

		internal DiagramSmallRibbonButton(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
		}

		public DiagramSmallRibbonButton(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}

		#endregion Constructors
	}
}
