/*
 * Stand-in for System.Windows.Controls.ChildWindow of the Silverlight SDK: a dialog shown over the
 * application by Show(), closed by setting DialogResult or by Close(), reporting Closed, and able to
 * be shown again after closing. Here it is a WPF window owned by the main window; closing hides it
 * and raises Closed.
 */
using System.ComponentModel;

namespace System.Windows.Controls
{
	/// <summary>A dialog window shown over the application.</summary>
	public class ChildWindow : Window
	{
		private bool? mDialogResult;

		public ChildWindow()
		{
			SizeToContent = SizeToContent.WidthAndHeight;
			ResizeMode = ResizeMode.NoResize;
			ShowInTaskbar = false;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}

		/// <summary>The dialog's outcome; setting it closes the dialog.</summary>
		public new bool? DialogResult
		{
			get { return mDialogResult; }
			set
			{
				mDialogResult = value;
				Close();
			}
		}

		/// <summary>Opens the dialog over the application's main window and returns at once.</summary>
		public new void Show()
		{
			Application application = Application.Current;
			if (Owner == null && application != null && application.MainWindow != null && application.MainWindow != this
				&& application.MainWindow.IsVisible)
			{
				Owner = application.MainWindow;
			}
			base.Show();
			Activate();
		}

		/// <summary>Hides the dialog instead of destroying it, so it can be shown again, and raises Closed.</summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			Application application = Application.Current;
			bool shuttingDown = application == null || application.Dispatcher.HasShutdownStarted;
			if (!e.Cancel && !shuttingDown)
			{
				e.Cancel = true;
				Hide();
				OnClosed(EventArgs.Empty);
			}
		}
	}

	/// <summary>Reports a change of a rich text box's content.</summary>
	public class ContentChangedEventArgs : RoutedEventArgs
	{
	}

	public delegate void ContentChangedEventHandler(object sender, ContentChangedEventArgs e);
}
