/*
 * Lists the project's grid setups and removes setups from the project only when OK is pressed; the
 * Remove button takes items out of the list alone. The window size is restored from user settings
 * and saved back on close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal partial class GridSetupsDialog : Window
	{
		private ApplicationContext mContext;

		public GridSetupsDialog(ApplicationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			WindowUtility.HideIcon(this);
			InitializeComponent();

			// A stored 0 means no saved size, so the XAML size is kept; saved sizes are raised to
			// the minimums.
			if (Settings.Default.GridSetupsDialog_Width != 0)
			{
				Width = Math.Max(MinWidth, Settings.Default.GridSetupsDialog_Width);
			}
			if (Settings.Default.GridSetupsDialog_Height != 0)
			{
				Height = Math.Max(MinHeight, Settings.Default.GridSetupsDialog_Height);
			}

			mContext = context;
			for (int i = 0; i < mContext.DirectProjectSettings.GridSetups.Count; ++i)
			{
				list.Items.Add(new GridSetupStandin(mContext.DirectProjectSettings.GridSetups[i]));
			}
			list.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
			if (list.Items.Count > 0)
			{
				list.SelectedIndex = 0;
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			// Runs on every close, whether or not OK was pressed.
			Settings.Default.GridSetupsDialog_Width = Width;
			Settings.Default.GridSetupsDialog_Height = Height;
			base.OnClosed(e);
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			bool anyChanges = false;

			HashSet<GridSetup> toBeRemoved = new HashSet<GridSetup>();
			for (int i = 0; i < mContext.DirectProjectSettings.GridSetups.Count; ++i)
			{
				toBeRemoved.Add(mContext.DirectProjectSettings.GridSetups[i]);
			}
			// Starting from every project setup and dropping each one still listed leaves exactly
			// those taken out with Remove.
			foreach (GridSetupStandin standin in list.Items)
			{
				toBeRemoved.Remove(standin.GridSetup);
			}
			if (toBeRemoved.Count > 0)
			{
				anyChanges = true;
			}
			foreach (GridSetup remove in toBeRemoved)
			{
				mContext.DirectProjectSettings.GridSetups.Remove(remove);
			}

			// The project is marked changed only when at least one setup was removed.
			if (anyChanges)
			{
				mContext.ForceDirty();
			}
			DialogResult = true;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// The selection is copied first, because removing from Items while enumerating
			// SelectedItems would change the collection being enumerated.
			List<GridSetupStandin> list = new List<GridSetupStandin>(this.list.SelectedItems.Count);
			foreach (GridSetupStandin standin in this.list.SelectedItems)
			{
				list.Add(standin);
			}
			foreach (GridSetupStandin standin in list)
			{
				this.list.Items.Remove(standin);
			}
		}
	}
}
