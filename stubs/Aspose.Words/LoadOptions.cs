/*
 * Stand-in for Aspose.Words LoadOptions and License. LoadOptions names the format of the stream a
 * Document is built from. License accepts no licence: SetLicense leaves the library unlicensed, so
 * the program's unlicensed path runs.
 */
using System.IO;

namespace Aspose.Words
{
	/// <summary>Options for loading a document.</summary>
	public class LoadOptions
	{
		public LoadFormat LoadFormat { get; set; }
	}

	/// <summary>Licence of the library. No licence is ever accepted.</summary>
	public class License
	{
		/// <summary>
		/// Reads the offered licence and accepts none of them; the library stays unlicensed.
		/// </summary>
		public void SetLicense(Stream stream)
		{
			if (stream != null)
				stream.CopyTo(Stream.Null);
		}
	}
}
