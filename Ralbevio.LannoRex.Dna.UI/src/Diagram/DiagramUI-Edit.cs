/*
 * Implements the paste, copy, set-image, stacking-order and alignment edits of the diagram
 * control, each wrapped in a ModelTransaction that is committed only when something actually
 * changed. Pasting shifts a fragment's items and line points so their combined top-left lands at
 * the spot from GetNewItemPosition, rebuilds group membership once every node is in the model,
 * then creates parts for the pasted data and selects them. The order commands share
 * canChangeSelectionOrder and changeSelectionOrder, which turn selected groups into their member
 * items and hand those to OrderHelper callbacks. Alignment compares each selected part's rectangle
 * with the primary selected part and shifts it, carrying group members and line points along.
 * Clipboard image reads are retried up to five times, 50 ms apart, when they throw Win32Exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ralbevio.LannoRex.Dna.Diagram;
using Ralbevio.LannoRex.Dna.UI.Properties;
using Northwoods.GoXam;
using Northwoods.GoXam.Model;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal partial class DiagramUI
	{
		#region Methods

		#region Edit clipboard

		/// <summary>
		/// The offset origin is the smallest X and Y over all non-group item locations and all line
		/// points; groups are left out of the minimum. Example: items at (100,50) and (140,80) with
		/// topLeft (10,20) end up at (10,20) and (50,50). The last non-group item seen is passed to
		/// GetNewItemPosition.
		/// </summary>
		private void pasteFragment(DiagramFragment fragment)
		{
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			DiagramItem selectedItem = null;
			foreach (DiagramItem item in fragment.Items)
			{
				if (!(item is DiagramGroup))
				{
					selectedItem = item;
					if (item.Location.X < minX)
						minX = item.Location.X;
					if (item.Location.Y < minY)
						minY = item.Location.Y;
				}
			}
			foreach (DiagramLine line in fragment.Lines)
			{
				foreach (Point point in line.Points)
				{
					if (point.X < minX)
						minX = point.X;
					if (point.Y < minY)
						minY = point.Y;
				}
			}

			DiagramItem parentItem;
			// parentItem is the group at the target spot, or null; pasted items whose group was
			// not part of the fragment become its members.
			Point topLeft = GetNewItemPosition(selectedItem, out parentItem).TopLeft;
			try
			{
				mDiagramControl.SuspendAutoStyling();
				using (ModelTransaction mt = mDiagramControl.CreateTransaction(Resources.Diagram_Edit_Paste))
				{
					//do not set Parent properties in all pasted items; add to DiagramInfo directly
					Dictionary<long, long> parentHash = new Dictionary<long, long>();
					foreach (DiagramItem item in fragment.Items)
					{
						item.Location = new Point(item.Location.X - minX + topLeft.X, item.Location.Y - minY + topLeft.Y);
						// The old group id is kept in parentHash under the item's id and zeroed,
						// so the node is added without membership; the second loop restores it.
						if (item.ParentGroupId != 0)
						{
							parentHash.Add(item.Id, item.ParentGroupId);
							item.ParentGroupId = 0;
						}
						// The second loop adds every member id again, so a group's list starts
						// empty to avoid duplicate entries.
						if (item.IsGroup)
							item.SubitemIds.Clear();
						mDiagramControl.Model.AddNode(item);
					}
					//now set parent -> subitem relations
					foreach (DiagramItem item in fragment.Items)
					{
						long parentId;
						DiagramItem parent;
						// An item whose recorded group cannot be found in Diagram.Items stays
						// top-level; it is not moved into parentItem.
						if (parentHash.TryGetValue(item.Id, out parentId))
						{
							if (!Diagram.Items.TryGetById(parentId, out parent))
								parent = null;
						}
						else
							parent = parentItem;
						if (parent != null)
						{
							item.ParentGroupId = parent.Id;
							parent.SubitemIds.Add(item.Id);
						}
					}
					foreach (DiagramLine line in fragment.Lines)
					{
						// Line points get the same offset as the items and are replaced with a new
						// PointList instead of being changed in place.
						Point[] points = new Point[line.Points.Count];
						for (int i = 0; i < points.Length; ++i)
							points[i] = new Point(line.Points[i].X - minX + topLeft.X, line.Points[i].Y - minY + topLeft.Y);
						line.Points = new PointList(points);
						((GraphLinksModel<DiagramItem, long, string, DiagramLine>)mDiagramControl.Model).AddLink(line);
					}
					mt.Commit();
				}

				List<Part> addedParts = new List<Part>();
				// Only items that sit directly in the target group (id 0 when there is none) get a
				// part created and selected here; members of pasted groups do not.
				long targetGroupId = parentItem == null ? 0 : parentItem.Id;
				foreach (DiagramItem item in fragment.Items)
				{
					if (item.ParentGroupId == targetGroupId)
						addedParts.Add(mDiagramControl.PartManager.AddNodeForData(item, mDiagramControl.Model));
				}
				foreach (DiagramLine line in fragment.Lines)
				{
					Link link = mDiagramControl.PartManager.AddLinkForData(line, mDiagramControl.Model);
					// Copying the stored points onto the route keeps the link in its pasted shape.
					if (link.Route != null)
						link.Route.Points = line.Points;
					addedParts.Add(link);
				}

				// The selection is replaced by exactly the parts created above.
				mDiagramControl.SelectedParts.Clear();
				foreach (Part addedPart in addedParts)
					mDiagramControl.SelectedParts.Add(addedPart);
			}
			finally
			{
				// Auto styling is resumed even when adding nodes or links throws.
				mDiagramControl.ResumeAutoStyling();
			}
		}

		/// <summary>
		/// Collects the data of the selected item and line parts; returns false and leaves the
		/// clipboard unchanged when neither kind is selected.
		/// </summary>
		private bool copyDiagramSelection()
		{
			List<DiagramItem> items = new List<DiagramItem>();
			List<DiagramLine> lines = new List<DiagramLine>();
			foreach (Part part in mDiagramControl.SelectedParts)
			{
				DiagramItem item = part.Data as DiagramItem;
				if (item != null)
					items.Add(item);
				else
				{
					DiagramLine line = part.Data as DiagramLine;
					if (line != null)
						lines.Add(line);
				}
			}

			if (items.Count > 0 || lines.Count > 0)
			{
				DiagramFragment frag = new DiagramFragment(Diagram);
				foreach (DiagramItem item in items)
					frag.AddItem(item);
				foreach (DiagramLine line in lines)
					frag.AddLine(line);
				Clipboard.SetData(DiagramFragmentClipboardDataType, frag.GetSerializedData());
				return true;
			}
			return false;
		}

		/// <summary>
		/// Enabled only when the control is Enabled, at least one selected part carries an
		/// IImageItem, and the clipboard holds an image.
		/// </summary>
		private bool canSetImageFromClipboard(ICommand command, object parameter)
		{
			if (Enabled)
				foreach (Part part in mDiagramControl.SelectedParts)
				{
					if (part.Data is IImageItem)
					{
						return canPasteImage();
					}
				}
			return false;
		}
		
		/// <summary>
		/// Returns true whenever the control is enabled and an image is present, even if decoding
		/// yields null or nothing changes; the transaction is committed only when
		/// setValueForSelectedItems reports success.
		/// </summary>
		private bool executeSetImageFromClipboard(ICommand command, object parameter)
		{
			if (Enabled && canPasteImage())
			{
				BitmapSource image = getImageFromClipboard();
				if (image != null)
				{
					using (ModelTransaction mt = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
					{
						if (setValueForSelectedItems<ImageSource>(
							getImage
							, (item, value) =>
							{
								// Selected items that are not IImageItem are skipped.
								IImageItem imageItem = item as IImageItem;
								if (imageItem != null)
									imageItem.Image = image;
							}, false, image))
							mt.Commit();
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The return inside try ends the loop on the first successful check; after five
		/// Win32Exceptions, each followed by a 50 ms wait, the answer is false.
		/// </summary>
		private bool canPasteImage()
		{
			for (int i = 0; i < 5; ++i)
			{
				try
				{
					return Clipboard.ContainsImage();
				}
				catch (Win32Exception) 
				{
					System.Threading.Thread.Sleep(50);
				}
			}
			return false;
		}

		/// <summary>
		/// Reads the image through the Windows Forms clipboard, writes it as PNG to memory and
		/// decodes it as a WPF frame; returns null when there is no image or all five attempts
		/// throw.
		/// </summary>
		private BitmapSource getImageFromClipboard()
		{
			for (int i = 0; i < 5; ++i)
			{
				try
				{
					if (Clipboard.ContainsImage())
					{
						using (var bmp = System.Windows.Forms.Clipboard.GetImage())

						if (bmp != null)
						{
							using (var memoryStream = new System.IO.MemoryStream())
							{
								bmp.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
								memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
								// BitmapCacheOption.OnLoad decodes the pixels at once, so the
								// returned frame stays usable after the using block disposes the
								// stream.
								var bitmapDecoder = new System.Windows.Media.Imaging.PngBitmapDecoder(memoryStream,
							  System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat,
							  System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
								return bitmapDecoder.Frames[0];
							}
						}
					}
				}
				catch (Win32Exception)
				{
					System.Threading.Thread.Sleep(50);
				}
			}
			return null;
		}

		#endregion
		#region Edit order

		/// <summary>
		/// Returns true only when a callback reported a change and a matching ordered layer was
		/// found; the execute methods commit on that value.
		/// </summary>
		private bool changeSelectionOrder(
			Func<DiagramControl, IEnumerable<Node>, bool> itemCallback
			, Func<DiagramControl, IEnumerable<Link>, bool> lineCallback)
		{
			HashSet<Part> parts = new HashSet<Part>(expandExplicitGroups(mDiagramControl.SelectedParts));

			HashSet<Node> items = new HashSet<Node>();
			HashSet<Link> lines = new HashSet<Link>();
			foreach (Part part in parts)
			{
				Node node = part as Node;
				if (node != null)
				{
					DiagramItem item = (DiagramItem)node.Data;
					bool hasParent = true;
					// A node is dropped when any ancestor's node is also in the set, so only the
					// outermost selected element is reordered; a parent id missing from
					// DiagramInfo ends the walk and keeps the node.
					while (item.ParentGroupId != 0)
					{
						DiagramItem parent;
						if (!mDiagramControl.DiagramInfo.Items.TryGetById(item.ParentGroupId, out parent))
						{
							break;
						}
						if (parts.Contains(mDiagramControl.PartManager.FindNodeForData(parent, mDiagramControl.Model)))
						{
							hasParent = false;
							break;
						}
						item = parent;
					}
					if (hasParent)
						items.Add(node);
				}
				else
				{
					Link link = part as Link;
					if (link != null)
						lines.Add(link);
				}
			}

			OrderedNodeLayer itemLayer = null;
			// Only the first node's OrderedNodeLayer is invalidated, after the callback has
			// changed the order.
			if (itemCallback(mDiagramControl, items))
			{
				foreach (Node item in items)
				{
					OrderedNodeLayer layer = item.Layer as OrderedNodeLayer;
					if (layer != null)
					{
						itemLayer = layer;
						break;
					}
				}
			}
			OrderedLinkLayer lineLayer = null;
			if (lineCallback(mDiagramControl, lines))
			{
				foreach (Link line in lines)
				{
					OrderedLinkLayer layer = line.Layer as OrderedLinkLayer;
					if (layer != null)
					{
						lineLayer = layer;
						break;
					}
				}
			}
			if (itemLayer != null)
				itemLayer.InvalidateOrder();
			if (lineLayer != null)
				lineLayer.InvalidateOrder();
			return itemLayer != null || lineLayer != null;
		}

		/// <summary>
		/// Lazily replaces each DiagramGroup part with its members, recursing through nested
		/// groups, and passes other parts through. Members are sorted by their index in
		/// Diagram.Items, so a group with members at indices 7 and 3 yields the one at 3 first.
		/// Member ids not found are skipped and the array is trimmed to the found count.
		/// </summary>
		private IEnumerable<Part> expandExplicitGroups(IEnumerable<Part> parts)
		{
			foreach (Part part in parts)
			{
				DiagramGroup group = part.Data as DiagramGroup;
				if (group != null)
				{
					var subitems = new KeyValuePair<int, Part>[group.SubitemIds.Count];
					int subitemIndex = 0;
					foreach (long subitemId in group.SubitemIds)
					{
						DiagramItem subitem;
						if (Diagram.Items.TryGetById(subitemId, out subitem))
						{
							subitems[subitemIndex++] = new KeyValuePair<int, Part>(Diagram.Items.IndexOf(subitem), mDiagramControl.PartManager.FindNodeForData(subitem, mDiagramControl.Model));
						}
					}
					if (subitemIndex < subitems.Length)
						Array.Resize(ref subitems, subitemIndex);
					Array.Sort(subitems, (x, y) => x.Key.CompareTo(y.Key));
					foreach (Part subitemPart in expandExplicitGroups(subitems.Select(v => v.Value)))
						yield return subitemPart;
				}
				else
					yield return part;
			}
		}

		/// <summary>
		/// The command is enabled only if every selected part passes its callback; a part missing
		/// from its table (index -1) or failing the check disables it. Selected groups are judged
		/// by their members.
		/// </summary>
		private bool canChangeSelectionOrder(
			Func<DiagramLine, int, bool> lineCallback
			, Func<DiagramItem, int, bool> itemCallback)
		{
			if (Enabled && mDiagramControl.SelectedParts.Count > 0)
			{
				IndexingObservableCollectionTable<DiagramLine> lines = mDiagramControl.DiagramInfo.Lines;
				IndexingObservableCollectionTable<DiagramItem> items = mDiagramControl.DiagramInfo.Items;
				foreach (Part part in mDiagramControl.SelectedParts)
				{
					if (part is Link)
					{
						DiagramLine line = (DiagramLine)part.Data;
						int oldIndex = lines.IndexOf(line);
						if (oldIndex == -1 || !lineCallback(line, oldIndex))
							return false;
					}
					else
					{
						DiagramItem item = (DiagramItem)part.Data;
						DiagramGroup group = item as DiagramGroup;
						if (group != null)
						{
							if (!canChangeSelectionOrderForGroup(items, group, itemCallback))
								return false;
						}
						else
						{
							int oldIndex = items.IndexOf(item);
							if (oldIndex == -1 || !itemCallback(item, oldIndex))
								return false;
						}
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Every found non-group member, at any nesting depth, must pass; ids not found are
		/// ignored, so an empty group passes.
		/// </summary>
		private bool canChangeSelectionOrderForGroup(IndexingObservableCollectionTable<DiagramItem> items, DiagramGroup group, Func<DiagramItem, int, bool> itemCallback)
		{
			foreach (long subitemId in group.SubitemIds)
			{
				DiagramItem item;
				if (Diagram.Items.TryGetById(subitemId, out item))
				{
					DiagramGroup subgroup = item as DiagramGroup;
					if (subgroup != null)
					{
						if (!canChangeSelectionOrderForGroup(items, subgroup, itemCallback))
							return false;
					}
					else
					{
						int oldIndex = items.IndexOf(item);
						if (oldIndex == -1 || !itemCallback(item, oldIndex))
							return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Enabled only while every selected element sits below its front index, so each can still
		/// move up.
		/// </summary>
		private bool canBringToFront(ICommand command, object parameter)
		{
			return canChangeSelectionOrder(
				(line, oldIndex) => oldIndex < OrderHelper.GetFrontLineIndex(mDiagramControl.DiagramInfo, line)
				, (item, oldIndex) => oldIndex < OrderHelper.GetFrontItemIndex(mDiagramControl.DiagramInfo, item));
		}

		/// <summary>
		/// Returns true whenever enabled with a selection, even if nothing moved; the transaction
		/// commits only when the order changed.
		/// </summary>
		private bool executeBringToFront(ICommand command, object parameter)
		{
			if (Enabled && mDiagramControl.SelectedParts.Count > 0)
			{
				using (ModelTransaction mt = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					if (changeSelectionOrder(OrderHelper.BringToFront, OrderHelper.BringToFront))
						mt.Commit();
				}
				return true;
			}
			return false;
		}

		private bool canBringForward(ICommand command, object parameter)
		{
			return canChangeSelectionOrder(
				(line, oldIndex) => oldIndex < OrderHelper.GetNextLineIndex(mDiagramControl.DiagramInfo, line)
				, (item, oldIndex) => oldIndex < OrderHelper.GetNextItemIndex(mDiagramControl.DiagramInfo, item));
		}

		private bool executeBringForward(ICommand command, object parameter)
		{
			if (Enabled && mDiagramControl.SelectedParts.Count > 0)
			{
				using (ModelTransaction mt = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					if (changeSelectionOrder(OrderHelper.BringForward, OrderHelper.BringForward))
						mt.Commit();
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Enabled only while every selected element sits strictly above its back index.
		/// </summary>
		private bool canSendToBack(ICommand command, object parameter)
		{
			return canChangeSelectionOrder(
				(line, oldIndex) => oldIndex > OrderHelper.GetBackLineIndex(mDiagramControl.DiagramInfo, line)
				, (item, oldIndex) => oldIndex > OrderHelper.GetBackItemIndex(mDiagramControl.DiagramInfo, item));
		}

		private bool executeSendToBack(ICommand command, object parameter)
		{
			if (Enabled && mDiagramControl.SelectedParts.Count > 0)
			{
				using (ModelTransaction mt = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					if (changeSelectionOrder(OrderHelper.SendToBack, OrderHelper.SendToBack))
						mt.Commit();
				}
				return true;
			}
			return false;
		}

		private bool canSendBackward(ICommand command, object parameter)
		{
			return canChangeSelectionOrder(
				(line, oldIndex) => oldIndex > OrderHelper.GetPreviousLineIndex(mDiagramControl.DiagramInfo, line)
				, (item, oldIndex) => oldIndex > OrderHelper.GetPreviousItemIndex(mDiagramControl.DiagramInfo, item));
		}

		private bool executeSendBackward(ICommand command, object parameter)
		{
			if (Enabled && mDiagramControl.SelectedParts.Count > 0)
			{
				using (ModelTransaction mt = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					if (changeSelectionOrder(OrderHelper.SendBackward, OrderHelper.SendBackward))
						mt.Commit();
				}
				return true;
			}
			return false;
		}

		#endregion
		#region Edit align

		/// <summary>
		/// Enabled when the command maps to a comparison, there is a primary selected part, and at
		/// least one other selected part is not yet aligned with it.
		/// </summary>
		private bool canAlignParts(ICommand command, object parameter)
		{
			if (Enabled && mDiagramControl.SelectedParts.Count > 0)
			{
				Func<Rect, Rect, bool> alignmentComparison = getAlignmentComparison(command);
				if (alignmentComparison != null)
				{
					Part primaryPart = mDiagramControl.SelectedPart;
					if (primaryPart != null)
					{
						Rect primaryRect = getPartRect(primaryPart.Data);
						foreach (Part part in mDiagramControl.SelectedParts)
						{
							if (part != primaryPart)
							{
								Rect rect = getPartRect(part.Data);
								if (!alignmentComparison(primaryRect, rect))
									return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Each unaligned part is shifted by the offset computed from the primary rectangle and its
		/// own; movedParts is shared so a part reached twice, such as a selected item inside a
		/// selected group, moves only once. Returns true whenever the command maps to both
		/// functions, but commits only if something moved.
		/// </summary>
		private bool executeAlignParts(ICommand command, object parameter)
		{
			Func<Rect, Rect, bool> alignmentComparison = getAlignmentComparison(command);
			Func<Rect, Rect, Point> alignmentOffsetter = getAlignmentOffsetter(command);
			if (alignmentComparison != null && alignmentOffsetter != null)
			{
				using (ModelTransaction mt = mDiagramControl.CreateTransaction(CommandUtility.GetCommandText(command)))
				{
					bool moved = false;
					Part primaryPart = mDiagramControl.SelectedPart;
					if (primaryPart != null)
					{
						Rect primaryRect = getPartRect(primaryPart.Data);
						HashSet<object> movedParts = null;
						foreach (Part part in mDiagramControl.SelectedParts)
						{
							if (part != primaryPart)
							{
								Rect rect = getPartRect(part.Data);
								if (!alignmentComparison(primaryRect, rect))
								{
									movePartRelative(part.Data, alignmentOffsetter(primaryRect, rect), ref movedParts);
									moved = true;
								}
							}
						}
					}
					if (moved)
						mt.Commit();
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The set is created on the first call and already moved parts are skipped. Example:
		/// offset (5,-10) moves an item at (20,30) to (25,20).
		/// </summary>
		private void movePartRelative(object part, Point point, ref HashSet<object> movedParts)
		{
			if (movedParts == null)
				movedParts = new HashSet<object>();
			else if (movedParts.Contains(part))
				return;
			movedParts.Add(part);

			DiagramItem item = part as DiagramItem;
			if (item != null)
			{
				// A DiagramGroup's own location is not changed; its members are moved instead
				// through the recursion below.
				if (!(item is DiagramGroup))
					item.Location = new Point(item.Location.X + point.X, item.Location.Y + point.Y);
				if (item.IsGroup)
				{
					foreach (long subitemId in item.SubitemIds)
					{
						movePartRelative(Diagram.Items.GetById(subitemId), point, ref movedParts);
					}
				}
			}
			else
			{
				DiagramLine line = part as DiagramLine;
				if (line != null)
				{
					PointList points = line.Points;
					Point lineMin = new Point(double.MaxValue, double.MaxValue);
					foreach (Point linePoint in points)
					{
						if (linePoint.X < lineMin.X)
							lineMin.X = linePoint.X;
						if (linePoint.Y < lineMin.Y)
							lineMin.Y = linePoint.Y;
					}
					// Every line point gets the same offset, and the line receives a new
					// PointList.
					Point[] newPoints = new Point[points.Count];
					for (int i = 0; i < newPoints.Length; ++i)
						newPoints[i] = new Point(points[i].X + point.X, points[i].Y + point.Y);
					line.Points = new PointList(newPoints);
				}
			}
		}

		#endregion

		#endregion
	}
}
