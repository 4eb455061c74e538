/*
 * Describes tree-view rows built on the list rows. Each row keeps one indent state per depth
 * level, plus an expander button state and a bottom-extender flag. A builder sets these through
 * the internal methods after construction, and those methods raise no change notifications.
 * TreeViewItemIndentInfo pairs a list item with a single indent state.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	using Ralbevio.LannoRex.Dna.Diagram;
	using System.Windows.Media;
	
	internal class TreeViewItemIndentInfo
	{
		private IListItem mItem;
		private TreeViewItemIndentState mState;

		public TreeViewItemIndentInfo(IListItem item, TreeViewItemIndentState state)
		{
			mItem = item;
			mState = state;
		}

		/// <summary>
		/// Gets the item.
		/// </summary>
		public IListItem Item
		{
			get { return mItem; }
		}

		/// <summary>
		/// Gets the indent state.
		/// </summary>
		public TreeViewItemIndentState State
		{
			get { return mState; }
		}
	}
	
	/// <summary>
	/// Represents a item in a tree view.
	/// </summary>
	internal class TreeViewItemInfo: ListBoxItemInfo
	{	// Don't forget about DiagramListRow!
		private TreeViewItemButtonState mButtonState;
		private TreeViewItemIndentState[] mIndentStates;
		private bool mShowBottomExtender;
		
		public TreeViewItemInfo(IListItem control, DiagramControl diagram, string text, ImageSource image, bool anyImage, int index, string toggleText, int depth)
			: base(control, diagram, text, image, anyImage, index, toggleText)
		{
			// Depth is the array length; the deepest slot starts as MiddleItem and the others keep
			// the enum's default value.
			mIndentStates = new TreeViewItemIndentState[depth];
			if (depth > 0)
			{
				mIndentStates[mIndentStates.Length - 1] = TreeViewItemIndentState.MiddleItem;
			}
		}

		/// <summary>
		/// Gets the depth.
		/// </summary>
		public int Depth
		{
			get { return mIndentStates.Length; }
		}
		
		/// <summary>
		/// Gets the button state.
		/// </summary>
		public TreeViewItemButtonState ButtonState
		{
			get { return mButtonState; }
		}

		/// <summary>
		/// Gets an array of indent states.
		/// </summary>
		public TreeViewItemIndentState[] IndentStates
		{
			get { return mIndentStates; }
		}
		
		/// <summary>
		/// Gets a value indicating whether a bottom extender should be shown.
		/// </summary>
		public bool ShowBottomExtender
		{
			get { return mShowBottomExtender; }
		}
		
		internal void SetShowBottomExtender()
		{
			mShowBottomExtender = true;
		}

		internal void SetButtonState(TreeViewItemButtonState buttonState)
		{
			mButtonState = buttonState;
		}
		
		internal void ShowAtDepth(int depth)
		{
			// Only a NotShown slot becomes SkippedLevel; depths out of range are ignored, and
			// MiddleItem or LastItem slots are never overwritten. Example: with depth 3,
			// ShowAtDepth(2) changes nothing because slot 2 starts as MiddleItem.
			if ((depth >= 0) && (depth < mIndentStates.Length) && (mIndentStates[depth] == TreeViewItemIndentState.NotShown))
			{
				mIndentStates[depth] = TreeViewItemIndentState.SkippedLevel;
			}
		}
		
		internal void MakeLastItem()
		{
			// Replaces the deepest slot; a row of depth 0 has no slots and is left unchanged.
			if ((mIndentStates != null) && (mIndentStates.Length > 0))
			{
				mIndentStates[mIndentStates.Length - 1] = TreeViewItemIndentState.LastItem;
			}
		}
	}
}
