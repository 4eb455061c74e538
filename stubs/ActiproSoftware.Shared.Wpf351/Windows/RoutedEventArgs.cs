/*
 * Stands in for the routed event argument types of Actipro's shared WPF library
 * (ActiproSoftware.Windows): a cancellable one, one carrying an item, and one carrying the old and
 * new value of a changed property. They only carry what the sender puts in them.
 */
using System.Windows;

namespace ActiproSoftware.Windows
{
	/// <summary>Routed event data a handler can cancel.</summary>
	public class CancelRoutedEventArgs : RoutedEventArgs
	{
		public CancelRoutedEventArgs() { }

		public CancelRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }

		/// <summary>Set by a handler to stop what the event announces.</summary>
		public bool Cancel { get; set; }
	}

	/// <summary>Routed event data carrying one item.</summary>
	public class ItemRoutedEventArgs<T> : RoutedEventArgs
	{
		public ItemRoutedEventArgs(T item) { this.Item = item; }

		public ItemRoutedEventArgs(T item, RoutedEvent routedEvent, object source) : base(routedEvent, source) { this.Item = item; }

		public T Item { get; private set; }
	}

	/// <summary>Routed event data carrying a dependency object, such as a control's clone.</summary>
	public class DependencyObjectItemRoutedEventArgs : ItemRoutedEventArgs<DependencyObject>
	{
		public DependencyObjectItemRoutedEventArgs(DependencyObject item) : base(item) { }

		public DependencyObjectItemRoutedEventArgs(DependencyObject item, RoutedEvent routedEvent, object source) : base(item, routedEvent, source) { }
	}

	/// <summary>Routed event data for a property whose value changed.</summary>
	public class PropertyChangedRoutedEventArgs<T> : RoutedEventArgs
	{
		public PropertyChangedRoutedEventArgs(T oldValue, T newValue) { this.OldValue = oldValue; this.NewValue = newValue; }

		public PropertyChangedRoutedEventArgs(RoutedEvent routedEvent, T oldValue, T newValue) : base(routedEvent) { this.OldValue = oldValue; this.NewValue = newValue; }

		public T OldValue { get; private set; }

		public T NewValue { get; private set; }
	}
}
