/*
 * Stand-in for the print control of FirstFloor.Documents.Controls: a button that prints the document
 * shown by its viewer (Viewer) through the system print dialog, and reports a failure while printing
 * through PrintError. A print the user cancels is no failure.
 */
using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;

namespace FirstFloor.Documents.Controls
{
	/// <summary>Prints the document of a viewer when clicked.</summary>
	public class DocumentPrinter : Button
	{
		public static readonly DependencyProperty ViewerProperty = DependencyProperty.Register(
			"Viewer", typeof(DocumentViewer), typeof(DocumentPrinter), new PropertyMetadata(null));

		/// <summary>The viewer whose document is printed.</summary>
		public DocumentViewer Viewer
		{
			get { return (DocumentViewer)GetValue(ViewerProperty); }
			set { SetValue(ViewerProperty, value); }
		}

		/// <summary>Raised when printing fails.</summary>
		public event EventHandler<ErrorEventArgs> PrintError;

		protected override void OnClick()
		{
			base.OnClick();
			if (Viewer == null || Viewer.Document == null)
			{
				return;
			}
			PrintDialog dialog = new PrintDialog();
			if (dialog.ShowDialog() != true)
			{
				return;
			}
			try
			{
				dialog.PrintDocument(Viewer.Document.DocumentPaginator, "Document");
			}
			catch (PrintSystemException e) when (!(e is PrintingCanceledException))
			{
				if (PrintError != null)
				{
					PrintError(this, new ErrorEventArgs(e));
				}
			}
		}
	}
}
