/*
 * Stand-in for the event arguments of FirstFloor.Documents.Controls: ErrorEventArgs (an error while
 * loading or printing a document) and FixedPageLoadedEventArgs (a page of the document has been
 * loaded for display).
 */
using System;
using System.Windows.Documents;

namespace FirstFloor.Documents.Controls
{
	/// <summary>Carries an error raised while loading or printing a document.</summary>
	public class ErrorEventArgs : EventArgs
	{
		public ErrorEventArgs(Exception error)
		{
			Error = error;
		}

		public Exception Error { get; private set; }
	}

	/// <summary>Carries a page that has been loaded for display.</summary>
	public class FixedPageLoadedEventArgs : EventArgs
	{
		public FixedPageLoadedEventArgs(FixedPage page, int pageNumber)
		{
			FixedPage = page;
			PageNumber = pageNumber;
		}

		public FixedPage FixedPage { get; private set; }

		/// <summary>1-based number of the page.</summary>
		public int PageNumber { get; private set; }
	}
}
