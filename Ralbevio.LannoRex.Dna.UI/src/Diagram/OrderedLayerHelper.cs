/*
 * Builds the drawing-order map of an ordered diagram layer: the layer's children whose data appear
 * in the ordered list come first, in the list's order, followed by the other children in their own
 * order. Entry i of the map is the base child index to draw at position i.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal static class OrderedLayerHelper
	{
		public static int[] BuildIndexMap<T>(IList<T> orderedData, int childCount, Func<int, Visual> getChild, Func<object, T> getData)
			where T : class
		{
			// Base child index of each data object shown in the layer.
			var childIndexes = new Dictionary<T, int>();
			for (int i = 0; i < childCount; i++)
			{
				T data = getData(getChild(i));
				if (data != null && !childIndexes.ContainsKey(data))
				{
					childIndexes.Add(data, i);
				}
			}

			var map = new int[childCount];
			var used = new bool[childCount];
			int position = 0;
			foreach (T data in orderedData)
			{
				int index;
				if (data != null && childIndexes.TryGetValue(data, out index) && !used[index])
				{
					map[position++] = index;
					used[index] = true;
				}
			}
			for (int i = 0; i < childCount; i++)
			{
				if (!used[i])
				{
					map[position++] = i;
				}
			}
			return map;
		}
	}
}
