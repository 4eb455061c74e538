/*
 * Walks the element trees. FindAncestor climbs from an element (itself included) through visual
 * parents, falling back to logical parents for content elements and popups, until it meets an
 * element of the asked type, or gives up at a root it is given. FindDescendant searches the visual children depth first.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Ralbevio.LannoRex.Dna.UI {
	internal static class TreeUtility {
		public static T FindAncestor<T>(DependencyObject element) where T : class {
			return FindAncestor(element, typeof(T)) as T;
		}

		public static DependencyObject FindAncestor(DependencyObject element, Type type) {
			return FindAncestor(element, type, null);
		}

		// Stops without a result on reaching root, so the search stays inside root's subtree.
		public static DependencyObject FindAncestor(DependencyObject element, Type type, DependencyObject root) {
			if (type == null) {
				throw new ArgumentNullException("type");
			}
			for (DependencyObject current = element; current != null && current != root; current = getParent(current)) {
				if (type.IsInstanceOfType(current)) {
					return current;
				}
			}
			return null;
		}

		public static T FindDescendant<T>(DependencyObject element) where T : class {
			if (element == null || !(element is Visual || element is Visual3D)) {
				return null;
			}
			int count = VisualTreeHelper.GetChildrenCount(element);
			for (int i = 0; i < count; i++) {
				DependencyObject child = VisualTreeHelper.GetChild(element, i);
				T found = (child as T) ?? FindDescendant<T>(child);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		private static DependencyObject getParent(DependencyObject element) {
			if (element is Visual || element is Visual3D) {
				DependencyObject parent = VisualTreeHelper.GetParent(element);
				if (parent != null) {
					return parent;
				}
			}
			else if (element is FrameworkContentElement) {
				return ((FrameworkContentElement)element).Parent;
			}
			return LogicalTreeHelper.GetParent(element);
		}
	}
}
