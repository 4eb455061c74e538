/*
 * Asks the user whether to send an error report, letting them type comments into textBox1 and
 * preview the combined text in an ExceptionReportViewer. Send closes with DialogResult true, and
 * only then does closing write the report's extra information plus the comments back into the
 * report. Cancel leaves the report untouched.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Interaction logic for ExceptionReportDialog.xaml
	/// </summary>
	public partial class ExceptionReportDialog : Window
	{
        FogBugz.BugReport mReport = null;

        internal ExceptionReportDialog(FogBugz.BugReport report)
		{
			this.InitializeComponent();
            mReport = report;
		}

		private void lnkShowReport_Click(object sender, RoutedEventArgs e)
		{
			ExceptionReportViewer viewer = new ExceptionReportViewer(this.reportPlusUserComments);

			viewer.ShowInTaskbar = false;
			viewer.Owner = this;
			viewer.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			viewer.ShowDialog();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		private void btnSend_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
            this.Close();
        }

		private string reportPlusUserComments 
        { 
            get 
            { 
                if (mReport != null)
                {
                    // For extra information "X" and comments "Y" this yields X, a blank line, User
                    // Data, a blank line, then Y.
                    return mReport.ExtraInformation + "\n\nUser Data\n\n" + this.textBox1.Text; 
                }
                else
                {
                    return "";
                }
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing from the title bar leaves DialogResult null, which counts as not sending.
            if (this.DialogResult ?? false)
			    mReport.ExtraInformation = this.reportPlusUserComments;
        }
	}
}
