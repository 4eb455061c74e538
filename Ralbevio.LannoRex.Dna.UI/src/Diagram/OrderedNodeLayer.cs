/*
 * Reorders a node layer's visual children so that nodes draw in the order of the diagram's Items
 * list, the counterpart of OrderedLinkLayer for lines. GetVisualChild maps each requested index
 * through mIndexMap, which OrderedLayerHelper builds from Items and the layer's children. The map
 * is rebuilt when it is marked invalid or when its length no longer matches the child count.
 * InvalidateOrder marks the map stale and re-adds every node.
 */
using Ralbevio.LannoRex.Dna.Diagram;
using Northwoods.GoXam;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// An extension of <see cref="Northwoods.GoXam.NodeLayer"/> that displays nodes in the order of the diagram's items.
	/// </summary>
	internal class OrderedNodeLayer : NodeLayer
	{
		private int[] mIndexMap;
		private bool mIndexMapInvalid;

		/// <summary>
		/// Invalidates the order and rebuilds the index map.
		/// </summary>
		internal void InvalidateOrder()
		{
			mIndexMapInvalid = true;
			var nodes = new System.Collections.Generic.List<Node>(this.Nodes);
			foreach (var node in nodes)
			{
				this.Remove(node);
				this.Add(node);
			}
		}

		protected override System.Windows.Media.Visual GetVisualChild(int index)
		{
			if ((mIndexMapInvalid) || ((mIndexMap != null) && (mIndexMap.Length != this.VisualChildrenCount)) || (mIndexMap == null))
				rebuildIndexMap();

			if (mIndexMap != null)
			{
				return base.GetVisualChild(mIndexMap[index]);
			}
			return base.GetVisualChild(index);
		}

		private void rebuildIndexMap()
		{
			mIndexMapInvalid = false;

			mIndexMap = null;
			var control = this.Diagram as DiagramControl;
			var info = control != null ? control.DiagramInfo : null;
			if (info != null)
			{
				mIndexMap = OrderedLayerHelper.BuildIndexMap(info.Items, this.VisualChildrenCount, base.GetVisualChild, getDataFromVisual);
			}
		}

		private DiagramItem getDataFromVisual(object visual)
		{
			var node = visual as Node;
			return node != null ? node.Data as DiagramItem : null;
		}
	}
}
