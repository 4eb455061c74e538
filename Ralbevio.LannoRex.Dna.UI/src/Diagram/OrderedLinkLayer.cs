/*
 * Reorders a link layer's visual children so that links draw in the order of the diagram's Lines
 * list. GetVisualChild maps each requested index through mIndexMap, which OrderedLayerHelper
 * builds from Lines and the layer's unmapped children. The map is rebuilt when it is marked
 * invalid, when its length no longer matches the child count, or when the link found does not
 * belong to the expected line. InvalidateOrder marks the map stale and re-adds every link.
 */
using Ralbevio.LannoRex.Dna.Diagram;
using Northwoods.GoXam;
using Northwoods.GoXam.Model;
using System;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	/// <summary>
	/// An extension of <see cref="Northwoods.GoXam.LinkLayer"/> that can display links in a different order than they are present in the <see cref="Northwoods.GoXam.Model.ObservableModel"/>.
	/// </summary>
	internal class OrderedLinkLayer : LinkLayer
	{
		/// <summary>
		/// Maps a drawing-order index to the base layer's child index; null means children are
		/// returned in base order.
		/// </summary>
		private int[] mIndexMap;
		private bool mIndexMapInvalid;

		/// <summary>
		/// Invalidates the order and rebuilds the index map.
		/// </summary>
		internal void InvalidateOrder()
		{
			mIndexMapInvalid = true;
			// Kludge but works
			var links = new System.Collections.Generic.List<Link>(this.Links);
			foreach (var link in links)
			{
				this.Remove(link);
				this.Add(link);
			}
		}
		
		/// <summary>
		/// Gets the visual child located in the specified index. 
		/// </summary>
		/// <param name="index">The index of the visual child.</param>
		/// <returns>The visual child located in the specified index.</returns>
		protected override System.Windows.Media.Visual GetVisualChild(int index)
		{	// GoXam misbehaves with 0 shapes
			if ((mIndexMapInvalid) || ((mIndexMap != null) && (mIndexMap.Length != this.VisualChildrenCount)))
				rebuildIndexMap();

			if (mIndexMap != null)
			{
				int actualIndex = mIndexMap[index];
				Link link = base.GetVisualChild(actualIndex) as Link;
				var info = ((DiagramControl)this.Diagram).DiagramInfo;
				// A spot check: the visual drawn at position index must carry Lines[index];
				// indices beyond the end of Lines are not checked.
				if ((info != null) && (link != null) && (index >= 0) && (index < info.Lines.Count) && (link.Data != info.Lines[index]))
				{	// Index mismatch
					rebuildIndexMap();
					if (mIndexMap != null)
						actualIndex = mIndexMap[index];
					else
						actualIndex = index;
				}

				return base.GetVisualChild(actualIndex);
			}
			else
			{
				return base.GetVisualChild(index);
			}
		}

		private void rebuildIndexMap()
		{
			mIndexMapInvalid = false;

			mIndexMap = null;
			var info = ((DiagramControl)this.Diagram).DiagramInfo;
			if (info != null)
			{
				// base.GetVisualChild binds to the unmapped base method, not to this override, so
				// building the map cannot recurse through it.
				mIndexMap = OrderedLayerHelper.BuildIndexMap(info.Lines, this.VisualChildrenCount, base.GetVisualChild, getDataFromVisual);
			}
		}

		private DiagramLine getDataFromVisual(object visual)
		{
			var link = visual as Link;
			if (link != null)
			{
				// Non-link visuals and links without DiagramLine data yield null.
				return link.Data as DiagramLine;
			}
			return null;
		}
	}
}
