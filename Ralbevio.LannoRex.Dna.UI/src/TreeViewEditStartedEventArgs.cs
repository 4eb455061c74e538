/*
 * Holds what handlers need when an item starts in-place editing in a tree: the data item, the
 * TreeViewItem that shows it, and the control made for the edit. All three are set once in the
 * constructor and are read-only afterwards. The edit control is typed as object, so handlers must
 * cast it to the control type they expect.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// TreeViewEditStartedEventArgs holds specifics about a given item beginning its edit.
	/// </summary>
	internal class TreeViewEditStartedEventArgs : EventArgs
	{
		/// <summary>
		/// mItem is the item being edited.
		/// </summary>
		private object mItem;
		/// <summary>
		/// mTreeViewItem is the TreeViewItem that contains the item being edited.
		/// </summary>
		private TreeViewItem mTreeViewItem;
		/// <summary>
		/// mEditControl is the control created to edit the item.
		/// </summary>
		private object mEditControl;

		/// <summary>
		/// Initializes a new instance of the TreeViewEditStartedEventArgs class.
		/// </summary>
		/// <param name="item">The item being edited.</param>
		/// <param name="treeViewItem">The context tree-view item.</param>
		/// <param name="editControl">The edit control.</param>
		public TreeViewEditStartedEventArgs(object item, TreeViewItem treeViewItem, object editControl)
		{
			// No argument is checked, so any of the three may be null.
			mItem = item;
			mTreeViewItem = treeViewItem;
			mEditControl = editControl;
		}

		/// <summary>
		/// Item gets the item being edited.
		/// </summary>
		public object Item
		{
			get
			{
				return mItem;
			}
		}

		/// <summary>
		/// TreeViewItem gets the TreeViewItem containing the item being edited.
		/// </summary>
		public TreeViewItem TreeViewItem
		{
			get
			{
				return mTreeViewItem;
			}
		}

		/// <summary>
		/// EditControl gets the control created for editing.
		/// </summary>
		public object EditControl
		{
			get
			{
				return mEditControl;
			}
		}
	}
}
