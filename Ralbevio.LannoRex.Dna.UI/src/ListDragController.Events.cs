/*
 * Declares the controller's public events with lock-free add and remove accessors and the
 * protected methods that raise them. Each accessor swaps the delegate field through a
 * compare-exchange retry loop, and each raise method copies that field to a local before checking
 * it for null and invoking it.
 */
using System;
using System.Threading;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal partial class ListDragController
	{
		/// <summary>
		/// Raised before a drag starts, so handlers can fill the data object and set the allowed
		/// effects.
		/// </summary>
		public event EventHandler<BeginDragEventArgs> QueryBeginDrag
		{
			add
			{
				EventHandler<BeginDragEventArgs> handler = this.mQueryBeginDragHandler;
				EventHandler<BeginDragEventArgs> comparandHandler;

				// Builds a new combined delegate from the value read, and stores it only if the
				// field still holds that value. Otherwise it retries with the value another thread
				// stored.
				do
				{
					comparandHandler = handler;
					EventHandler<BeginDragEventArgs> newHandler = (EventHandler<BeginDragEventArgs>) Delegate.Combine(comparandHandler, value);
					handler = Interlocked.CompareExchange(ref this.mQueryBeginDragHandler, newHandler, comparandHandler);
				}
				while (handler != comparandHandler);
			}
			remove
			{
				EventHandler<BeginDragEventArgs> handler = this.mQueryBeginDragHandler;
				EventHandler<BeginDragEventArgs> comparandHandler;

				// Removal uses the same retry loop; removing a handler that is not subscribed
				// leaves the field as it was.
				do
				{
					comparandHandler = handler;
					EventHandler<BeginDragEventArgs> newHandler = (EventHandler<BeginDragEventArgs>)Delegate.Remove(comparandHandler, value);
					handler = Interlocked.CompareExchange<EventHandler<BeginDragEventArgs>>(ref this.mQueryBeginDragHandler, newHandler, comparandHandler);
				}
				while (handler != comparandHandler);
			}
		}

		/// <summary>
		/// Raised on every drag enter, drag over and drop to ask which effects and which indicator
		/// apply at the current indexes.
		/// </summary>
		public event EventHandler<CanDropEventArgs> QueryCanDrop
		{
			add
			{
				EventHandler<CanDropEventArgs> handler = this.mQueryCanDropHandler;
				EventHandler<CanDropEventArgs> comparandHandler;

				do
				{
					comparandHandler = handler;
					EventHandler<CanDropEventArgs> newHandler = (EventHandler<CanDropEventArgs>) Delegate.Combine(comparandHandler, value);
					handler = Interlocked.CompareExchange(ref this.mQueryCanDropHandler, newHandler, comparandHandler);
				}
				while (handler != comparandHandler);
			}
			remove
			{
				EventHandler<CanDropEventArgs> handler = this.mQueryCanDropHandler;
				EventHandler<CanDropEventArgs> comparandHandler;

				do
				{
					comparandHandler = handler;
					EventHandler<CanDropEventArgs> newHandler = (EventHandler<CanDropEventArgs>)Delegate.Remove(comparandHandler, value);
					handler = Interlocked.CompareExchange(ref this.mQueryCanDropHandler, newHandler, comparandHandler);
				}
				while (handler != comparandHandler);
			}
		}

		/// <summary>
		/// Raised once per accepted drop, carrying the stored indexes, the chosen effect and the
		/// indicator.
		/// </summary>
		public event EventHandler<DropEventArgs> Drop
		{
			add
			{
				EventHandler<DropEventArgs> handler = this.mDropHandler;
				EventHandler<DropEventArgs> comparandHandler;

				do
				{
					comparandHandler = handler;
					EventHandler<DropEventArgs> newHandler = (EventHandler<DropEventArgs>) Delegate.Combine(comparandHandler, value);
					handler = Interlocked.CompareExchange(ref this.mDropHandler, newHandler, comparandHandler);
				}
				while (handler != comparandHandler);
			}
			remove
			{
				EventHandler<DropEventArgs> handler = this.mDropHandler;
				EventHandler<DropEventArgs> comparandHandler;

				do
				{
					comparandHandler = handler;
					EventHandler<DropEventArgs> newHandler = (EventHandler<DropEventArgs>)Delegate.Remove(comparandHandler, value);
					handler = Interlocked.CompareExchange(ref this.mDropHandler, newHandler, comparandHandler);
				}
				while (handler != comparandHandler);
			}
		}
		
		/// <summary>
		/// Raised on the source list after DoDragDrop returns, with the effect the target reported.
		/// </summary>
		public event EventHandler<DroppedFromEventArgs> DroppedFrom
		{
			add
			{
				EventHandler<DroppedFromEventArgs> handler = this.mDroppedFromHandler;
				EventHandler<DroppedFromEventArgs> comparandHandler;

				do
				{
					comparandHandler = handler;
					EventHandler<DroppedFromEventArgs> newHandler = (EventHandler<DroppedFromEventArgs>) Delegate.Combine(comparandHandler, value);
					handler = Interlocked.CompareExchange(ref this.mDroppedFromHandler, newHandler, comparandHandler);
				}
				while (handler != comparandHandler);
			}
			remove
			{
				EventHandler<DroppedFromEventArgs> handler = this.mDroppedFromHandler;
				EventHandler<DroppedFromEventArgs> comparandHandler;

				do
				{
					comparandHandler = handler;
					EventHandler<DroppedFromEventArgs> newHandler = (EventHandler<DroppedFromEventArgs>)Delegate.Remove(comparandHandler, value);
					handler = Interlocked.CompareExchange(ref this.mDroppedFromHandler, newHandler, comparandHandler);
				}
				while (handler != comparandHandler);
			}
		}

		/// <summary>
		/// Raised on each drag-over that may drop, with the item under the target container, or
		/// null when there is none.
		/// </summary>
		public event EventHandler<DragOverEventArgs> DragOver
		{
			add
			{
				EventHandler<DragOverEventArgs> handler = this.mDragOverHandler;
				EventHandler<DragOverEventArgs> comparandHandler;

				do
				{
					comparandHandler = handler;
					EventHandler<DragOverEventArgs> newHandler = (EventHandler<DragOverEventArgs>) Delegate.Combine(comparandHandler, value);
					handler = Interlocked.CompareExchange(ref this.mDragOverHandler, newHandler, comparandHandler);
				}
				while (handler != comparandHandler);
			}
			remove
			{
				EventHandler<DragOverEventArgs> handler = this.mDragOverHandler;
				EventHandler<DragOverEventArgs> comparandHandler;

				do
				{
					comparandHandler = handler;
					EventHandler<DragOverEventArgs> newHandler = (EventHandler<DragOverEventArgs>)Delegate.Remove(comparandHandler, value);
					handler = Interlocked.CompareExchange(ref this.mDragOverHandler, newHandler, comparandHandler);
				}
				while (handler != comparandHandler);
			}
		}

		/// <summary>
		/// Raised before each edge-scroll check; handlers can cancel scrolling.
		/// </summary>
		public event EventHandler<DragScrollEventArgs> Scrolling
		{
			add
			{
				EventHandler<DragScrollEventArgs> handler = this.mScrollingHandler;
				EventHandler<DragScrollEventArgs> comparandHandler;

				do
				{
					comparandHandler = handler;
					EventHandler<DragScrollEventArgs> newHandler = (EventHandler<DragScrollEventArgs>) Delegate.Combine(comparandHandler, value);
					handler = Interlocked.CompareExchange(ref this.mScrollingHandler, newHandler, comparandHandler);
				}
				while (handler != comparandHandler);
			}
			remove
			{
				EventHandler<DragScrollEventArgs> handler = this.mScrollingHandler;
				EventHandler<DragScrollEventArgs> comparandHandler;

				do
				{
					comparandHandler = handler;
					EventHandler<DragScrollEventArgs> newHandler = (EventHandler<DragScrollEventArgs>)Delegate.Remove(comparandHandler, value);
					handler = Interlocked.CompareExchange(ref this.mScrollingHandler, newHandler, comparandHandler);
				}
				while (handler != comparandHandler);
			}
		}

		protected virtual void OnQueryBeginDrag (BeginDragEventArgs e)
		{
			// The field is copied to a local so a handler removed on another thread between the
			// null check and the call cannot make the call fail.
			EventHandler<BeginDragEventArgs> handler = this.mQueryBeginDragHandler;

			if (handler != null)
			{
				// Handlers run in order on the same event arguments, so a later handler sees and
				// can override what an earlier one set.
				handler(this, e);
			}
		}

		/// <summary>
		/// The controller reads SupportedEffects and IndicatorType from the arguments once all
		/// handlers have run.
		/// </summary>
		protected virtual void OnQueryCanDrop (CanDropEventArgs e)
		{
			EventHandler<CanDropEventArgs> handler = this.mQueryCanDropHandler;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// The controller returns the Effects left in the arguments to the drag source.
		/// </summary>
		protected virtual void OnDrop (DropEventArgs e)
		{
			EventHandler<DropEventArgs> handler = this.mDropHandler;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// With no handlers, the drag outcome is simply discarded.
		/// </summary>
		protected virtual void OnDroppedFrom (DroppedFromEventArgs e)
		{
			EventHandler<DroppedFromEventArgs> handler = this.mDroppedFromHandler;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Raised for information only; the controller reads nothing back from the arguments.
		/// </summary>
		protected virtual void OnDragOver (DragOverEventArgs e)
		{
			EventHandler<DragOverEventArgs> handler = this.mDragOverHandler;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// The controller reads Cancel after all handlers have run.
		/// </summary>
		protected virtual void OnScrolling (DragScrollEventArgs e)
		{
			EventHandler<DragScrollEventArgs> handler = this.mScrollingHandler;

			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
