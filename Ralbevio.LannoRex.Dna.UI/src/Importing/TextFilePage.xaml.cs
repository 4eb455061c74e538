/*
 * Lets the user pick the delimited text file and its options, bound to the TextFileSource kept in
 * SharedData. Moving on requires both FileExists and the source's CanImport, combined by a
 * multi-binding. A one-second timer keeps FileExists current by checking the disk while the page
 * is visible and attached, and it shows the error panel when the file is missing. Going forward
 * hands the same source on as the "Operation" for the progress page.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.UI.Converters;
using Microsoft.Win32;
using System.Windows.Threading;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	/// <summary>
	/// The text file options (page #0) in the Import wizard.
	/// </summary>
	internal partial class TextFilePage : WizardPage
	{
		/// <summary>
		/// Manages the dependecy property key for <see cref="FileExists"/>.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate")]
		public static readonly DependencyPropertyKey FileExistsPropertyKey = DependencyProperty.RegisterReadOnly(
			"FileExists",
			typeof(Boolean),
			typeof(TextFilePage),
			new FrameworkPropertyMetadata(false)
			);
		/// <summary>
		/// Identifies the <see cref="FileExists"/> dependency property.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate")]
		public static readonly DependencyProperty FileExistsProperty = FileExistsPropertyKey.DependencyProperty;

		/// <summary>
		/// Runs while the page is loaded; each tick rechecks whether the chosen file exists.
		/// </summary>
		private DispatcherTimer mTimer;
		/// <summary>
		/// Initializes a new <see cref="TextFilePage"/> instance.
		/// </summary>
		public TextFilePage()
		{
			InitializeComponent();
			MultiBinding canMoveBinding = new MultiBinding();
			canMoveBinding.Converter = new MultiBooleanAndConverter();
			Binding existsBinding = new Binding("FileExists");
			existsBinding.Source = this;
			canMoveBinding.Bindings.Add(existsBinding);
			// This binding has no explicit source, so CanImport resolves against the DataContext,
			// which is the TextFileSource set in OnShowing.
			canMoveBinding.Bindings.Add(new Binding("CanImport"));
			SetBinding(CanMoveToNextPageProperty, canMoveBinding);
			mTimer = new DispatcherTimer();
			mTimer.Interval = new TimeSpan(0, 0, 1);
			mTimer.Tick += new EventHandler(mTimer_Tick);
			Loaded += delegate { mTimer.Start(); };
			Unloaded += delegate { mTimer.Stop(); FileExists = false; };
		}

		/// <summary>
		/// Gets a Boolean that indicates if the specified source file exists.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly")]
		public bool FileExists
		{
			get { return (Boolean)GetValue(FileExistsProperty); }
			// The setter goes through the read-only key, so bindings can read FileExists but only
			// this class, via the timer tick or Unloaded, can change it.
			private set { SetValue(FileExistsPropertyKey, value); }
		}

		/// <summary>
		/// Called when the content of the page is being shown to the user.
		/// </summary>
		/// <param name="e">Event information.</param>
		protected override void OnShowing(EventArgs e)
		{
			base.OnShowing(e);
			DataContext = SharedData["TextFileSource"];
		}

		/// <summary>
		/// Called when changing from this page to the next page.
		/// </summary>
		/// <param name="e">Event information.</param>
		protected override void OnMovingToNextPage(GetPageEventArgs e)
		{
			base.OnMovingToNextPage(e);

			SharedData["Operation"] = SharedData["TextFileSource"];
			e.Page = GetPage<ImportProgressPage>();
		}

		private void mTimer_Tick(object sender, EventArgs e)
		{
			TextFileSource tfs = DataContext as TextFileSource;
			// Checks the disk only while the page has a source, is visible and sits in the visual
			// tree; otherwise FileExists is forced to false, which keeps moving on disabled.
			if (tfs != null && this.Visibility == Visibility.Visible && VisualTreeHelper.GetParent(this) != null)
			{
				bool exists = File.Exists(tfs.FileName);
				// Hidden instead of Collapsed keeps the panel's space reserved, so the layout
				// doesn't shift as the file appears or disappears.
				pnlError.Visibility = (exists ? Visibility.Hidden : Visibility.Visible);
				FileExists = exists;
			}
			else
			{
				FileExists = false;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void btnBrowseFile_Click(object sender, RoutedEventArgs e)
		{
			TextFileSource source = DataContext as TextFileSource;
			if (source != null)
			{
				OpenFileDialog dialog = (OpenFileDialog)FindResource("OpenFileDialog");
				Boolean? result = dialog.ShowDialog(Window.GetWindow(this));

				// A cancelled or closed dialog gives false or null and leaves FileName unchanged;
				// a new name is picked up by the timer within a second.
				if (result ?? false)
				{
					source.FileName = dialog.FileName;
				}
			}
		}
	}
}
