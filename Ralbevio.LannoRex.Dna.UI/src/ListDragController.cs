/*
 * Turns one ListBox into a drag source and a drop target by listening to its preview mouse, key
 * and drag events through weak event managers, which ReceiveWeakEvent routes to one handler each.
 * A left press on an item container is remembered; once the pointer moves past the system drag
 * distance, the QueryBeginDrag handlers fill a DataObject, DragDrop.DoDragDrop runs the drag, and
 * DroppedFrom reports the result. While data is dragged over the list, findInsertionIndex turns
 * the pointer into over and between indexes, QueryCanDrop picks the effects and indicator, and
 * InsertionAdorner draws the marker while autoScroll moves the view near the edges. On drop, the
 * indexes kept from the last drag-over are handed to the Drop event, and every marker is removed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Views;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal partial class ListDragController : IWeakEventListener, IDisposable
	{
		/// <summary>
		/// Height, in device independent units, of the band at the top and bottom of the list where
		/// a drag over an item scrolls the view one line per drag-over event.
		/// </summary>
		internal const Int32 AutoScrollAreaHeight = 10;

		/// <summary>
		/// Which half of the target container the pointer is over: Before for the upper half, After
		/// for the lower half.
		/// </summary>
		private enum InsertionDirection
		{
			Before,
			After
		}

		/// <summary>
		/// Null only after Dispose. Every property setter checks it and throws
		/// ObjectDisposedException, so it also serves as the disposed flag.
		/// </summary>
		private ListBox mList;

		private Boolean mEnableDrag;
		private Boolean mEnableDrop;

		/// <summary>
		/// Indicator passed into each QueryCanDrop call as the starting value; handlers may replace
		/// it for that one query.
		/// </summary>
		private DropIndicatorType mDefaultIndicatorType;

		// Drag
		private Visual mMouseDownContainer;
		/// <summary>
		/// Pointer position relative to the list at the left press; mouse moves measure the drag
		/// distance from here.
		/// </summary>
		private Point mMouseDownStartPoint;

		// Drop
		private UIElement mTargetContainer;
		/// <summary>
		/// Set by findInsertionIndex on every drag enter and drag over, and reset to Before when
		/// the drop is refused.
		/// </summary>
		private InsertionDirection mInsertionDirection;
		/// <summary>
		/// Index of the item the pointer is on (between - 1 for After, otherwise equal to between);
		/// -1 when the drop is refused.
		/// </summary>
		private Int32 mOverInsertionIndex;
		/// <summary>
		/// Index a dropped item would be inserted at, from 0 up to Items.Count; -1 when the drop is
		/// refused.
		/// </summary>
		private Int32 mBetweenInsertionIndex;

		private AdornerLayer mInsertionAdornerLayer;
		private InsertionAdorner mInsertionAdorner;

		private AdornerLayer mParentAdornerLayer;
		private InsertionAdorner mParentAdorner;

		/// <summary>
		/// Container of the item at mParentContainerIndex, which gets an onto-item marker; null
		/// whenever that index is -1.
		/// </summary>
		private UIElement mParentContainer;
		private Int32 mParentContainerIndex;

		private EventHandler<BeginDragEventArgs> mQueryBeginDragHandler;
		private EventHandler<CanDropEventArgs> mQueryCanDropHandler;
		private EventHandler<DropEventArgs> mDropHandler;
		private EventHandler<DroppedFromEventArgs> mDroppedFromHandler;
		private EventHandler<DragOverEventArgs> mDragOverHandler;
		private EventHandler<DragScrollEventArgs> mScrollingHandler;

		/// <summary>
		/// The list is stored before EnableDrag and EnableDrop are set, because their setters throw
		/// on a null list and hook events on it.
		/// </summary>
		public ListDragController (ListBox list, Boolean enableDrag, Boolean enableDrop)
		{
			if (list == null)
			{
				throw new ArgumentNullException("list");
			}

			mList = list;
			this.EnableDrag = enableDrag;
			this.EnableDrop = enableDrop;

			mParentContainerIndex = -1;
		}

		/// <summary>
		/// Both flags are cleared while mList is still set, so the listeners are removed and
		/// AllowDrop is reset; after mList becomes null every setter throws.
		/// </summary>
		public void Dispose ()
		{
			this.EnableDrag = false;
			this.EnableDrop = false;
			mList = null;

			GC.SuppressFinalize(this);
		}

		public Boolean EnableDrag
		{
			get
			{
				return mEnableDrag;
			}
			set
			{
				if (mList == null)
				{
					throw new ObjectDisposedException(this.GetType().Name);
				}

				// Only a real change hooks or unhooks, so setting the same value twice never
				// registers a listener twice.
				if (value != mEnableDrag)
				{
					mEnableDrag = value;

					if (value == true)
					{
						this.hookDragEvents();
					}
					else
					{
						// Drops any pending press so a drag cannot start from a press made before
						// dragging was turned off.
						mMouseDownContainer = null;
						this.unhookDragEvents();
					}
				}
			}
		}

		public Boolean EnableDrop
		{
			get
			{
				return mEnableDrop;
			}
			set
			{
				if (mList == null)
				{
					throw new ObjectDisposedException(this.GetType().Name);
				}

				if (value != mEnableDrop)
				{
					mEnableDrop = value;

					if (value == true)
					{
						// Listeners are added before AllowDrop is turned on, so the first
						// DragEnter already reaches the controller.
						this.hookDropEvents();
						mList.AllowDrop = true;
					}
					else
					{
						mList.AllowDrop = false;
						// Drop markers left over from a drag in progress are removed before the
						// drag events stop arriving.
						this.removeInsertionAdorner();
						this.removeParentAdorner();
						this.unhookDropEvents();
					}
				}
			}
		}

		public DropIndicatorType DefaultIndicatorType
		{
			get
			{
				return mDefaultIndicatorType;
			}
			set
			{
				if (mList == null)
				{
					throw new ObjectDisposedException(this.GetType().Name);
				}

				if (value != mDefaultIndicatorType)
				{
					mDefaultIndicatorType = value;
				}
			}
		}

		#region Hookups

		private void hookDragEvents ()
		{
			PreviewMouseDownEventManager.AddListener(mList, this);
			PreviewMouseUpEventManager.AddListener(mList, this);
			PreviewMouseMoveEventManager.AddListener(mList, this);
			PreviewKeyDownEventManager.AddListener(mList, this);
		}

		private void unhookDragEvents ()
		{
			PreviewMouseDownEventManager.RemoveListener(mList, this);
			PreviewMouseUpEventManager.RemoveListener(mList, this);
			PreviewMouseMoveEventManager.RemoveListener(mList, this);
			PreviewKeyDownEventManager.RemoveListener(mList, this);
		}

		private void hookDropEvents ()
		{
			DragEnterEventManager.AddListener(mList, this);
			DragLeaveEventManager.AddListener(mList, this);
			DragOverEventManager.AddListener(mList, this);
			DropEventManager.AddListener(mList, this);
		}

		private void unhookDropEvents ()
		{
			DragEnterEventManager.RemoveListener(mList, this);
			DragLeaveEventManager.RemoveListener(mList, this);
			DragOverEventManager.RemoveListener(mList, this);
			DropEventManager.RemoveListener(mList, this);
		}

		#endregion

		#region Event Handlers

		// Begin

		private void handlePreviewMouseDown (MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				// Workaround to prevent user from being unable to click textbox and enter a value directly.
				// seems to be an issue with framework.
				if (e.OriginalSource as TextBox != null)
				{
					return;
				}
				
				// The container is looked up from the element under the pointer, not from the
				// event source; presses outside any item container leave any earlier pending press
				// in place.
				Visual container = findContainer(mList, Mouse.DirectlyOver as DependencyObject);

				if (container != null)
				{
					mMouseDownContainer = container;
					// Stored relative to the list so that it compares directly with the positions
					// read in handlePreviewMouseMove.
					mMouseDownStartPoint = e.GetPosition(mList);
				}
			}
		}

		private void handlePreviewMouseUp (MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				mMouseDownContainer = null;
			}
		}

		private void handlePreviewMouseMove (MouseEventArgs e)
		{
			// Covers a release the list never saw, for example one made outside it: no pressed
			// button means no pending drag.
			if (e.LeftButton != MouseButtonState.Pressed)
			{
				mMouseDownContainer = null;
			}

			if (mMouseDownContainer != null)
			{
				Point mousePos = e.GetPosition(mList);

				// Either axis past its system threshold starts the drag. For example, with a
				// 4-unit threshold, a move from (10,10) to (10,15) starts it and (13,12) does not.
				if (Math.Abs(mousePos.X - mMouseDownStartPoint.X) > SystemParameters.MinimumHorizontalDragDistance
					|| Math.Abs(mousePos.Y - mMouseDownStartPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
				{
					// Cleared before the drag starts so the same press cannot start a second drag
					// when later move events arrive.
					mMouseDownContainer = null;

					DataObject data = new DataObject();
					
					DragDropEffects allowedEffects = setDragData(data);
					
					// If no QueryBeginDrag handler allows any effect, no drag is started and
					// DroppedFrom is not raised.
					if (allowedEffects != DragDropEffects.None)
					{
						// DoDragDrop returns only when the drag ends, with the effect the target
						// reported, which is None when the drop was refused or cancelled.
						DragDropEffects completedEffects = DragDrop.DoDragDrop(mList, data, allowedEffects);

						OnDroppedFrom(new DroppedFromEventArgs(completedEffects));
					}
				}
			}
		}

		private void handlePreviewKeyDown (KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				// Escape before the pointer has moved far enough abandons the pending drag.
				if (mMouseDownContainer != null)
				{
					mMouseDownContainer = null;
				}
			}
		}

		// End

		private void handleDragEnter (DragEventArgs e)
		{
			// Computes the indexes, direction and target container for the element under the
			// pointer and stores them in the fields that handleDrop reads later.
			findInsertionIndex(mList, e.OriginalSource as DependencyObject,
				out mOverInsertionIndex, out mBetweenInsertionIndex, out mInsertionDirection, out mTargetContainer);

			DropIndicatorType indicatorType = mDefaultIndicatorType;

			// The parent index is reset to -1 before the query so no parent marker is carried over
			// from an earlier drag; the value reapplied afterward also re-reads mParentContainer
			// from the item generator.
			this.updateParentContainerIndex(-1);
			Int32 parentContainerIndex = mParentContainerIndex;

			DragDropEffects supportedEffects = getSupportedEffects(e.Data, e.AllowedEffects,
				mOverInsertionIndex, mBetweenInsertionIndex, ref indicatorType);

			this.updateParentContainerIndex(parentContainerIndex);

			bool canDrop = ListDragController.canDrop(supportedEffects);

			// A refused drop clears every target field, so getDropEffects sees negative indexes
			// and returns None, and handleDrop later gets -1 indexes.
			if (!canDrop)
			{
				mTargetContainer = null;
				mParentContainer = null;
				mOverInsertionIndex = -1;
				mBetweenInsertionIndex = -1;
				mInsertionDirection = InsertionDirection.Before;
			}
			
			if (canDrop)
			{
				if (mTargetContainer != null)
				{
					createInsertionAdorner(indicatorType);
				}

				if (mParentContainer != null)
				{
					createParentAdorner();
				}
			}

			// Tells the drag source which effect applies here, for example Move, or Copy while
			// Ctrl is held.
			e.Effects = getDropEffects(e.AllowedEffects, supportedEffects);
			e.Handled = true;
		}

		private void handleDragLeave (DragEventArgs e)
		{
			// Leaving the list removes both markers; they are created again on the next DragEnter
			// or DragOver.
			removeInsertionAdorner();
			removeParentAdorner();
			e.Handled = true;
		}

		private void handleDragOver (DragEventArgs e)
		{
			findInsertionIndex(mList, e.OriginalSource as DependencyObject,
				out mOverInsertionIndex, out mBetweenInsertionIndex, out mInsertionDirection, out mTargetContainer);

			DropIndicatorType indicatorType = mDefaultIndicatorType;

			// The parent index is read before QueryCanDrop and reapplied afterward, which
			// refreshes mParentContainer for the current generated containers.
			Int32 parentContainerIndex = mParentContainerIndex;

			DragDropEffects supportedEffects = getSupportedEffects(e.Data, e.AllowedEffects,
				mOverInsertionIndex, mBetweenInsertionIndex, ref indicatorType);

			// Kept so the code below can tell whether the parent container changed and its marker
			// must be rebuilt.
			UIElement prevParentContainer = mParentContainer;

			this.updateParentContainerIndex(parentContainerIndex);

			bool canDrop = ListDragController.canDrop(supportedEffects);

			if (!canDrop)
			{
				removeInsertionAdorner();
				removeParentAdorner();
				mTargetContainer = null;
				mParentContainer = null;
				mOverInsertionIndex = -1;
				mBetweenInsertionIndex = -1;
				mInsertionDirection = InsertionDirection.Before;
			}

			if (canDrop)
			{
				if (mTargetContainer != null)
				{
					if (mInsertionAdorner == null)
					{
						createInsertionAdorner(indicatorType);
					}
					else
					{
						updateInsertionAdorner(indicatorType);
					}

					// Runs only while there is a target container, because scrollUp and scrollDown
					// search for the ScrollViewer from mTargetContainer.
					autoScroll();
				}

				// A changed parent container gets a new marker. An unchanged one gets a marker
				// only if it has none, and a missing parent container loses any leftover marker.
				if (mParentContainer != prevParentContainer)
				{
					this.removeParentAdorner();

					if (mParentContainer != null)
					{
						createParentAdorner();
					}
				}
				else if (mParentContainer != null)
				{
					if (mParentAdorner == null)
					{
						createParentAdorner();
					}
				}
				else
				{
					if (mParentAdorner != null)
					{
						removeParentAdorner();
					}
				}

				// Raise DragOver event
				OnDragOver(new DragOverEventArgs(e.Data, e.Source, e.OriginalSource,
					e.AllowedEffects, e.Effects, null,
					mOverInsertionIndex, mBetweenInsertionIndex,
					mTargetContainer != null ? mList.ItemContainerGenerator.ItemFromContainer(mTargetContainer) : null));
			}

			e.Effects = getDropEffects(e.AllowedEffects, supportedEffects);
			e.Handled = true;
		}

		private void handleDrop (DragEventArgs e)
		{
			try
			{
				// The drop reuses the indexes stored by the last DragEnter or DragOver instead of
				// computing them again from the drop point.
				DropIndicatorType indicatorType = mDefaultIndicatorType;

				DragDropEffects supportedEffects = getSupportedEffects(
					e.Data, e.AllowedEffects,
					mOverInsertionIndex, mBetweenInsertionIndex, ref indicatorType);

				bool canDrop = ListDragController.canDrop(supportedEffects);

				if (canDrop)
				{
					// The Drop handlers receive the effect chosen by getDropEffects and may change
					// it; their value is what is returned to the drag source.
					e.Effects = this.dropData(
						e.Data,
						mOverInsertionIndex, mBetweenInsertionIndex,
						this.getDropEffects(e.AllowedEffects, supportedEffects),
						indicatorType);
				}
				else
				{
					e.Effects = DragDropEffects.None;
				}
			}
			finally
			{
				// Runs even if a Drop handler throws, so no marker stays on screen after the drop.
				removeInsertionAdorner();
				removeParentAdorner();

				e.Handled = true;
			}
		}

		#endregion

		#region Raise Events

		/// <summary>
		/// Asks the QueryBeginDrag handlers to put the dragged data into the given object; the
		/// effects they allow decide whether a drag starts at all.
		/// </summary>
		private DragDropEffects setDragData (IDataObject data)
		{
			BeginDragEventArgs e = new BeginDragEventArgs(data);

			OnQueryBeginDrag(e);

			return e.AllowedEffects;
		}

		/// <summary>
		/// Asks the QueryCanDrop handlers which effects the target supports at these indexes.
		/// Through the ref parameter, handlers may also replace the indicator drawn for this
		/// position.
		/// </summary>
		private DragDropEffects getSupportedEffects (IDataObject dataObject, DragDropEffects allowedEffects,
			Int32 overInsertionIndex, Int32 betweenInsertionIndex, ref DropIndicatorType indicatorType)
		{
			CanDropEventArgs e = new CanDropEventArgs(dataObject, allowedEffects, null,
				overInsertionIndex, betweenInsertionIndex, indicatorType);

			OnQueryCanDrop(e);

			indicatorType = e.IndicatorType;

			return e.SupportedEffects;
		}

		/// <summary>
		/// Raises Drop with the final indexes, effect and indicator, and returns the effect the
		/// handlers leave in the event arguments.
		/// </summary>
		private DragDropEffects dropData (IDataObject dataObject,
			Int32 overInsertionIndex, Int32 betweenInsertionIndex,
			DragDropEffects effects, DropIndicatorType indicatorType)
		{
			var e = new DropEventArgs(dataObject, null,
				overInsertionIndex, betweenInsertionIndex, effects, indicatorType);

			OnDrop(e);

			return e.Effects;
		}

		#endregion

		/// <summary>
		/// Determines whether any item's are being dragged over.
		/// Returns false if nothing is being dragged.
		/// </summary>
		private static bool canDrop (DragDropEffects supportedEffects)
		{
			// Only Copy, Move or Link count: a value of None or Scroll alone returns false.
			return (supportedEffects & (DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link)) != 0;
		}

		#region InsertionAdorner/ParentAdorner Methods

		private void updateParentContainerIndex (Int32 value)
		{
			// Accepts -1 to Items.Count - 1 and turns anything else into -1; with 5 items, a value
			// of 7 becomes -1.
			if (value != mParentContainerIndex)
			{
				// Validate.
				if (value >= -1 && value < mList.Items.Count)
				{
					mParentContainerIndex = value;
				}
				else
				{
					mParentContainerIndex = -1;
				}
			}

			// Update mParentContainer if we have a valid index.
			if (mParentContainerIndex >= 0)
			{
				// Read again on every call, so it follows whichever container the generator
				// currently holds for the index; null if none is generated.
				mParentContainer = mList.ItemContainerGenerator.ContainerFromIndex(mParentContainerIndex) as UIElement;
			}
			else
			{
				mParentContainer = null;
			}
		}

		private void createInsertionAdorner (DropIndicatorType indicatorType)
		{
			if (mTargetContainer != null)
			{
				// GetAdornerLayer returns null when no adorner layer exists above the container;
				// then no marker is created and the fields stay as they were.
				AdornerLayer insertionAdornerLayer = AdornerLayer.GetAdornerLayer(mTargetContainer);

				if (insertionAdornerLayer != null)
				{
					mInsertionAdornerLayer = insertionAdornerLayer;

					mInsertionAdorner = new InsertionAdorner(mTargetContainer, mInsertionDirection);
					mInsertionAdorner.IndicatorType = indicatorType;

					mInsertionAdornerLayer.Add(mInsertionAdorner);
				}
			}
		}

		private void createParentAdorner ()
		{
			if (mParentContainer != null)
			{
				AdornerLayer parentAdornerLayer = AdornerLayer.GetAdornerLayer(mParentContainer);

				if (parentAdornerLayer != null)
				{
					mParentAdornerLayer = parentAdornerLayer;

					// The parent marker always uses the onto-item style, which draws the same
					// whatever the direction.
					mParentAdorner = new InsertionAdorner(mParentContainer, InsertionDirection.Before);
					mParentAdorner.IndicatorType = DropIndicatorType.OntoItem;

					mParentAdornerLayer.Add(mParentAdorner);
				}
			}
		}

		private void removeInsertionAdorner ()
		{
			// Both references are cleared so the next drag-over creates a fresh marker instead of
			// updating a removed one.
			if (mInsertionAdorner != null && mInsertionAdornerLayer != null)
			{
				mInsertionAdornerLayer.Remove(mInsertionAdorner);
				
				mInsertionAdorner = null;
				mInsertionAdornerLayer = null;
			}
		}

		private void removeParentAdorner ()
		{
			if (mParentAdorner != null && mParentAdornerLayer != null)
			{
				mParentAdornerLayer.Remove(mParentAdorner);

				mParentAdorner = null;
				mParentAdornerLayer = null;
			}
		}

		private void updateInsertionAdorner (DropIndicatorType indicatorType)
		{
			if (mInsertionAdorner != null)
			{
				// Both properties are registered with AffectsRender, so setting them redraws the
				// existing marker without recreating it.
				mInsertionAdorner.InsertionDirection = mInsertionDirection;
				mInsertionAdorner.IndicatorType = indicatorType;
			}
		}

		#endregion

		private DragDropEffects getDropEffects (DragDropEffects allowedEffects, DragDropEffects supportedEffects)
		{
			// Both indexes are -1 only after a refused drop. For an empty list they are both 0, so
			// a drop into an empty list can still get an effect.
			if (mBetweenInsertionIndex >= 0
				&& mOverInsertionIndex >= 0)
			{
				var effects = allowedEffects & supportedEffects;

				// For example, allowed Copy|Move|Link and supported Copy|Move give Copy|Move: Copy
				// while either Ctrl key is down, otherwise Move. Any other combination is returned
				// unchanged.
				if (effects == (DragDropEffects.Copy | DragDropEffects.Move))
				{
					// Check if Move or Copy
					if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
					{
						return DragDropEffects.Copy;
					}
					else
					{
						return DragDropEffects.Move;
					}
				}
				else
				{
					return effects;
				}
			}
			else
			{
				return DragDropEffects.None;
			}
		}

		/// <summary>
		/// Gets the appropriate container on the list for a dependency object that is being dragged over.
		/// </summary>
		/// <param name="draggedOverElement">Element being dragged over.</param>
		/// <param name="overIndex">Index of last item the mouse was directly over, otherwise -1.</param>
		/// <param name="betweenIndex">
		///		Index an dragged item could be inserted before (look at 'direction' parameter).
		///		If no items in the list then this index should be 0 since insertion should occur at 0.
		///		If the dragged element is not over a container then this method should return the last
		///		available index. (After last item.)
		/// </param>
		/// <param name="targetContainer">
		///		The container for the item that is being dragged over. If the dragged element is not over a container
		///		then this container should be the last container in the list.
		/// </param>
		private static void findInsertionIndex (ListBox list, DependencyObject draggedOverElement,
			out Int32 overIndex, out Int32 betweenIndex, out InsertionDirection direction,
			out UIElement targetContainer)
		{
			Int32 itemCount = list.Items.Count;

			// For example, with 5 items: the pointer 14 units down a 20-unit tall container at
			// index 3 gives After, between 4 and over 3; at 5 units it gives Before, between 3 and
			// over 3.
			if (itemCount > 0)
			{
				targetContainer = findContainer(list, draggedOverElement);

				if (targetContainer != null)
				{
					// Get direction (where on the container the drag was done)
					if (getMousePosition(targetContainer).Y < targetContainer.RenderSize.Height / 2)
					{
						direction = InsertionDirection.Before;
					}
					else
					{
						direction = InsertionDirection.After;
					}

					// Get between index.
					betweenIndex = list.ItemContainerGenerator.IndexFromContainer(targetContainer);

					if (direction == InsertionDirection.After)
					{
						betweenIndex++;
					}
				}
				else
				{
					// Not over an item, assume append.					
					targetContainer = list.ItemContainerGenerator.ContainerFromIndex(itemCount - 1) as UIElement;
					// Off every item, the result is an append after the last item: between 5 and
					// over 4 for 5 items. The last container may be null if it has not been
					// generated.
					betweenIndex = itemCount;
					direction = InsertionDirection.After;
				}
			}
			else
			{
				// No items
				targetContainer = null;
				// An empty list inserts at 0 with no target container, so over is also 0.
				betweenIndex = 0;
				direction = InsertionDirection.Before;
			}

			// Set over index
			if (direction == InsertionDirection.After)
			{
				// The over index is the item the pointer is on: for After it is the item before
				// the gap, for Before the item after it.
				overIndex = betweenIndex - 1;
			}
			else
			{
				overIndex = betweenIndex;
			}
		}

		/// <summary>
		/// Gets the appropriate container on the list for a dependency object that is being dragged over.
		/// </summary>
		/// <param name="list"></param>
		/// <param name="draggedOverElement"></param>
		/// <returns>
		///	 Returns null if the draggedOverElement is not a child of the list.
		///	 Returns null if the list contains no items.
		///	 Returns null if draggedOverElement is not a child of any list items.
		/// </returns>
		private static UIElement findContainer (ListBox list, DependencyObject draggedOverElement)
		{
			// Parameters
			if (list == null || draggedOverElement == null)
			{
				return null;
			}

			// No drag checking
			if (list.Items.Count <= 0)
			{
				return null;
			}

			// Drop outside list if not directly over
			DependencyObject container = list.ItemContainerGenerator.ContainerFromIndex(0);

			// The first item's container type stands in for every container type; if that
			// container is not generated, no container is found.
			if (container != null)
			{
				// The element under the pointer is walked up to the nearest element of the same
				// type, and it counts only if the generator maps it to an item of this list.
				Type type = container.GetType();

				// Find the list container.
				FrameworkElement targetContainer = TreeUtility.FindAncestor(draggedOverElement, type) as FrameworkElement;

				if (targetContainer != null)
				{
					Object item = list.ItemContainerGenerator.ItemFromContainer(targetContainer);

					// Check if this target container is really in the list.
					if (item != null)
					{
						// The target container was found and it is part of our list.
						return targetContainer;
					}
				}
			}

			return null;
		}

		private static bool findVisibleItemIndexes (DataGridControl grid, DependencyObject gridVisual,
			out Int32 firstVisibleItemIndex, out Int32 lastVisibleItemIndex)
		{
			TableViewScrollViewer tableScroller =
				TreeUtility.FindAncestor<TableViewScrollViewer>(gridVisual);

			if (tableScroller != null)
			{
				Double totalHeight = tableScroller.ViewportHeight;
				Double yOffset = tableScroller.VerticalOffset;

				firstVisibleItemIndex = (Int32) Math.Floor(yOffset);
				lastVisibleItemIndex = (Int32) Math.Floor(yOffset + totalHeight - 1);

				firstVisibleItemIndex = Math.Max(0, Math.Min(grid.Items.Count, firstVisibleItemIndex));
				lastVisibleItemIndex = Math.Max(0, Math.Min(grid.Items.Count, lastVisibleItemIndex));

				return true;
			}
			else
			{
				firstVisibleItemIndex = lastVisibleItemIndex = -1;
				return false;
			}
		}

		#region Geometry/Native

		/// <summary>
		/// Reads the cursor from the operating system, because the callers have no event arguments,
		/// and converts the screen point into the coordinates of the given visual.
		/// </summary>
		private static Point getMousePosition (Visual relativeTo)
		{
			if (relativeTo == null)
			{
				throw new ArgumentNullException("relativeTo");
			}

			NativeMethods.POINT mousePos;
			NativeMethods.GetCursorPos(out mousePos);

			return relativeTo.PointFromScreen(new Point(mousePos.X, mousePos.Y));
		}

		#endregion

		#region Private Members

		#region Auto-Scroll

		private void autoScroll ()
		{
			// With no items there is no target container to find a ScrollViewer from.
			if (mList.Items.Count == 0)
			{
				return;
			}

			// Set mousePos relative to the control without the offset.
			Point controlRelativeMousePos = getMousePosition(mList);

			// The position is relative to the list itself, so the edge bands stay fixed while the
			// content scrolls.
			DragScrollEventArgs e = new DragScrollEventArgs(controlRelativeMousePos);

			OnScrolling(e);

			// Cancel auto-scroll, in case the auto-scroll normalization code does not work with the specific control.
			if (e.Cancel == true)
			{
				// A Scrolling handler can set Cancel to stop the edge scrolling for this drag-over
				// event.
				return;
			}

			// Scroll.
			if (controlRelativeMousePos.Y < AutoScrollAreaHeight)
			{
				// For example, with an ActualHeight of 300, Y below 10 scrolls up and Y above 290
				// scrolls down; nothing happens in between.
				scrollUp();
			}
			else if (controlRelativeMousePos.Y > (mList.ActualHeight - AutoScrollAreaHeight))
			{
				scrollDown();
			}
		}

		private void scrollDown ()
		{
			// Uses the ScrollViewer above the current target container; with none, no scrolling
			// happens.
			ScrollViewer scroller = TreeUtility.FindAncestor<ScrollViewer>(mTargetContainer);

			if (scroller != null)
			{
				scroller.LineDown();
			}
		}

		private void scrollUp ()
		{
			ScrollViewer scroller = TreeUtility.FindAncestor<ScrollViewer>(mTargetContainer);

			if (scroller != null)
			{
				scroller.LineUp();
			}
		}

		#endregion

		#endregion

		public Boolean ReceiveWeakEvent (Type managerType, object sender, EventArgs e)
		{
			// Each manager type maps to one handler, and only events whose sender is this
			// controller's list are handled.
			if (managerType == typeof(PreviewMouseDownEventManager))
			{
				MouseButtonEventArgs buttonE = e as MouseButtonEventArgs;

				if (buttonE != null && sender == mList)
				{
					this.handlePreviewMouseDown(buttonE);
				}

				// True is returned for every manager this controller registers with, even when the
				// sender does not match.
				return true;
			}
			else if (managerType == typeof(PreviewMouseUpEventManager))
			{
				MouseButtonEventArgs buttonE = e as MouseButtonEventArgs;

				if (buttonE != null && sender == mList)
				{
					this.handlePreviewMouseUp(buttonE);
				}

				return true;
			}
			else if (managerType == typeof(PreviewMouseMoveEventManager))
			{
				MouseEventArgs buttonE = e as MouseEventArgs;

				if (buttonE != null && sender == mList)
				{
					this.handlePreviewMouseMove(buttonE);
				}

				return true;
			}
			else if (managerType == typeof(PreviewKeyDownEventManager))
			{
				KeyEventArgs buttonE = e as KeyEventArgs;

				if (buttonE != null && sender == mList)
				{
					this.handlePreviewKeyDown(buttonE);
				}

				return true;
			}
			else if (managerType == typeof(DragEnterEventManager))
			{
				DragEventArgs buttonE = e as DragEventArgs;

				if (buttonE != null && sender == mList)
				{
					this.handleDragEnter(buttonE);
				}

				return true;
			}
			else if (managerType == typeof(DragLeaveEventManager))
			{
				DragEventArgs buttonE = e as DragEventArgs;

				if (buttonE != null && sender == mList)
				{
					this.handleDragLeave(buttonE);
				}

				return true;
			}
			else if (managerType == typeof(DragOverEventManager))
			{
				DragEventArgs buttonE = e as DragEventArgs;

				if (buttonE != null && sender == mList)
				{
					this.handleDragOver(buttonE);
				}

				return true;
			}
			else if (managerType == typeof(DropEventManager))
			{
				DragEventArgs buttonE = e as DragEventArgs;

				if (buttonE != null && sender == mList)
				{
					this.handleDrop(buttonE);
				}

				return true;
			}

			// False marks a manager type this listener does not expect.
			return false;
		}

		/// <summary>
		/// A marker drawn over one item container: a line with triangles at both ends at the chosen
		/// edge for BetweenItems, or two item-high triangles at mid-height for OntoItem.
		/// </summary>
		private class InsertionAdorner : Adorner
		{
			private const Double TriangleHeight = 10;

			private static Pen mPen;
			private static PathGeometry mTriangle;

			public static readonly DependencyProperty InsertionDirectionProperty;
			public static readonly DependencyProperty IndicatorTypeProperty;

			[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
			static InsertionAdorner ()
			{
				InsertionDirectionProperty = DependencyProperty.Register(
					"InsertionDirection",
					typeof(InsertionDirection),
					typeof(InsertionAdorner),
					new FrameworkPropertyMetadata(InsertionDirection.Before, FrameworkPropertyMetadataOptions.AffectsRender));

				IndicatorTypeProperty = DependencyProperty.Register(
					"IndicatorType",
					typeof(DropIndicatorType),
					typeof(InsertionAdorner),
					new FrameworkPropertyMetadata(DropIndicatorType.None, FrameworkPropertyMetadataOptions.AffectsRender));

				// Black at alpha 180, so the marker is partly see-through over the item.
				mPen = new Pen
				{
					Brush = new SolidColorBrush(Color.FromArgb(180, 0, 0, 0)),
					Thickness = 2d
				};

				// Frozen brushes, pens and geometries cannot be changed, so one instance can be
				// shared by every marker.
				mPen.Freeze();

				// With TriangleHeight 10 the figure starts at (5,0) and runs to (0,-5) and then
				// (0,5): a triangle with its 10-unit base on the y-axis and its tip pointing
				// right.
				LineSegment pointLine1 = new LineSegment(new Point(0, -(TriangleHeight / 2d)), false);
				pointLine1.Freeze();

				LineSegment pointLine2 = new LineSegment(new Point(0, (TriangleHeight / 2d)), false);
				pointLine2.Freeze();

				PathFigure pathFigure = new PathFigure { StartPoint = new Point(TriangleHeight / 2d, 0) };
				pathFigure.Segments.Add(pointLine1);
				pathFigure.Segments.Add(pointLine2);
				pathFigure.Freeze();

				mTriangle = new PathGeometry();
				mTriangle.Figures.Add(pathFigure);
				mTriangle.Freeze();
			}

			public InsertionAdorner (UIElement adornedContainer, InsertionDirection insertionDirection)
				: base(adornedContainer)
			{
				this.InsertionDirection = insertionDirection;
				// The marker must not take hit tests, or it would become the element under the
				// pointer during a drag and hide the item container from findContainer.
				this.IsHitTestVisible = false;
			}

			public InsertionDirection InsertionDirection
			{
				get
				{
					return (InsertionDirection) this.GetValue(InsertionDirectionProperty);
				}
				set
				{
					this.SetValue(InsertionDirectionProperty, value);
				}
			}

			public DropIndicatorType IndicatorType
			{
				get
				{
					return (DropIndicatorType) this.GetValue(IndicatorTypeProperty);
				}
				set
				{
					this.SetValue(IndicatorTypeProperty, value);
				}
			}

			protected override void OnRender (DrawingContext drawingContext)
			{
				if (drawingContext == null)
				{
					return;
				}

				// None draws nothing at all, though the marker stays in the adorner layer.
				if (this.IndicatorType == DropIndicatorType.None)
				{
					return;
				}

				Point startPoint, endPoint;

				this.calculateStartAndEndPoint(out startPoint, out endPoint);

				// Only BetweenItems draws the connecting line; OntoItem draws just the two
				// triangles.
				if (this.IndicatorType == DropIndicatorType.BetweenItems)
				{
					drawingContext.DrawLine(mPen, startPoint, endPoint);
				}

				// The start triangle points right, into the item; the end triangle is rotated 180
				// degrees and points left.
				this.drawTriangle(drawingContext, startPoint, 0);
				this.drawTriangle(drawingContext, endPoint, 180);
			}

			private void drawTriangle (DrawingContext drawingContext, Point origin, Double angle)
			{
				// Push transformations
				drawingContext.PushTransform(new TranslateTransform(origin.X, origin.Y));
				// Transforms are pushed in order: move to the point, rotate, then for OntoItem
				// stretch vertically. The pops below must match that count.
				drawingContext.PushTransform(new RotateTransform(angle));

				if (this.IndicatorType == DropIndicatorType.OntoItem)
				{
					// Stretches the 10-unit triangle to the item's height; a 30-unit tall item
					// gives a scale of 3.
					drawingContext.PushTransform(
						new ScaleTransform(1, this.AdornedElement.RenderSize.Height / TriangleHeight));
				}

				drawingContext.DrawGeometry(mPen.Brush, null, mTriangle);

				// Pop transformations
				if (this.IndicatorType == DropIndicatorType.OntoItem)
				{
					drawingContext.Pop();
				}
				drawingContext.Pop();
				drawingContext.Pop();
			}

			private void calculateStartAndEndPoint (out Point startPoint, out Point endPoint)
			{
				if (this.IndicatorType == DropIndicatorType.OntoItem)
				{
					// Onto-item triangles sit at the vertical middle, at the left and right edges
					// of the item.
					Double midpointY = (this.AdornedElement.RenderSize.Height / 2);

					startPoint = new Point(0, midpointY);
					endPoint = new Point(this.AdornedElement.RenderSize.Width, midpointY);
				}
				else
				{
					startPoint = new Point(0, 0);
					endPoint = new Point(0, 0);

					Double adjustHeight;
					
					if (this.InsertionDirection == InsertionDirection.After)
					{
						// After draws at the bottom edge of the item and Before at the top edge,
						// spanning the full width.
						adjustHeight = this.AdornedElement.RenderSize.Height;
					}
					else
					{
						adjustHeight = 0;
					}

					startPoint = new Point(0, adjustHeight);
					endPoint = new Point(this.AdornedElement.RenderSize.Width, adjustHeight);
				}
			}
		}
	}
}
