/*
 * Stand-in for the XPS document data source of FirstFloor.Documents.Controls, which feeds a
 * package to the document viewer. Setting PackageReader reads the package's fixed document
 * sequence (DocumentChanged); a failure raises LoadError. FixedPageLoaded is raised by the viewer
 * for each page it shows.
 */
using System;
using System.Windows.Documents;
using FirstFloor.Documents.IO;

namespace FirstFloor.Documents.Controls
{
	/// <summary>Supplies the pages of an XPS package to a document viewer.</summary>
	public class XpsDocumentDataSource
	{
		private PackageReader mPackageReader;

		/// <summary>The reader of the package shown; setting it loads the package.</summary>
		public PackageReader PackageReader
		{
			get { return mPackageReader; }
			set
			{
				if (mPackageReader != null && mPackageReader != value)
				{
					mPackageReader.Dispose();
				}
				mPackageReader = value;
				Document = null;
				if (mPackageReader != null)
				{
					try
					{
						Document = mPackageReader.ReadDocument();
					}
					catch (Exception ex)
					{
						EventHandler<ErrorEventArgs> loadError = LoadError;
						if (loadError == null) throw;
						loadError(this, new ErrorEventArgs(ex));
					}
				}
				EventHandler changed = DocumentChanged;
				if (changed != null)
				{
					changed(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>The pages read from the package, or null.</summary>
		public FixedDocumentSequence Document { get; private set; }

		public event EventHandler DocumentChanged;

		public event EventHandler<ErrorEventArgs> LoadError;

		public event EventHandler<FixedPageLoadedEventArgs> FixedPageLoaded;

		internal void OnFixedPageLoaded(FixedPageLoadedEventArgs e)
		{
			EventHandler<FixedPageLoadedEventArgs> handler = FixedPageLoaded;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
