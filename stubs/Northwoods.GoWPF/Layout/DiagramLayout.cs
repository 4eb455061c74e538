/*
 * Stand-in for Northwoods GoXam's layout types (Northwoods.GoXam.Layout). No layout engine is
 * rebuilt: Diagram.Layout is kept as set.
 */
namespace Northwoods.GoXam.Layout
{
	public interface IDiagramLayout
	{
	}
}
