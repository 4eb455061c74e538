/*
 * Lets a tree ask handlers for the chain of items leading to a given item. Item is fixed at
 * construction. Path stays null until a handler fills it with a stack, so callers must check for
 * null when no handler answered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// TreeViewPathRequestedEventArgs encapsulates data for when we are looking for a tree-view path
	/// to get to the given item.
	/// </summary>
	internal class TreeViewPathRequestedEventArgs : EventArgs
	{
		/// <summary>
		/// mPath is a stack of items containing (in order) the path to this item.
		/// </summary>
		private Stack<object> mPath;
		/// <summary>
		/// mItem is the item being requested the path.
		/// </summary>
		private object mItem;

		/// <summary>
		/// Initializes a new instance of the TreeViewPathRequestedEventArgs class. 
		/// </summary>
		/// <param name="item">The item being requested path.</param>
		public TreeViewPathRequestedEventArgs(object item)
		{
			mItem = item;
		}

		/// <summary>
		/// Item gets the item being requested a path.
		/// </summary>
		public object Item
		{
			get
			{
				return mItem;
			}
		}

		/// <summary>
		/// Path gets or sets the path to the tree-view item.
		/// </summary>
		public Stack<object> Path
		{
			get
			{
				return mPath;
			}
			set
			{
				mPath = value;
			}
		}
	}
}
