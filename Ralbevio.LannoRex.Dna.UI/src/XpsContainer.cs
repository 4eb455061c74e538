/*
 * Opens an XPS document held as bytes (a generated specification or report) so that WPF can show,
 * navigate and print it. The package is registered in the PackageStore under a URI of its own, so
 * a Frame can navigate to the document's sequence (PackUri, with bookmarks as fragments). Dispose
 * closes the document and removes the package from the store.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Threading;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// An in-memory XPS document registered with the package store.
	/// </summary>
	internal sealed class XpsContainer : IDisposable
	{
		/// <summary>
		/// Opens the XPS document in <paramref name="xpsDocument"/>.
		/// </summary>
		/// <param name="xpsDocument">The bytes of an XPS package.</param>
		public XpsContainer(byte[] xpsDocument)
		{
			if (xpsDocument == null)
				throw new ArgumentNullException("xpsDocument");

			mStream = new MemoryStream(xpsDocument, false);
			mPackage = Package.Open(mStream, FileMode.Open, FileAccess.Read);
			mPackageUri = new Uri("memorystream://xpscontainer" + Interlocked.Increment(ref mNextId) + ".xps");
			PackageStore.AddPackage(mPackageUri, mPackage);
			mDocument = new XpsDocument(mPackage, CompressionOption.NotCompressed, mPackageUri.AbsoluteUri);

			IXpsFixedDocumentSequenceReader reader = mDocument.FixedDocumentSequenceReader;
			mPackUri = (reader != null) ? PackUriHelper.Create(mPackageUri, reader.Uri) : PackUriHelper.Create(mPackageUri);
			mFixedDocumentSequence = GetValidFixedDocumentSequence(mDocument);
		}

		/// <summary>
		/// Gets the XPS document.
		/// </summary>
		public XpsDocument Document
		{
			get { return mDocument; }
		}

		/// <summary>
		/// Gets the document's fixed document sequence, or null if it has none.
		/// </summary>
		public FixedDocumentSequence FixedDocumentSequence
		{
			get { return mFixedDocumentSequence; }
		}

		/// <summary>
		/// Gets the pack URI of the document's sequence, to navigate to.
		/// </summary>
		public Uri PackUri
		{
			get { return mPackUri; }
		}

		/// <summary>
		/// Gets the fixed document sequence of an XPS document, or null when the document is null
		/// or holds no sequence.
		/// </summary>
		public static FixedDocumentSequence GetValidFixedDocumentSequence(XpsDocument document)
		{
			if (document == null || document.FixedDocumentSequenceReader == null)
				return null;
			return document.GetFixedDocumentSequence();
		}

		/// <summary>
		/// Closes the document and unregisters the package.
		/// </summary>
		public void Dispose()
		{
			if (mDocument == null)
				return;
			mDocument.Close();
			mDocument = null;
			PackageStore.RemovePackage(mPackageUri);
			mPackage.Close();
			mStream.Dispose();
		}

		private static int mNextId;

		private readonly MemoryStream mStream;
		private readonly Package mPackage;
		private readonly Uri mPackageUri;
		private readonly Uri mPackUri;
		private readonly FixedDocumentSequence mFixedDocumentSequence;
		private XpsDocument mDocument;
	}
}
