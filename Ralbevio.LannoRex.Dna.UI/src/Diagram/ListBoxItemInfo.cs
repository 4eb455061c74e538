/*
 * Holds the display state of one list entry and keeps IsSelected in step with the owning control's
 * SelectedItemIndex. The constructor subscribes through PropertyChangedEventManager, a weak event,
 * so the control does not keep the item alive. ReceiveWeakEvent then recomputes selection and
 * raises IsSelected only when it changed. PerformClick writes the new index back to the control
 * inside a diagram transaction.
 */
namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Media;
	using Ralbevio.LannoRex.Dna.Diagram;
	
	/// <summary>
	/// Represents an item in a list box.
	/// </summary>
	internal class ListBoxItemInfo: NotifyPropertyChanged, IClickableUIElement, IWeakEventListener
	{
		private IListItem mControl;
		private DiagramControl mDiagram;
		private string mText;
		private int mIndex;
		private bool mIsSelected;
		private string mToggleText;
		private ImageSource mImage;
		/// <summary>
		/// A flag shared by all rows so each row can leave room for an image; SetAnyImage sets it
		/// after construction without raising a notification.
		/// </summary>
		private bool mAnyImage;

		public ListBoxItemInfo(IListItem control, DiagramControl diagram, string text, ImageSource image, bool anyImage, int index, string toggleText)
		{
			mControl = control;
			mDiagram = diagram;
			mIndex = index;
			mText = text;
			mImage = image;
			mAnyImage = anyImage;
			mToggleText = toggleText;
			mIsSelected = (mControl.SelectedItemIndex == mIndex);
			// The control must implement INotifyPropertyChanged or this cast throws; only changes
			// to SelectedItemIndex are delivered here.
			PropertyChangedEventManager.AddListener((INotifyPropertyChanged)mControl, this, "SelectedItemIndex");
		}

		/// <summary>
		/// Performs a command that results from selecting this item.
		/// </summary>
		public void PerformClick()
		{
			// The toggle text names the transaction; clicking the selected item sets -1, which
			// clears the selection.
			using (var transaction = mDiagram.CreateTransaction(mToggleText))
			{
				if (mControl.SelectedItemIndex == mIndex)
				{
					mControl.SelectedItemIndex = -1;
				}
				else
				{
					mControl.SelectedItemIndex = mIndex;
				}
				transaction.Commit();
			}
		}

		internal void ForceSelected()
		{
			mIsSelected = true;
		}

		internal void SetAnyImage()
		{
			mAnyImage = true;
		}

		/// <summary>
		/// Gets a value indicating whether this item is selected.
		/// </summary>
		public bool IsSelected
		{
			get { return mIsSelected; }
		}

		/// <summary>
		/// Gets the text.
		/// </summary>
		public string Text
		{
			get { return mText; }
		}

		/// <summary>
		/// Gets a value indicating whether any item in the list has an image.
		/// </summary>
		public bool AnyImage
		{
			get { return mAnyImage; }
		}

		/// <summary>
		/// Gets the list control this item belongs to.
		/// </summary>
		public IListItem Item
		{
			get { return mControl; }
		}

		/// <summary>
		/// Gets the image.
		/// </summary>
		public ImageSource Image
		{
			get { return mImage; }
		}

		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(PropertyChangedEventManager))
			{
				bool oldIsSelected = mIsSelected;
				mIsSelected = (mControl.SelectedItemIndex == mIndex);
				if (oldIsSelected != mIsSelected)
					OnPropertyChanged("IsSelected");
				// Returning true tells the weak event manager the event was handled; events from
				// any other manager type return false.
				return true;
			}
			return false;
		}
	}
}
