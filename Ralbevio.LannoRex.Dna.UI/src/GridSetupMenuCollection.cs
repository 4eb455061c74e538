/*
 * The grid setups offered by the main window's setup menu. One shared instance mirrors the
 * GridSetups of the DirectProjectSettings it is given (MainWindow sets them when a project opens
 * and clears them when it closes), following their changes through a weak listener.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// The grid setups of the open project, for the setup menu.
	/// </summary>
	internal sealed class GridSetupMenuCollection : ObservableCollection<GridSetup>, IWeakEventListener
	{
		private static readonly GridSetupMenuCollection mInstance = new GridSetupMenuCollection();
		private DirectProjectSettings mDirectProjectSettings;

		private GridSetupMenuCollection()
		{
		}

		/// <summary>
		/// Gets the shared instance.
		/// </summary>
		public static GridSetupMenuCollection Instance
		{
			get { return mInstance; }
		}

		/// <summary>
		/// Gets or sets the settings whose setups are listed; <see langword="null"/> lists none.
		/// </summary>
		public DirectProjectSettings DirectProjectSettings
		{
			get { return mDirectProjectSettings; }
			set
			{
				if (value != mDirectProjectSettings)
				{
					if (mDirectProjectSettings != null)
						CollectionChangedEventManager.RemoveListener(mDirectProjectSettings.GridSetups, this);
					mDirectProjectSettings = value;
					if (mDirectProjectSettings != null)
						CollectionChangedEventManager.AddListener(mDirectProjectSettings.GridSetups, this);
					refresh();
				}
			}
		}

		private void refresh()
		{
			Clear();
			if (mDirectProjectSettings != null)
			{
				foreach (GridSetup setup in mDirectProjectSettings.GridSetups)
					Add(setup);
			}
		}

		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(CollectionChangedEventManager))
			{
				refresh();
				return true;
			}
			return false;
		}
	}
}
