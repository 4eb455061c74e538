/*
 * The items of a ColorGallery: its theme colours, then its standard colours, then the recently
 * used colours of the gallery's command (BrushCollectionCommand.RecentBrushes), kept up to date
 * as either array is replaced or the command's recent list changes. The recent list is watched
 * through a weak event, so the long-lived command does not keep the gallery alive.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.UI.Commands;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// The colours a colour gallery shows.
	/// </summary>
	internal class ColorCollection : ObservableCollection<GalleryColorInfo>, IWeakEventListener
	{
		/// <summary>
		/// Gets or sets the theme colours, shown first.
		/// </summary>
		public GalleryColorInfo[] ThemeColors
		{
			get { return mThemeColors; }
			set
			{
				mThemeColors = value ?? new GalleryColorInfo[0];
				rebuild();
			}
		}

		/// <summary>
		/// Gets or sets the standard colours, shown after the theme colours.
		/// </summary>
		public GalleryColorInfo[] StandardColors
		{
			get { return mStandardColors; }
			set
			{
				mStandardColors = value ?? new GalleryColorInfo[0];
				rebuild();
			}
		}

		/// <summary>
		/// Gets or sets the command whose recent colours are shown last.
		/// </summary>
		public BrushCollectionCommand Command
		{
			get { return mCommand; }
			set
			{
				if (mCommand == value)
					return;
				if (mCommand != null)
					CollectionChangedEventManager.RemoveListener(mCommand.RecentBrushes, this);
				mCommand = value;
				if (mCommand != null)
					CollectionChangedEventManager.AddListener(mCommand.RecentBrushes, this);
				rebuild();
			}
		}

		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType != typeof(CollectionChangedEventManager))
				return false;
			rebuild();
			return true;
		}

		private void rebuild()
		{
			Clear();
			foreach (GalleryColorInfo color in mThemeColors)
				Add(color);
			foreach (GalleryColorInfo color in mStandardColors)
				Add(color);
			if (mCommand != null)
			{
				foreach (SolidColorBrush brush in mCommand.RecentBrushes)
				{
					GalleryColorInfo color = new GalleryColorInfo(brush.Color, brush.Color.ToString());
					if (!Contains(color))
						Add(color);
				}
			}
		}

		private GalleryColorInfo[] mThemeColors = new GalleryColorInfo[0];
		private GalleryColorInfo[] mStandardColors = new GalleryColorInfo[0];
		private BrushCollectionCommand mCommand;
	}
}
