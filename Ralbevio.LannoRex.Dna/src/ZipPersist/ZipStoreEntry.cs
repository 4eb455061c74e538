/*
 * Holds one pending piece of data and writes it into the zip under a new GUID name when a
 * transaction commits. Because each instance gets a fresh identifier, an existing entry is never
 * overwritten in place. Instead, AddToZip records the old entry name so the transaction can delete
 * it later, then points the directory at the new entry.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;

namespace Ralbevio.LannoRex.Dna.ZipPersist
{
	internal class ZipStoreEntry
	{
		/// <summary>
		/// Generated per instance, so two adds of identical data still get different entry names.
		/// </summary>
		private Guid mIdentifier = Guid.NewGuid();
		private byte[] mData;
		private string mFriendlyName;
		private string mPreviousIdentifier;

		private ZipStoreEntry(string friendlyName)
		{
			if (friendlyName.Length == 0)
			{
				throw new ArgumentNullException("friendlyName");
			}

			mFriendlyName = friendlyName;
		}

		internal string PreviousIdentifier
		{
			get { return mPreviousIdentifier; }
		}

		internal ZipStoreEntry(string friendlyName, byte[] data)
			: this(friendlyName)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			mData = data;
		}

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal ZipStoreEntry(string friendlyName, string data)
			: this(friendlyName)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			// Encoded as UTF-8, matching the decoding in ZipStore.GetStringData.
			mData = Encoding.UTF8.GetBytes(data);
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		internal void AddToZip(ZipStore zipStore)
		{
			// For a name not yet in the directory, PreviousIdentifier stays null and the
			// transaction has nothing to delete.
			if (zipStore.Directory.GetEntry(mFriendlyName) != null)
			{
				mPreviousIdentifier = zipStore.Directory.GetEntry(mFriendlyName);
			}

			MemoryStream dataStream = new MemoryStream(mData);
			// This must run inside an open zip update, and SharpZipLib reads the stream when that
			// update is committed.
			zipStore.ZipFile.Add(new MemoryFile(dataStream), mIdentifier.ToString("N"));
			zipStore.Directory.AddEntry(mFriendlyName, mIdentifier);
		}
	}
}
