/*
 * Backs one tab of a DiagramTabbedParent with its text, image and index, and tracks whether that
 * tab is selected. A click selects the tab inside a model transaction, so the switch can be
 * undone. The item listens to the parent's SelectedTabIndex through a weak event, so the parent
 * does not keep it alive. IsSelected change notifications are raised only when the selection
 * actually moves to or from this tab.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Diagram;


namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal class TabItemInfo : NotifyPropertyChanged, IClickableUIElement, System.Windows.IWeakEventListener
	{
		private DiagramTabbedParent mControl;
		private DiagramControl mDiagram;
		private ImageSource mImage;
		private String mText;
		private Int32 mIndex;
		private Boolean mIsSelected;

		public TabItemInfo(DiagramTabbedParent control, DiagramControl diagram, String text, ImageSource image, Int32 index)
		{
			mControl = control;
			mDiagram = diagram;
			mText = text;
			mImage = image;
			mIndex = index;
			mIsSelected = mControl.SelectedTabIndex == mIndex;
			System.ComponentModel.PropertyChangedEventManager.AddListener(mControl, this, "SelectedTabIndex");
		}

		#region IClickableUIElement Members


		public void PerformClick()
		{
			// The transaction is committed only if the assignment succeeds; disposing it without a
			// commit leaves it uncommitted.
			using (ModelTransaction transaction = mDiagram.CreateTransaction(Properties.Resources.Diagram_Overlay_ToggleTab)) {
				mControl.SelectedTabIndex = mIndex;
				transaction.Commit();
			}
		}
		#endregion
		/// <summary>
		/// Sets the flag without raising a change notification. The next SelectedTabIndex change
		/// recomputes it from the index.
		/// </summary>
		internal void ForceSelected()
		{
			mIsSelected = true;
		}

		public Boolean IsSelected
		{
			get
			{
				return mIsSelected;
			}
		}

		public ImageSource Image
		{
			get
			{
				return mImage;
			}
		}

		public String Text
		{
			get
			{
				return mText;
			}
		}

		public DiagramTabbedParent Item
		{
			get
			{
				return mControl;
			}
		}

		#region IWeakEventListener Members

		/// <summary>
		/// Returning true tells the weak event manager the event was handled; any other manager
		/// type is refused with false.
		/// </summary>
		public Boolean ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(System.ComponentModel.PropertyChangedEventManager)) {
				Boolean oldIsSelected = mIsSelected;
				mIsSelected = (mControl.SelectedTabIndex == mIndex);
				if (oldIsSelected != mIsSelected) {
					OnPropertyChanged("IsSelected");
				}

				return true;
			}

			return false;
		}

		#endregion
	}
}
