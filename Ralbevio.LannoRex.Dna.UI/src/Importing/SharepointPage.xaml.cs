/*
 * Wizard page where the user enters a SharePoint server, credentials, list and view, backed by the
 * SharepointSource in shared data. OnShowing restores the saved state and may fetch lists or views
 * right away, and the Refresh buttons fetch them through one shared combo box routine that shows
 * any error below. Picking a different list clears views read for another list, and moving on
 * hands the source to the progress page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.UI.Controls;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	/// <summary>
	/// Interaction logic for SharepointPage.xaml
	/// </summary>
	internal partial class SharepointPage : WizardPage
	{
		/// <summary>
		/// The list whose views cboViews currently holds, whether read from the server or seeded
		/// from the saved source.
		/// </summary>
		private SharepointItem mViewSourceList;


		public SharepointPage()
		{
			InitializeComponent();

			// Next is enabled only while the bound source's CanImport is true.
			this.SetBinding(CanMoveToNextPageProperty, new Binding("CanImport"));
		}

		protected override void OnShowing(EventArgs e)
		{
			base.OnShowing(e);

			SharepointSource source = (SharepointSource)SharedData["SharepointSource"];
			// While DataContext is null, setting the password box raises PasswordChanged with no
			// source, so the placeholder never overwrites the stored password.
			DataContext = null;

			if (!String.IsNullOrEmpty(source.Password))
				txtPassword.Password = new String(' ', 10);
			else
				txtPassword.Password = String.Empty;

			// Seeding the empty combo boxes with the saved list and view lets their SelectedItem
			// bindings display them without a server call.
			if (source.List != null && !String.IsNullOrEmpty(source.List.PublicName) && cboLists.Items.Count == 0)
			{
				cboLists.Items.Add(source.List);
				if (source.View != null && !String.IsNullOrEmpty(source.View.PublicName) && cboViews.Items.Count == 0)
				{
					mViewSourceList = source.List;
					cboViews.Items.Add(source.View);
				}
			}

			DataContext = source;

			if (source != null && source.ServerUri != null && !String.IsNullOrEmpty(source.ServerUri.OriginalString) && !String.IsNullOrEmpty(source.UserName) && !String.IsNullOrEmpty(source.Password))
			{
				// With full credentials, lists are fetched if no list is chosen; otherwise views
				// are fetched if no view is chosen; if both are chosen, nothing is fetched.
				if (source.List == null || String.IsNullOrEmpty(source.List.InternalName))
					refreshListList();
				else if (source.View == null || String.IsNullOrEmpty(source.View.InternalName))
					refreshViewList();
			}
		}

		protected override void OnMovingToNextPage(GetPageEventArgs e)
		{
			base.OnMovingToNextPage(e);

			SharedData["Operation"] = SharedData["SharepointSource"];
			e.Page = GetPage<ImportProgressPage>();
		}

		private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
		{
			SharepointSource source = DataContext as SharepointSource;
			if (source != null)
				source.SetPassword(txtPassword.Password);
		}

		private void btnRefreshLists_Click(object sender, RoutedEventArgs e)
		{
			refreshListList();
		}

		private void btnRefreshViews_Click(object sender, RoutedEventArgs e)
		{
			refreshViewList();
		}

		private void refreshListList()
		{
			refreshComboBox(cboLists, source => source.ReadLists(), source => source.List);
		}

		private void refreshViewList()
		{
			SharepointSource source = DataContext as SharepointSource;
			if (source != null)
			{
				mViewSourceList = source.List;
				refreshComboBox(cboViews, src => src.ReadViews(), src => src.View);
			}
		}

		private void refreshComboBox(ComboBox comboBox, Func<SharepointSource, SharepointItem[]> readItemsCallback, Func<SharepointSource, SharepointItem> getItemCallback)
		{
			var oldCursor = Mouse.OverrideCursor;
			try
			{
				Mouse.OverrideCursor = Cursors.Wait;

				SharepointSource source = DataContext as SharepointSource;
				// Reading is skipped when the page is hidden or not in the visual tree.
				if (source != null && Visibility == System.Windows.Visibility.Visible && VisualTreeHelper.GetParent(this) != null)
				{
					pnlError.Visibility = System.Windows.Visibility.Collapsed;
					SharepointItem storedItem = getItemCallback(source);
					comboBox.Items.Clear();
					txError.Text = String.Empty;
					SharepointItem[] items = null;

					try
					{
						items = readItemsCallback(source);
					}
					catch (Exception err)
					{
						// These exceptions are rethrown; any other failure only becomes the text
						// in the error panel.
						if (err is OutOfMemoryException || err is StackOverflowException || err is System.Threading.ThreadAbortException)
							throw;
						txError.Text = err.Message;
						pnlError.Visibility = System.Windows.Visibility.Visible;
					}

					if (items != null)
					{
						foreach (SharepointItem item in items)
							comboBox.Items.Add(item);

						if (items.Length > 0)
						{
							// Keeps the stored choice when it has an internal name; otherwise the
							// first item is picked, which the SelectedItem binding writes back to
							// the source. For example, three lists and no stored list select the
							// first list.
							if (storedItem == null || String.IsNullOrEmpty(storedItem.InternalName))
								comboBox.SelectedIndex = 0;
							else
								comboBox.SelectedItem = storedItem;
						}
					}
				}
			}
			finally
			{
				// Restores the previous cursor even when an exception was rethrown.
				Mouse.OverrideCursor = oldCursor;
			}
		}

		private void cboLists_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SharepointSource source = DataContext as SharepointSource;

			// If the list has changed since the views were last read, then wipe the view list
			if (source != null && mViewSourceList != source.List)
				cboViews.Items.Clear();
		}
	}
}
