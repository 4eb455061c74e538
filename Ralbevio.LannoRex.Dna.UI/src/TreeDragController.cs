/*
 * Turns a TreeViewPlus into a drag source and a drop target. Weak event managers forward the
 * tree's preview mouse and key events and its drag events to ReceiveWeakEvent, which sends each
 * one to a handle* method. On the drag side, a left press over an item arms a pending drag. Once
 * the pointer moves past the system drag distance, QueryBeginDrag fills the data object,
 * DoDragDrop runs, and DroppedFrom reports the outcome. On the drop side, each DragEnter and
 * DragOver works out the insertion parent, indices and direction from the pointer, asks
 * QueryCanDrop for the effects and marker style, redraws the InsertionAdorner markers and scrolls
 * near the edges. Drop reuses the position stored by the last DragOver, and every setter throws
 * once Dispose has run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.UI.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// The weak event managers hold this listener for the tree, so the tree's events keep no direct
	/// handler delegates pointing at the controller.
	/// </summary>
	internal class TreeDragController : IWeakEventListener, IDisposable
	{
		#region Constructor

		/// <summary>
		/// Both flags go through their setters, so passing true hooks the events at once. mTree
		/// must be assigned first because the setters treat a null mTree as disposed and throw.
		/// </summary>
		public TreeDragController( TreeViewPlus tree, bool enableDrag, bool enableDrop )
		{
			if ( tree == null )
				throw new ArgumentNullException( "tree" );

			mTree = tree;
			EnableDrag = enableDrag;
			EnableDrop = enableDrop;
		}

		#endregion
		#region Dispose

		/// <summary>
		/// Turning both flags off through their setters unhooks every listener, clears AllowDrop
		/// and removes any insertion marker. This has to happen before mTree is cleared, because
		/// the setters need it. A second call does nothing because mTree is already null.
		/// </summary>
		public void Dispose()
		{
			if ( mTree != null )
			{
				EnableDrag = false;
				EnableDrop = false;
				mTree = null;
				GC.SuppressFinalize( this );
			}
		}

		#endregion
		#region EnableDrag

		private bool mEnableDrag;

		public bool EnableDrag
		{
			get
			{
				return mEnableDrag;
			}
			set
			{
				if ( mTree == null )
					throw new ObjectDisposedException( GetType().Name );

				// The events are hooked or unhooked only when the value actually changes, so
				// setting true twice never registers the listener twice.
				if ( value != mEnableDrag )
				{
					mEnableDrag = value;
					if ( value )
					{
						hookDragEvents();
					}
					else
					{
						// Clearing the armed press means a later mouse move cannot start a drag
						// from a press made before drag support was turned off.
						mMouseDownContainer = null;
						unhookDragEvents();
					}
				}
			}
		}

		#endregion
		#region EnableDrop

		private bool mEnableDrop;

		public bool EnableDrop
		{
			get
			{
				return mEnableDrop;
			}
			set
			{
				if ( mTree == null )
					throw new ObjectDisposedException( GetType().Name );

				if ( value != mEnableDrop )
				{
					mEnableDrop = value;
					if ( value )
					{
						hookDropEvents();
						mTree.AllowDrop = true;
					}
					else
					{
						// The tree stops accepting drops first. Then any marker left from a drag
						// in progress is removed before the drop listeners are detached.
						mTree.AllowDrop = false;
						removeInsertionAdorner();
						removeParentAdorner();
						unhookDropEvents();
					}
				}
			}
		}

		#endregion
		#region DefaultIndicatorType

		private DropIndicatorType mDefaultIndicatorType;

		/// <summary>
		/// Starting marker style passed into QueryCanDrop on every query. A handler may replace it
		/// for the current position, but that choice is never written back here.
		/// </summary>
		public DropIndicatorType DefaultIndicatorType
		{
			get
			{
				return mDefaultIndicatorType;
			}
			set
			{
				if ( mTree == null )
					throw new ObjectDisposedException( GetType().Name );

				if ( value != mDefaultIndicatorType )
				{
					mDefaultIndicatorType = value;
				}
			}
		}

		#endregion

		#region Register/Unregister
		#region Drag

		/// <summary>
		/// Preview events tunnel from the tree down, so the controller sees presses and moves
		/// before the tree items' own bubbling handlers run.
		/// </summary>
		private void hookDragEvents()
		{
			PreviewMouseDownEventManager.AddListener( mTree, this );
			PreviewMouseUpEventManager.AddListener( mTree, this );
			PreviewMouseMoveEventManager.AddListener( mTree, this );
			PreviewKeyDownEventManager.AddListener( mTree, this );
		}

		private void unhookDragEvents()
		{
			PreviewMouseDownEventManager.RemoveListener( mTree, this );
			PreviewMouseUpEventManager.RemoveListener( mTree, this );
			PreviewMouseMoveEventManager.RemoveListener( mTree, this );
			PreviewKeyDownEventManager.RemoveListener( mTree, this );
		}

		#endregion
		#region Drop

		/// <summary>
		/// These are the drop-target events. Each handler below marks its event handled after
		/// updating the markers.
		/// </summary>
		private void hookDropEvents()
		{
			DragEnterEventManager.AddListener( mTree, this );
			DragLeaveEventManager.AddListener( mTree, this );
			DragOverEventManager.AddListener( mTree, this );
			DropEventManager.AddListener( mTree, this );
		}

		private void unhookDropEvents()
		{
			DragEnterEventManager.RemoveListener( mTree, this );
			DragLeaveEventManager.RemoveListener( mTree, this );
			DragOverEventManager.RemoveListener( mTree, this );
			DropEventManager.RemoveListener( mTree, this );
		}

		#endregion
		#endregion
		#region Event handlers

		#region Drag

		/// <summary>
		/// Item under the last left press. A non-null value means a drag is armed and waits for the
		/// pointer to move far enough; release, Escape, a move with the button up, and the start of
		/// the drag all clear it.
		/// </summary>
		private Visual mMouseDownContainer;
		/// <summary>
		/// Press position in tree coordinates, compared against each later move to apply the drag
		/// distance threshold.
		/// </summary>
		private Point mMouseDownStartPoint;

		/// <summary>
		/// Presses that start on a TextBox never arm a drag, so dragging inside a text field
		/// selects text instead. The item is looked up from Mouse.DirectlyOver. A press outside any
		/// item leaves the field unchanged.
		/// </summary>
		private void handlePreviewMouseDown( MouseButtonEventArgs e )
		{
			if ( e.ChangedButton == MouseButton.Left &&
			     !( e.OriginalSource is TextBox ) )
			{
				Visual container = findContainer( mTree, Mouse.DirectlyOver as DependencyObject );
				if ( container != null )
				{
					mMouseDownContainer = container;
					mMouseDownStartPoint = e.GetPosition( mTree );
				}
			}
		}

		private void handlePreviewMouseUp( MouseButtonEventArgs e )
		{
			if ( e.ChangedButton == MouseButton.Left )
				mMouseDownContainer = null;
		}

		/// <summary>
		/// A move with the button up clears the armed state, so a drag never starts after a release
		/// this controller did not see.
		/// </summary>
		private void handlePreviewMouseMove( MouseEventArgs e )
		{
			if ( e.LeftButton != MouseButtonState.Pressed )
				mMouseDownContainer = null;

			// Moves whose source is a TextBox, or lies anywhere inside one, never start a drag.
			if ( mMouseDownContainer != null &&
			     !( e.OriginalSource is TextBox ) &&
			     TreeUtility.FindAncestor<TextBox>( e.OriginalSource as DependencyObject ) == null )
			{
				// Only drag when user moved the mouse by a reasonable amount.
				Point currentPosition = e.GetPosition( mTree );
				// The comparison is strict and either axis is enough. With a minimum horizontal
				// distance of 4 and a start X of 100, X 105 starts the drag (5 > 4) while X 104
				// does not.
				if ( ( Math.Abs( currentPosition.X - mMouseDownStartPoint.X ) > SystemParameters.MinimumHorizontalDragDistance ) ||
				     ( Math.Abs( currentPosition.Y - mMouseDownStartPoint.Y ) > SystemParameters.MinimumVerticalDragDistance ) )
				{
					// Perform drag-and-drop.
					mMouseDownContainer = null;

					DataObject data = new DataObject();
					// The host fills the data object through QueryBeginDrag. An empty effect set
					// means it refused, and no drag takes place.
					DragDropEffects supportedEffects = setDragData( data );

					if ( supportedEffects != DragDropEffects.None )
					{
						// DoDragDrop blocks until the drop completes or is cancelled, then returns
						// the effect the target chose. DroppedFrom passes that effect, None
						// included, to the source side, for example so the host can remove items
						// after a Move.
						DragDropEffects effects = DragDrop.DoDragDrop( mTree, data, supportedEffects );
						OnDroppedFrom( new DroppedFromEventArgs( effects ) );
					}
				}
			}
		}

		/// <summary>
		/// Escape only cancels a drag that is armed but not yet started.
		/// </summary>
		private void handlePreviewKeyDown( KeyEventArgs e )
		{
			if ( e.Key == Key.Escape && mMouseDownContainer != null )
				mMouseDownContainer = null;
		}

		#endregion
		#region Drop

		/// <summary>
		/// Item under the pointer, or the last visible item when the pointer is over empty space;
		/// the insertion marker is drawn on it.
		/// </summary>
		private TreeViewItem mTargetContainer;
		private InsertionDirection mInsertionDirection;
		/// <summary>
		/// Parent item of the target, or null at root level. Its DataContext is what the host
		/// receives as the insertion parent.
		/// </summary>
		private TreeViewItem mInsertionParent;
		/// <summary>
		/// Index of the item the pointer is over, within the insertion parent; -1 after the host
		/// refused.
		/// </summary>
		private int mOverInsertionIndex;
		/// <summary>
		/// Gap index where an item dropped between siblings would go, within the insertion parent;
		/// -1 after the host refused.
		/// </summary>
		private int mBetweenInsertionIndex;
		private AdornerLayer mInsertionAdornerLayer;
		private InsertionAdorner mInsertionAdorner;
		/// <summary>
		/// Second marker, drawn on the parent's header while the style is BetweenItems, to show
		/// which parent would receive the item.
		/// </summary>
		private AdornerLayer mParentAdornerLayer;
		private InsertionAdorner mParentAdorner;
		private TreeViewItem mParentContainer;

		/// <summary>
		/// Stores the pointer position in the fields that handleDrop later reuses, asks the host,
		/// and creates the markers from scratch. The host may change the indicator type through the
		/// ref argument.
		/// </summary>
		private void handleDragEnter( DragEventArgs e )
		{
			findInsertionInfo(
				mTree,
				e.OriginalSource as DependencyObject,
				out mInsertionParent,
				out mOverInsertionIndex,
				out mBetweenInsertionIndex,
				out mInsertionDirection,
				out mTargetContainer );

			DropIndicatorType indicatorType = DefaultIndicatorType;
			DragDropEffects supportedEffects = getSupportedEffects(
				e.Data,
				e.AllowedEffects,
				mInsertionParent != null ? mInsertionParent.DataContext : null,
				mOverInsertionIndex,
				mBetweenInsertionIndex,
				ref indicatorType );

			// Only BetweenItems highlights the parent, because an item placed between siblings
			// goes into their shared parent. A root-level target leaves this null.
			mParentContainer = indicatorType == DropIndicatorType.BetweenItems ? mInsertionParent : null;

			bool canDrop = TreeDragController.canDrop( supportedEffects );
			if ( !canDrop )
			{
				// Negative indices make getDropEffects below return None. handleDrop reuses these
				// fields, so it also queries the host with -1 indices.
				mTargetContainer = null;
				mParentContainer = null;
				mOverInsertionIndex = -1;
				mBetweenInsertionIndex = -1;
				mInsertionDirection = InsertionDirection.Before;
			}

			if ( canDrop )
			{
				if ( mTargetContainer != null )
					createInsertionAdorner( indicatorType );

				if ( mParentContainer != null )
					createParentAdorner();
			}

			// The effect set here is the feedback the drag source shows while the pointer is over
			// this spot.
			e.Effects = getDropEffects( e.AllowedEffects, supportedEffects );
			e.Handled = true;
		}

		private void handleDragLeave( DragEventArgs e )
		{
			removeInsertionAdorner();
			removeParentAdorner();
			e.Handled = true;
		}

		/// <summary>
		/// Does the same work as handleDragEnter but keeps the existing markers and updates them in
		/// place. It also raises DragOver for the host when the drop is allowed.
		/// </summary>
		private void handleDragOver( DragEventArgs e )
		{
			findInsertionInfo(
				mTree,
				e.OriginalSource as DependencyObject,
				out mInsertionParent,
				out mOverInsertionIndex,
				out mBetweenInsertionIndex,
				out mInsertionDirection,
				out mTargetContainer );

			DropIndicatorType indicatorType = DefaultIndicatorType;
			DragDropEffects supportedEffects = getSupportedEffects(
				e.Data,
				e.AllowedEffects,
				mInsertionParent != null ? mInsertionParent.DataContext : null,
				mOverInsertionIndex,
				mBetweenInsertionIndex,
				ref indicatorType );

			// Keeps the parent highlighted by the previous event, so the code below can tell
			// whether it changed.
			TreeViewItem newParentContainer = mParentContainer;
			mParentContainer = ( indicatorType == DropIndicatorType.BetweenItems ) ? mInsertionParent : null;

			bool canDrop = TreeDragController.canDrop( supportedEffects );
			if ( !canDrop )
			{
				removeInsertionAdorner();
				removeParentAdorner();
				mTargetContainer = null;
				mParentContainer = null;
				mOverInsertionIndex = -1;
				mBetweenInsertionIndex = -1;
				mInsertionDirection = InsertionDirection.Before;
			}

			if ( canDrop )
			{
				// Insertion adorner.
				if ( mTargetContainer != null )
				{
					// The marker may be missing here, for example when the previous event had no
					// target or the host refused that spot. Otherwise it is updated rather than
					// recreated.
					if ( mInsertionAdorner == null )
						createInsertionAdorner( indicatorType );
					else
						updateInsertionAdorner( indicatorType );
					// Auto-scroll runs only while the pointer is over an item that accepts the
					// drop.
					autoScroll();
				}

				// Parent adorner.
				if ( mParentContainer != newParentContainer )
				{
					// The highlighted parent changed, so the old marker goes and a new one is
					// drawn if there is a new parent.
					removeParentAdorner();
					if ( mParentContainer != null )
						createParentAdorner();
				}
				else if ( mParentContainer != null )
				{
					// Same parent as before, but its marker may have been removed by DragLeave or
					// by a refused position in between.
					if ( mParentAdorner == null )
						createParentAdorner();
				}
				else if ( mParentAdorner != null )
					removeParentAdorner();

				// Raise DragOver event.
				OnDragOver( new DragOverEventArgs(
					e.Data,
					e.Source,
					e.OriginalSource,
					e.AllowedEffects,
					e.Effects,
					mInsertionParent != null ?
					mInsertionParent.DataContext : null,
					mOverInsertionIndex,
					mBetweenInsertionIndex,
					mTargetContainer != null ? mTargetContainer.DataContext : null ) );
			}

			// A refused position gets None here, even though the host was still asked.
			e.Effects = getDropEffects( e.AllowedEffects, supportedEffects );
			e.Handled = true;
		}

		/// <summary>
		/// The position is not recomputed here. The host gets the indices stored by the last
		/// DragEnter or DragOver, which match the marker on screen. The host is asked again because
		/// the last answer was not kept. The finally block removes the markers even if a Drop
		/// handler throws.
		/// </summary>
		private void handleDrop( DragEventArgs e )
		{
			try
			{
				DropIndicatorType indicatorType = DefaultIndicatorType;
				DragDropEffects supportedEffects = getSupportedEffects(
					e.Data,
					e.AllowedEffects,
					mInsertionParent != null ? mInsertionParent.DataContext : null,
					mOverInsertionIndex,
					mBetweenInsertionIndex,
					ref indicatorType );

				// Drop data.
				bool canDrop = TreeDragController.canDrop( supportedEffects );
				if ( canDrop )
				{
					// The effect handed to the host has already been narrowed by getDropEffects,
					// with Ctrl choosing Copy. Whatever the DropEventArgs hold as Effects after
					// the event becomes the result DoDragDrop returns to the source.
					e.Effects = dropData( e.Data, mInsertionParent != null ? mInsertionParent.DataContext : null, mOverInsertionIndex, mBetweenInsertionIndex, getDropEffects( e.AllowedEffects, supportedEffects ), indicatorType );
				}
				else
				{
					e.Effects = DragDropEffects.None;
				}
			}
			finally
			{
				removeInsertionAdorner();
				removeParentAdorner();
				e.Handled = true;
			}
		}

		#endregion

		#endregion
		#region On*

		#region QueryBeginDrag

		/// <summary>
		/// Raised from setDragData once the pointer passes the drag distance. The AllowedEffects
		/// left on the arguments decide whether DoDragDrop runs at all.
		/// </summary>
		public event EventHandler<BeginDragEventArgs> QueryBeginDrag;

		protected virtual void OnQueryBeginDrag( BeginDragEventArgs e )
		{
			if ( QueryBeginDrag != null )
				QueryBeginDrag( this, e );
		}

		#endregion
		#region QueryCanDrop

		/// <summary>
		/// Raised on every DragEnter, DragOver and Drop. Handlers report the supported effects and
		/// may set the indicator type for the current position.
		/// </summary>
		public event EventHandler<CanDropEventArgs> QueryCanDrop;

		protected virtual void OnQueryCanDrop( CanDropEventArgs e )
		{
			if ( QueryCanDrop != null )
				QueryCanDrop( this, e );
		}

		#endregion
		#region Drop

		/// <summary>
		/// Raised only when QueryCanDrop allowed Copy, Move or Link for the stored position.
		/// </summary>
		public event EventHandler<DropEventArgs> Drop;

		protected virtual void OnDrop( DropEventArgs e )
		{
			if ( Drop != null )
				Drop( this, e );
		}

		#endregion
		#region DroppedFrom

		/// <summary>
		/// Raised on the source side after DoDragDrop returns, carrying the effect the target
		/// reported.
		/// </summary>
		public event EventHandler<DroppedFromEventArgs> DroppedFrom;

		protected virtual void OnDroppedFrom( DroppedFromEventArgs e )
		{
			if ( DroppedFrom != null )
				DroppedFrom( this, e );
		}

		#endregion
		#region DragOver

		/// <summary>
		/// Raised after the markers are updated, on each DragOver where dropping is allowed. It
		/// carries the indices and the target item's DataContext.
		/// </summary>
		public event EventHandler<DragOverEventArgs> DragOver;

		protected virtual void OnDragOver( DragOverEventArgs e )
		{
			if ( DragOver != null )
				DragOver( this, e );
		}

		#endregion
		#region Scrolling

		/// <summary>
		/// Raised before each auto-scroll check with the pointer position in tree coordinates.
		/// Setting Cancel skips that step.
		/// </summary>
		public event EventHandler<DragScrollEventArgs> Scrolling;

		protected virtual void OnScrolling( DragScrollEventArgs e )
		{
			if ( Scrolling != null )
				Scrolling( this, e );
		}

		#endregion

		#endregion

		#region Private members
		#region Drag

		/// <summary>
		/// The host writes into the shared data object through the event arguments, and the allowed
		/// effects come back as the return value.
		/// </summary>
		private DragDropEffects setDragData( IDataObject data )
		{
			BeginDragEventArgs e = new BeginDragEventArgs( data );
			OnQueryBeginDrag( e );
			return e.AllowedEffects;
		}

		#endregion
		#region Drop

		/// <summary>
		/// indicatorType is passed by ref so the caller's default goes in and the host's choice
		/// comes back out for the marker code.
		/// </summary>
		private DragDropEffects getSupportedEffects(
			IDataObject dataObject,
			DragDropEffects allowedEffects,
			object insertionParent,
			int overInsertionIndex,
			int betweenInsertionIndex,
			ref DropIndicatorType indicatorType )
		{
			CanDropEventArgs e = new CanDropEventArgs( dataObject, allowedEffects, insertionParent, overInsertionIndex, betweenInsertionIndex, indicatorType );
			OnQueryCanDrop( e );
			indicatorType = e.IndicatorType;
			return e.SupportedEffects;
		}

		private DragDropEffects dropData(
			IDataObject dataObject,
			object insertionParent,
			int overInsertionIndex,
			int betweenInsertionIndex,
			DragDropEffects effects,
			DropIndicatorType indicatorType )
		{
			DropEventArgs e = new DropEventArgs( dataObject, insertionParent, overInsertionIndex, betweenInsertionIndex, effects, indicatorType );
			OnDrop( e );
			return e.Effects;
		}

		/// <summary>
		/// Scroll alone does not count as a drop. Move|Scroll returns true, while Scroll or None
		/// returns false.
		/// </summary>
		private static bool canDrop( DragDropEffects supportedEffects )
		{
			return ( supportedEffects &
			         ( DragDropEffects.Copy |
			           DragDropEffects.Move |
			           DragDropEffects.Link ) ) != DragDropEffects.None;
		}

		#endregion
		#region Helper methods

		/// <summary>
		/// Height, in device-independent units, of the bands at the top and bottom of the tree
		/// where DragOver scrolls.
		/// </summary>
		internal const int AutoScrollAreaHeight = 10;

		private TreeViewPlus mTree;

		/// <summary>
		/// BetweenItems adorns the whole container, so After draws below an expanded item's
		/// children. Other styles adorn only PART_Header. When no template or adorner layer is
		/// found, no marker is made and mInsertionAdorner stays null, so the next DragOver tries
		/// again.
		/// </summary>
		private void createInsertionAdorner( DropIndicatorType indicatorType )
		{
			if ( mTargetContainer != null )
			{
				// Here, we figure out where we want to draw the adorner, and what type of adorner to draw.
				AdornerLayer layer;
				UIElement adornedElement;
				if ( indicatorType == DropIndicatorType.BetweenItems )
				{
					layer = AdornerLayer.GetAdornerLayer( mTargetContainer );
					adornedElement = mTargetContainer;
				}
				else if ( mTargetContainer.Template != null )
				{
					UIElement header = mTargetContainer.Template.FindName( "PART_Header", mTargetContainer ) as UIElement;
					layer = AdornerLayer.GetAdornerLayer( header );
					if ( layer != null )
						adornedElement = header;
					else
					{
						layer = null;
						adornedElement = null;
					}
				}
				else
				{
					layer = null;
					adornedElement = null;
				}

				if ( layer != null && adornedElement != null )
				{
					mInsertionAdornerLayer = layer;
					mInsertionAdorner = new InsertionAdorner( adornedElement, mInsertionDirection );
					mInsertionAdorner.IndicatorType = indicatorType;
					mInsertionAdornerLayer.Add( mInsertionAdorner );
				}
			}

		}

		/// <summary>
		/// The parent marker always uses the OntoItem style on the parent's header, so it shows as
		/// two stretched side triangles.
		/// </summary>
		private void createParentAdorner()
		{
			if ( mParentContainer != null && mParentContainer.Template != null )
			{
				UIElement header = mParentContainer.Template.FindName( "PART_Header", mParentContainer ) as UIElement;
				AdornerLayer layer = AdornerLayer.GetAdornerLayer( header );
				if ( layer != null )
				{
					mParentAdornerLayer = layer;
					mParentAdorner = new InsertionAdorner( header, InsertionDirection.Before );
					mParentAdorner.IndicatorType = DropIndicatorType.OntoItem;
					mParentAdornerLayer.Add( mParentAdorner );
				}
			}
		}

		/// <summary>
		/// The adorner and its layer are cleared together, so a repeated call, as in handleDrop
		/// after handleDragLeave, does nothing.
		/// </summary>
		private void removeInsertionAdorner()
		{
			if ( mInsertionAdorner != null && mInsertionAdornerLayer != null )
			{
				mInsertionAdornerLayer.Remove( mInsertionAdorner );
				mInsertionAdorner = null;
				mInsertionAdornerLayer = null;
			}
		}

		private void removeParentAdorner()
		{
			if ( mParentAdorner != null && mParentAdornerLayer != null )
			{
				mParentAdornerLayer.Remove( mParentAdorner );
				mParentAdorner = null;
				mParentAdornerLayer = null;
			}
		}

		/// <summary>
		/// With the same style, only the direction changes, and AffectsRender redraws it. A
		/// different style needs a different adorned element, either the container or the header,
		/// so the marker is rebuilt.
		/// </summary>
		private void updateInsertionAdorner( DropIndicatorType indicatorType )
		{
			if ( mInsertionAdorner != null )
			{
				if ( mInsertionAdorner.IndicatorType == indicatorType )
				{
					mInsertionAdorner.InsertionDirection = mInsertionDirection;
					mInsertionAdorner.IndicatorType = indicatorType;
				}
				else
				{
					removeInsertionAdorner();
					createInsertionAdorner( indicatorType );
				}
			}
		}

		/// <summary>
		/// With Copy|Move|Link allowed and Copy|Move supported, the result is Move, or Copy while
		/// either Ctrl key is held. With Copy|Move allowed and Move|Link supported, the result is
		/// Move. Any other combination, such as Copy|Move|Link, is returned unchanged. Negative
		/// indices mean a refused spot and give None.
		/// </summary>
		private DragDropEffects getDropEffects( DragDropEffects allowedEffects, DragDropEffects supportedEffects )
		{
			if ( mBetweenInsertionIndex < 0 || mOverInsertionIndex < 0 )
				return DragDropEffects.None;

			DragDropEffects desiredEffects = allowedEffects & supportedEffects;

			if ( desiredEffects == ( DragDropEffects.Move | DragDropEffects.Copy ) )
			{
				if ( Keyboard.IsKeyDown( Key.LeftCtrl ) || Keyboard.IsKeyDown( Key.RightCtrl ) )
					return DragDropEffects.Copy;
				return DragDropEffects.Move;
			}
			return desiredEffects;
		}

		/// <summary>
		/// Over the lower half of a parent's third child (index 2), the result is After,
		/// betweenIndex 3 and overIndex 2. Over its upper half, the result is Before with both
		/// indices 2. Below all rows, it targets the last visible row with After. An empty tree
		/// gives a null parent and target, Before, and 0 for both indices.
		/// </summary>
		private static void findInsertionInfo(
			TreeViewPlus tree, DependencyObject draggedOverElement,
			out TreeViewItem insertionParent, out int overIndex, out int betweenIndex, out InsertionDirection direction, out TreeViewItem targetContainer )
		{
			int itemCount = tree.Items.Count;
			if ( itemCount > 0 )
			{
				targetContainer = findContainer( tree, draggedOverElement );
				int index;
				if ( targetContainer != null )
				{
					// The halfway split uses the container's full RenderSize, which for an
					// expanded item includes its children.
					if ( getMousePosition( targetContainer ).Y < ( targetContainer.RenderSize.Height / 2 ) )
						direction = InsertionDirection.Before;
					else
						direction = InsertionDirection.After;

					// A null parent means a root-level item, so its index comes from the tree's
					// own container generator.
					insertionParent = tree.GetTreeViewItemParent( targetContainer );
					if ( insertionParent != null )
						betweenIndex = insertionParent.ItemContainerGenerator.IndexFromContainer( targetContainer );
					else
						betweenIndex = tree.ItemContainerGenerator.IndexFromContainer( targetContainer );

					if ( direction == InsertionDirection.After )
						++betweenIndex;
				}
				else
				{
					// Reached when the pointer is over no item, such as the empty area under the
					// last row.
					findLastItemRecursive( tree, null, out insertionParent, out targetContainer, out index );
					betweenIndex = index + 1;
					direction = InsertionDirection.After;
				}
			}
			else
			{
				insertionParent = null;
				targetContainer = null;
				betweenIndex = 0;
				direction = InsertionDirection.Before;
			}

			// overIndex always names the item the gap touches: the one before it for After, and
			// the one at it for Before.
			overIndex = ( direction == InsertionDirection.After ) ? betweenIndex - 1 : betweenIndex;
		}

		/// <summary>
		/// Descends through the last child of each expanded level to the bottom-most visible row.
		/// For root items A and B, with B expanded to children C and D and D collapsed, the result
		/// is parent B, item D and index 1. An empty tree gives null and -1.
		/// </summary>
		private static void findLastItemRecursive( TreeViewPlus tree, TreeViewItem currentParent, out TreeViewItem foundParent, out TreeViewItem foundItem, out int foundIndex )
		{
			if ( currentParent == null )
			{
				if ( tree.Items.Count > 0 )
				{
					TreeViewItem item = (TreeViewItem)tree.ItemContainerGenerator.ContainerFromIndex( tree.Items.Count - 1 );
					if ( item.IsExpanded && item.Items.Count > 0 )
						findLastItemRecursive( tree, item, out foundParent, out foundItem, out foundIndex );
					else
					{
						foundParent = null;
						foundItem = item;
						foundIndex = tree.Items.Count - 1;
					}
				}
				else
				{
					foundParent = null;
					foundItem = null;
					foundIndex = -1;
				}
			}
			else
			{
				TreeViewItem item = (TreeViewItem)currentParent.ItemContainerGenerator.ContainerFromIndex( currentParent.Items.Count - 1 );
				if ( item.IsExpanded && item.Items.Count > 0 )
					findLastItemRecursive( tree, item, out foundParent, out foundItem, out foundIndex );
				else
				{
					foundParent = currentParent;
					foundItem = item;
					foundIndex = currentParent.Items.Count - 1;
				}
			}
		}

		/// <summary>
		/// Returns null for a missing tree, a missing element or an empty tree. Otherwise it
		/// returns the TreeViewItem that TreeUtility.FindAncestor finds from the element, with the
		/// tree as its bound.
		/// </summary>
		private static TreeViewItem findContainer( TreeViewPlus tree, DependencyObject draggedOverElement )
		{
			if ( tree == null || draggedOverElement == null || tree.Items.Count == 0 )
				return null;

			TreeViewItem item = TreeUtility.FindAncestor(
					draggedOverElement,
					typeof( TreeViewItem ),
					tree ) as TreeViewItem;

			return item;
		}

		/// <summary>
		/// Reads the cursor from the system in screen coordinates and converts it with
		/// PointFromScreen, so helpers without event arguments can still get a position.
		/// </summary>
		private static Point getMousePosition( Visual relativeTo )
		{
			if ( relativeTo == null )
				throw new ArgumentNullException( "relativeTo" );

			NativeMethods.POINT mouse;
			NativeMethods.GetCursorPos( out mouse );
			return relativeTo.PointFromScreen( new Point( mouse.X, mouse.Y ) );
		}

		/// <summary>
		/// With ActualHeight 300, Y 6 scrolls up, Y 295 scrolls down (295 &gt; 290), and Y 150 does
		/// neither. Each DragOver scrolls at most one line.
		/// </summary>
		private void autoScroll()
		{
			if ( mTree.Items.Count == 0 )
				return;

			Point mousePosition = getMousePosition( mTree );
			DragScrollEventArgs scrollArgs = new DragScrollEventArgs( mousePosition );
			OnScrolling( scrollArgs );
			if ( scrollArgs.Cancel )
				return;

			if ( mousePosition.Y < AutoScrollAreaHeight )
				scrollUp();
			else if ( mousePosition.Y > mTree.ActualHeight - AutoScrollAreaHeight )
				scrollDown();
		}

		private void scrollDown()
		{
			// The ScrollViewer is looked up above the target container. When there is none,
			// nothing scrolls.
			ScrollViewer scrollViewer = TreeUtility.FindAncestor<ScrollViewer>( mTargetContainer );
			if ( scrollViewer != null )
			{
				scrollViewer.LineDown();
			}
		}

		private void scrollUp()
		{
			ScrollViewer scrollViewer = TreeUtility.FindAncestor<ScrollViewer>( mTargetContainer );
			if ( scrollViewer != null )
			{
				scrollViewer.LineUp();
			}
		}

		#endregion

		#region InsertionAdorner

		/// <summary>
		/// Draws the drop marker. BetweenItems draws a line across the top or bottom edge with
		/// inward triangles at each end. OntoItem draws two triangles at the left and right edges,
		/// centred vertically and stretched to the element's height. Both properties redraw on
		/// change through AffectsRender.
		/// </summary>
		private class InsertionAdorner : Adorner
		{
			public static readonly DependencyProperty InsertionDirectionProperty = DependencyProperty.Register(
				"InsertionDirection",
				typeof( InsertionDirection ),
				typeof( InsertionAdorner ),
				new FrameworkPropertyMetadata(
					InsertionDirection.Before,
					FrameworkPropertyMetadataOptions.AffectsRender ) );

			public static readonly DependencyProperty IndicatorTypeProperty = DependencyProperty.Register(
				"IndicatorType",
				typeof( DropIndicatorType ),
				typeof( InsertionAdorner ),
				new FrameworkPropertyMetadata(
					DropIndicatorType.None,
					FrameworkPropertyMetadataOptions.AffectsRender ) );

			/// <summary>
			/// Length of the triangle's base. The tip sits half this distance from the base.
			/// </summary>
			private const double TriangleHeight = 10;

			/// <summary>
			/// Frozen once in the static constructor, so every marker shares the same pen and
			/// geometry.
			/// </summary>
			private static Pen mPen;
			private static PathGeometry mTriangle;

			/// <summary>
			/// Builds a triangle with its base from (0,-5) to (0,5) and its tip at (5,0), pointing
			/// toward +X. The fill closes the open figure.
			/// </summary>
			[SuppressMessage( "Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline" )]
			static InsertionAdorner()
			{
				mPen = new Pen { Brush = new SolidColorBrush( Color.FromArgb( 180, 0, 0, 0 ) ), Thickness = 2 };
				mPen.Freeze();

				LineSegment topLine = new LineSegment( new Point( 0, -TriangleHeight / 2 ), false );
				topLine.Freeze();

				LineSegment bottomLine = new LineSegment( new Point( 0, TriangleHeight / 2 ), false );
				bottomLine.Freeze();

				PathFigure figure = new PathFigure { StartPoint = new Point( TriangleHeight / 2, 0 ) };
				figure.Segments.Add( topLine );
				figure.Segments.Add( bottomLine );
				figure.Freeze();

				mTriangle = new PathGeometry();
				mTriangle.Figures.Add( figure );
				mTriangle.Freeze();
			}

			public InsertionAdorner( UIElement adornedContainer, InsertionDirection insertionDirection )
				: base( adornedContainer )
			{
				InsertionDirection = insertionDirection;
				// Not hit-testable, so the pointer keeps reaching the tree items underneath.
				// Otherwise the marker could become the drag event's source, and no item would be
				// found.
				IsHitTestVisible = false;
			}

			public InsertionDirection InsertionDirection
			{
				get
				{
					return (InsertionDirection)GetValue( InsertionDirectionProperty );
				}
				set
				{
					SetValue( InsertionDirectionProperty, value );
				}
			}

			public DropIndicatorType IndicatorType
			{
				get
				{
					return (DropIndicatorType)GetValue( IndicatorTypeProperty );
				}
				set
				{
					SetValue( IndicatorTypeProperty, value );
				}
			}

			/// <summary>
			/// None draws nothing. The connecting line is drawn only for BetweenItems, and both
			/// styles get a triangle at each end.
			/// </summary>
			protected override void OnRender( DrawingContext drawingContext )
			{
				if ( drawingContext == null )
					return;

				if ( IndicatorType == DropIndicatorType.None )
					return;

				Point startPoint;
				Point endPoint;
				calculateStartAndEndPoint( out startPoint, out endPoint );

				if ( IndicatorType == DropIndicatorType.BetweenItems )
					drawingContext.DrawLine( mPen, startPoint, endPoint );

				// The left triangle points right at angle 0. The right one, turned 180 degrees,
				// points left, so both point inward.
				drawTriangle( drawingContext, startPoint, 0 );
				drawTriangle( drawingContext, endPoint, 180 );
			}

			/// <summary>
			/// Transforms apply in push order: move to the origin, rotate, then for OntoItem scale
			/// Y. A 20-high header gives a scale of 2 and a 20-high base. The pops must match the
			/// pushes: three for OntoItem, two otherwise.
			/// </summary>
			private void drawTriangle( DrawingContext drawingContext, Point origin, double angle )
			{
				drawingContext.PushTransform( new TranslateTransform( origin.X, origin.Y ) );
				drawingContext.PushTransform( new RotateTransform( angle ) );

				if ( IndicatorType == DropIndicatorType.OntoItem )
				{
					drawingContext.PushTransform( new ScaleTransform(
						1,
						AdornedElement.RenderSize.Height / TriangleHeight ) );
				}

				drawingContext.DrawGeometry( mPen.Brush, null, mTriangle );

				if ( IndicatorType == DropIndicatorType.OntoItem )
					drawingContext.Pop();

				drawingContext.Pop();
				drawingContext.Pop();
			}

			/// <summary>
			/// OntoItem uses mid height. Other styles use the top edge for Before and the bottom
			/// edge for After; a 200x24 element with After gives (0,24) to (200,24).
			/// </summary>
			private void calculateStartAndEndPoint( out Point startPoint, out Point endPoint )
			{
				if ( IndicatorType == DropIndicatorType.OntoItem )
				{
					double halfHeight = AdornedElement.RenderSize.Height / 2;
					startPoint = new Point( 0, halfHeight );
					endPoint = new Point( AdornedElement.RenderSize.Width, halfHeight );
				}
				else
				{
					startPoint = new Point( 0, 0 );
					endPoint = new Point( 0, 0 );
					double y = InsertionDirection == InsertionDirection.After ?
					           AdornedElement.RenderSize.Height : 0;
					startPoint = new Point( 0, y );
					endPoint = new Point( AdornedElement.RenderSize.Width, y );
				}
			}
		}

		#endregion
		#region WeakEvent handling

		#region PreviewMouseDownEventManager

		/// <summary>
		/// CurrentManager lazily creates one shared manager for this type. StartListening attaches
		/// the real handler when a source gets its first listener, and StopListening detaches it
		/// after the last one. DeliverEvent then calls ReceiveWeakEvent on the listeners still
		/// alive. The seven managers below repeat this pattern for their own event.
		/// </summary>
		private class PreviewMouseDownEventManager : WeakEventManager
		{
			private static PreviewMouseDownEventManager CurrentManager
			{
				get
				{
					Type type = typeof( PreviewMouseDownEventManager );
					PreviewMouseDownEventManager manager = GetCurrentManager( type ) as PreviewMouseDownEventManager;
					if ( manager == null )
					{
						manager = new PreviewMouseDownEventManager();
						SetCurrentManager( type, manager );
					}
					return manager;
				}
			}

			public static void AddListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedAddListener( source, listener );
			}

			public static void RemoveListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedRemoveListener( source, listener );
			}

			protected override void StartListening( object source )
			{
				( (UIElement)source ).PreviewMouseDown += OnPreviewMouseDown;
			}

			protected override void StopListening( object source )
			{
				( (UIElement)source ).PreviewMouseDown -= OnPreviewMouseDown;
			}

			private void OnPreviewMouseDown( object sender, MouseButtonEventArgs e )
			{
				DeliverEvent( sender, e );
			}
		}

		#endregion
		#region PreviewMouseUpEventManager

		/// <summary>
		/// Forwards PreviewMouseUp, which disarms a pending drag on left release.
		/// </summary>
		private class PreviewMouseUpEventManager : WeakEventManager
		{
			private static PreviewMouseUpEventManager CurrentManager
			{
				get
				{
					Type type = typeof( PreviewMouseUpEventManager );
					PreviewMouseUpEventManager manager = GetCurrentManager( type ) as PreviewMouseUpEventManager;
					if ( manager == null )
					{
						manager = new PreviewMouseUpEventManager();
						SetCurrentManager( type, manager );
					}
					return manager;
				}
			}

			public static void AddListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedAddListener( source, listener );
			}

			public static void RemoveListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedRemoveListener( source, listener );
			}

			protected override void StartListening( object source )
			{
				( (UIElement)source ).PreviewMouseUp += OnPreviewMouseUp;
			}

			protected override void StopListening( object source )
			{
				( (UIElement)source ).PreviewMouseUp -= OnPreviewMouseUp;
			}

			private void OnPreviewMouseUp( object sender, MouseButtonEventArgs e )
			{
				DeliverEvent( sender, e );
			}
		}

		#endregion
		#region PreviewMouseMoveEventManager

		/// <summary>
		/// Forwards PreviewMouseMove, which applies the drag distance threshold and starts
		/// DoDragDrop.
		/// </summary>
		private class PreviewMouseMoveEventManager : WeakEventManager
		{
			private static PreviewMouseMoveEventManager CurrentManager
			{
				get
				{
					Type type = typeof( PreviewMouseMoveEventManager );
					PreviewMouseMoveEventManager manager = GetCurrentManager( type ) as PreviewMouseMoveEventManager;
					if ( manager == null )
					{
						manager = new PreviewMouseMoveEventManager();
						SetCurrentManager( type, manager );
					}
					return manager;
				}
			}

			public static void AddListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedAddListener( source, listener );
			}

			public static void RemoveListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedRemoveListener( source, listener );
			}

			protected override void StartListening( object source )
			{
				( (UIElement)source ).PreviewMouseMove += OnPreviewMouseMove;
			}

			protected override void StopListening( object source )
			{
				( (UIElement)source ).PreviewMouseMove -= OnPreviewMouseMove;
			}

			private void OnPreviewMouseMove( object sender, MouseEventArgs e )
			{
				DeliverEvent( sender, e );
			}
		}

		#endregion
		#region PreviewKeyDownEventManager

		/// <summary>
		/// Forwards PreviewKeyDown, used only for Escape.
		/// </summary>
		private class PreviewKeyDownEventManager : WeakEventManager
		{
			private static PreviewKeyDownEventManager CurrentManager
			{
				get
				{
					Type type = typeof( PreviewKeyDownEventManager );
					PreviewKeyDownEventManager manager = GetCurrentManager( type ) as PreviewKeyDownEventManager;
					if ( manager == null )
					{
						manager = new PreviewKeyDownEventManager();
						SetCurrentManager( type, manager );
					}
					return manager;
				}
			}

			public static void AddListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedAddListener( source, listener );
			}

			public static void RemoveListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedRemoveListener( source, listener );
			}

			protected override void StartListening( object source )
			{
				( (UIElement)source ).PreviewKeyDown += OnPreviewKeyDown;
			}

			protected override void StopListening( object source )
			{
				( (UIElement)source ).PreviewKeyDown -= OnPreviewKeyDown;
			}

			private void OnPreviewKeyDown( object sender, KeyEventArgs e )
			{
				DeliverEvent( sender, e );
			}
		}

		#endregion
		#region DragEnterEventManager

		/// <summary>
		/// Forwards DragEnter, which creates the markers for the first position.
		/// </summary>
		private class DragEnterEventManager : WeakEventManager
		{
			private static DragEnterEventManager CurrentManager
			{
				get
				{
					Type type = typeof( DragEnterEventManager );
					DragEnterEventManager manager = GetCurrentManager( type ) as DragEnterEventManager;
					if ( manager == null )
					{
						manager = new DragEnterEventManager();
						SetCurrentManager( type, manager );
					}
					return manager;
				}
			}

			public static void AddListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedAddListener( source, listener );
			}

			public static void RemoveListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedRemoveListener( source, listener );
			}

			protected override void StartListening( object source )
			{
				( (UIElement)source ).DragEnter += OnDragEnter;
			}

			protected override void StopListening( object source )
			{
				( (UIElement)source ).DragEnter -= OnDragEnter;
			}

			private void OnDragEnter( object sender, DragEventArgs e )
			{
				DeliverEvent( sender, e );
			}
		}

		#endregion
		#region DragLeaveEventManager

		/// <summary>
		/// Forwards DragLeave, which removes both markers.
		/// </summary>
		private class DragLeaveEventManager : WeakEventManager
		{
			private static DragLeaveEventManager CurrentManager
			{
				get
				{
					Type type = typeof( DragLeaveEventManager );
					DragLeaveEventManager manager = GetCurrentManager( type ) as DragLeaveEventManager;
					if ( manager == null )
					{
						manager = new DragLeaveEventManager();
						SetCurrentManager( type, manager );
					}
					return manager;
				}
			}

			public static void AddListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedAddListener( source, listener );
			}

			public static void RemoveListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedRemoveListener( source, listener );
			}

			protected override void StartListening( object source )
			{
				( (UIElement)source ).DragLeave += OnDragLeave;
			}

			protected override void StopListening( object source )
			{
				( (UIElement)source ).DragLeave -= OnDragLeave;
			}

			private void OnDragLeave( object sender, DragEventArgs e )
			{
				DeliverEvent( sender, e );
			}
		}

		#endregion
		#region DragOverventManager

		/// <summary>
		/// Forwards DragOver, which updates markers, scrolls and raises the host's DragOver.
		/// </summary>
		private class DragOverEventManager : WeakEventManager
		{
			private static DragOverEventManager CurrentManager
			{
				get
				{
					Type type = typeof( DragOverEventManager );
					DragOverEventManager manager = GetCurrentManager( type ) as DragOverEventManager;
					if ( manager == null )
					{
						manager = new DragOverEventManager();
						SetCurrentManager( type, manager );
					}
					return manager;
				}
			}

			public static void AddListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedAddListener( source, listener );
			}

			public static void RemoveListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedRemoveListener( source, listener );
			}

			protected override void StartListening( object source )
			{
				( (UIElement)source ).DragOver += OnDragOver;
			}

			protected override void StopListening( object source )
			{
				( (UIElement)source ).DragOver -= OnDragOver;
			}

			private void OnDragOver( object sender, DragEventArgs e )
			{
				DeliverEvent( sender, e );
			}
		}

		#endregion
		#region DropEventManager

		/// <summary>
		/// Forwards Drop, which hands the data to the host and clears the markers.
		/// </summary>
		private class DropEventManager : WeakEventManager
		{
			private static DropEventManager CurrentManager
			{
				get
				{
					Type type = typeof( DropEventManager );
					DropEventManager manager = GetCurrentManager( type ) as DropEventManager;
					if ( manager == null )
					{
						manager = new DropEventManager();
						SetCurrentManager( type, manager );
					}
					return manager;
				}
			}

			public static void AddListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedAddListener( source, listener );
			}

			public static void RemoveListener( UIElement source, IWeakEventListener listener )
			{
				CurrentManager.ProtectedRemoveListener( source, listener );
			}

			protected override void StartListening( object source )
			{
				( (UIElement)source ).Drop += OnDrop;
			}

			protected override void StopListening( object source )
			{
				( (UIElement)source ).Drop -= OnDrop;
			}

			private void OnDrop( object sender, DragEventArgs e )
			{
				DeliverEvent( sender, e );
			}
		}

		#endregion

		/// <summary>
		/// Routes each event by manager type. The sender check ignores events from other trees that
		/// share the same static managers. Every known manager returns true even when the event is
		/// ignored, and only an unknown manager returns false.
		/// </summary>
		public bool ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
		{
			if ( managerType == typeof( PreviewMouseDownEventManager ) )
			{
				MouseButtonEventArgs args = e as MouseButtonEventArgs;
				if ( args != null && sender == mTree )
					handlePreviewMouseDown( args );
				return true;
			}
			if ( managerType == typeof( PreviewMouseUpEventManager ) )
			{
				MouseButtonEventArgs args = e as MouseButtonEventArgs;
				if ( args != null && sender == mTree )
					handlePreviewMouseUp( args );
				return true;
			}
			if ( managerType == typeof( PreviewMouseMoveEventManager ) )
			{
				MouseEventArgs args = e as MouseEventArgs;
				if ( args != null && sender == mTree )
					handlePreviewMouseMove( args );
				return true;
			}
			if ( managerType == typeof( PreviewKeyDownEventManager ) )
			{
				KeyEventArgs args = e as KeyEventArgs;
				if ( args != null && sender == mTree )
					handlePreviewKeyDown( args );
				return true;
			}
			if ( managerType == typeof(DragEnterEventManager) )
			{
				DragEventArgs args = e as DragEventArgs;
				if ( args != null && sender == mTree )
					handleDragEnter( args );
				return true;
			}
			if ( managerType == typeof(DragLeaveEventManager) )
			{
				DragEventArgs args = e as DragEventArgs;
				if ( args != null && sender == mTree )
					handleDragLeave( args );
				return true;
			}
			if ( managerType == typeof(DragOverEventManager) )
			{
				DragEventArgs args = e as DragEventArgs;
				if ( args != null && sender == mTree )
					handleDragOver( args );
				return true;
			}
			if ( managerType == typeof(DropEventManager) )
			{
				DragEventArgs args = e as DragEventArgs;
				if ( args != null && sender == mTree )
					handleDrop( args );
				return true;
			}
			return false;
		}

		#endregion
		#region InsertionDirection

		/// <summary>
		/// Position relative to the target item. After adds one to betweenIndex and makes overIndex
		/// one less than it.
		/// </summary>
		private enum InsertionDirection
		{
			Before = 0,
			After = 1,
		}

		#endregion
		#endregion
	}
}
