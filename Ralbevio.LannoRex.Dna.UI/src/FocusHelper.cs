/*
 * Moves keyboard focus to a chosen element the first time a host element or one of its descendants
 * receives focus. Setting the attached InitialElement property hooks the host's GotFocus event.
 * The handler unhooks itself on its first run, so the redirect happens at most once per
 * assignment.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace Ralbevio.LannoRex.Dna.UI {
	internal static class FocusHelper {
		public static readonly DependencyProperty InitialElementProperty = DependencyProperty.RegisterAttached(
			"InitialElement", typeof(IInputElement), typeof(FocusHelper), new FrameworkPropertyMetadata(null, OnInitialElementChanged));
		public static IInputElement GetInitialElement(UIElement element) {
			if (element == null)
				throw new ArgumentNullException("element");
			return (IInputElement)element.GetValue(InitialElementProperty);
		}
		public static void SetInitialElement(UIElement element, IInputElement value) {
			if (element == null)
				throw new ArgumentNullException("element");
			element.SetValue(InitialElementProperty, value);
		}
		/// <summary>
		/// Removing the handler before adding it keeps at most one handler attached when the value
		/// is reassigned. Setting null leaves the handler detached.
		/// </summary>
		static void OnInitialElementChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			UIElement element = sender as UIElement;
			if (element != null) {
				element.GotFocus -= new RoutedEventHandler(item_GotFocus);
				if (e.NewValue != null) {
					element.GotFocus += new RoutedEventHandler(item_GotFocus);
				}
			}
		}
		static void item_GotFocus(object sender, RoutedEventArgs e) {
			UIElement element = sender as UIElement;
			if (element != null) {
				IInputElement initialElement = GetInitialElement(element);
				if (initialElement != null) {
					element.GotFocus -= new RoutedEventHandler(item_GotFocus);
					// Focus stays where it is if the walk up the visual tree from the focused
					// element reaches the initial element, or reaches the host as a parent. Focus
					// on the host itself, or on a non-visual element, falls through to the
					// redirect below.
					IInputElement focusedElement = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(element));
					if (focusedElement != null) {
						DependencyObject focusedObject = focusedElement as DependencyObject;
						while (focusedObject != null && focusedObject is Visual) {
							if (focusedObject == initialElement)
								return;
							focusedObject = VisualTreeHelper.GetParent(focusedObject);
							if (focusedObject == element)
								return;
						}
					}
					FocusManager.SetFocusedElement(FocusManager.GetFocusScope(element), initialElement);
				}
			}
		}
	}
}
