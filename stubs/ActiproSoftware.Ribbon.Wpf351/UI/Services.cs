/*
 * Stands in for Actipro's ribbon services (ActiproSoftware.Windows.Controls.Ribbon.UI):
 * CloneService copies a ribbon control for the quick access toolbar and tells the original through
 * CloneCreated and CloneDisposed; PopupControlService closes the ribbon popups that are open;
 * RibbonStyles names the ribbon's scroll bar style, found in Themes/generic.xaml.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace ActiproSoftware.Windows.Controls.Ribbon.UI
{
	/// <summary>Copies ribbon controls for the quick access toolbar.</summary>
	public static class CloneService
	{
		/// <summary>Raised on the original, with the clone as item, when a clone was made.</summary>
		public static readonly RoutedEvent CloneCreatedEvent = EventManager.RegisterRoutedEvent(
			"CloneCreated", RoutingStrategy.Direct, typeof(EventHandler<DependencyObjectItemRoutedEventArgs>), typeof(CloneService));

		/// <summary>Raised on the original, with the clone as item, when a clone is no longer used.</summary>
		public static readonly RoutedEvent CloneDisposedEvent = EventManager.RegisterRoutedEvent(
			"CloneDisposed", RoutingStrategy.Direct, typeof(EventHandler<DependencyObjectItemRoutedEventArgs>), typeof(CloneService));

		private static readonly DependencyProperty CloneSourceProperty = DependencyProperty.RegisterAttached(
			"CloneSource", typeof(UIElement), typeof(CloneService), new FrameworkPropertyMetadata(null));

		/// <summary>
		/// A new control of the element's type with the element's own property values and
		/// bindings, except its name, resource references and values that are elements
		/// themselves; the original then raises CloneCreated.
		/// </summary>
		public static UIElement CreateClone(UIElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			UIElement clone = (UIElement)Activator.CreateInstance(element.GetType());
			LocalValueEnumerator values = element.GetLocalValueEnumerator();
			while (values.MoveNext())
			{
				LocalValueEntry entry = values.Current;
				if (entry.Property.ReadOnly || (entry.Property == FrameworkElement.NameProperty) || (entry.Value is Visual) || (entry.Value is FrameworkContentElement))
					continue;
				System.Windows.Data.BindingExpressionBase binding = System.Windows.Data.BindingOperations.GetBindingExpressionBase(element, entry.Property);
				if (binding != null)
					System.Windows.Data.BindingOperations.SetBinding(clone, entry.Property, binding.ParentBindingBase);
				else if (!(entry.Value is Expression))
					clone.SetValue(entry.Property, entry.Value);
			}
			clone.SetValue(CloneSourceProperty, element);
			element.RaiseEvent(new DependencyObjectItemRoutedEventArgs(clone, CloneCreatedEvent, element));
			return clone;
		}

		/// <summary>Tells the original of a clone that the clone is no longer used.</summary>
		internal static void DisposeClone(UIElement clone)
		{
			UIElement source = (UIElement)clone.GetValue(CloneSourceProperty);
			if (source != null)
			{
				clone.ClearValue(CloneSourceProperty);
				source.RaiseEvent(new DependencyObjectItemRoutedEventArgs(clone, CloneDisposedEvent, source));
			}
		}
	}

	/// <summary>Closes the ribbon's open popups.</summary>
	public static class PopupControlService
	{
		private static readonly List<WeakReference> mOpenPopupButtons = new List<WeakReference>();

		/// <summary>Closes every popup of a ribbon button that is open.</summary>
		public static void CloseAllPopups(PopupCloseReason reason)
		{
			foreach (WeakReference reference in mOpenPopupButtons.ToArray())
			{
				Controls.PopupButton button = reference.Target as Controls.PopupButton;
				if (button != null)
					button.IsPopupOpen = false;
			}
			mOpenPopupButtons.Clear();
		}

		internal static void NotifyPopupOpened(Controls.PopupButton button)
		{
			mOpenPopupButtons.RemoveAll(r => !r.IsAlive || (r.Target == button));
			mOpenPopupButtons.Add(new WeakReference(button));
		}
	}

	/// <summary>Keys of the ribbon's styles.</summary>
	public static class RibbonStyles
	{
		private static readonly ComponentResourceKey mScrollBarKey = new ComponentResourceKey(typeof(RibbonStyles), "ScrollBarKey");

		/// <summary>The key of the scroll bar style used inside ribbon windows.</summary>
		public static ResourceKey ScrollBarKey
		{
			get { return mScrollBarKey; }
		}
	}
}
