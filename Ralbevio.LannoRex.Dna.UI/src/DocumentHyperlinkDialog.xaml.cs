/*
 * A modal window asking for the text and the address of a hyperlink in a document. The caller
 * fills DisplayText and Address beforehand and reads them back when ShowDialog returns true.
 */
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	public partial class DocumentHyperlinkDialog : Window
	{
		public DocumentHyperlinkDialog()
		{
			WindowUtility.HideIcon(this);
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets the text shown for the link.
		/// </summary>
		public string DisplayText
		{
			get { return txtDisplayText.Text; }
			set { txtDisplayText.Text = value; }
		}

		/// <summary>
		/// Gets or sets the address the link goes to.
		/// </summary>
		public string Address
		{
			get { return txtAddress.Text.Trim(); }
			set { txtAddress.Text = value; }
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}
	}
}
