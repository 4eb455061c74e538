/*
 * Customizes a GoXam diagram surface by plugging in its own selection and dragging tools, undo
 * manager, part manager, part classes and graph model. All three tools share one hit-test rule:
 * findPartAtPreferringNonGroups picks the part, and holding either Alt key makes the tool find no
 * part at all. The dragging tool snaps dropped items to the grid through a snap source, switches
 * to line creation when a line is dragged in from outside, and flags the model as handling a drop.
 * The part manager builds the custom node, group and link classes, attaches new data to the
 * control's DiagramInfo, applies auto-styles and keeps line routes in the line data. It also
 * dissolves groups left with one member after a delete, while the undo manager strips size and
 * location edits from the compound edit committed when a "Layout" transaction ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;
using Ralbevio.LannoRex.Dna.Diagram;
using System.Xml.Schema;
using Northwoods.GoXam.Layout;
using Northwoods.GoXam.Tool;
using System.Runtime.CompilerServices;
using Northwoods.GoXam.Model;
using System.Windows.Input.StylusPlugIns;
using Northwoods.GoXam;
using System.Windows.Controls.Primitives;
using System.Resources;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

namespace Ralbevio.LannoRex.Dna.UI.Diagram {
	public partial class DiagramControl: Northwoods.GoXam.Diagram, IWeakEventListener {

		private partial class CustomDraggingTool: Northwoods.GoXam.Tool.DraggingTool {

			/// <summary>
			/// When a grid snap source is active, the grid is applied to the snap source's
			/// rectangle instead of the item location, and the original offset is added back.
			/// Example: item at (100,50), snap source at (90,40), pointer at (130,70). The delta is
			/// (10,10) and ptDnD is (90+30, 40+20) = (120,60). If the grid leaves (120,60)
			/// unchanged, the result is (130,70).
			/// </summary>
			protected override Point SnapTo(Northwoods.GoXam.Node moving, Point pt, Northwoods.GoXam.Node snapper, Dictionary<Part, Info> draggedparts) {
				DiagramItem item = moving.Data as DiagramItem;

				if (mGridSnapSource != null && item != null) {
					// Since the drop point is no longer the actual node location (it is the mouse location)
					// we need to remember the initial delta from the node top-left corner to the drop point
					Double deltaX = item.Location.X - mGridSnapSource.Left;
					Double deltaY = item.Location.Y - mGridSnapSource.Top;

					// ptDnD moves the snap source's top-left corner by the same amount the pointer
					// moved the item, so the base snap aligns that corner to the grid.
					Point ptDnD = new Point(
						mGridSnapSource.Left + (pt.X - item.Location.X),
						mGridSnapSource.Top + (pt.Y - item.Location.Y)
					);
					Point ptSnap = base.SnapTo(moving, ptDnD, snapper, draggedparts);
					return new Point(ptSnap.X + deltaX, ptSnap.Y + deltaY);
				} else
					return base.SnapTo(moving, pt, snapper, draggedparts);
			}
			
			// Don't select Groups over Non-Groups (e.g. Shapes)
			protected override Northwoods.GoXam.Part FindPartAt(Point p, bool selectable) {
				bool bIgnoreGroup = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
				return bIgnoreGroup ? null : DiagramControl.findPartAtPreferringNonGroups(Diagram, p, selectable);
			}

			public override void DoDragEnter(DragEventArgs e) {
				// mIsDragging is read by the deferred callback in DoDragLeave; setting it again
				// here keeps a pending snap reset from running when the drag re-enters.
				mIsDragging = true;
				base.DoDragEnter(e);

				// If dragging a line in from an external source then
				// start line creation mode.
				if (MayCopyExternal(e) && CopiedParts != null && CopiedParts.Count > 0) {
					// Only the first copied part picks the mode: a line starts linking on the
					// control, and any other diagram item starts grid snapping.
					Northwoods.GoXam.Part part = CopiedParts.First().Key;
					if (part != null) {
						if (part.Data is DiagramLine) {
							mIsDraggingLine = true;
							((DiagramControl)Diagram).startLinking();
						} else if (part.Data is DiagramItem) {
							startSnap();
						}
					}
				}
			}

			public override void DoDrop(DragEventArgs e) {
				// Force location back in case this drop is aborted and ShouldCopyExternalDrop returns false
				if (CopiedParts != null && CopiedParts.Count == 1) {
					foreach (Northwoods.GoXam.Part copied in CopiedParts.Keys) {
						DiagramItem item = copied.Data as DiagramItem;
						if (item != null) {
							// The location is saved only when exactly one part was copied;
							// DropOnto writes it back onto the item before the base drop runs.
							mRestoredLocation = item.Location;
							break;
						}
					}
				}

				base.DoDrop(e);

				// Cleared right after the base drop so a later DropOnto outside this drop cannot
				// reuse the saved location.
				mRestoredLocation = null;

				if (mIsDraggingLine) {
					mIsDraggingLine = false;
					((DiagramControl)Diagram).stopLinking();
				}

				// Snapping ends at once on a drop, while DoDragLeave defers it.
				stopSnap();

				Diagram.Focus();
			}

			public override void DoDragLeave(DragEventArgs e) {
				mIsDragging = false;
				base.DoDragLeave(e);

				if (mIsDraggingLine) {
					mIsDraggingLine = false;
					((DiagramControl)Diagram).stopLinking();
				}

				// Delay resetting the grid snap for a very brief time in case the drag
				// re-enters quickly again.. This is to prevent the diagram from jumping.
				Dispatcher.BeginInvoke(new Action(delegate() {
					// Runs later on the dispatcher; if DoDragEnter set mIsDragging again in the
					// meantime, snapping stays active.
					if (!mIsDragging) {
						stopSnap();
					}
				}));
			}

			protected override void DropOnto(Point pt) {
				// Every copied diagram item gets the saved location, which DoDrop sets only when
				// there was a single copied part.
				if (CopiedParts != null && mRestoredLocation != null) {
					foreach (Northwoods.GoXam.Part copied in CopiedParts.Keys) {
						DiagramItem item = copied.Data as DiagramItem;
						if (item != null) {
							item.Location = mRestoredLocation.Value;
						}
					}
				}

				{
					DiagramControl.DnaModel model = (Diagram != null) ? (DiagramControl.DnaModel)((Northwoods.GoXam.Diagram)Diagram).Model : null;
					// The previous IsHandlingDrop value is kept and restored in finally, so a
					// nested drop keeps the outer value and an exception from the base drop cannot
					// leave the flag set.
					bool oldDrop = (model != null) ? model.IsHandlingDrop : false;
					try {
						if (model != null)
							model.IsHandlingDrop = true;
						base.DropOnto(pt);
					} finally {
						if (model != null)
							model.IsHandlingDrop = oldDrop;
					}

					// Need to force DiagramInfo on binding since the DataContext for special diagram items is null
					if (CopiedParts != null) {
						DiagramControl diagram = Diagram as DiagramControl;
						if (diagram != null) {
							// Both items and lines are attached to the control's DiagramInfo; null
							// parts and data of any other type are skipped.
							foreach (Northwoods.GoXam.Part part in CopiedParts.Keys) {
								if (part == null)
									continue;
								DiagramItem item = part.Data as DiagramItem;
								if (item != null) {
									item.AssignDiagram(diagram.DiagramInfo);
								} else {
									DiagramLine line = part.Data as DiagramLine;
									if (line != null)
										line.AssignDiagram(diagram.DiagramInfo);
								}

							}
						}
					}
				}
			}

			/// <summary>
			/// Tool transaction names pass through TranslateToolTransaction at start, and
			/// TransactionResult is translated the same way at stop, so the undo manager sees the
			/// translated names.
			/// </summary>
			protected override bool StartTransaction(string tname) {
				return base.StartTransaction(DiagramControl.TranslateToolTransaction(tname));
			}

			protected override bool StopTransaction() {
				TransactionResult = DiagramControl.TranslateToolTransaction(TransactionResult);
				return base.StopTransaction();
			}
		}

		/// <summary>
		/// Rubber-band selection that raises one SelectionChanged event, with empty added and
		/// removed lists, after the whole rectangle has been selected.
		/// </summary>
		private class CustomDragSelectingTool : Northwoods.GoXam.Tool.DragSelectingTool {
			
			// The purpose of this is to kill any foundPart hit test since
			// this is how selection happens with clipped groups.
			private Boolean mIgnoreFoundPart;

			public Boolean IsBuildingSelection {
				get { return mBuildingSelectionCount > 0; }
			}
			/// <summary>
			/// Counts nested SelectInRect calls; IsBuildingSelection is true while any of them is
			/// running.
			/// </summary>
			private int mBuildingSelectionCount;
			public override void SelectInRect(Rect r) {
				try {
					mBuildingSelectionCount++;
					base.SelectInRect(r);
				} finally {
					// The guard keeps the count from going below zero.
					if (mBuildingSelectionCount > 0) {
						mBuildingSelectionCount--;
					}
				}

				// Only the outermost call raises the event, once the count is back at zero.
				if (mBuildingSelectionCount == 0) {
					Diagram.RaiseEvent(new SelectionChangedEventArgs(Northwoods.GoXam.Diagram.SelectionChangedEvent, new List<object>(), new List<object>()));
				}
			}

			public override bool CanStart() {
				try {
					// The Alt state is held only for the duration of base.CanStart, so FindPartAt
					// returns null for calls made inside it while Alt is down; finally restores
					// normal hit testing for later calls.
					mIgnoreFoundPart = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
					return base.CanStart();
				} finally {
					mIgnoreFoundPart = false;
				}
			}

			// Don't select Groups over Non-Groups (e.g. Shapes)
			protected override Northwoods.GoXam.Part FindPartAt(Point p, bool selectable) {
				if (mIgnoreFoundPart) {
					return null;
				}
				return DiagramControl.findPartAtPreferringNonGroups(Diagram, p, selectable);
			}
		}

		private class CustomClickSelectingTool : Northwoods.GoXam.Tool.ClickSelectingTool {
			// Don't select Groups over Non-Groups (e.g. Shapes)
			protected override Northwoods.GoXam.Part FindPartAt(Point p, bool selectable) {
				// Same Alt rule as the dragging tool: with Alt held, a click finds no part.
				bool bIgnoreGroup = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
				return bIgnoreGroup ? null : DiagramControl.findPartAtPreferringNonGroups(Diagram, p, selectable);
			}
		}

		private class CustomUndoManager : UndoManager {

			/// <summary>
			/// Above zero while EndTransaction is ending a transaction named "Layout";
			/// CommitCompoundEdit filters edits only then.
			/// </summary>
			private int mIsCommittingLayout;
		
			public CustomUndoManager() :
				base() {
			}

			// After a layout has been completed and before the resulting undo edit is processed (AddMostRecentEdit)
			// clean up the compound edit by removing inconsequential changes.
			protected override CompoundEdit CommitCompoundEdit(Northwoods.GoXam.Model.UndoManager.CompoundEdit cedit) {
				// origCount stays -1 outside a layout commit, so the empty-edit check below cannot
				// apply to those commits.
				int origCount;
				if (mIsCommittingLayout > 0 && cedit != null) {
					origCount = cedit.Edits.Count;
					// Backward iterate since entries are removed while iterating
					for (int i = cedit.Edits.Count - 1; i >= 0; i--) {
						// Edits that are not ModelChangedEventArgs, or are not property changes,
						// are always kept.
						ModelChangedEventArgs edit = cedit.Edits[i] as ModelChangedEventArgs;

						// Only look at property changed
						if (edit != null && edit.Change == ModelChange.Property) {

							// We just look at doubles to ignore RouteUpdated events with Points
							if ((edit.NewValue is double && edit.OldValue is double) ||
								 (edit.NewValue is Point && edit.OldValue is Point)) {
								DiagramItem item = edit.Data as DiagramItem;
								if (item != null) {
									IAutoSizeItem autoSize = item as IAutoSizeItem;
									// For an item with AutoSize set, every Width or Height edit
									// here is removed without comparing the old and new values.
									if (autoSize != null && autoSize.AutoSize) {
										if (edit.PropertyName == "Width" || edit.PropertyName == "Height") {
											// Remove if there is no change
											cedit.Edits.RemoveAt(i);
											continue;
										}
									}

									DiagramGroup group = item as DiagramGroup;
									if (group != null) {
										// Really what we want to do is keep the most recent of these edits..
										// Instead, let's just ignore any location, width, or height changes for groups.
										// This keeps the visual (node) location fine since dirty nodes are autosized post-layout,
										// and the location should always match the group node.
										if (edit.PropertyName == "Location" || edit.PropertyName == "Width" || edit.PropertyName == "Height") {
											cedit.Edits.RemoveAt(i);
										}
									} else {
										// For items that are not groups, a Width edit is removed
										// when horizontal sizing is off and a Height edit when
										// vertical sizing is off; Location edits are kept.
										if (!item.AllowHorizontalSizing && edit.PropertyName == "Width") {
											cedit.Edits.RemoveAt(i);
										} else if (!item.AllowVerticalSizing && edit.PropertyName == "Height") {
											cedit.Edits.RemoveAt(i);
										}
									}
								}
							}
						}
					}
				}
				else {
					origCount = -1;
				}
				// If filtering emptied a compound edit that had edits, null goes to the base
				// instead. Example: a layout commit holding only three Width edits on an
				// auto-sized shape ends with zero edits, so null is committed.
				if (origCount > 0 && cedit != null && cedit.Edits.Count == 0) {
					// Ignore -- orig compound edit was entirely inconsequential
					return base.CommitCompoundEdit(null);
				}
				return base.CommitCompoundEdit(cedit); 
			}

			public override bool StartTransaction(string tname) {
				return base.StartTransaction(tname);
			}

			/// <summary>
			/// The counter is raised around the base call so that any CommitCompoundEdit made
			/// during it knows a layout is being committed; finally lowers it even if the base
			/// throws.
			/// </summary>
			protected override bool EndTransaction(bool commit, string tname) {
				try {
					if (tname == "Layout")
						mIsCommittingLayout++;
					return base.EndTransaction(commit, tname);
				} finally {
					if (tname == "Layout")
						mIsCommittingLayout--;
				}
			}
		}
		
		/// <summary>
		/// Creates the custom part classes and keeps data, routes, adornments and group membership
		/// in step as parts are added, copied and removed.
		/// </summary>
		private class CustomPartManager : PartManager {
			public CustomPartManager() {
				// Enables route write-back, so UpdateRouteDataPoints copies link routes into
				// DiagramLine.Points.
				UpdatesRouteDataPoints = true;
			}

			/// <summary>
			/// Group changes reorder nodes only after this has been called with the model.
			/// </summary>
			public void LinkModel(DnaModel model) {
				model.GroupingUpdated += new EventHandler<GroupingUpdatedEventArgs>(model_GroupingUpdated);
			}

			private void model_GroupingUpdated(object sender, GroupingUpdatedEventArgs e) {
				Node node = FindNodeForData(e.Item, Diagram.Model);
				// Only a node whose new parent is not a DiagramGroup is brought to the front, and
				// its layer's order is invalidated.
				if (node != null && !(e.NewParent is DiagramGroup)) {
					// This is needed since NodeLayer is not properly sorted.
					OrderHelper.BringToFront((DiagramControl)Diagram, new Node[] { node });
					OrderedNodeLayer layer = node.Layer as OrderedNodeLayer;
					if (layer != null) {
						layer.InvalidateOrder();
					}
				}
			}

			/// <summary>
			/// Members of a group are first detached with SetGroupNode(item, null), and their
			/// groups are remembered. After the base delete, each surviving group left with one
			/// member or none is removed. A lone remaining member moves to that group's parent, or
			/// to the top level when ParentGroupId is 0. Example: group G in parent P holds A and
			/// B; deleting A leaves only B, so B becomes a member of P and G's node is deleted.
			/// </summary>
			public override void DeleteParts(IEnumerable<Part> coll) {
				ISubGraphModel groupUpdateModel = (ISubGraphModel)Diagram.Model;
				HashSet<DiagramGroup> needsCheck = new HashSet<DiagramGroup>();

				DiagramInfo info = ((DiagramControl)Diagram).DiagramInfo;
				foreach (Part part in coll) {
					DiagramItem item = part.Data as DiagramItem;
					if (item != null && item.ParentGroupId != 0) {
						// Items whose ParentGroupId does not resolve to a DiagramGroup are deleted
						// without being detached first.
						DiagramGroup parentGroup = info.Items.GetById(item.ParentGroupId) as DiagramGroup;
						if (parentGroup != null) {
							groupUpdateModel.SetGroupNode(item, null);
							needsCheck.Add(parentGroup);
						}
					}
				}

				base.DeleteParts(coll);

				foreach (DiagramGroup group in needsCheck) {
					// is the group no longer in the network?
					if (info.Items.ContainsId(group.Id) && group.SubitemIds.Count <= 1) {
						// fix up parent pointers
						if (group.SubitemIds.Count == 1) {
							// The group's parent is looked up before the group node is deleted, so
							// the remaining member can be moved to it.
							DiagramItem parentGroup = (group.ParentGroupId != 0) ? info.Items.GetById(group.ParentGroupId) : null;
							DiagramItem onlyChild = info.Items.GetById(group.SubitemIds[0]);
							groupUpdateModel.SetGroupNode(onlyChild, parentGroup);
						}

						// delete the group node
						Part groupNode = FindNodeForData(group, Diagram.Model);
						if (groupNode != null) {
							base.DeleteParts(new Part[] { groupNode });
						}
					}
				}
			}

			/// <summary>
			/// After the base copy, each copied line whose source route has more than one point
			/// gets the source line's Points, and its link route is set from them, so the copy
			/// follows the same route points.
			/// </summary>
			public override ICopyDictionary CopyParts(IEnumerable<Part> coll, IDiagramModel destmodel) {
				ICopyDictionary dict = base.CopyParts(coll, destmodel);
				foreach (Object o in dict.SourceCollection.Links) {
					DiagramLine diagramLine = o as DiagramLine;
					Northwoods.GoXam.Link link = FindLinkForData(diagramLine, Diagram.Model);
					if (link != null) {
						if (link.Route.PointsCount > 1) {
							DiagramLine copiedLink = dict.FindCopiedLink(diagramLine) as DiagramLine;
							if (copiedLink != null) {
								copiedLink.Points = diagramLine.Points;
								Link copiedLinkPart = FindLinkForData(copiedLink, Diagram.Model);
								if (copiedLinkPart != null) {
									copiedLinkPart.Route.Points = copiedLink.Points;
								}
							}
						}
					}
				}
				return dict;
			}

			[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
			protected override void OnLinkAdded(Northwoods.GoXam.Link link) {
				base.OnLinkAdded(link);
				DiagramLine diagramLine = link.Data as DiagramLine;
				if (diagramLine != null) {
					DiagramControl diagram = (DiagramControl)Diagram;
					DiagramInfo diagramInfo = diagram.DiagramInfo;
					if (link.Layer != null && diagramInfo != null) {
						DnaModel model = diagram.Model;
						if (!link.Layer.IsTemporary) {
							if (diagramLine.AssignDiagram(diagramInfo)) {
								model.ApplyAutoStyle(diagramLine);
								diagram.mLastSelectedLineType = diagramLine.LineType;
							}
						} else {
							model.ApplyAutoStyle(diagramLine);
							diagram.mLastSelectedLineType = diagramLine.LineType;
						}
					}
					
					// update route created from data points in the model
					if (diagramLine.Points != null) {
						link.Route.Points = diagramLine.Points;
					}
				}
			}

			/// <summary>
			/// Same rule as for links: items on a temporary layer are always auto-styled, and items
			/// on other layers only when AssignDiagram returns true; without a layer or DiagramInfo
			/// nothing happens.
			/// </summary>
			protected override void OnNodeAdded(Northwoods.GoXam.Node node) {
				base.OnNodeAdded(node);
				DiagramItem diagramItem = node.Data as DiagramItem;
				DiagramInfo diagramInfo = ((DiagramControl)Diagram).DiagramInfo;
				if (diagramItem != null && node.Layer != null && diagramInfo != null) {
					if (!node.Layer.IsTemporary) {
						if (diagramItem.AssignDiagram(diagramInfo)) {
							((DnaModel)Diagram.Model).ApplyAutoStyle(diagramItem);
						}
					} else {
						((DnaModel)Diagram.Model).ApplyAutoStyle(diagramItem);
					}

				}
			}
			/// <summary>
			/// Adornments are cleared before the base removal runs, for nodes here and for links
			/// below.
			/// </summary>
			protected override void OnNodeRemoved(Northwoods.GoXam.Node node, NodeLayer layer) {
				handlePartRemoved(node);
				base.OnNodeRemoved(node, layer);
			}
			protected override void OnLinkRemoved(Northwoods.GoXam.Link link, LinkLayer layer) {
				handlePartRemoved(link);
				base.OnLinkRemoved(link, layer);
			}
			
			/// <summary>
			/// Clears the adornments of every node and link still in the diagram.
			/// </summary>
			public void Unbind() {
				List<Part> parts = new List<Part>();
				foreach (Part p in Nodes) {
					// Explicitly clear any adornments so that the adorning diagram item can deactivate any of its
					// adorning parts
					clearPartAdornments(p);

					parts.Add(p);
				}
				foreach (Part p in Links) {
					clearPartAdornments(p);
					parts.Add(p);
				}
			}

			private void handlePartRemoved(Northwoods.GoXam.Part part) {
				clearPartAdornments(part);
			}

			private void clearPartAdornments(Northwoods.GoXam.Part part) {
				// Categories are gathered into a list before any adornment is removed, so the
				// removal does not change the collection while it is being enumerated.
				List<String> categories = new List<String>();
				foreach (Adornment a in part.Adornments) {
					categories.Add(a.Category);
				}
				foreach (String category in categories) {
					part.SetAdornment(category, null);
				}
			}

			[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
			protected override void UpdateRouteDataPoints(Northwoods.GoXam.Link link) {
				// Each route update replaces the line's Points with a new PointList built from the
				// route's points.
				if (UpdatesRouteDataPoints) {
					DiagramLine diagramLine = link.Data as DiagramLine;
					if (diagramLine != null) {
						diagramLine.Points = new PointList(link.Route.Points);
					}
				}
			}

			/// <summary>
			/// Groups whose data is a DiagramGroup get a MouseOverDetectionGroup, other groups get
			/// a CustomGroup, and everything else gets a CustomNode. The PartBinding serves as both
			/// Content and DataContext, so the template binds to it. Category is set only when it
			/// is non-empty.
			/// </summary>
			protected override Northwoods.GoXam.Node MakeNodeForData(Object nodedata, IDiagramModel model, bool isgroup, bool islinklabel, 
	String category, DataTemplate templ) {
				Northwoods.GoXam.Node node;
				if (isgroup) {
					if (nodedata is DiagramGroup) {
						node = new MouseOverDetectionGroup();
					} else {
						node = new CustomGroup();
					}
				} else {
					node = new CustomNode();
				}
				PartBinding binding = new PartBinding(node, nodedata);
				node.Content = binding;
				node.DataContext = binding;
				node.ContentTemplate = templ;
				node.IsLinkLabel = islinklabel;
				if (!String.IsNullOrEmpty(category)) {
					node.Category = category;
				}
				return node;
			}

			protected override Northwoods.GoXam.Link MakeLinkForData(Object linkdata, IDiagramModel model, 
					DataTemplate templ, String category) {
				// Links follow the same pattern: always a CustomLink, with the PartBinding as both
				// Content and DataContext, and Category set only when it is non-empty.
				CustomLink link = new CustomLink();
				PartBinding binding = new PartBinding(link, linkdata);
				link.Content = binding;
				link.DataContext = binding;
				link.ContentTemplate = templ;
				if (!String.IsNullOrEmpty(category)) {
					link.Category = category;
				}
				return link;
			}
		}


		private class CustomNode: Northwoods.GoXam.Node {
			static CustomNode() {
				ContentPresenter.ContentProperty.OverrideMetadata(typeof(CustomNode),
					new FrameworkPropertyMetadata(new PropertyChangedCallback(OnContentChanged)));
			}

			/// <summary>
			/// When Content is replaced, the old PartBinding is cleared through PartBindingHelper;
			/// the new value is not touched.
			/// </summary>
			private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
				PartManager.PartBinding binding = e.OldValue as PartManager.PartBinding;
				if (binding != null) {
					PartBindingHelper.ClearPartBinding(binding);
				}
			}

			private bool mBlockAngle;
			public Boolean BlockAngle {
				get { return mBlockAngle; }
				set { mBlockAngle = value; }
			}
			
			/// <summary>
			/// With BlockAngle set, the node reports an angle of 0 for every element.
			/// </summary>
			public override double GetAngle(UIElement elt) {
				if (mBlockAngle)
					return 0.0;
				return base.GetAngle(elt);
			}
			
			/// <summary>
			/// For a text-editing adornment on a TextBlock, the adornment is attached to the
			/// TextBlock's logical parent, falling back to the base adorned element when there is
			/// no parent.
			/// </summary>
			public override Northwoods.GoXam.Adornment MakeAdornment(FrameworkElement selelt, DataTemplate templ) {
				Northwoods.GoXam.Adornment adornment = base.MakeAdornment(selelt, templ);

				TextBlock txt = selelt as TextBlock;
				if (txt != null && IsTextEditingTemplate(templ)) {
					FrameworkElement adorned = LogicalTreeHelper.GetParent(selelt) as FrameworkElement;
					if (adorned == null)
						adorned = adornment.AdornedElement;
					adornment.AdornedElement = adorned;
				}

				return adornment;
			}

			/// <summary>
			/// Only becoming selected is reported to the control; deselection is not.
			/// </summary>
			protected override void OnIsSelectedChanged() {
				base.OnIsSelectedChanged();
				if (IsSelected && Diagram != null) {
					((DiagramControl)Diagram).HandlePartSelected(this);
				}
			}
		}

		/// <summary>
		/// Same content cleanup, text-editing adornment and selection reporting as CustomNode,
		/// without angle blocking.
		/// </summary>
		private class CustomLink: Northwoods.GoXam.Link {
			static CustomLink() {
				ContentPresenter.ContentProperty.OverrideMetadata(typeof(CustomLink),
					new FrameworkPropertyMetadata(new PropertyChangedCallback(OnContentChanged)));
			}

			private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
				PartManager.PartBinding binding = e.OldValue as PartManager.PartBinding;
				if (binding != null) {
					PartBindingHelper.ClearPartBinding(binding);
				}
			}

			public override Northwoods.GoXam.Adornment MakeAdornment(FrameworkElement selelt, DataTemplate templ) {
				Northwoods.GoXam.Adornment adornment = base.MakeAdornment(selelt, templ);

				TextBlock txt = selelt as TextBlock;
				if (txt != null && IsTextEditingTemplate(templ)) {
					FrameworkElement adorned = LogicalTreeHelper.GetParent(selelt) as FrameworkElement;
					if (adorned == null)
						adorned = adornment.AdornedElement;
					adornment.AdornedElement = adorned;
				}

				return adornment;
			}

			protected override void OnIsSelectedChanged() {
				base.OnIsSelectedChanged();
				if (IsSelected && Diagram != null) {
					((DiagramControl)Diagram).HandlePartSelected(this);
				}
			}
		}

		/// <summary>
		/// Same content cleanup and selection reporting as CustomNode, with no adornment or angle
		/// changes.
		/// </summary>
		private class CustomGroup: Northwoods.GoXam.Group {
			static CustomGroup() {
				ContentPresenter.ContentProperty.OverrideMetadata(typeof(CustomGroup),
					new FrameworkPropertyMetadata(new PropertyChangedCallback(OnContentChanged)));
			}

			private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
				PartManager.PartBinding binding = e.OldValue as PartManager.PartBinding;
				if (binding != null) {
					PartBindingHelper.ClearPartBinding(binding);
				}
			}

			protected override void OnIsSelectedChanged() {
				base.OnIsSelectedChanged();
				if (IsSelected && Diagram != null) {
					((DiagramControl)Diagram).HandlePartSelected(this);
				}
			}
		}

		private partial class DnaModel : GraphLinksModel<DiagramItem, Int64, String, DiagramLine> {
			private DiagramInfo mInfo;
			public DiagramInfo Info {
				get { return mInfo; }
				// The handler moves from the old info to the new one before the change is raised,
				// so only the current info's PropertyChanged reaches mInfo_PropertyChanged; null
				// on either side is allowed.
				set {
					if (mInfo != null) {
						mInfo.PropertyChanged -= new PropertyChangedEventHandler(mInfo_PropertyChanged);
					}
					DiagramInfo oldInfo = mInfo;
					mInfo = value;
					if (mInfo != null) {
						mInfo.PropertyChanged += new PropertyChangedEventHandler(mInfo_PropertyChanged);
					}
					RaisePropertyChanged("Info", this, oldInfo, value);
				}
			}

			/// <summary>
			/// The dragging tool sets this only for the duration of the base DropOnto and restores
			/// the previous value afterwards.
			/// </summary>
			private bool mIsHandlingDrop;
			public Boolean IsHandlingDrop {
				get { return mIsHandlingDrop; }
				set { mIsHandlingDrop = value; }
			}

			private int mUndoRedoCount;

			public DnaModel()
				: base() {
				// Maps the GoXam model onto DiagramItem and DiagramLine properties. Items are
				// keyed by Id, group membership goes through ParentGroupId, SubitemIds and
				// IsGroup, and line ends go through FromItemId and ToItemId with their ports.
				// Lines may be left unconnected, and every kind of cycle is allowed.
				ValidUnconnectedLinks = Northwoods.GoXam.Model.ValidUnconnectedLinks.Any;
				GroupNodePath = "ParentGroupId";
				LinkFromPath = "FromItemId";
				LinkToPath = "ToItemId";
				LinkFromParameterPath = "FromItemPort";
				LinkToParameterPath = "ToItemPort";
				MemberNodesPath = "SubitemIds";
				NodeIsGroupPath = "IsGroup";
				NodeKeyPath = "Id";
				ValidCycle = Northwoods.GoXam.Model.ValidCycle.All;
				NodeKeyIsNodeData = false;
				// Two separate tables hold one ModelChangedEventArgs per StylePropertyKey: one for
				// items and one for lines.
				mItemAutoStyles = new Dictionary<StylePropertyKey, ModelChangedEventArgs>();
				mLineAutoStyles = new Dictionary<StylePropertyKey, ModelChangedEventArgs>();
			}

			private Dictionary<StylePropertyKey, ModelChangedEventArgs> mItemAutoStyles;
			private Dictionary<StylePropertyKey, ModelChangedEventArgs> mLineAutoStyles;
			private int mAutoStyleSuspendCount;
			private LineType? mOverrideNewLineType;

			private EventHandler<GroupingUpdatedEventArgs> mGroupingUpdated;
		}
	}
}
