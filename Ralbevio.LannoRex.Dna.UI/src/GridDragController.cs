/*
 * Runs row drag-and-drop for one Xceed DataGridControl, both as the source of a drag and as a drop
 * target. Left press, mouse-move, release and Escape go through the weak event managers to
 * ReceiveWeakEvent. That method starts DragDrop.DoDragDrop once the pointer moves past the system
 * drag distance. DragEnter, DragOver and Drop on the grid work out which row the pointer is over
 * and whether the insertion falls before or after it. The insertion indexes are kept in fields so
 * that Drop reuses the position computed by the last DragOver. The host decides what is allowed
 * and what happens through QueryBeginDrag, QueryCanDrop, DragOver, Drop and DroppedFrom, while
 * InsertionAdorner draws the markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Diagnostics.CodeAnalysis;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Views;
using System.Windows.Controls;
using System.Reflection;

namespace Ralbevio.LannoRex.Dna.UI
{
   /// <summary>
   /// Implements support for drag and drop in a data grid.
   /// </summary>
   internal class GridDragController : IWeakEventListener, IDisposable
   {
      private const int AutoScrollAreaHeight = 10;
      /// <summary>
      /// Grid being controlled; Dispose sets it to null, and every property setter treats null as
      /// the disposed state.
      /// </summary>
      private DataGridControl mGrid;
      private bool mEnableDrag;
      private bool mEnableDrop;
      private DropIndicatorType mDefaultIndicatorType;
      /// <summary>
      /// Row under a qualifying left press. It is non-null only until the drag starts, the button
      /// is released, Escape is pressed or dragging is disabled, and mouse-move starts a drag only
      /// while it is set.
      /// </summary>
      private DataRow mMouseDownRow;
      /// <summary>
      /// Press position in grid coordinates, compared with later move positions to measure the drag
      /// distance.
      /// </summary>
      private Point mMouseDownStartPoint;
      /// <summary>
      /// Row that the insertion marker is drawn against, as found by findInsertionIndex on the last
      /// DragEnter or DragOver; null when no row applies or the drop is refused.
      /// </summary>
      private DataRow mTargetRow;
      private InsertionDirection mInsertionDirection;
      /// <summary>
      /// Index of the item the drop lands on: equal to mBetweenInsertionIndex for Before and one
      /// less for After. It is kept so that handleDrop passes the same position that DragOver
      /// showed.
      /// </summary>
      private int mOverInsertionIndex;
      /// <summary>
      /// Gap index where an insertion would go, from 0 to Items.Count, or -1 when the pointer is
      /// off every row. Any negative value makes getDropEffects return None.
      /// </summary>
      private int mBetweenInsertionIndex;
      private static PropertyInfo FixedHeadersHostPanelProperty = typeof( DataGridControl ).GetProperty( "FixedHeadersHostPanel", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance );
      private AdornerLayer mInsertionAdornerLayer;
      private InsertionAdorner mInsertionAdorner;
      /// <summary>
      /// Layer and adorner for the second marker, which draws an "onto item" indicator on the
      /// parent row; both are null while no marker is shown.
      /// </summary>
      private AdornerLayer mParentAdornerLayer;
      private InsertionAdorner mParentAdorner;
      private DataRow mParentRow;
      /// <summary>
      /// Items index of the parent row, kept between -1 and Items.Count - 1 by
      /// updateParentRowIndex, where -1 means no parent.
      /// </summary>
      private int mParentRowIndex;

      /// <summary>
      /// Initializes a new instance of the <see cref="GridDragController"/> class.
      /// </summary>
      /// <param name="grid">The grid.</param>
      /// <param name="enableDrag">Specifies if the object should support drag.</param>
      /// <param name="enableDrop">Specifies if the object should support drop.</param>
      /// <exception cref="System.ArgumentNullException">
      /// 	<para><paramref name="grid"/> is a <see langword="null"/>.</para>
      /// </exception>
      public GridDragController( DataGridControl grid, bool enableDrag, bool enableDrop )
      {
         if( grid == null )
         {
            throw new ArgumentNullException( "grid" );
         }

         // The grid is stored before the properties are set, because their setters throw
         // ObjectDisposedException on a null grid and hook the weak events on it.
         this.mGrid = grid;
         this.EnableDrag = enableDrag;
         this.EnableDrop = enableDrop;
         // Starts with no parent row; the field default of 0 would otherwise point at the first
         // item.
         this.mParentRowIndex = -1;
      }

      /// <summary>
      /// Unregisters event handlers for the events that were wired up by this instance.
      /// </summary>
      /// <remarks>
      ///	Setting the <see cref="EnableDrag"/> and <see cref="EnableDrop"/> properties to false unregisters the event handlers.
      /// </remarks>
      public void Dispose()
      {
         // Turning both features off while mGrid is still set unhooks every weak listener and
         // removes any markers. Nulling the grid first would make these setters throw. A second
         // Dispose call therefore throws ObjectDisposedException, since mGrid is already null.
         this.EnableDrag = false;
         this.EnableDrop = false;
         mGrid = null;

         GC.SuppressFinalize( this );
      }

      /// <summary>
      /// Gets or sets a value indicating whether the grid row items can be dragged from the grid.
      /// </summary>
      /// <value>
      /// <para><see langword="true"/> if enable drag; otherwise, <see langword="false"/>.</para>
      /// </value>
      public bool EnableDrag
      {
         get { return this.mEnableDrag; }
         set
         {
            if( mGrid == null )
            {
               throw new ObjectDisposedException( this.GetType().Name );
            }

            // Repeating the current value does nothing, so listeners are never added twice or
            // removed when they were never added.
            if( value != this.mEnableDrag )
            {
               this.mEnableDrag = value;

               if( value )
               {
                  this.hookDragEvents();
               }
               else
               {
                  // Clears a pending press so that a drag cannot start from a press recorded
                  // before dragging was turned off.
                  this.mMouseDownRow = null;
                  this.unhookDragEvents();
               }
            }
         }
      }

      /// <summary>
      /// Gets or sets a value indicating whether the grid can be dropped into by row items, or external data.
      /// </summary>
      /// <value>
      /// <para><see langword="true"/> if enable drop; otherwise, <see langword="false"/>.</para>
      /// </value>
      public bool EnableDrop
      {
         get { return this.mEnableDrop; }
         set
         {
            if( mGrid == null )
            {
               throw new ObjectDisposedException( this.GetType().Name );
            }

            if( value != this.mEnableDrop )
            {
               this.mEnableDrop = value;

               // Events are hooked before AllowDrop is set; the grid raises DragEnter, DragOver
               // and Drop only while AllowDrop is true.
               if( value )
               {
                  this.hookDropEvents();
                  this.mGrid.AllowDrop = true;
               }
               else
               {
                  // Turning drop off removes both markers first, so no adorner stays on the rows
                  // once DragLeave and Drop are no longer heard.
                  this.mGrid.AllowDrop = false;
                  this.removeInsertionAdorner();
                  this.removeParentAdorner();
                  this.unhookDropEvents();
               }
            }
         }
      }

      /// <summary>
      /// Gets or sets the default indicator type to be use when dropping data into this grid.
      /// </summary>
      /// <value>
      /// <para>The default indicator type.</para>
      /// </value>
      public DropIndicatorType DefaultIndicatorType
      {
         get { return this.mDefaultIndicatorType; }
         set
         {
            if( mGrid == null )
            {
               throw new ObjectDisposedException( this.GetType().Name );
            }

            // This value is only the starting indicator for each query; QueryCanDrop handlers may
            // replace it for a single position through the event args.
            if( value != this.mDefaultIndicatorType )
            {
               this.mDefaultIndicatorType = value;
            }
         }
      }

      /// <summary>
      /// Registers this controller with the per-event weak managers, so the grid's event lists hold
      /// it only weakly.
      /// </summary>
      private void hookDragEvents()
      {
         GridDragController.PreviewMouseDownEventManager.AddListener( this.mGrid, this );
         GridDragController.PreviewMouseUpEventManager.AddListener( this.mGrid, this );
         GridDragController.PreviewMouseMoveEventManager.AddListener( this.mGrid, this );
         GridDragController.PreviewKeyDownEventManager.AddListener( this.mGrid, this );

         // When the grid also implements IExtraMouseEvents, its extra left-button events are
         // routed to the same press and release handlers as the ordinary preview events.
         IExtraMouseEvents extraMouseEvents = this.mGrid as IExtraMouseEvents;

         if( extraMouseEvents != null )
         {
            GridDragController.ExtraPreviewMouseLeftButtonDownEventManager.AddListener( extraMouseEvents, this );
            GridDragController.ExtraPreviewMouseLeftButtonUpEventManager.AddListener( extraMouseEvents, this );
         }
      }

      /// <summary>
      /// Mirrors hookDragEvents exactly; a listener is removed only from the managers it was added
      /// to.
      /// </summary>
      private void unhookDragEvents()
      {
         GridDragController.PreviewMouseDownEventManager.RemoveListener( this.mGrid, this );
         GridDragController.PreviewMouseUpEventManager.RemoveListener( this.mGrid, this );
         GridDragController.PreviewMouseMoveEventManager.RemoveListener( this.mGrid, this );
         GridDragController.PreviewKeyDownEventManager.RemoveListener( this.mGrid, this );

         IExtraMouseEvents extraMouseEvents = this.mGrid as IExtraMouseEvents;

         if( extraMouseEvents != null )
         {
            GridDragController.ExtraPreviewMouseLeftButtonDownEventManager.RemoveListener( extraMouseEvents, this );
            GridDragController.ExtraPreviewMouseLeftButtonUpEventManager.RemoveListener( extraMouseEvents, this );
         }
      }

      /// <summary>
      /// Drop-side events; these are hooked only while EnableDrop is true and AllowDrop is set.
      /// </summary>
      private void hookDropEvents()
      {
         GridDragController.DragEnterEventManager.AddListener( this.mGrid, this );
         GridDragController.DragLeaveEventManager.AddListener( this.mGrid, this );
         GridDragController.DragOverEventManager.AddListener( this.mGrid, this );
         GridDragController.DropEventManager.AddListener( this.mGrid, this );
      }

      private void unhookDropEvents()
      {
         GridDragController.DragEnterEventManager.RemoveListener( this.mGrid, this );
         GridDragController.DragLeaveEventManager.RemoveListener( this.mGrid, this );
         GridDragController.DragOverEventManager.RemoveListener( this.mGrid, this );
         GridDragController.DropEventManager.RemoveListener( this.mGrid, this );
      }

      #region Dragging

      /// <summary>
      /// Records a candidate drag start. Presses on a TextBox, presses while the grid or row is
      /// being edited, and non-left buttons are ignored, so that cell editing keeps its own mouse
      /// behaviour.
      /// </summary>
      private void handlePreviewMouseDown( MouseButtonEventArgs e )
      {
         // Ensure that this wasn't triggered due to an edit event starting
         if( ( e.ChangedButton == MouseButton.Left ) && !( e.OriginalSource is TextBox ) && !( this.mGrid.IsBeingEdited ) )
         {
            // Resolves the row from the element directly under the pointer rather than from the
            // event source; findRow also accepts presses on a row selector.
            DataRow row = findRow( this.mGrid, Mouse.DirectlyOver as DependencyObject );

            // Ensure that this wasn't triggered due to an edit event starting
            if( ( row != null ) && !( row.IsBeingEdited ) )
            {
               this.mMouseDownRow = row;
               // Stored in grid coordinates, so that mouse-move can compare it with e.GetPosition
               // on the same grid.
               this.mMouseDownStartPoint = e.GetPosition( this.mGrid );
            }
         }
      }

      /// <summary>
      /// A left release before the drag threshold is crossed cancels the pending drag.
      /// </summary>
      private void handlePreviewMouseUp( MouseButtonEventArgs e )
      {
         if( e.ChangedButton == MouseButton.Left )
         {
            this.mMouseDownRow = null;
         }
      }

      /// <summary>
      /// Starts the drag once the pointer has moved far enough from the press point with the left
      /// button still down.
      /// </summary>
      private void handlePreviewMouseMove( MouseEventArgs e )
      {
         // If the left mouse button has been released or we lost mouse up by some reason, we reset the variables as well
         if( e.LeftButton != MouseButtonState.Pressed )
         {
            // Covers a release that happened outside the grid, where no mouse-up reached this
            // controller.
            this.mMouseDownRow = null;
         }

         if( this.mMouseDownRow != null )
         {
            Point currentPoint = e.GetPosition( this.mGrid );

            // Either axis on its own can trigger the drag, and each comparison is strictly greater
            // than the system distance. For example, with a horizontal minimum of 4, a move from X
            // = 100 to X = 104 waits, while X = 105 starts the drag.
            if( ( Math.Abs( currentPoint.X - this.mMouseDownStartPoint.X ) > SystemParameters.MinimumHorizontalDragDistance ) ||
                ( Math.Abs( currentPoint.Y - this.mMouseDownStartPoint.Y ) > SystemParameters.MinimumVerticalDragDistance ) )
            {
               // Ensure that this wasn't triggered due to an edit event starting
               if( !( this.mMouseDownRow.IsBeingEdited ) )
               {
                  // Cleared before the drag starts, so each press yields at most one drag, even
                  // though moves keep arriving during and after the operation.
                  this.mMouseDownRow = null;

                  // Prepare the data to be dragged
                  DataObject data = new DataObject();
                  // QueryBeginDrag handlers fill the DataObject and choose the allowed effects. If
                  // no handler runs, or the allowed effects stay None, no drag starts.
                  DragDropEffects effectsAllowed = this.setDragData( data );

                  if( effectsAllowed != DragDropEffects.None )
                  {
                     // Initiate drag
                     DragDropEffects effect = DragDrop.DoDragDrop( this.mGrid, data, effectsAllowed );
                     this.OnDroppedFrom( new DroppedFromEventArgs( effect ) );
                  }
               }
               else
               {
                  // An edit started between the press and the move cancels the pending drag
                  // instead of dragging a row that is being edited.
                  mMouseDownRow = null;
               }
            }
         }
      }

      /// <summary>
      /// Escape before the threshold is crossed drops the pending press, so a later move does not
      /// start a drag.
      /// </summary>
      private void handlePreviewKeyDown( KeyEventArgs e )
      {
         if( ( e.Key == Key.Escape ) &&
             ( this.mMouseDownRow != null ) )
         {
            this.mMouseDownRow = null;
         }
      }

      #endregion

      #region Dropping

      /// <summary>
      /// Runs when a drag first enters the grid: it computes the position, asks the host whether
      /// the drop is allowed, shows markers if so, and sets e.Effects for the cursor.
      /// </summary>
      private void handleDragEnter( DragEventArgs e )
      {
         // Writes its results straight into the shared fields, which are read later by DragOver,
         // the adorners and handleDrop.
         findInsertionIndex( this.mGrid, e.OriginalSource as DependencyObject, out this.mOverInsertionIndex, out this.mBetweenInsertionIndex, out this.mInsertionDirection, out this.mTargetRow );

         // Starts from the default indicator on each query; getSupportedEffects writes back
         // whatever a handler chose.
         DropIndicatorType indicatorType = this.mDefaultIndicatorType;
         // We need to zero out parent row to get correct info about supported drop effects (since Ctrl key might be already down when entering grid with drag operation)
         this.updateParentRowIndex( -1 );
         // The index read here is the one just reset. Re-applying it after the query refreshes
         // mParentRow only when the index is zero or greater.
         int tempParentRowIndex = this.mParentRowIndex;
         DragDropEffects supportedEffects = this.getSupportedEffects( e.Data, e.AllowedEffects, this.mOverInsertionIndex, this.mBetweenInsertionIndex, ref indicatorType );
         this.updateParentRowIndex( tempParentRowIndex );

         // A drop counts as allowed only if the host's supported effects include Copy, Move or
         // Link.
         bool effectSupported = canDrop( supportedEffects );

         // A refused drop clears every position field, so that a Drop arriving without a later
         // DragOver gets negative indexes, and getDropEffects then returns None.
         if( effectSupported == false )
         {
            this.mTargetRow = null;
            this.mParentRow = null;
            this.mOverInsertionIndex = -1;
            this.mBetweenInsertionIndex = -1;
            this.mInsertionDirection = InsertionDirection.Before;
         }

         if( effectSupported )
         {
            if( this.mTargetRow != null )
            {
               // No marker is created when there is no target row, for example over an empty grid,
               // where findInsertionIndex still returns index 0.
               createInsertionAdorner( indicatorType );
            }

            if( this.mParentRow != null )
            {
               createParentAdorner();
            }
         }

         // Marked as handled so the grid's own handlers do not change the effects chosen here.
         e.Effects = this.getDropEffects( e.AllowedEffects, supportedEffects );
         e.Handled = true;
      }

      /// <summary>
      /// The markers are removed whenever the pointer leaves the grid. They are created again on
      /// the next DragEnter or DragOver.
      /// </summary>
      private void handleDragLeave( DragEventArgs e )
      {
         this.removeInsertionAdorner();
         this.removeParentAdorner();

         e.Handled = true;
      }

      /// <summary>
      /// Repeats the position and permission check on every DragOver, moves or recreates the
      /// markers, auto-scrolls near edges and raises the public DragOver event.
      /// </summary>
      private void handleDragOver( DragEventArgs e )
      {
         findInsertionIndex( this.mGrid, e.OriginalSource as DependencyObject, out this.mOverInsertionIndex, out this.mBetweenInsertionIndex, out this.mInsertionDirection, out this.mTargetRow );

         DropIndicatorType indicatorType = this.mDefaultIndicatorType;
         // Keeps the parent index across the host query, the same save-and-restore that
         // handleDragEnter does.
         int tempParentRowIndex = this.mParentRowIndex;
         DragDropEffects supportedEffects = this.getSupportedEffects( e.Data, e.AllowedEffects, this.mOverInsertionIndex, this.mBetweenInsertionIndex, ref indicatorType );
         // Captured before the saved index is re-applied, so the comparison below can tell whether
         // the parent row changed during this pass.
         DataRow tempParentRow = this.mParentRow;
         this.updateParentRowIndex( tempParentRowIndex );

         bool effectSupported = canDrop( supportedEffects );

         if( effectSupported == false )
         {
            this.removeInsertionAdorner();
            this.removeParentAdorner();
            this.mTargetRow = null;
            this.mParentRow = null;
            this.mOverInsertionIndex = -1;
            this.mBetweenInsertionIndex = -1;
            this.mInsertionDirection = InsertionDirection.Before;
         }

         if( effectSupported )
         {
            if( mTargetRow != null )
            {
               // DragLeave removes the marker without clearing mTargetRow, so one is created here
               // again; otherwise the existing adorner is only given the new direction and
               // indicator.
               if( this.mInsertionAdorner == null )
               {
                  this.createInsertionAdorner( indicatorType );
               }
               else
               {
                  this.updateInsertionAdorner( indicatorType );
               }

               // Auto-scrolling is tied to having a target row, because the scrolling code looks
               // up the scroll viewer from that row.
               this.autoScroll();
            }

            // A changed parent row always gets a fresh marker. With an unchanged parent, a missing
            // marker is created and a stale one is removed when there is no parent.
            if( this.mParentRow != tempParentRow )
            {
               this.removeParentAdorner();

               if( this.mParentRow != null )
               {
                  this.createParentAdorner();
               }
            }
            else
            {
               if( this.mParentRow != null )
               {
                  if( this.mParentAdorner == null )
                  {
                     this.createParentAdorner();
                  }
               }
               else if( this.mParentAdorner != null )
               {
                  this.removeParentAdorner();
               }
            }

            // Maps the target container back to its data item so handlers see the bound object;
            // null when no row is targeted.
            object targetItem = ( this.mTargetRow != null ) ? this.mGrid.GetItemFromContainer( this.mTargetRow ) : null;
            // Raised only when the drop is allowed. e.Effects here is still the incoming value,
            // because the new effects are assigned just below.
            this.OnDragOver( new DragOverEventArgs( e.Data, e.Source, e.OriginalSource, e.AllowedEffects, e.Effects, null, this.mOverInsertionIndex, this.mBetweenInsertionIndex, targetItem ) );
         }

         e.Effects = this.getDropEffects( e.AllowedEffects, supportedEffects );
         e.Handled = true;
      }

      /// <summary>
      /// Performs the drop at the position stored by the last DragEnter or DragOver. It asks the
      /// host once more whether the drop is allowed and then lets the Drop handlers do the work.
      /// </summary>
      private void handleDrop( DragEventArgs e )
      {
         try
         {
            DropIndicatorType indicatorType = this.mDefaultIndicatorType;
            // The pointer position is not computed again here; the stored indexes are passed to
            // the host, which may refuse the drop even though DragOver accepted it.
            DragDropEffects supportedEffects = this.getSupportedEffects( e.Data, e.AllowedEffects, this.mOverInsertionIndex, this.mBetweenInsertionIndex, ref indicatorType );
            bool dropValid = canDrop( supportedEffects );

            if( dropValid )
            {
               // The effect passed to Drop is already narrowed to one of Copy or Move by
               // getDropEffects. Whatever the handlers leave in args.Effects is reported back to
               // the drag source.
               e.Effects = this.dropData( e.Data, mOverInsertionIndex, mBetweenInsertionIndex, this.getDropEffects( e.AllowedEffects, supportedEffects ), indicatorType );
            }
            else
            {
               e.Effects = DragDropEffects.None;
            }
         }
         finally
         {
            // Runs even when a Drop handler throws, so the markers never stay on screen after the
            // drop ends.
            removeInsertionAdorner();
            removeParentAdorner();
            e.Handled = true;
         }
      }

      #endregion

      #region Private Methods

      /// <summary>
      /// Lets QueryBeginDrag handlers fill the outgoing data and return the effects they permit;
      /// the default of the args decides the result when no handler is attached.
      /// </summary>
      private DragDropEffects setDragData( IDataObject data )
      {
         BeginDragEventArgs args = new BeginDragEventArgs( data );
         this.OnQueryBeginDrag( args );
         return args.AllowedEffects;
      }

      /// <summary>
      /// Builds the CanDrop args from the current position and indicator, raises QueryCanDrop and
      /// hands back the effects and indicator the handlers chose.
      /// </summary>
      private DragDropEffects getSupportedEffects( IDataObject dataObject, DragDropEffects allowedEffects, int overInsertionIndex, int betweenInsertionIndex, ref DropIndicatorType indicatorType )
      {
         CanDropEventArgs args = new CanDropEventArgs( dataObject, allowedEffects, null, overInsertionIndex, betweenInsertionIndex, indicatorType );
         this.OnQueryCanDrop( args );
         // The indicator is passed by ref because a handler may pick a different marker style,
         // such as onto-item instead of between-items, for this position.
         indicatorType = args.IndicatorType;
         return args.SupportedEffects;
      }

      /// <summary>
      /// Raises Drop with the chosen effect and returns the effect the handlers left, which becomes
      /// the result of the drag operation.
      /// </summary>
      private DragDropEffects dropData( IDataObject dataObject, int overInsertionIndex, int betweenInsertionIndex, DragDropEffects effects, DropIndicatorType indicatorType )
      {
         DropEventArgs args = new DropEventArgs( dataObject, null, overInsertionIndex, betweenInsertionIndex, effects, indicatorType );
         this.OnDrop( args );
         return args.Effects;
      }

      /// <summary>
      /// Flags are tested by mask. For example, Copy | Scroll gives true, while Scroll alone or
      /// None gives false.
      /// </summary>
      private static bool canDrop( DragDropEffects supportedEffects )
      {
         return ( supportedEffects & ( DragDropEffects.Link | DragDropEffects.Copy | DragDropEffects.Move ) ) != 0;
      }

      /// <summary>
      /// Stores a parent item index after clamping it and refreshes mParentRow from it. An
      /// out-of-range value becomes -1; with 4 items, 7 or -5 both give -1.
      /// </summary>
      private void updateParentRowIndex( int value )
      {
         if( value != this.mParentRowIndex )
         {
            if( ( value >= -1 ) && ( value < this.mGrid.Items.Count ) )
            {
               this.mParentRowIndex = value;
            }
            else
            {
               this.mParentRowIndex = -1;
            }
         }

         // Only a valid index updates mParentRow. At -1 the previous row reference stays as it
         // was, and "as" gives null when the item's container is not a DataRow.
         if( this.mParentRowIndex >= 0 )
         {
            this.mParentRow = ( this.mGrid.GetContainerFromItem( this.mGrid.Items[ this.mParentRowIndex ] ) as DataRow );
         }
      }

      /// <summary>
      /// Replaces any existing insertion marker with a new one on mTargetRow, using the current
      /// direction and the given indicator style.
      /// </summary>
      private void createInsertionAdorner( DropIndicatorType indicatorType )
      {
         // Ensure all adorners are removed before creating a new one
         if( this.mInsertionAdorner != null )
         {
            this.removeInsertionAdorner();
         }

         if( this.mTargetRow != null )
         {
            // The layer lookup can return null, for example when the row has no adorner decorator
            // above it. No marker is then added and both fields stay null.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer( this.mTargetRow );

            if( layer != null )
            {
               this.mInsertionAdornerLayer = layer;
               this.mInsertionAdorner = new InsertionAdorner( this.mTargetRow, this.mInsertionDirection );
               this.mInsertionAdorner.IndicatorType = indicatorType;
               this.mInsertionAdornerLayer.Add( mInsertionAdorner );
            }
         }
      }

      /// <summary>
      /// Same pattern as createInsertionAdorner, but the parent marker is always an onto-item
      /// indicator attached to mParentRow.
      /// </summary>
      private void createParentAdorner()
      {
         // Ensure all adorners are removed before creating a new one
         if( this.mParentAdorner != null )
         {
            this.removeParentAdorner();
         }

         if( this.mParentRow != null )
         {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer( this.mParentRow );

            if( layer != null )
            {
               this.mParentAdornerLayer = layer;
               // Direction has no effect here, since onto-item markers are drawn at mid-height
               // regardless of direction.
               this.mParentAdorner = new InsertionAdorner( this.mParentRow, InsertionDirection.Before );
               this.mParentAdorner.IndicatorType = DropIndicatorType.OntoItem;
               this.mParentAdornerLayer.Add( mParentAdorner );
            }
         }
      }

      /// <summary>
      /// Both layer and adorner must be present; the pair is always set and cleared together, so a
      /// half-created marker never reaches Remove.
      /// </summary>
      private void removeInsertionAdorner()
      {
         if( ( this.mInsertionAdorner != null ) && ( this.mInsertionAdornerLayer != null ) )
         {
            this.mInsertionAdornerLayer.Remove( this.mInsertionAdorner );
            this.mInsertionAdorner = null;
            this.mInsertionAdornerLayer = null;
         }
      }

      private void removeParentAdorner()
      {
         if( ( this.mParentAdorner != null ) && ( this.mParentAdornerLayer != null ) )
         {
            this.mParentAdornerLayer.Remove( this.mParentAdorner );
            this.mParentAdorner = null;
            this.mParentAdornerLayer = null;
         }
      }

      /// <summary>
      /// Changes the existing marker in place. Both are dependency properties marked AffectsRender,
      /// so setting them redraws the marker without recreating it.
      /// </summary>
      private void updateInsertionAdorner( DropIndicatorType indicatorType )
      {
         if( this.mInsertionAdorner != null )
         {
            this.mInsertionAdorner.InsertionDirection = this.mInsertionDirection;
            this.mInsertionAdorner.IndicatorType = indicatorType;
         }
      }

      /// <summary>
      /// Turns the allowed and supported flags into the effect shown and used: None when either
      /// stored index is negative, otherwise their intersection.
      /// </summary>
      private DragDropEffects getDropEffects( DragDropEffects allowedEffects, DragDropEffects supportedEffects )
      {
         if( ( this.mBetweenInsertionIndex >= 0 ) &&
             ( this.mOverInsertionIndex >= 0 ) )
         {
            // returns the intersection between allowed and supported effects
            DragDropEffects effect = allowedEffects & supportedEffects;

            // Forcing effect to "Copy" or "Move" when both would otherwise be allowed
            if( effect == ( DragDropEffects.Copy | DragDropEffects.Move ) )
            {
               // Either Ctrl key selects Copy and no Ctrl selects Move. Any other combination,
               // such as Copy | Link, is returned unchanged.
               if( Keyboard.IsKeyDown( Key.LeftCtrl ) || Keyboard.IsKeyDown( Key.RightCtrl ) )
               {
                  effect = DragDropEffects.Copy;
               }
               else
               {
                  effect = DragDropEffects.Move;
               }
            }

            return effect;
         }
         else
         {
            return DragDropEffects.None;
         }
      }

      /// <summary>
      /// Maps the element under the pointer to an insertion gap and target row, whose result every
      /// drop handler stores.
      /// </summary>
      private static void findInsertionIndex( DataGridControl grid, DependencyObject draggedOverElement, out int overIndex, out int betweenIndex, out InsertionDirection direction, out DataRow targetRow )
      {
         // Find the data over which the dragged data is being dragged (targetRow)
         // and find the collection of data it belongs to
         int numberItems = grid.Items.Count;

         // With items present, the row under the pointer is found first. The "beside the last row"
         // case then lets a drop below the final row append to the list.
         if( numberItems > 0 )
         {
            targetRow = findRow( grid, draggedOverElement );

            // The row is split at half its height: upper half gives Before, lower half gives
            // After. For example, with 5 items and the pointer in the lower half of item 2,
            // betweenIndex is 3 and overIndex is 2; in the upper half both are 2.
            if( targetRow != null )
            {
               // Find if the matching of the target container inside the Items collection
               // responding to Mousemove left/right at middle Before or After.
               if( getMousePosition( targetRow ).Y < ( targetRow.ActualHeight / 2 ) )
               {
                  direction = InsertionDirection.Before;
               }
               else
               {
                  direction = InsertionDirection.After;
               }

               // We set between index equal to before target index, and change it if insertion direction is after
               betweenIndex = grid.Items.IndexOf( grid.GetItemFromContainer( targetRow ) );

               if( direction == InsertionDirection.After )
               {
                  betweenIndex++;
               }
            }
            else
            {
               // No row is under the pointer, so the code checks whether the visible area ends
               // with the last item.
               int firstVisibleItemIndex;
               int lastVisibleItemIndex;

               // If the visible area could be found (lastVisibleItemItem = -1 if it couldn't)
               // We check if the last visible row is dragged over
               if( findVisibleItemIndexes( grid, draggedOverElement, out firstVisibleItemIndex, out lastVisibleItemIndex ) &&
                   ( lastVisibleItemIndex == ( grid.Items.Count - 1 ) ) )
               {
                  // Pointing below the final visible row when it is the last item appends. With 5
                  // items, betweenIndex is 5, the direction is After, overIndex is 4 and the
                  // marker goes under item 4.
                  targetRow = ( grid.GetContainerFromItem( grid.Items[ lastVisibleItemIndex ] ) as DataRow );
                  betweenIndex = grid.Items.Count;
                  direction = InsertionDirection.After;
               }
               else
               {
                  // Any other empty space gives betweenIndex -1 and, through the After rule below,
                  // overIndex -2, which getDropEffects treats as no drop.
                  targetRow = null;
                  betweenIndex = -1;
                  direction = InsertionDirection.After;
               }
            }
         }
         else
         {
            // An empty grid accepts a drop at position 0 with no row to mark, so both indexes are
            // 0.
            targetRow = null;
            betweenIndex = 0;
            direction = InsertionDirection.Before;
         }

         // overIndex is the item the gap belongs to: the gap itself for Before, and the item above
         // the gap for After.
         if( direction == InsertionDirection.After )
         {
            overIndex = betweenIndex - 1;
         }
         else
         {
            overIndex = betweenIndex;
         }
      }

      // Helper method to find a row at desired x,y coordinate
      private static DataRow findRow( DataGridControl grid, DependencyObject draggedOverElement )
      {
         // Check if row has been hit directly.
         DataRow targetRow = TreeUtility.FindAncestor<DataRow>( draggedOverElement );

         // When the pointer is not inside a row, a hit on a row selector is matched to a row by
         // comparing vertical positions.
         if( targetRow == null )
         {
            // Take the row selector into consideration.
            RowSelector rowSelector = TreeUtility.FindAncestor<RowSelector>( draggedOverElement );

            if( rowSelector != null )
            {
               int firstVisibleItemIndex;
               int lastVisibleItemIndex;

               // Only realised rows in the visible range are scanned, since rows outside it may
               // have no container.
               if( findVisibleItemIndexes( grid, draggedOverElement, out firstVisibleItemIndex, out lastVisibleItemIndex ) )
               {
                  // Get the mouse position relatively to the DetailConfiguration since this is where the items are.
                  Point mousePosition = getMousePosition( grid );

                  for( int i = firstVisibleItemIndex; i <= lastVisibleItemIndex; i++ )
                  {
                     DataRow row = grid.GetContainerFromItem( grid.Items[ i ] ) as DataRow;

                     if( row != null )
                     {
                        // Only the vertical span matters, so the rectangle has zero width. A row
                        // at Y = 40 with height 20 in grid coordinates spans 40 to 60.
                        Rect testRect = row.TransformToAncestor( grid ).TransformBounds( new Rect( 0, 0, 0, row.RenderSize.Height ) );

                        // Both bounds are inclusive, so a pointer exactly on a shared edge matches
                        // the upper of the two rows, which comes first in the loop.
                        if( ( mousePosition.Y >= testRect.Y ) && ( mousePosition.Y <= testRect.Bottom ) )
                        {
                           targetRow = row;
                           break;
                        }
                     }
                  }
               }
            }
         }

         return targetRow;
      }

      /// <summary>
      /// Finds the first and last visible item indexes and returns whether it could. Tableflow
      /// views use hit testing, and other table views read the scroll viewer offsets.
      /// </summary>
      private static bool findVisibleItemIndexes( DataGridControl grid, DependencyObject gridVisual, out int firstVisibleItemIndex, out int lastVisibleItemIndex )
      {
         if( grid.View is TableflowView )
         {
            TableflowViewItemsHost host = TreeUtility.FindAncestor<TableflowViewItemsHost>( gridVisual );

            if( host != null )
            {
               // The point (0, 0) of the items host is its top-left corner, so the row found there
               // is the first visible one.
               HitTestResult testResult = VisualTreeHelper.HitTest( host, new Point( 0, 0 ) );

               if( ( testResult != null ) && ( testResult.VisualHit != null ) )
               {
                  DataRow firstDataRow = TreeUtility.FindAncestor<DataRow>( testResult.VisualHit );

                  if( firstDataRow != null )
                  {
                     firstVisibleItemIndex = grid.Items.IndexOf( grid.GetItemFromContainer( firstDataRow ) );

                     // One pixel above the bottom edge stays inside the host, so the row hit there
                     // is the last visible one, including a partly shown row.
                     testResult = VisualTreeHelper.HitTest( host, new Point( 0, host.ActualHeight - 1 ) );

                     if( ( testResult != null ) && ( testResult.VisualHit != null ) )
                     {
                        DataRow lastDataRow = TreeUtility.FindAncestor<DataRow>( testResult.VisualHit );

                        if( lastDataRow != null )
                        {
                           lastVisibleItemIndex = grid.Items.IndexOf( grid.GetItemFromContainer( lastDataRow ) );
                           return true;
                        }
                     }
                  }
               }
            }

            // Any failed step in the Tableflow branch returns -1 for both indexes with false,
            // without trying the scroll-viewer path.
            firstVisibleItemIndex = lastVisibleItemIndex = -1;
            return false;
         }

         // Other views take their numbers from the nearest TableViewScrollViewer above the
         // element.
         TableViewScrollViewer viewport = TreeUtility.FindAncestor<TableViewScrollViewer>( gridVisual );

         if( viewport != null )
         {
            // The offset and viewport height are used as item counts. With VerticalOffset 3.0 and
            // ViewportHeight 10, the first index is 3 and the last is floor(3 + 10 - 1) = 12.
            double viewportItems = viewport.ViewportHeight;
            double viewportTopItem = viewport.VerticalOffset;
            firstVisibleItemIndex = ( int )Math.Floor( viewportTopItem );
            lastVisibleItemIndex = ( int )Math.Floor( ( viewportTopItem + viewportItems ) - 1 );

            // Check that the first and last items are between range of items
            firstVisibleItemIndex = Math.Max( 0, Math.Min( grid.Items.Count - 1, firstVisibleItemIndex ) );
            // Both indexes are clamped into the range 0 to Items.Count - 1. With 8 items, the 12 from
            // the example becomes 7.
            lastVisibleItemIndex = Math.Max( 0, Math.Min( grid.Items.Count - 1, lastVisibleItemIndex ) );
            return true;
         }

         // No recognised host or scroll viewer: -1 for both indexes and false, which callers treat
         // as "visible range unknown".
         firstVisibleItemIndex = lastVisibleItemIndex = -1;
         return false;
      }

      /// <summary>
      /// Gets the cursor position relative to a visual, reading it from the operating system rather
      /// than from a WPF event.
      /// </summary>
      private static Point getMousePosition( Visual relativeTo )
      {
         if( relativeTo == null )
         {
            throw new ArgumentNullException( "relativeTo" );
         }

         // GetCursorPos gives screen coordinates, which PointFromScreen turns into the visual's
         // own coordinate space.
         NativeMethods.POINT p;
         NativeMethods.GetCursorPos( out p );

         return relativeTo.PointFromScreen( new Point( p.X, p.Y ) );
      }

      /// <summary>
      /// Scrolls one line when the pointer or target row is at an edge of the visible area.
      /// DragOver keeps firing while the pointer rests, so scrolling repeats until the pointer
      /// moves away.
      /// </summary>
      private void autoScroll()
      {
         // Nothing can scroll without items, and the scroll viewer is found from the target row.
         if( this.mGrid.Items.Count == 0 ||
             this.mTargetRow == null )
         {
            return;
         }

         if( this.mGrid.View is TableflowView )
         {
            TableflowViewItemsHost host = TreeUtility.FindAncestor<TableflowViewItemsHost>( this.mTargetRow );

            if( host != null )
            {
               double height = host.ActualHeight;
               // The edge band is 16 units tall, but no more than a third of the host height, so
               // small grids keep a middle area that does not scroll. For example, with a height
               // of 30 the band is 10: Y ≤ 10 scrolls up and Y ≥ 20 scrolls down.
               double scrollDelimiter = 16;

               if( height < ( scrollDelimiter * 3 ) )
               {
                  scrollDelimiter = height / 3;
               }

               // Check if we should scroll
               double mouseY = getMousePosition( host ).Y;

               if( mouseY <= scrollDelimiter )
               {
                  this.scrollUp();
               }
               else if( mouseY >= ( height - scrollDelimiter ) )
               {
                  this.scrollDown();
               }
            }
         }
         else
         {
            // Other views scroll by which row is targeted instead of by pointer distance from the
            // edge.
            int firstVisibleItemIndex;
            int lastVisibleItemIndex;

            // If the visible area could be found (lastVisibleItemItem = -1 if it couldn't)
            // We check if the target row is at the edge of the visible area
            if( findVisibleItemIndexes( this.mGrid, this.mTargetRow, out firstVisibleItemIndex, out lastVisibleItemIndex ) )
            {
               // Inserting above the first visible row scrolls up, and inserting below the last
               // visible row scrolls down.
               if( ( this.mTargetRow == this.mGrid.GetContainerFromItem( this.mGrid.Items[ firstVisibleItemIndex ] ) ) &&
                   ( this.mInsertionDirection == InsertionDirection.Before ) )
               {
                  this.scrollUp();
               }
               else if( ( this.mTargetRow == this.mGrid.GetContainerFromItem( this.mGrid.Items[ lastVisibleItemIndex ] ) ) &&
                        ( this.mInsertionDirection == InsertionDirection.After ) )
               {
                  this.scrollDown();
               }
               else if( ( lastVisibleItemIndex < ( this.mGrid.Items.Count - 1 ) ) &&
                        ( this.mTargetRow == this.mGrid.GetContainerFromItem( this.mGrid.Items[ lastVisibleItemIndex + 1 ] ) ) )
               {
                  // Also scrolls down when the target is the row just past the visible range,
                  // which happens with a partly shown row at the bottom.
                  this.scrollDown();
               }
            }
         }
      }

      /// <summary>
      /// Uses the nearest ScrollViewer above the target row; with no viewer found nothing happens.
      /// </summary>
      private void scrollDown()
      {
         ScrollViewer scrollViewer = TreeUtility.FindAncestor<ScrollViewer>( this.mTargetRow );

         if( scrollViewer != null )
         {
            scrollViewer.LineDown();
         }
      }

      private void scrollUp()
      {
         ScrollViewer scrollViewer = TreeUtility.FindAncestor<ScrollViewer>( this.mTargetRow );

         if( scrollViewer != null )
         {
            scrollViewer.LineUp();
         }
      }
      #endregion

      #region IWeakEventListener Members

      /// <summary>
      /// Routes every weak event to its handler by manager type. Events from any sender other than
      /// this controller's grid, or with unexpected args, are ignored.
      /// </summary>
      [SuppressMessage( "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity" )]
      public bool ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
      {
         // The ordinary preview press and the extra left-button press share one handler, which
         // itself filters for the left button.
         if( ( managerType == typeof( GridDragController.PreviewMouseDownEventManager ) ) ||
             ( managerType == typeof( GridDragController.ExtraPreviewMouseLeftButtonDownEventManager ) ) )
         {
            MouseButtonEventArgs args = e as MouseButtonEventArgs;

            if( ( args != null ) &&
                ( sender == this.mGrid ) )
            {
               this.handlePreviewMouseDown( args );
            }

            // True is returned for every recognised manager, even when the event was skipped
            // because of its sender or args.
            return true;
         }

         if( ( managerType == typeof( GridDragController.PreviewMouseUpEventManager ) ) ||
             ( managerType == typeof( GridDragController.ExtraPreviewMouseLeftButtonUpEventManager ) ) )
         {
            MouseButtonEventArgs args = e as MouseButtonEventArgs;

            if( ( args != null ) &&
                ( sender == this.mGrid ) )
            {
               this.handlePreviewMouseUp( args );
            }

            return true;
         }

         if( managerType == typeof( GridDragController.PreviewMouseMoveEventManager ) )
         {
            MouseEventArgs args = e as MouseEventArgs;

            if( ( args != null ) &&
                ( sender == this.mGrid ) )
            {
               this.handlePreviewMouseMove( args );
            }

            return true;
         }

         if( managerType == typeof( GridDragController.PreviewKeyDownEventManager ) )
         {
            KeyEventArgs args = e as KeyEventArgs;

            if( ( args != null ) &&
                ( sender == this.mGrid ) )
            {
               this.handlePreviewKeyDown( args );
            }

            return true;
         }

         if( managerType == typeof( GridDragController.DragEnterEventManager ) )
         {
            DragEventArgs args = e as DragEventArgs;

            if( ( args != null ) &&
                ( sender == this.mGrid ) )
            {
               this.handleDragEnter( args );
            }

            return true;
         }

         if( managerType == typeof( GridDragController.DragLeaveEventManager ) )
         {
            DragEventArgs args = e as DragEventArgs;

            if( ( args != null ) &&
                ( sender == this.mGrid ) )
            {
               this.handleDragLeave( args );
            }

            return true;
         }

         if( managerType == typeof( GridDragController.DragOverEventManager ) )
         {
            DragEventArgs args = e as DragEventArgs;

            if( ( args != null ) &&
                ( sender == this.mGrid ) )
            {
               this.handleDragOver( args );
            }

            return true;
         }

         if( managerType == typeof( GridDragController.DropEventManager ) )
         {
            DragEventArgs args = e as DragEventArgs;

            if( ( args != null ) &&
                ( sender == this.mGrid ) )
            {
               this.handleDrop( args );
            }

            return true;
         }

         // False is returned only for a manager type this controller never registered with.
         return false;
      }
      #endregion

      #region Public Events

      /// <summary>
      /// Where the insertion marker sits relative to the target row: Before draws on its top edge
      /// and After on its bottom edge.
      /// </summary>
      private enum InsertionDirection
      {
         Before,
         After
      }

      /// <summary>
      /// Occurs when a drag is being initiated on the data grid.
      /// </summary>
      public event EventHandler<BeginDragEventArgs> QueryBeginDrag;
      /// <summary>
      /// Raises the <see cref="GridDragController.QueryBeginDrag"/> event.
      /// </summary>
      /// <param name="e">The <see cref="BeginDragEventArgs"/> instance containing the event data.</param>
      protected virtual void OnQueryBeginDrag( BeginDragEventArgs e )
      {
         // The delegate is copied to a local so that the null test and the call use the same
         // invocation list. The same pattern is used by every raiser below.
         EventHandler<BeginDragEventArgs> handler = this.QueryBeginDrag;

         if( handler != null )
         {
            handler( this, e );
         }
      }

      /// <summary>
      /// Occurs when a drop is being considered on the data grid.
      /// </summary>
      public event EventHandler<CanDropEventArgs> QueryCanDrop;
      /// <summary>
      /// Raises the <see cref="GridDragController.QueryCanDrop"/> event.
      /// </summary>
      /// <param name="e">The <see cref="CanDropEventArgs"/> instance containing the event data.</param>
      protected virtual void OnQueryCanDrop( CanDropEventArgs e )
      {
         // Raised for every DragEnter, DragOver and Drop; its args are the only way the host can
         // allow a drop or change the indicator.
         EventHandler<CanDropEventArgs> handler = this.QueryCanDrop;

         if( handler != null )
         {
            handler( this, e );
         }
      }

      /// <summary>
      /// Occurs when a drop is performed on the data grid.
      /// </summary>
      public event EventHandler<DropEventArgs> Drop;
      /// <summary>
      /// Raises the <see cref="GridDragController.Drop"/> event.
      /// </summary>
      /// <param name="e">The <see cref="DropEventArgs"/> instance containing the event data.</param>
      protected virtual void OnDrop( DropEventArgs e )
      {
         // Raised only after a final QueryCanDrop allowed the drop. The handler's Effects result
         // is what DoDragDrop returns to the source.
         EventHandler<DropEventArgs> handler = this.Drop;

         if( handler != null )
         {
            handler( this, e );
         }
      }

      /// <summary>
      /// Occurs when a drag operation on the data grid has completed.
      /// </summary>
      public event EventHandler<DroppedFromEventArgs> DroppedFrom;
      /// <summary>
      /// Raises the <see cref="GridDragController.DroppedFrom"/> event.
      /// </summary>
      /// <param name="e">The <see cref="DroppedFromEventArgs"/> instance containing the event data.</param>
      protected virtual void OnDroppedFrom( DroppedFromEventArgs e )
      {
         // Raised on the source grid after DoDragDrop returns, with the effect the target chose,
         // which may be None if the drag was cancelled.
         EventHandler<DroppedFromEventArgs> handler = this.DroppedFrom;

         if( handler != null )
         {
            handler( this, e );
         }
      }

      /// <summary>
      /// Occurs when a DragOver is performed e.g. an entry is being dragged over the Grid - but no drops have occured, yet.
      /// </summary>
      public event EventHandler<DragOverEventArgs> DragOver;
      /// <summary>
      /// Raises the <see cref="GridDragController.DragOver"/> event.
      /// </summary>
      /// <param name="e">The <see cref="DragOverEventArgs"/> instance containing the event data.</param>
      protected virtual void OnDragOver( DragOverEventArgs e )
      {
         // Raised only while the drop is allowed, with the data item under the marker, or null.
         EventHandler<DragOverEventArgs> handler = this.DragOver;

         if( handler != null )
         {
            handler( this, e );
         }
      }
      #endregion

      /// <summary>
      /// Draws a drop marker over one DataRow: two facing triangles, joined by a line for
      /// between-items, placed at the top, bottom or middle of the row.
      /// </summary>
      private class InsertionAdorner : Adorner
      {
         /// <summary>
         /// Shared by all instances; both objects are frozen in the static constructor, which makes
         /// them read-only and usable in every render.
         /// </summary>
         private static Pen mPen;
         private static PathGeometry mTriangle;
         public static readonly DependencyProperty InsertionDirectionProperty;
         public static readonly DependencyProperty IndicatorTypeProperty;

         /// <summary>
         /// Registers the two render-affecting properties and builds the shared pen and triangle
         /// once per application domain.
         /// </summary>
         [SuppressMessage( "Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline" )]
         static InsertionAdorner()
         {
            // AffectsRender makes any change to the direction, such as one made by
            // updateInsertionAdorner, schedule a fresh OnRender.
            InsertionAdorner.InsertionDirectionProperty = DependencyProperty.Register(
               "InsertionDirection",
               typeof( InsertionDirection ),
               typeof( InsertionAdorner ),
               new FrameworkPropertyMetadata( InsertionDirection.Before, FrameworkPropertyMetadataOptions.AffectsRender ) );

            // Defaults to None, which draws nothing until the controller sets a real indicator
            // type.
            InsertionAdorner.IndicatorTypeProperty = DependencyProperty.Register(
               "IndicatorType",
               typeof( DropIndicatorType ),
               typeof( InsertionAdorner ),
               new FrameworkPropertyMetadata( DropIndicatorType.None, FrameworkPropertyMetadataOptions.AffectsRender ) );

            mPen = new Pen();
            // Black with alpha 180 out of 255, so the marker is partly see-through over the row;
            // the brush also fills the triangles.
            mPen.Brush = new SolidColorBrush( Color.FromArgb( 180, 0, 0, 0 ) );
            mPen.Thickness = 2;
            mPen.Freeze();

            // The triangle has its tip at (5, 0) and its base from (0, -5) to (0, 5), so it is 10
            // units tall and points right. The segments are not stroked, so the shape is only
            // filled.
            const int width = 5;
            LineSegment topSegment = new LineSegment( new Point( 0, -width ), false );
            topSegment.Freeze();

            LineSegment bottomSegment = new LineSegment( new Point( 0, width ), false );
            bottomSegment.Freeze();

            PathFigure figure = new PathFigure();
            figure.StartPoint = new Point( width, 0 );
            figure.Segments.Add( topSegment );
            figure.Segments.Add( bottomSegment );
            figure.Freeze();

            // Built only once, so rendering never allocates geometry.
            mTriangle = new PathGeometry();
            mTriangle.Figures.Add( figure );
            mTriangle.Freeze();
         }


         public InsertionAdorner( DataRow adornedRow, InsertionDirection insertionDirection )
            : base( adornedRow )
         {
            this.InsertionDirection = insertionDirection;
            // Keeps the marker out of hit testing, so DragOver's OriginalSource stays on the
            // grid's own elements, where findRow can still find the row.
            this.IsHitTestVisible = false;
         }


         public InsertionDirection InsertionDirection
         {
            get { return ( InsertionDirection )this.GetValue( InsertionDirectionProperty ); }
            set { this.SetValue( InsertionDirectionProperty, value ); }
         }

         public DropIndicatorType IndicatorType
         {
            get { return ( DropIndicatorType )this.GetValue( IndicatorTypeProperty ); }
            set { this.SetValue( IndicatorTypeProperty, value ); }
         }

         /// <summary>
         /// Draws nothing for None, a line plus two triangles for BetweenItems, and only the two
         /// triangles for any other type, such as OntoItem.
         /// </summary>
         protected override void OnRender( DrawingContext drawingContext )
         {
            if( drawingContext == null )
            {
               return;
            }

            if( this.IndicatorType == DropIndicatorType.None )
            {
               return;
            }

            Point startPoint;
            Point endPoint;
            // Gets the two ends of the marker in the row's own coordinates, from the row's render
            // size.
            this.calculateStartAndEndPoint( out startPoint, out endPoint );

            if( this.IndicatorType == DropIndicatorType.BetweenItems )
            {
               drawingContext.DrawLine( mPen, startPoint, endPoint );
            }

            // The start triangle points right, into the row from its left edge. The end triangle
            // is turned 180 degrees so it points left from the right edge.
            drawTriangle( drawingContext, startPoint, 0 );
            drawTriangle( drawingContext, endPoint, 180 );
         }

         /// <summary>
         /// Each pushed transform needs its own Pop, so the conditional scale push is matched by a
         /// conditional Pop before the two fixed Pops.
         /// </summary>
         private void drawTriangle( DrawingContext drawingContext, Point origin, double angle )
         {
            drawingContext.PushTransform( new TranslateTransform( origin.X, origin.Y ) );
            drawingContext.PushTransform( new RotateTransform( angle ) );

            if( this.IndicatorType == DropIndicatorType.OntoItem )
            {
               // Stretches the 10-unit-tall triangle to the full row height. For example, a row 24
               // high gives a Y scale of 2.4 and a triangle 24 units tall.
               drawingContext.PushTransform( new ScaleTransform( 1, this.AdornedElement.RenderSize.Height / 10 ) );
            }

            // Filled with the pen's brush and no outline, matching the line colour.
            drawingContext.DrawGeometry( mPen.Brush, null, mTriangle );

            if( this.IndicatorType == DropIndicatorType.OntoItem )
            {
               drawingContext.Pop();
            }

            drawingContext.Pop();
            drawingContext.Pop();
         }

         /// <summary>
         /// OntoItem uses mid-height, whatever the direction. For example, on a 200 × 24 row
         /// OntoItem runs from (0, 12) to (200, 12), After from (0, 24) to (200, 24), and Before
         /// from (0, 0) to (200, 0).
         /// </summary>
         private void calculateStartAndEndPoint( out Point startPoint, out Point endPoint )
         {
            if( this.IndicatorType == DropIndicatorType.OntoItem )
            {
               double halfHeight = this.AdornedElement.RenderSize.Height / 2;
               startPoint = new Point( 0, halfHeight );
               endPoint = new Point( this.AdornedElement.RenderSize.Width, halfHeight );
               return;
            }

            startPoint = new Point( 0, 0 );
            endPoint = new Point( 0, 0 );

            double y;

            if( this.InsertionDirection == InsertionDirection.After )
            {
               y = this.AdornedElement.RenderSize.Height;
            }
            else
            {
               y = 0;
            }

            startPoint = new Point( 0, y );
            endPoint = new Point( this.AdornedElement.RenderSize.Width, y );
         }
      }

      #region Private WeakEventListener Helper implementation

      /// <summary>
      /// Weak event manager for the grid's PreviewMouseDown. The grid's event holds only the
      /// manager, so listeners registered through it can be collected while the grid lives.
      /// </summary>
      private class PreviewMouseDownEventManager : WeakEventManager
      {
         // Get the event manager for the current thread.
         private static PreviewMouseDownEventManager CurrentManager
         {
            // Creates the manager the first time it is needed and registers it, so later calls on
            // the same thread reuse that one instance.
            get
            {
               Type managerType = typeof( PreviewMouseDownEventManager );
               PreviewMouseDownEventManager manager = WeakEventManager.GetCurrentManager( managerType ) as PreviewMouseDownEventManager;

               if( manager == null )
               {
                  manager = new PreviewMouseDownEventManager();
                  WeakEventManager.SetCurrentManager( managerType, manager );
               }

               return manager;
            }
         }

         // A helper method that allows listeners to be added in a type-safe manner (and avoids boxing).
         public static void AddListener( UIElement source, IWeakEventListener listener )
         {
            // Adds the listener for this source; the base class calls StartListening when this is
            // the first listener for the source.
            CurrentManager.ProtectedAddListener( source, listener );
         }

         // A helper method that allows listeners to be removed in a type-safe manner.
         public static void RemoveListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedRemoveListener( source, listener );
         }

         // This method is invoked when the Manager adds the first listener.
         protected override void StartListening( object source )
         {
            ( ( UIElement )source ).PreviewMouseDown += this.OnPreviewMouseDown;
         }

         // This method is invoked when the Manager removed the last listener.
         protected override void StopListening( object source )
         {
            ( ( UIElement )source ).PreviewMouseDown -= this.OnPreviewMouseDown;
         }

         /// <summary>
         /// Forwards the event to every live listener registered for the sender, which ends up in
         /// ReceiveWeakEvent.
         /// </summary>
         private void OnPreviewMouseDown( object sender, MouseButtonEventArgs e )
         {
            this.DeliverEvent( sender, e );
         }
      }

      /// <summary>
      /// Same pattern for PreviewMouseUp, which feeds handlePreviewMouseUp.
      /// </summary>
      private class PreviewMouseUpEventManager : WeakEventManager
      {
         // Get the event manager for the current thread.
         private static PreviewMouseUpEventManager CurrentManager
         {
            get
            {
               Type managerType = typeof( PreviewMouseUpEventManager );
               PreviewMouseUpEventManager manager = WeakEventManager.GetCurrentManager( managerType ) as PreviewMouseUpEventManager;

               if( manager == null )
               {
                  manager = new PreviewMouseUpEventManager();
                  WeakEventManager.SetCurrentManager( managerType, manager );
               }

               return manager;
            }
         }

         // A helper method that allows listeners to be added in a type-safe manner (and avoids boxing).
         public static void AddListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedAddListener( source, listener );
         }

         // A helper method that allows listeners to be removed in a type-safe manner.
         public static void RemoveListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedRemoveListener( source, listener );
         }

         // This method is invoked when the Manager adds the first listener.
         protected override void StartListening( object source )
         {
            ( ( UIElement )source ).PreviewMouseUp += this.OnPreviewMouseUp;
         }

         // This method is invoked when the Manager removed the last listener.
         protected override void StopListening( object source )
         {
            ( ( UIElement )source ).PreviewMouseUp -= this.OnPreviewMouseUp;
         }

         private void OnPreviewMouseUp( object sender, MouseButtonEventArgs e )
         {
            this.DeliverEvent( sender, e );
         }
      }

      /// <summary>
      /// Same pattern for PreviewMouseMove, where the drag distance is checked and DoDragDrop is
      /// started.
      /// </summary>
      private class PreviewMouseMoveEventManager : WeakEventManager
      {
         // Get the event manager for the current thread.
         private static PreviewMouseMoveEventManager CurrentManager
         {
            get
            {
               Type managerType = typeof( PreviewMouseMoveEventManager );
               PreviewMouseMoveEventManager manager = WeakEventManager.GetCurrentManager( managerType ) as PreviewMouseMoveEventManager;

               if( manager == null )
               {
                  manager = new PreviewMouseMoveEventManager();
                  WeakEventManager.SetCurrentManager( managerType, manager );
               }

               return manager;
            }
         }

         // A helper method that allows listeners to be added in a type-safe manner (and avoids boxing).
         public static void AddListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedAddListener( source, listener );
         }

         // A helper method that allows listeners to be removed in a type-safe manner.
         public static void RemoveListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedRemoveListener( source, listener );
         }

         // This method is invoked when the Manager adds the first listener.
         protected override void StartListening( object source )
         {
            ( ( UIElement )source ).PreviewMouseMove += this.OnPreviewMouseMove;
         }

         // This method is invoked when the Manager removed the last listener.
         protected override void StopListening( object source )
         {
            ( ( UIElement )source ).PreviewMouseMove -= this.OnPreviewMouseMove;
         }

         private void OnPreviewMouseMove( object sender, MouseEventArgs e )
         {
            this.DeliverEvent( sender, e );
         }
      }

      /// <summary>
      /// Same pattern for PreviewKeyDown, used only to cancel a pending press with Escape.
      /// </summary>
      private class PreviewKeyDownEventManager : WeakEventManager
      {
         // Get the event manager for the current thread.
         private static PreviewKeyDownEventManager CurrentManager
         {
            get
            {
               Type managerType = typeof( PreviewKeyDownEventManager );
               PreviewKeyDownEventManager manager = WeakEventManager.GetCurrentManager( managerType ) as PreviewKeyDownEventManager;

               if( manager == null )
               {
                  manager = new PreviewKeyDownEventManager();
                  WeakEventManager.SetCurrentManager( managerType, manager );
               }

               return manager;
            }
         }

         // A helper method that allows listeners to be added in a type-safe manner (and avoids boxing).
         public static void AddListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedAddListener( source, listener );
         }

         // A helper method that allows listeners to be removed in a type-safe manner.
         public static void RemoveListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedRemoveListener( source, listener );
         }

         // This method is invoked when the Manager adds the first listener.
         protected override void StartListening( object source )
         {
            ( ( UIElement )source ).PreviewKeyDown += this.OnPreviewKeyDown;
         }

         // This method is invoked when the Manager removed the last listener.
         protected override void StopListening( object source )
         {
            ( ( UIElement )source ).PreviewKeyDown -= this.OnPreviewKeyDown;
         }

         private void OnPreviewKeyDown( object sender, KeyEventArgs e )
         {
            this.DeliverEvent( sender, e );
         }
      }

      /// <summary>
      /// Same pattern for DragEnter, which feeds handleDragEnter on the drop side.
      /// </summary>
      private class DragEnterEventManager : WeakEventManager
      {
         // Get the event manager for the current thread.
         private static DragEnterEventManager CurrentManager
         {
            get
            {
               Type managerType = typeof( DragEnterEventManager );
               DragEnterEventManager manager = WeakEventManager.GetCurrentManager( managerType ) as DragEnterEventManager;

               if( manager == null )
               {
                  manager = new DragEnterEventManager();
                  WeakEventManager.SetCurrentManager( managerType, manager );
               }

               return manager;
            }
         }

         // A helper method that allows listeners to be added in a type-safe manner (and avoids boxing).
         public static void AddListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedAddListener( source, listener );
         }

         // A helper method that allows listeners to be removed in a type-safe manner.
         public static void RemoveListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedRemoveListener( source, listener );
         }

         // This method is invoked when the Manager adds the first listener.
         protected override void StartListening( object source )
         {
            ( ( UIElement )source ).DragEnter += this.OnDragEnter;
         }

         // This method is invoked when the Manager removed the last listener.
         protected override void StopListening( object source )
         {
            ( ( UIElement )source ).DragEnter -= this.OnDragEnter;
         }

         private void OnDragEnter( object sender, DragEventArgs e )
         {
            this.DeliverEvent( sender, e );
         }
      }

      /// <summary>
      /// Same pattern for DragLeave, which removes the markers.
      /// </summary>
      private class DragLeaveEventManager : WeakEventManager
      {
         // Get the event manager for the current thread.
         private static DragLeaveEventManager CurrentManager
         {
            get
            {
               Type managerType = typeof( DragLeaveEventManager );
               DragLeaveEventManager manager = WeakEventManager.GetCurrentManager( managerType ) as DragLeaveEventManager;

               if( manager == null )
               {
                  manager = new DragLeaveEventManager();
                  WeakEventManager.SetCurrentManager( managerType, manager );
               }

               return manager;
            }
         }

         // A helper method that allows listeners to be added in a type-safe manner (and avoids boxing).
         public static void AddListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedAddListener( source, listener );
         }

         // A helper method that allows listeners to be removed in a type-safe manner.
         public static void RemoveListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedRemoveListener( source, listener );
         }

         // This method is invoked when the Manager adds the first listener.
         protected override void StartListening( object source )
         {
            ( ( UIElement )source ).DragLeave += this.OnDragLeave;
         }

         // This method is invoked when the Manager removed the last listener.
         protected override void StopListening( object source )
         {
            ( ( UIElement )source ).DragLeave -= this.OnDragLeave;
         }

         private void OnDragLeave( object sender, DragEventArgs e )
         {
            this.DeliverEvent( sender, e );
         }
      }

      /// <summary>
      /// Same pattern for DragOver, which runs on every pointer update during a drag over the grid.
      /// </summary>
      private class DragOverEventManager : WeakEventManager
      {
         // Get the event manager for the current thread.
         private static DragOverEventManager CurrentManager
         {
            get
            {
               Type managerType = typeof( DragOverEventManager );
               DragOverEventManager manager = WeakEventManager.GetCurrentManager( managerType ) as DragOverEventManager;

               if( manager == null )
               {
                  manager = new DragOverEventManager();
                  WeakEventManager.SetCurrentManager( managerType, manager );
               }

               return manager;
            }
         }

         // A helper method that allows listeners to be added in a type-safe manner (and avoids boxing).
         public static void AddListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedAddListener( source, listener );
         }

         // A helper method that allows listeners to be removed in a type-safe manner.
         public static void RemoveListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedRemoveListener( source, listener );
         }

         // This method is invoked when the Manager adds the first listener.
         protected override void StartListening( object source )
         {
            ( ( UIElement )source ).DragOver += this.OnDragOver;
         }

         // This method is invoked when the Manager removed the last listener.
         protected override void StopListening( object source )
         {
            ( ( UIElement )source ).DragOver -= this.OnDragOver;
         }

         private void OnDragOver( object sender, DragEventArgs e )
         {
            this.DeliverEvent( sender, e );
         }
      }

      /// <summary>
      /// Same pattern for Drop, which feeds handleDrop.
      /// </summary>
      private class DropEventManager : WeakEventManager
      {
         // Get the event manager for the current thread.
         private static DropEventManager CurrentManager
         {
            get
            {
               Type managerType = typeof( DropEventManager );
               DropEventManager manager = WeakEventManager.GetCurrentManager( managerType ) as DropEventManager;

               if( manager == null )
               {
                  manager = new DropEventManager();
                  WeakEventManager.SetCurrentManager( managerType, manager );
               }

               return manager;
            }
         }

         // A helper method that allows listeners to be added in a type-safe manner (and avoids boxing).
         public static void AddListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedAddListener( source, listener );
         }

         // A helper method that allows listeners to be removed in a type-safe manner.
         public static void RemoveListener( UIElement source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedRemoveListener( source, listener );
         }

         // This method is invoked when the Manager adds the first listener.
         protected override void StartListening( object source )
         {
            ( ( UIElement )source ).Drop += this.OnDrop;
         }

         // This method is invoked when the Manager removed the last listener.
         protected override void StopListening( object source )
         {
            ( ( UIElement )source ).Drop -= this.OnDrop;
         }

         private void OnDrop( object sender, DragEventArgs e )
         {
            this.DeliverEvent( sender, e );
         }
      }

      /// <summary>
      /// Same pattern for the ExtraPreviewMouseLeftButtonDown event of IExtraMouseEvents; only
      /// grids implementing that interface are registered here.
      /// </summary>
      private class ExtraPreviewMouseLeftButtonDownEventManager : WeakEventManager
      {
         // Get the event manager for the current thread.
         private static ExtraPreviewMouseLeftButtonDownEventManager CurrentManager
         {
            get
            {
               Type managerType = typeof( ExtraPreviewMouseLeftButtonDownEventManager );
               ExtraPreviewMouseLeftButtonDownEventManager manager = WeakEventManager.GetCurrentManager( managerType ) as ExtraPreviewMouseLeftButtonDownEventManager;

               if( manager == null )
               {
                  manager = new ExtraPreviewMouseLeftButtonDownEventManager();
                  WeakEventManager.SetCurrentManager( managerType, manager );
               }

               return manager;
            }
         }

         // A helper method that allows listeners to be added in a type-safe manner (and avoids boxing).
         public static void AddListener( IExtraMouseEvents source, IWeakEventListener listener )
         {
            // The source is typed as IExtraMouseEvents, matching the cast that StartListening and
            // StopListening make on it.
            CurrentManager.ProtectedAddListener( source, listener );
         }

         // A helper method that allows listeners to be removed in a type-safe manner.
         public static void RemoveListener( IExtraMouseEvents source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedRemoveListener( source, listener );
         }

         // This method is invoked when the Manager adds the first listener.
         protected override void StartListening( object source )
         {
            ( ( IExtraMouseEvents )source ).ExtraPreviewMouseLeftButtonDown += this.OnExtraPreviewMouseDown;
         }

         // This method is invoked when the Manager removed the last listener.
         protected override void StopListening( object source )
         {
            ( ( IExtraMouseEvents )source ).ExtraPreviewMouseLeftButtonDown -= this.OnExtraPreviewMouseDown;
         }

         private void OnExtraPreviewMouseDown( object sender, MouseButtonEventArgs e )
         {
            this.DeliverEvent( sender, e );
         }
      }

      /// <summary>
      /// Same pattern for ExtraPreviewMouseLeftButtonUp, which ReceiveWeakEvent sends to the
      /// ordinary release handler.
      /// </summary>
      private class ExtraPreviewMouseLeftButtonUpEventManager : WeakEventManager
      {
         // Get the event manager for the current thread.
         private static ExtraPreviewMouseLeftButtonUpEventManager CurrentManager
         {
            get
            {
               Type managerType = typeof( ExtraPreviewMouseLeftButtonUpEventManager );
               ExtraPreviewMouseLeftButtonUpEventManager manager = WeakEventManager.GetCurrentManager( managerType ) as ExtraPreviewMouseLeftButtonUpEventManager;

               if( manager == null )
               {
                  manager = new ExtraPreviewMouseLeftButtonUpEventManager();
                  WeakEventManager.SetCurrentManager( managerType, manager );
               }

               return manager;
            }
         }

         // A helper method that allows listeners to be added in a type-safe manner (and avoids boxing).
         public static void AddListener( IExtraMouseEvents source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedAddListener( source, listener );
         }

         // A helper method that allows listeners to be removed in a type-safe manner.
         public static void RemoveListener( IExtraMouseEvents source, IWeakEventListener listener )
         {
            CurrentManager.ProtectedRemoveListener( source, listener );
         }

         // This method is invoked when the Manager adds the first listener.
         protected override void StartListening( object source )
         {
            ( ( IExtraMouseEvents )source ).ExtraPreviewMouseLeftButtonUp += this.OnExtraPreviewMouseUp;
         }

         // This method is invoked when the Manager removed the last listener.
         protected override void StopListening( object source )
         {
            ( ( IExtraMouseEvents )source ).ExtraPreviewMouseLeftButtonUp -= this.OnExtraPreviewMouseUp;
         }

         private void OnExtraPreviewMouseUp( object sender, MouseButtonEventArgs e )
         {
            this.DeliverEvent( sender, e );
         }
      }
      #endregion
   }
}
