/*
 * Wraps an already filled stream so SharpZipLib's ZipFile.Add can take it as entry content,
 * returning the same stream object every time it is asked.
 */
using System.IO;

using ICSharpCode.SharpZipLib.Zip;

namespace Ralbevio.LannoRex.Dna.ZipPersist
{
	/// <summary>
	/// A held in memory stream as an IStaticDataSource so it can be added to
	/// a zip file.
	/// </summary>
	internal class MemoryFile : IStaticDataSource
	{
		private Stream mStream;

		public MemoryFile(Stream stream)
		{
			mStream = stream;
		}

		Stream IStaticDataSource.GetSource()
		{
			return mStream;
		}
	}
}
