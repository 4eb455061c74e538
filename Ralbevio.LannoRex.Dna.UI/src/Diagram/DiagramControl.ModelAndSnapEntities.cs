/*
 * Supports a diagram editor's model and its snap-to-alignment behaviour during drags. The nested
 * model records automatic style values per property and type. It also forwards diagram-info
 * changes as model changes and exposes a grouping event. For snapping, a source entity tracks the
 * edges and centers of the dragged selection. Target entities track the edges, centers and
 * optional outer and inner margin rectangles of nearby nodes, and compute per-line distances and
 * the best snap offset against a source. Both keep these values current through weak
 * property-change listeners, and both own Snapline visuals on the "Snapline" layer until disposed.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
	using System.Windows.Controls;
    using System.Windows.Markup;
    using Northwoods.GoXam;
    using Northwoods.GoXam.Layout;
    using Northwoods.GoXam.Model;
    using Northwoods.GoXam.Tool;
    using Ralbevio.LannoRex.Dna.Diagram;

    public partial class DiagramControl : Northwoods.GoXam.Diagram, IWeakEventListener
	{
		#region DnaModel
		private partial class DnaModel : GraphLinksModel<DiagramItem, long, string, DiagramLine>
		{
			#region AutoStyle Cloning
			/// <summary>
			/// Walks every public instance property of the target; for each one listed in the
			/// auto-style table, it climbs the target's style type hierarchy up to object. At each
			/// level whose type is registered for that property, it records the current value under
			/// a (property name, type) key. Only DiagramItem and DiagramLine targets are stored, in
			/// their own dictionaries; any other target is walked but nothing is kept. A null
			/// target throws at GetType.
			/// </summary>
			internal void CopyAutoStyleValues(object target)
			{
				// copy auto style values from the model to the 'target'
				var type = target.GetType();
				// The property list is taken once, before the loop, so reassigning type below does
				// not change which properties are visited.
				foreach (var pi in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					// if the property has automatic settings, copy the setting if it hasn't been set yet
					HashSet<Type> typeset;
					if (StyleHelper.AutoStylePropertyTable.TryGetValue(pi.Name, out typeset))
					{
						// The hierarchy walk starts from the style type StyleHelper reports for
						// the object, which is not necessarily its runtime type.
						type = StyleHelper.GetTypeForObject(target);
						while (type != typeof(object))
						{
							// A property can be registered on several types in the chain; each
							// matching level gets its own key. For example, a property registered
							// for both a derived item type and its base type yields two entries.
							if (typeset.Contains(type))
							{
								Dictionary<StylePropertyKey, ModelChangedEventArgs> autoStyles;
								if (target is DiagramItem)
									autoStyles = mItemAutoStyles;
								else if (target is DiagramLine)
									autoStyles = mLineAutoStyles;
								else
									autoStyles = null;

								var tk = new StylePropertyKey(pi.Name, type);
								// An existing key is never overwritten, so the first value
								// captured for a property and type wins and later calls for the
								// same pair do nothing.
								if (autoStyles != null && !autoStyles.ContainsKey(tk))
								{
									// save the old value and set to the new value - both are the same, but param will be copied when doc/theme style entry is created
									var val = pi.GetValue(target, null);
									// Old and new value are deliberately the same captured value,
									// and Model is set so the stored event carries its owning
									// model.
									var e = new ModelChangedEventArgs(pi.Name, target, val, val);
									e.Model = this;
									autoStyles.Add(tk, e);
								}
							}
							type = type.BaseType;
						}
					}
				}
			}
			#endregion

			#region DiagramInfo
			/// <summary>
			/// Only changes that already arrive as ModelChangedEventArgs are re-raised, with their
			/// old and new values and params; plain PropertyChangedEventArgs from the diagram info
			/// are ignored.
			/// </summary>
			private void mInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				if (e is ModelChangedEventArgs)
				{
					// set model to sender, pass any values
					var originalEvent = e as ModelChangedEventArgs;
					// The change is re-raised with mInfo as the changed data object, whatever the
					// sender was.
					RaisePropertyChanged(e.PropertyName, mInfo, originalEvent.OldValue, originalEvent.OldParam, originalEvent.NewValue, originalEvent.NewParam);
				}
			}
			#endregion
			#region Grouping
			/// <summary>
			/// Subscriptions are stored in the mGroupingUpdated delegate field, which OnGroupingUpdated reads.
			/// </summary>
			public event EventHandler<GroupingUpdatedEventArgs> GroupingUpdated
			{
				add { mGroupingUpdated += value; }
				remove { mGroupingUpdated -= value; }
			}

			protected virtual void OnGroupingUpdated(GroupingUpdatedEventArgs e)
			{
				// Copying the delegate to a local first means an unsubscribe between the null
				// check and the call cannot turn the call into a null invocation.
				var h = mGroupingUpdated;
				if (h != null)
					h(this, e);
			}

			#endregion
		}
		#endregion

		#region GroupingUpdatedEventArgs

		/// <summary>
		/// Immutable description of an item moving from one parent to another, passed to
		/// GroupingUpdated handlers; all three values are fixed at construction.
		/// </summary>
		private class GroupingUpdatedEventArgs : EventArgs
		{
			private DiagramItem mItem;
			private DiagramItem mOldParent;
			private DiagramItem mNewParent;

			public GroupingUpdatedEventArgs(DiagramItem item, DiagramItem oldParent, DiagramItem newParent)
			{
				mItem = item;
				mOldParent = oldParent;
				mNewParent = newParent;
			}

			public DiagramItem Item
			{
				get { return mItem; }
			}

			public DiagramItem OldParent
			{
				get { return mOldParent; }
			}

			public DiagramItem NewParent
			{
				get { return mNewParent; }
			}
		}

		#endregion

		#region SnapSourceEntity
		/// <summary>
		/// Represents the dragged selection as one rectangle via an AdjustedItemGroup, and caches
		/// its edges and centers so target entities can measure against them. The cached values are
		/// refreshed whenever the group reports a Location, Width or Height change.
		/// </summary>
		private class SnapSourceEntity : NotifyPropertyChanged, IWeakEventListener, IDisposable
		{
			/// <summary>
			/// Aggregates the selected items; the cached edge fields below are derived from its
			/// Location, Width and Height.
			/// </summary>
			protected AdjustedItemGroup mSourceGroup;
			protected double mLeft;
			protected double mTop;
			protected double mRight;
			protected double mBottom;
			protected double mCenterX;
			protected double mCenterY;

			protected DiagramControl mDiagram;
			/// <summary>
			/// Stays null when the public constructor gets a single node and in the protected
			/// constructor, so every use must check for null or be preceded by creating the lines.
			/// </summary>
			protected List<Snapline> mSnaplines;


			/// <summary>
			/// Every node's Data must be a DiagramItem; any other data type throws
			/// InvalidCastException in the cast loop.
			/// </summary>
			public SnapSourceEntity(DiagramControl diagram, IList<Node> nodes)
			{
				DiagramItem[] items = new DiagramItem[nodes.Count];
				for (int i = 0; i < items.Length; i++)
				{
					items[i] = (DiagramItem)nodes[i].Data;
				}
				mSourceGroup = new AdjustedItemGroup(items);

				mDiagram = diagram;
				// Source guide lines are drawn only for multi-node selections; a single dragged
				// node gets no source lines of its own.
				if (items.Length > 1)
					createSnaplineVisuals();

				// watch for any changes in location/size - ItemGroup will aggregate from the given DiagramItem's - but if we don't
				// know about the changes, we can't update.
				PropertyChangedEventManager.AddListener(mSourceGroup, this, "Location");
				PropertyChangedEventManager.AddListener(mSourceGroup, this, "Width");
				PropertyChangedEventManager.AddListener(mSourceGroup, this, "Height");

				// Computes the edges immediately, so they are valid before the first change
				// notification arrives.
				Recalculate();
			}

			/// <summary>
			/// Used by target entities: it does not set mDiagram or create lines, so the derived
			/// constructor must assign mDiagram before anything touches the layer.
			/// </summary>
			protected SnapSourceEntity(Node node)
			{
				mSourceGroup = new AdjustedItemGroup((DiagramItem)node.Data);

				PropertyChangedEventManager.AddListener(mSourceGroup, this, "Location");
				PropertyChangedEventManager.AddListener(mSourceGroup, this, "Width");
				PropertyChangedEventManager.AddListener(mSourceGroup, this, "Height");

				Recalculate();
			}


			public double Left
			{
				get { return mLeft; }
			}

			public double Top
			{
				get { return mTop; }
			}

			public double Right
			{
				get { return mRight; }
			}

			public double Bottom
			{
				get { return mBottom; }
			}

			public double CenterX
			{
				get { return mCenterX; }
			}

			public double CenterY
			{
				get { return mCenterY; }
			}

			/// <summary>
			/// Passes the drag offsets to the group; any Location, Width or Height change the group
			/// raises then reaches ReceiveWeakEvent and recomputes the edges.
			/// </summary>
			public void UpdateOffsets(Point locationOffset, Point sizeOffset)
			{
				mSourceGroup.UpdateOffsets(locationOffset, sizeOffset);
			}

			/// <summary>
			/// Must be called when the entity is no longer needed, to detach the listeners and take
			/// its lines off the layer.
			/// </summary>
			public void Dispose()
			{
				this.Dispose(true);
			}

			protected virtual void Dispose(bool disposing)
			{
				if (disposing)
				{
					PropertyChangedEventManager.RemoveListener(mSourceGroup, this, "Location");
					PropertyChangedEventManager.RemoveListener(mSourceGroup, this, "Width");
					PropertyChangedEventManager.RemoveListener(mSourceGroup, this, "Height");

					// Lines exist only when they were created, so a single-node source skips this
					// removal.
					if (mSnaplines != null)
					{
						var layer = mDiagram.Panel.FindLayer<NodeLayer>("Snapline");
						foreach (var line in mSnaplines)
						{
							layer.Remove(line);
						}
					}
				}
			}

			/// <summary>
			/// Creates the selection's guide lines and puts them on the diagram's "Snapline" layer,
			/// where they stay until Dispose removes them.
			/// </summary>
			private void createSnaplineVisuals()
			{
				mSnaplines = new List<Snapline>();
				var layer = mDiagram.Panel.FindLayer<NodeLayer>("Snapline");

				mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.SourceLeft));
				mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.SourceTop));
				mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.SourceRight));
				mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.SourceBottom));

				// Center lines are added only for Map diagrams, matching the center checks in
				// UpdateSnapOffsets.
				if (mDiagram.DiagramInfo != null && mDiagram.DiagramInfo.DiagramType == Dna.Diagram.DiagramType.Map)
				{
					mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.SourceCenterHorizontal));
					mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.SourceCenterVertical));
				}

				foreach (Snapline line in mSnaplines)
				{
					layer.Add(line);
				}
			}


			/// <summary>
			/// Derives right, bottom and centers from location and size. For example, Location (10,
			/// 20) with Width 100 and Height 40 gives Right 110, Bottom 60, CenterX 60 and CenterY
			/// 40. Each value raises a change notification so listeners of this entity can
			/// reposition.
			/// </summary>
			protected virtual void Recalculate()
			{
				this.mLeft = mSourceGroup.Location.X;
				this.mTop = mSourceGroup.Location.Y;
				mRight = mLeft + mSourceGroup.Width;
				mBottom = mTop + mSourceGroup.Height;

				OnPropertyChanged("Left");
				OnPropertyChanged("Top");
				OnPropertyChanged("Right");
				OnPropertyChanged("Bottom");

				// Centers are computed after the edge notifications, so a listener reacting to
				// Left still sees the previous center values.
				mCenterX = mLeft + (mSourceGroup.Width / 2);
				mCenterY = mTop + (mSourceGroup.Height / 2);
				OnPropertyChanged("CenterX");
				OnPropertyChanged("CenterY");
			}


			#region IWeakEventListener Members

			/// <summary>
			/// Any property change delivered by PropertyChangedEventManager triggers a full
			/// recompute; other managers are reported as not handled.
			/// </summary>
			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				if (managerType == typeof(PropertyChangedEventManager))
				{
					Recalculate();
					return true;
				}
				return false;
			}

			#endregion
		}

		#endregion

		#region SnapTargetEntity

		private partial class SnapTargetEntity : SnapSourceEntity
		{
			private Node mNode;
			/// <summary>
			/// mShowOuterMargin and mShowInnerMargin hold the effective state: the requested enable
			/// flag combined with the node's own attached setting.
			/// </summary>
			private bool mShowOuterMargin;
			private bool mShowInnerMargin;
			private Thickness mOuterMarginThickness;
			private Thickness mInnerMarginThickness;

			private double mOuterLeft;
			private double mOuterTop;
			private double mOuterRight;
			private double mOuterBottom;

			private double mInnerLeft;
			private double mInnerTop;
			private double mInnerRight;
			private double mInnerBottom;

			/// <summary>
			/// Distances start at double.MaxValue and are reset to it whenever a line kind is
			/// excluded by the limits, so MaxValue means no usable candidate.
			/// </summary>
			private double mLeftDistance;
			private double mTopDistance;
			private double mRightDistance;
			private double mBottomDistance;
			private double mCenterXDistance;
			private double mCenterYDistance;
			private double mOuterLeftDistance;
			private double mOuterTopDistance;
			private double mOuterRightDistance;
			private double mOuterBottomDistance;
			private double mInnerLeftDistance;
			private double mInnerTopDistance;
			private double mInnerRightDistance;
			private double mInnerBottomDistance;

			/// <summary>
			/// Become false when the inner margins cross over, leaving an inner line outside the
			/// node's own span on that axis.
			/// </summary>
			private bool mShowInnerHorizontalMargins;
			private bool mShowInnerVerticalMargins;

			/// <summary>
			/// Read once from the node's visual at construction and never refreshed.
			/// </summary>
			private bool mNodeHasOuterMarginLines;
			private bool mNodeHasInnerMarginLines;
			private bool mEnableOuterMarginLines;
			private bool mEnableInnerMarginLines;

			/// <summary>
			/// Builds a target around one node; the base constructor has already computed the plain
			/// edges, before any margin data was read.
			/// </summary>
			public SnapTargetEntity(Node node, DiagramControl diagram, bool enableOuterMargins, bool enableInnerMargins)
				: base(node)
			{
				mNode = node;
				mDiagram = diagram;

				// Margin switches and thicknesses come from attached properties on the node's
				// visual element.
				mNodeHasOuterMarginLines = DiagramControl.GetShowOuterMarginSnaplines(mNode.VisualElement);
				mNodeHasInnerMarginLines = DiagramControl.GetShowInnerMarginSnaplines(mNode.VisualElement);
				mOuterMarginThickness = DiagramControl.GetOuterSnaplineMargin(mNode.VisualElement);
				mInnerMarginThickness = DiagramControl.GetInnerSnaplineMargin(mNode.VisualElement);

				mShowInnerHorizontalMargins = true;
				mShowInnerVerticalMargins = true;

				mLeftDistance = double.MaxValue;
				mTopDistance = double.MaxValue;
				mRightDistance = double.MaxValue;
				mBottomDistance = double.MaxValue;
				mCenterXDistance = double.MaxValue;
				mCenterYDistance = double.MaxValue;

				mOuterLeftDistance = double.MaxValue;
				mOuterTopDistance = double.MaxValue;
				mOuterRightDistance = double.MaxValue;
				mOuterBottomDistance = double.MaxValue;

				mInnerLeftDistance = double.MaxValue;
				mInnerTopDistance = double.MaxValue;
				mInnerRightDistance = double.MaxValue;
				mInnerBottomDistance = double.MaxValue;

				// Recomputes with the margins still off, so only the plain edges and centers are
				// current at this point.
				Recalculate();
				// Calls this class's own line creation, which builds target-style lines rather
				// than the source's.
				createSnaplineVisuals();

				// property should be set after snaplines are created
				EnableOuterMarginLines = enableOuterMargins;
				EnableInnerMarginLines = enableInnerMargins;
			}

			public Node Node
			{
				get { return mNode; }
			}

			/// <summary>
			/// Changes nothing when the effective state is unchanged, so repeated sets never add
			/// duplicate lines or duplicate value-changed handlers.
			/// </summary>
			public bool EnableOuterMarginLines
			{
				get { return mEnableOuterMarginLines; }
				set
				{
					mEnableOuterMarginLines = value;
					var setting = mEnableOuterMarginLines && mNodeHasOuterMarginLines;
					if (setting != mShowOuterMargin)
					{
						mShowOuterMargin = setting;
						if (setting)
						{
							// ensure 'outer' variables are ready
							Recalculate();
							// The handler added here must be removed again in
							// clearOuterMarginLines, because the descriptor holds a strong
							// reference to it and would keep this entity alive.
							DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(OuterSnaplineMarginProperty, typeof(DiagramControl));
							descriptor.AddValueChanged(mNode.VisualElement, visual_OuterMarginChanged);
							mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.OuterLeft));
							mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.OuterTop));
							mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.OuterRight));
							mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.OuterBottom));

							var layer = mDiagram.Panel.FindLayer<NodeLayer>("Snapline");
							if (layer != null)
							{
								// Only the four lines just appended are added to the layer; if the
								// layer is missing they stay in the list but are not shown.
								for (int i = mSnaplines.Count - 4; i < mSnaplines.Count; i++)
									layer.Add(mSnaplines[i]);
							}
						}
						else
							clearOuterMarginLines();
					}
				}
			}

			/// <summary>
			/// Mirrors EnableOuterMarginLines for the inner margin, using the inner thickness,
			/// handler and line types.
			/// </summary>
			public bool EnableInnerMarginLines
			{
				get { return mEnableInnerMarginLines; }
				set
				{
					mEnableInnerMarginLines = value;
					// For example, if enableInnerMargins is true but the node's visual does not
					// request inner lines, nothing is created.
					var setting = mEnableInnerMarginLines && mNodeHasInnerMarginLines;
					if (setting != mShowInnerMargin)
					{
						mShowInnerMargin = setting;
						if (setting)
						{
							// ensure 'inner' variables are ready
							Recalculate();
							DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(InnerSnaplineMarginProperty, typeof(DiagramControl));
							descriptor.AddValueChanged(mNode.VisualElement, visual_InnerMarginChanged);
							mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.InnerLeft));
							mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.InnerTop));
							mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.InnerRight));
							mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.InnerBottom));

							var layer = mDiagram.Panel.FindLayer<NodeLayer>("Snapline");
							if (layer != null)
							{
								for (int i = mSnaplines.Count - 4; i < mSnaplines.Count; i++)
									layer.Add(mSnaplines[i]);
							}
						}
						else
							clearInnerMarginLines();
					}
				}
			}
			public double OuterLeft
			{
				get { return mOuterLeft; }
			}

			public double OuterTop
			{
				get { return mOuterTop; }
			}

			public double OuterRight
			{
				get { return mOuterRight; }
			}

			public double OuterBottom
			{
				get { return mOuterBottom; }
			}

			public double InnerLeft
			{
				get { return mInnerLeft; }
			}

			public double InnerTop
			{
				get { return mInnerTop; }
			}

			public double InnerRight
			{
				get { return mInnerRight; }
			}

			public double InnerBottom
			{
				get { return mInnerBottom; }
			}

			public double LeftDistance
			{
				get { return mLeftDistance; }
			}

			public double TopDistance
			{
				get { return mTopDistance; }
			}

			public double RightDistance
			{
				get { return mRightDistance; }
			}

			public double BottomDistance
			{
				get { return mBottomDistance; }
			}

			public double CenterXDistance
			{
				get { return mCenterXDistance; }
			}

			public double CenterYDistance
			{
				get { return mCenterYDistance; }
			}

			public double OuterLeftDistance
			{
				get { return mOuterLeftDistance; }
			}

			public double OuterTopDistance
			{
				get { return mOuterTopDistance; }
			}

			public double OuterRightDistance
			{
				get { return mOuterRightDistance; }
			}

			public double OuterBottomDistance
			{
				get { return mOuterBottomDistance; }
			}

			public double InnerLeftDistance
			{
				get { return mInnerLeftDistance; }
			}

			public double InnerTopDistance
			{
				get { return mInnerTopDistance; }
			}

			public double InnerRightDistance
			{
				get { return mInnerRightDistance; }
			}

			public double InnerBottomDistance
			{
				get { return mInnerBottomDistance; }
			}

			public bool ShowInnerHorizontalMargins
			{
				get { return mShowInnerHorizontalMargins; }
			}

			public bool ShowInnerVerticalMargins
			{
				get { return mShowInnerVerticalMargins; }
			}


			/// <summary>
			/// Detaches the outer-margin value handler and removes only the four outer lines, from
			/// both the layer and the list.
			/// </summary>
			private void clearOuterMarginLines()
			{
				DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(OuterSnaplineMarginProperty, typeof(DiagramControl));
				descriptor.RemoveValueChanged(this.mNode.VisualElement, this.visual_OuterMarginChanged);

				var layer = mDiagram.Panel.FindLayer<NodeLayer>("Snapline");
				// Iterating backwards keeps the indices of unvisited entries stable when RemoveAt
				// shifts the list.
				for (int i = mSnaplines.Count - 1; i >= 0; i--)
				{
					switch (mSnaplines[i].SnaplineType)
					{
						case SnaplineType.OuterLeft:
						case SnaplineType.OuterTop:
						case SnaplineType.OuterRight:
						case SnaplineType.OuterBottom:
							layer.Remove(mSnaplines[i]);
							mSnaplines.RemoveAt(i);
							break;
						// Lines of any other type are kept.
						default:
							continue;

					}
				}
			}

			/// <summary>
			/// Same as clearOuterMarginLines, but for the inner-margin handler and the four inner
			/// lines.
			/// </summary>
			private void clearInnerMarginLines()
			{
				DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(InnerSnaplineMarginProperty, typeof(DiagramControl));
				descriptor.RemoveValueChanged(this.mNode.VisualElement, this.visual_InnerMarginChanged);

				var layer = mDiagram.Panel.FindLayer<NodeLayer>("Snapline");
				for (int i = mSnaplines.Count - 1; i >= 0; i--)
				{
					switch (mSnaplines[i].SnaplineType)
					{
						case SnaplineType.InnerLeft:
						case SnaplineType.InnerTop:
						case SnaplineType.InnerRight:
						case SnaplineType.InnerBottom:
							layer.Remove(mSnaplines[i]);
							mSnaplines.RemoveAt(i);
							break;
						default:
							continue;

					}
				}
			}

			/// <summary>
			/// The base call detaches the size and location listeners; the margin clears are needed
			/// to unhook the descriptor value handlers, which the base knows nothing about.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);
				if (this.mShowOuterMargin)
				{
					clearOuterMarginLines();
					mShowOuterMargin = false;
				}

				if (this.mShowInnerMargin)
				{
					clearInnerMarginLines();
					mShowInnerMargin = false;
				}

				var layer = mDiagram.Panel.FindLayer<NodeLayer>("Snapline");
				if (layer != null)
				{
					foreach (var line in mSnaplines)
					{
						layer.Remove(line);
					}
				}
			}

			/// <summary>
			/// Creates this node's edge lines, plus center lines for Map diagrams, and puts them
			/// all on the "Snapline" layer; margin lines are added later by the enable setters.
			/// </summary>
			private void createSnaplineVisuals()
			{
				mSnaplines = new List<Snapline>();
				var layer = mDiagram.Panel.FindLayer<NodeLayer>("Snapline");

				mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.Left));
				mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.Top));
				mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.Right));
				mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.Bottom));

				if (mDiagram.DiagramInfo != null && mDiagram.DiagramInfo.DiagramType == Dna.Diagram.DiagramType.Map)
				{
					mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.CenterHorizontal));
					mSnaplines.Add(new Snapline(mDiagram, this, SnaplineType.CenterVertical));
				}

				foreach (Snapline line in mSnaplines)
				{
					layer.Add(line);
				}
			}

			/// <summary>
			/// Extends the base edges with margin rectangles, but only for margins currently shown;
			/// a hidden margin keeps its last values.
			/// </summary>
			protected override void Recalculate()
			{
				// base class does location, etc...
				base.Recalculate();

				if (mShowOuterMargin)
				{
					// The outer rectangle grows outward. For example, Left 10 with an outer left
					// thickness of 5 gives OuterLeft 5, and Right 110 with a right thickness of 5
					// gives OuterRight 115.
					mOuterLeft = mLeft - mOuterMarginThickness.Left;
					mOuterTop = mTop - mOuterMarginThickness.Top;
					mOuterRight = mRight + mOuterMarginThickness.Right;
					mOuterBottom = mBottom + mOuterMarginThickness.Bottom;
					OnPropertyChanged("OuterLeft");
					OnPropertyChanged("OuterTop");
					OnPropertyChanged("OuterRight");
					OnPropertyChanged("OuterBottom");
				}

				if (mShowInnerMargin)
				{
					// The inner rectangle shrinks inward. For example, Left 10 with an inner left
					// thickness of 8 gives InnerLeft 18.
					mInnerLeft = mLeft + mInnerMarginThickness.Left;
					mInnerTop = mTop + mInnerMarginThickness.Top;
					mInnerRight = mRight - mInnerMarginThickness.Right;
					mInnerBottom = mBottom - mInnerMarginThickness.Bottom;
					OnPropertyChanged("InnerLeft");
					OnPropertyChanged("InnerTop");
					OnPropertyChanged("InnerRight");
					OnPropertyChanged("InnerBottom");
					// For example, Left 10, Right 110 and an inner left thickness of 120 give
					// InnerLeft 130, which is not below Right, so vertical inner margins are
					// hidden.
					mShowInnerVerticalMargins = mInnerLeft < mRight && mInnerRight > mLeft;
					mShowInnerHorizontalMargins = mInnerTop < mBottom && mInnerBottom > mTop;
					OnPropertyChanged("ShowInnerVerticalMargins");
					OnPropertyChanged("ShowInnerHorizontalMargins");
				}
			}

			/// <summary>
			/// Tests every snap line this target shows against the source and refreshes every
			/// distance property. Each allowed candidate is offered to getBestSnapPoint, and the
			/// chosen point is returned. An axis that no candidate claims stays at double.MaxValue.
			/// </summary>
			public System.Windows.Point UpdateSnapOffsets(SnapSourceEntity source, SupportedSnaplines limits)
			{
				// double.MaxValue on either axis means no snap offset has been chosen for that
				// axis yet.
				var result = new Point(double.MaxValue, double.MaxValue);

				updateComputedSnapPointAndDistance(getSnapOffsetToLineX(source.Left, mLeft),
					limits, SupportedSnaplines.Left, "LeftDistance", ref mLeftDistance, ref result);
				updateComputedSnapPointAndDistance(getSnapOffsetToLineX(source.Right, mRight),
					limits, SupportedSnaplines.Right, "RightDistance", ref mRightDistance, ref result);
				updateComputedSnapPointAndDistance(getSnapOffsetToLineY(source.Top, mTop),
					limits, SupportedSnaplines.Top, "TopDistance", ref mTopDistance, ref result);
				updateComputedSnapPointAndDistance(getSnapOffsetToLineY(source.Bottom, mBottom),
					limits, SupportedSnaplines.Bottom, "BottomDistance", ref mBottomDistance, ref result);

				// Both center axes are governed by the single Center flag, and only in Map
				// diagrams.
				if (mDiagram.DiagramInfo != null && mDiagram.DiagramInfo.DiagramType == Dna.Diagram.DiagramType.Map)
				{
					updateComputedSnapPointAndDistance(getSnapOffsetToLineX(source.CenterX, mCenterX),
						limits, SupportedSnaplines.Center, "CenterXDistance", ref mCenterXDistance, ref result);
					updateComputedSnapPointAndDistance(getSnapOffsetToLineY(source.CenterY, mCenterY),
						limits, SupportedSnaplines.Center, "CenterYDistance", ref mCenterYDistance, ref result);
				}

				// Outer lines pair opposite edges: the source's left meets the target's outer
				// right, placing the source beside the target at the margin distance. The
				// perpendicular spans are passed so the distance also reflects how far apart the
				// two are on the other axis.
				if (mShowOuterMargin)
				{
					updateComputedSnapPointAndDistanceToMargin(getSnapOffsetToLineX(source.Left, mOuterRight),
						limits, SupportedSnaplines.Left, source.Top, source.Bottom, mTop, mBottom, "OuterRightDistance", ref mOuterRightDistance, ref result);
					updateComputedSnapPointAndDistanceToMargin(getSnapOffsetToLineX(source.Right, mOuterLeft),
						limits, SupportedSnaplines.Right, source.Top, source.Bottom, mTop, mBottom, "OuterLeftDistance", ref mOuterLeftDistance, ref result);
					updateComputedSnapPointAndDistanceToMargin(getSnapOffsetToLineY(source.Top, mOuterBottom),
						limits, SupportedSnaplines.Top, source.Left, source.Right, mLeft, mRight, "OuterBottomDistance", ref mOuterBottomDistance, ref result);
					updateComputedSnapPointAndDistanceToMargin(getSnapOffsetToLineY(source.Bottom, mOuterTop),
						limits, SupportedSnaplines.Bottom, source.Left, source.Right, mLeft, mRight, "OuterTopDistance", ref mOuterTopDistance, ref result);
				}

				// Inner lines pair the same edges: the source's left is aligned to the target's
				// inner left, and so on.
				if (mShowInnerMargin)
				{
					updateComputedSnapPointAndDistanceToMargin(getSnapOffsetToLineX(source.Left, mInnerLeft),
						limits, SupportedSnaplines.Left, source.Top, source.Bottom, mTop, mBottom, "InnerLeftDistance", ref mInnerLeftDistance, ref result);
					updateComputedSnapPointAndDistanceToMargin(getSnapOffsetToLineX(source.Right, mInnerRight),
						limits, SupportedSnaplines.Right, source.Top, source.Bottom, mTop, mBottom, "InnerRightDistance", ref mInnerRightDistance, ref result);
					updateComputedSnapPointAndDistanceToMargin(getSnapOffsetToLineY(source.Top, mInnerTop),
						limits, SupportedSnaplines.Top, source.Left, source.Right, mLeft, mRight, "InnerTopDistance", ref mInnerTopDistance, ref result);
					updateComputedSnapPointAndDistanceToMargin(getSnapOffsetToLineY(source.Bottom, mInnerBottom),
						limits, SupportedSnaplines.Bottom, source.Left, source.Right, mLeft, mRight, "InnerBottomDistance", ref mInnerBottomDistance, ref result);
				}

				return result;
			}
			/// <summary>
			/// Handles a margin line. The candidate is offered for snapping only when the
			/// perpendicular spans xs1–xs2 and xt1–xt2 overlap. Otherwise only a distance is
			/// recorded, combining the gap between the spans with the offset.
			/// </summary>
			private void updateComputedSnapPointAndDistanceToMargin(SnapToPoint newPoint,
				SupportedSnaplines limits, SupportedSnaplines neededLimits, double xs1, double xs2, double xt1, double xt2,
				string propertyName, ref double distance, ref Point result)
			{
				if (hasLimits(limits, neededLimits))
				{
					double d;
					// When the spans overlap, the distance is just the absolute offset.
					if (hasOverlap(xs1, xs2, xt1, xt2))
					{
						if (hasLimits(limits, neededLimits))
							getBestSnapPoint(newPoint, ref result);
						d = Math.Abs(newPoint.Value);
					}
					else
					{
						// For example, a source span of 0–10, a target span of 20–50 and an offset
						// of 3 give a gap of 10 and a distance of about 10.44.
						var difference = newPoint.Value;
						double distToTarget;
						if (xs2 < xt1)
							distToTarget = (xt1 - xs2);
						else if (xs1 > xt2)
							distToTarget = (xs1 - xt2);
						else
							distToTarget = 0;

						// Straight-line distance combining the gap on the perpendicular axis with
						// the offset along the snapping axis.
						d = Math.Sqrt(distToTarget * distToTarget + difference * difference);
					}
					distance = d;
					OnPropertyChanged(propertyName);
				}
				else
				{
					// A disallowed line is reported as infinitely far away, but its change
					// notification is still raised so listeners reset.
					distance = double.MaxValue;
					OnPropertyChanged(propertyName);
				}
			}

			/// <summary>
			/// Handles a plain edge or center line. When the limits allow it, the candidate always
			/// competes for the result and its distance is the absolute offset; otherwise the
			/// distance becomes double.MaxValue.
			/// </summary>
			private void updateComputedSnapPointAndDistance(SnapToPoint newPoint,
				SupportedSnaplines limits, SupportedSnaplines neededLimits, string propertyName, ref double distance, ref Point result)
			{
				if (hasLimits(limits, neededLimits))
				{
					getBestSnapPoint(newPoint, ref result);
					distance = Math.Abs(newPoint.Value);
					OnPropertyChanged(propertyName);
				}
				else
				{
					distance = double.MaxValue;
					OnPropertyChanged(propertyName);
				}
			}
		}
		#endregion
	}
}
