/*
 * Window that shows the text passed to its constructor in lblReprot and closes when its button is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;


namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Interaction logic for ExceptionReportViewer.xaml
	/// </summary>
	public partial class ExceptionReportViewer : Window
	{
		internal ExceptionReportViewer(string message)
		{
			this.InitializeComponent();
			this.lblReprot.Text = message;
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
