/*
 * Lets the user choose a spreadsheet and worksheet for import by polling the file system once a
 * second instead of reacting to each edit. OnShowing binds the page to the shared ExcelSource.
 * Each timer tick checks whether its FileName exists, updates the error panel and refills the
 * worksheet list when the name has changed. The Next button follows FileExists combined with the
 * source's CanImport, and moving on hands the same source to the progress page as the shared
 * operation.
 */
namespace Ralbevio.LannoRex.Dna.UI.Importing
{
   using System;
   using System.IO;
   using System.Windows;
   using System.Windows.Controls;
   using System.Windows.Data;
   using System.Windows.Media;
   using Converters;
   using Microsoft.Win32;

   /// <summary>Excel source selection page in import wizard.</summary>
   internal partial class ExcelPage : WizardPage
   {
      /// <summary>FileExists component property identifier.</summary>
      public static readonly DependencyPropertyKey FileExistsPropertyKey =
         DependencyProperty.RegisterReadOnly("FileExists", typeof(bool), typeof(ExcelPage), new FrameworkPropertyMetadata(false));

      /// <summary>FileExists dependency property.</summary>
      public static readonly DependencyProperty FileExistsProperty = FileExistsPropertyKey.DependencyProperty;

      /// <summary>Timer controlling display of UI elements.</summary>
      private System.Windows.Threading.DispatcherTimer mTimer;

      /// <summary>File from prior pass.</summary>
      private string mProcessedFileName;

      /// <summary>Initializes a new instance of the ExcelPage class.</summary>
      public ExcelPage()
      {
         this.InitializeComponent();

         // Next is enabled only when the file exists and the source can import. The CanImport
         // binding has no Source, so it resolves against the DataContext that OnShowing sets to
         // the ExcelSource.
         var multiBinding = new MultiBinding { Converter = new MultiBooleanAndConverter() };
         multiBinding.Bindings.Add(new Binding("FileExists") { Source = this });
         multiBinding.Bindings.Add(new Binding("CanImport"));
         this.SetBinding(CanMoveToNextPageProperty, multiBinding);

         // The timer runs while the page is loaded; while the page is hidden, each tick only
         // clears FileExists, and Unloaded stops the timer and clears it.
         mTimer = new System.Windows.Threading.DispatcherTimer();
         mTimer.Interval = new TimeSpan(0, 0, 1);
         mTimer.Tick += this.mTimer_Tick;
         this.Loaded += (s, e) => mTimer.Start();
         this.Unloaded += (s, e) => { mTimer.Stop(); FileExists = false; };
      }

      /// <summary>Gets a value indicating whether the selected file exists.</summary>
      public bool FileExists
      {
         get { return (bool)GetValue(FileExistsProperty); }
         private set { SetValue(FileExistsPropertyKey, value); }
      }

      /// <summary>Called when the page is about to be shown to the user.</summary>
      /// <param name="e">Miscellaneous event arguments.</param>
      protected override void OnShowing(EventArgs e)
      {
         base.OnShowing(e);

         this.DataContext = this.SharedData["ExcelSource"];
         // Clearing the processed name forces the next tick to reload the worksheet list even when
         // the file name has not changed since the page was last shown.
         mProcessedFileName = null;
      }

      /// <summary>Called when the wizard is preparing to move to the next page.</summary>
      /// <param name="e">Additional event arguments.</param>
      protected override void OnMovingToNextPage(GetPageEventArgs e)
      {
         base.OnMovingToNextPage(e);

         // The progress page reads its work from the Operation entry, so the entry must be set
         // before the page switch.
         this.SharedData["Operation"] = this.SharedData["ExcelSource"];
         e.Page = GetPage<ImportProgressPage>();
      }

      /// <summary>Intended to update control display based on state.</summary>
      /// <param name="sender">Source of the event.</param>
      /// <param name="e">Arguments of event.</param>
      private void mTimer_Tick(object sender, EventArgs e)
      {
         var source = DataContext as ExcelSource;
         // Only a visible page that is in the visual tree is checked; otherwise Next stays
         // disabled.
         if (source != null && Visibility == Visibility.Visible && VisualTreeHelper.GetParent(this) != null)
         {
            var fileExists = File.Exists(source.FileName);

            if (fileExists)
            {
               // With the file present, the panel shows only when a read error message is waiting;
               // if a new read fails, the catch below makes it visible at once.
               this.pnlError.Visibility = string.IsNullOrEmpty(txError.Text) ? Visibility.Hidden : Visibility.Visible;
               txFileNotFound.Visibility = Visibility.Hidden;
               txError.Visibility = Visibility.Visible;
            }
            else
            {
               this.pnlError.Visibility = Visibility.Visible;
               txFileNotFound.Visibility = Visibility.Visible;
               txError.Visibility = Visibility.Hidden;
            }

            FileExists = fileExists;
            // Worksheets are reread only when the name differs from the last processed one, so an
            // unchanged file is opened at most once per showing.
            if (source.FileName != mProcessedFileName)
            {
               cboWorksheets.Items.Clear();
               txError.Text = string.Empty;
               if (fileExists)
               {
                  string[] worksheetNames = null;
                  try
                  {
                     worksheetNames = source.ReadWorksheetNames();
                  }
                  catch (Exception ex)
                  {
                     // Runtime failures the page can't recover from are rethrown; any other
                     // exception, including those from opening or parsing the file, becomes the
                     // shown message.
                     if (ex is OutOfMemoryException || ex is StackOverflowException || ex is System.Threading.ThreadAbortException)
                     {
                        throw;
                     }

                     txError.Text = ex.Message;
                     this.pnlError.Visibility = Visibility.Visible;
                  }

                  if (worksheetNames != null)
                  {
                     foreach (string worksheetName in worksheetNames)
                     {
                        cboWorksheets.Items.Add(worksheetName);
                     }

                     // The first sheet is preselected only when the source has no worksheet yet,
                     // so an earlier choice is kept.
                     if (worksheetNames.Length > 0 && string.IsNullOrEmpty(source.Worksheet))
                     {
                        cboWorksheets.SelectedIndex = 0;
                     }
                  }
               }

               // The name is recorded even after a failed read, so a broken file isn't reopened
               // every second; changing the name or showing the page again retries.
               mProcessedFileName = source.FileName;
            }
         }
         else
         {
            FileExists = false;
         }
      }

      /// <summary>Triggered when the user requests that the browse for file dialog be shown.</summary>
      /// <param name="sender">Source of the event.</param>
      /// <param name="e">Arguments of the event.</param>
      private void btnBrowseFile_Click(object sender, RoutedEventArgs e)
      {
         var source = DataContext as ExcelSource;
         if (source != null)
         {
            var dialog = (OpenFileDialog)this.FindResource("OpenFileDialog");
            var result = dialog.ShowDialog(Window.GetWindow(this));
            // ShowDialog returns null or false on cancel, and both leave the name unchanged.
            if (result ?? false)
            {
               source.FileName = dialog.FileName;
            }
         }
      }

      /// <summary>Triggered in response to updating the file path.</summary>
      /// <param name="sender">Source of the event.</param>
      /// <param name="e">Arguments of the event.</param>
      private void txtFileName_TextChanged(object sender, TextChangedEventArgs e)
      {
         // Next is disabled at once while the user types; the next tick rechecks the new path
         // within a second.
         FileExists = false;
      }
   }
}
