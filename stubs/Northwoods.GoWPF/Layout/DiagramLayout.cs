/*
 * Stand-in for Northwoods GoXam's layout types (Northwoods.GoXam.Layout). No layout engine is
 * rebuilt: a layout only records the diagram it belongs to; Diagram.Layout is kept as set.
 */
namespace Northwoods.GoXam.Layout
{
	public interface IDiagramLayout
	{
		Diagram Diagram { get; set; }
	}

	/// <summary>A layout that leaves every node where its data puts it.</summary>
	public class DiagramLayout : IDiagramLayout
	{
		public Diagram Diagram { get; set; }
	}
}
