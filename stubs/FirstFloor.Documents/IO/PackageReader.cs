/*
 * Stand-in for FirstFloor.Documents.IO.PackageReader and DefaultPackageReader, which read an XPS
 * package for the viewer. DefaultPackageReader opens the package from a stream with
 * System.IO.Packaging and reads its pages through ReachFramework's XpsDocument.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;

namespace FirstFloor.Documents.IO
{
	/// <summary>Reads the fixed document sequence of an XPS package.</summary>
	public abstract class PackageReader : IDisposable
	{
		/// <summary>Opens the package and returns its pages.</summary>
		public abstract FixedDocumentSequence ReadDocument();

		public virtual void Dispose()
		{
		}
	}

	/// <summary>Reads an XPS package held in a stream.</summary>
	public class DefaultPackageReader : PackageReader
	{
		private readonly Stream mStream;
		private Package mPackage;
		private XpsDocument mDocument;
		private Uri mPackageUri;

		public DefaultPackageReader(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			mStream = stream;
		}

		public override FixedDocumentSequence ReadDocument()
		{
			if (mDocument == null)
			{
				mStream.Seek(0, SeekOrigin.Begin);
				mPackage = Package.Open(mStream, FileMode.Open, FileAccess.Read);
				// XpsDocument finds the package through the package store by a unique URI.
				mPackageUri = new Uri("pack://xps" + Guid.NewGuid().ToString("N") + ".xps");
				PackageStore.AddPackage(mPackageUri, mPackage);
				mDocument = new XpsDocument(mPackage, CompressionOption.NotCompressed, mPackageUri.AbsoluteUri);
			}
			return mDocument.GetFixedDocumentSequence();
		}

		public override void Dispose()
		{
			if (mDocument != null)
			{
				mDocument.Close();
				PackageStore.RemovePackage(mPackageUri);
				mPackage.Close();
				mDocument = null;
			}
		}
	}
}
