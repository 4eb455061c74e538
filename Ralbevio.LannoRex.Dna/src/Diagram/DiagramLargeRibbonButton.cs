/*
 * A large ribbon button that adds nothing to DiagramRibbonButton. Its constructors only forward,
 * so its settings, defaults and saving all come from the base.
 */
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramLargeRibbonButton : DiagramRibbonButton
	{

		#region Constructors (3)

		internal DiagramLargeRibbonButton()
		{

		}

		internal DiagramLargeRibbonButton(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
		}

		public DiagramLargeRibbonButton(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}

		#endregion Constructors
	}
}
