/*
 * Treats one or more diagram items as a single rectangle: the bounds of the items, moved by a
 * location offset and grown by a size offset while a drag or resize is in progress (before the
 * items themselves change). It listens weakly to the items' Location, Width and Height and raises
 * the matching change whenever the adjusted rectangle changes. Stop ends the listening.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Ralbevio.LannoRex.Dna.Diagram;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal class AdjustedItemGroup : NotifyPropertyChanged, IWeakEventListener
	{
		private DiagramItem[] mItems;
		private Point mLocationOffset;
		private Point mSizeOffset;
		private Point mLocation;
		private double mWidth;
		private double mHeight;
		private bool mStopped;

		public AdjustedItemGroup(params DiagramItem[] items)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}
			mItems = items;
			foreach (DiagramItem item in mItems)
			{
				PropertyChangedEventManager.AddListener(item, this, string.Empty);
			}
			recalculate(false);
		}

		/// <summary>
		/// Top-left corner of the items' bounds plus the location offset.
		/// </summary>
		public Point Location
		{
			get { return mLocation; }
		}

		public double Width
		{
			get { return mWidth; }
		}

		public double Height
		{
			get { return mHeight; }
		}

		/// <summary>
		/// Sets the offsets of the drag in progress: the location offset moves the group, the size
		/// offset (X for width, Y for height) grows it.
		/// </summary>
		public void UpdateOffsets(Point locationOffset, Point sizeOffset)
		{
			mLocationOffset = locationOffset;
			mSizeOffset = sizeOffset;
			recalculate(true);
		}

		/// <summary>
		/// Stops following the items; the group keeps its last rectangle.
		/// </summary>
		public void Stop()
		{
			if (!mStopped)
			{
				mStopped = true;
				foreach (DiagramItem item in mItems)
				{
					PropertyChangedEventManager.RemoveListener(item, this, string.Empty);
				}
			}
		}

		private void recalculate(bool notify)
		{
			Rect bounds = Rect.Empty;
			foreach (DiagramItem item in mItems)
			{
				bounds.Union(new Rect(item.Location, new Size(Math.Max(item.Width, 0), Math.Max(item.Height, 0))));
			}
			if (bounds.IsEmpty)
			{
				bounds = new Rect();
			}

			Point location = new Point(bounds.X + mLocationOffset.X, bounds.Y + mLocationOffset.Y);
			double width = Math.Max(bounds.Width + mSizeOffset.X, 0);
			double height = Math.Max(bounds.Height + mSizeOffset.Y, 0);

			bool locationChanged = location != mLocation;
			bool widthChanged = width != mWidth;
			bool heightChanged = height != mHeight;
			mLocation = location;
			mWidth = width;
			mHeight = height;

			if (notify)
			{
				if (locationChanged)
					OnPropertyChanged("Location");
				if (widthChanged)
					OnPropertyChanged("Width");
				if (heightChanged)
					OnPropertyChanged("Height");
			}
		}

		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType != typeof(PropertyChangedEventManager))
			{
				return false;
			}
			string name = ((PropertyChangedEventArgs)e).PropertyName;
			if (string.IsNullOrEmpty(name) || name == "Location" || name == "Width" || name == "Height")
			{
				recalculate(true);
			}
			return true;
		}
	}
}
