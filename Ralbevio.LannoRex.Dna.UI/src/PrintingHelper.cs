/*
 * Prints and previews XPS documents and bitmap images. Documents go through the WPF print dialog,
 * seeded with the print ticket the document carries. getPrintVisual lays an image out on a page
 * sized from the project's page setup, which is then either printed or written into an in-memory
 * XPS package for preview. The static queue and ticket remember the last printer choice.
 * getPrintDocument sets or reuses them, so it must run before PrintImage reads them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Printing;
using System.Printing.Interop;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Xml;
using Ralbevio.LannoRex.Dna.UI.Properties;
using Drawing = System.Drawing;
using Printing = System.Printing;
using WinForms = System.Windows.Forms;
using Windows = System.Windows;
using Wpf = System.Windows.Controls;
using WpfCanvas = System.Windows.Controls.Canvas;
using WpfGrid = System.Windows.Controls.Grid;
using WpfImage = System.Windows.Controls.Image;

namespace Ralbevio.LannoRex.Dna.UI
{
	static class PrintingHelper
	{
		/// <summary>
		/// Incremented per preview so that each in-memory package gets its own pack URI.
		/// </summary>
		static long mNextImageId;
		/// <summary>
		/// Shared by all callers and null until the first image print picks a printer.
		/// </summary>
		static PrintQueue mPrintQueue;
		static PrintTicket mPrintTicket;
		
		public static void PrintDocument(ApplicationContext context, byte[] xpsDocument, string documentName)
		{
			// Printing happens inside the using block, before the container is disposed; a
			// container with no sequence prints nothing.
			using (XpsContainer container = new XpsContainer(xpsDocument))
			{
				FixedDocumentSequence sequence = container.FixedDocumentSequence;
				if (sequence != null)
					PrintDocument(context, sequence, documentName);
			}
		}
		
		public static void PrintDocument(ApplicationContext context, IDocumentPaginatorSource source, string documentName)
		{
			DocumentPaginator paginator = source.DocumentPaginator;
			Wpf.PrintDialog printDialog = new Wpf.PrintDialog();
			// Only fixed documents and sequences carry a ticket; other sources keep the dialog's
			// default.
			FixedDocumentSequence sequence = source as FixedDocumentSequence;
			if (sequence != null)
			{
				PrintTicket ticket = sequence.PrintTicket as PrintTicket;
				if (ticket != null)
					printDialog.PrintTicket = ticket;
			}
			else
			{
				FixedDocument document = source as FixedDocument;
				if (document != null)
				{
					PrintTicket ticket = document.PrintTicket as PrintTicket;
					if (ticket != null)
						printDialog.PrintTicket = ticket;
				}
			}
			
			if (printDialog.PrintTicket != null)
			{
				// Set before the dialog is shown, so the queue starts from the same ticket the
				// dialog holds.
				printDialog.PrintQueue.DefaultPrintTicket = printDialog.PrintTicket;
				printDialog.PrintQueue.UserPrintTicket = printDialog.PrintTicket;
			}
			
			// The whole document is always printed, because the user cannot pick a page range.
			printDialog.PageRangeSelection = Wpf.PageRangeSelection.AllPages;
			printDialog.UserPageRangeEnabled = false;
			if (context.ShowDialog(printDialog) == true && printDialog.PrintTicket != null && printDialog.PrintQueue != null)
				printDialog.PrintDocument(paginator, documentName);
		}
		
		public static void PrintPreviewDocument(ApplicationContext context, byte[] xpsDocument, string documentName)
		{
			using (PrintPreviewDialog dialog = new PrintPreviewDialog(context, xpsDocument))
			{
				context.ShowDialog(dialog);
			}
		}
		
		public static void PrintImage(ApplicationContext context, Windows.Media.Imaging.BitmapSource image, bool useDialog)
		{
			// Besides returning a document, this call sets mPrintQueue and mPrintTicket, which the
			// print below uses. A cancelled dialog returns null, and then nothing prints.
			Drawing.Printing.PrintDocument document = getPrintDocument(context, 1, useDialog);
			if (document != null && mPrintQueue != null && mPrintTicket != null)
			{
				Wpf.PrintDialog printDialog = new Wpf.PrintDialog();
				printDialog.PrintQueue = mPrintQueue;
				printDialog.PrintTicket = mPrintTicket;
				
				printDialog.PrintVisual(getPrintVisual(context, image), "Image");
			}
		}
		
		public static void PrintPreviewImage(ApplicationContext context, Windows.Media.Imaging.BitmapSource image, bool useDialog)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				// Interlocked keeps ids unique even across threads; the URI only names the package
				// in PackageStore.
				Uri uri = new Uri("memorystream://lannorex.dna/xps/" + XmlConvert.ToString(Interlocked.Increment(ref mNextImageId)));
				Package package = null;
				try
				{
					package = Package.Open(stream, FileMode.Create, FileAccess.ReadWrite);
					try
					{
						// Registration lets the XpsDocument resolve its parts by this URI while
						// the preview is open. It is removed before the package is closed.
						PackageStore.AddPackage(uri, package);
						
						XpsDocument document = new XpsDocument(package, CompressionOption.Normal, uri.OriginalString);
						XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(document);
						writer.Write(getPrintVisual(context, image));
						
						using (PrintPreviewDialog viewer = new PrintPreviewDialog(context, document))
						{
							context.ShowDialog(viewer);
						}
					}
					finally
					{
						PackageStore.RemovePackage(uri);
					}
				}
				finally
				{
					if (package != null)
						package.Close();
				}
			}
		}
		
		static Visual getPrintVisual(ApplicationContext context, Windows.Media.Imaging.BitmapSource image)
		{
			WpfImage img = new WpfImage();
			
			// The grid that will be returned
			WpfGrid layoutCanvas = new WpfGrid();
			
			// 1 inch = 96 px, PageSetup settings are 1440 / inch
			double pageWidth, pageHeight;
			// Example: a page width of 14400 is 10 inches and so 960 px, and a margin of 1440
			// becomes 96 px.
			if (context.Project.PageSetup.IsLandscape)
			{
				pageHeight = (context.Project.PageSetup.PageWidth / DocumentUtility.TwipsPerInch * 96);
				pageWidth = (context.Project.PageSetup.PageHeight / DocumentUtility.TwipsPerInch * 96);
			}
			else
			{
				pageWidth = (context.Project.PageSetup.PageWidth / DocumentUtility.TwipsPerInch * 96);
				pageHeight = (context.Project.PageSetup.PageHeight / DocumentUtility.TwipsPerInch * 96);
			}
			
			layoutCanvas.Width = pageWidth;
			layoutCanvas.Height = pageHeight;
			
			// The grid holding the image - add the margins
			WpfGrid textContainer = new WpfGrid();
			textContainer.Margin = new Windows.Thickness(context.Project.PageSetup.LeftMargin / DocumentUtility.TwipsPerInch * 96,
			                                     context.Project.PageSetup.TopMargin / DocumentUtility.TwipsPerInch * 96,
			                                     context.Project.PageSetup.RightMargin / DocumentUtility.TwipsPerInch * 96,
			                                     context.Project.PageSetup.BottomMargin / DocumentUtility.TwipsPerInch * 96);
			layoutCanvas.Children.Add(textContainer);
			
			// Caps the image box at the printable area. With a 960 px page and 96 px margins that
			// is 768 px, so a 1000 px image gets 768 and a 500 px image keeps 500. Uniform stretch
			// then keeps the aspect ratio inside the box.
			img.Width = Math.Min(image.Width, layoutCanvas.Width - textContainer.Margin.Left - textContainer.Margin.Right);
			img.Height = Math.Min(image.Height, layoutCanvas.Height - textContainer.Margin.Top - textContainer.Margin.Bottom);
			img.Stretch = Stretch.Uniform;
			img.Source = image;
			
			textContainer.Children.Add(img);
			
			// Do measure and Arrange
			layoutCanvas.Measure(new Windows.Size(layoutCanvas.Width, layoutCanvas.Height));
			layoutCanvas.Arrange(new Windows.Rect(0,0,layoutCanvas.Width,layoutCanvas.Height));
			layoutCanvas.UpdateLayout();        
			return layoutCanvas;
		}
		
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		static Drawing.Printing.PrintDocument getPrintDocument(ApplicationContext context, int pageCount, bool useDialog)
		{
			// These stay null if the dialog is cancelled; the method then returns null and leaves
			// the stored choice unchanged.
			PrintQueue queue = null;
			PrintTicket ticket = null;
			int startPage = 0, endPage = 0;
			
			// Use the print dialog if desired
			if (useDialog)
			{
				Wpf.PrintDialog printDialog = new Wpf.PrintDialog();
				// Reopens the dialog on the printer and ticket used last time.
				if (mPrintQueue != null)
				{
					printDialog.PrintQueue = mPrintQueue;
					printDialog.PrintTicket = mPrintTicket;
				}
				printDialog.MinPage = 1;
				printDialog.MaxPage = (uint)pageCount;
				printDialog.UserPageRangeEnabled = true;
				if (printDialog.ShowDialog() == true)
				{
					queue = printDialog.PrintQueue;
					// The ticket is validated against the queue before it is stored.
					ticket = queue.MergeAndValidatePrintTicket(printDialog.PrintTicket, null).ValidatedPrintTicket;
					
					Wpf.PageRange range = printDialog.PageRange;
					startPage = range.PageFrom;
					endPage = printDialog.PageRange.PageTo;
				}
			}
			else
			{
				// The default queue is looked up once, then reused by every later call that skips
				// the dialog.
				if (mPrintQueue == null)
				{
					// Use the default print queue
					mPrintQueue = LocalPrintServer.GetDefaultPrintQueue();
					mPrintTicket = mPrintQueue.MergeAndValidatePrintTicket(mPrintQueue.DefaultPrintTicket, null).ValidatedPrintTicket;
				}
				
				queue = mPrintQueue;
				ticket = mPrintTicket;
				startPage = 1;
				// An end page of 0 stands for all pages in the range step below.
				endPage = 0;
			}

			// Set up the print document
			if (queue != null && ticket != null)
			{
				// Saved for later calls, including the print in PrintImage.
				mPrintQueue = queue;
				mPrintTicket = ticket;
				
				Drawing.Printing.PrintDocument document = new Drawing.Printing.PrintDocument();
				document.DocumentName = context.GetUserVisibleProjectName();
				
				// Use the DEVMODE structure to set printing preferences (may throw EngineFailureException)
				Drawing.Printing.PageSettings pageSettings = new Drawing.Printing.PageSettings();
				Drawing.Printing.PrinterSettings printerSettings = pageSettings.PrinterSettings;
				byte[] dev;
				// The WPF ticket becomes a Win32 DEVMODE so that the Windows Forms settings match
				// the chosen printer and layout.
				using (PrintTicketConverter ptConverter = new Printing.Interop.PrintTicketConverter(queue.FullName, PrintTicketConverter.MaxPrintSchemaVersion))
				{
					dev = ptConverter.ConvertPrintTicketToDevMode(ticket, Printing.Interop.BaseDevModeType.PrinterDefault);
				}
				printerSettings.PrinterName = queue.FullName;
				printerSettings.MinimumPage = 1;
				printerSettings.MaximumPage = pageCount;
				IntPtr hDEVMODE = IntPtr.Zero;
				try
				{
					// SetHdevmode takes a handle, so the bytes are copied into unmanaged memory,
					// which is freed in finally whether or not the calls throw.
					hDEVMODE = Marshal.AllocHGlobal(dev.Length);
					Marshal.Copy(dev, 0, hDEVMODE, dev.Length);
					printerSettings.SetHdevmode(hDEVMODE);
					pageSettings.SetHdevmode(hDEVMODE);
				}
				finally
				{
					if (hDEVMODE != IntPtr.Zero)
						Marshal.FreeHGlobal(hDEVMODE);
				}
				
				// Set page range
				printerSettings.FromPage = startPage;
				// Example: a dialog range of 2 to 3 gives pages 2 to 3 as SomePages, while no
				// dialog gives 1 to pageCount as AllPages.
				if (endPage > 0)
				{
					printerSettings.ToPage = endPage;
					printerSettings.PrintRange = Drawing.Printing.PrintRange.SomePages;
				}
				else
				{
					printerSettings.ToPage = pageCount;
					printerSettings.PrintRange = Drawing.Printing.PrintRange.AllPages;
				}
				
				document.DefaultPageSettings = pageSettings;
				document.PrinterSettings = printerSettings;
				
				// Done
				return document;
			}
			else
				return null;
		}
	}
}
