/*
 * Presents a zip file as a named data store. Callers use friendly names, and ZipStoreDirectory
 * maps each one to a GUID-based zip entry name; the directory itself lives inside the zip as a
 * special entry. The factory methods either create a new zip and write an empty directory, or open
 * an existing zip and load its directory. On any failure the partly built store is disposed before
 * the exception is rethrown. Reads resolve a name through the directory to a zip entry, while
 * writes go through transactions from CreateTransaction.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

using Ralbevio.LannoRex.Dna.Properties;

using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;

namespace Ralbevio.LannoRex.Dna.ZipPersist
{
	/// <summary>
	/// Adapts a compressed zip file to act as a data hive
	/// </summary>
	internal class ZipStore : IDisposable
	{
		/// <summary>
		/// Set to null by Close.
		/// </summary>
		private ZipFile mZipFile;

		//Cached index of the entries in the zip store.
		private ZipStoreDirectory mDirectory;

		#region Standard

		private ZipStore(ZipFile file)
		{
			mZipFile = file;
		}

		/// <summary>
		/// Creates a zip store around a new zip file stream
		/// </summary>
		/// <param name="output">Stream to compress</param>
		/// <returns>A <see cref="ZipStore">ZipStore</see> object</returns>
		public static ZipStore Create(Stream output)
		{
			if (output == null)
			{
				throw new ArgumentNullException("output");
			}

			ZipStore store = null;
			try
			{
				// The empty directory is saved at once so that a later Mount of this stream finds
				// the directory entry it loads.
				store = new ZipStore(ZipFile.Create(output));
				store.mDirectory = new ZipStoreDirectory(store);
				store.mDirectory.Save();
				return store;
			}
			catch (Exception)
			{
				if (store != null)
				{
					store.Dispose();
				}
				throw;
			}
		}

		/// <summary>
		/// Mounts an existing zip data file into a ZipStore
		/// </summary>
		/// <param name="stream">The stream of the zip file to mount</param>
		/// <returns>A <see cref="ZipStore">ZipStore</see> object</returns>
		public static ZipStore Mount(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			ZipStore store = null;
			try
			{
				// Load reads the directory entry that Create wrote. If reading fails, the store is
				// disposed and the exception is rethrown.
				store = new ZipStore(new ZipFile(stream));
				store.mDirectory = new ZipStoreDirectory(store);
				store.mDirectory.Load();
				return store;
			}
			catch (Exception)
			{
				if (store != null)
				{
					store.Dispose();
				}
				throw;
			}
		}

		/// <summary>
		/// Creates a Zip store around a new zip file
		/// </summary>
		/// <param name="path">Path of the zip file</param>
		/// <returns>A <see cref="ZipStore">ZipStore</see> object</returns>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		public static ZipStore Create(string path, bool overwrite)
		{
			// Overwrite only matters when the file exists. A missing file is always created, an
			// existing one only when overwrite is true, and otherwise InvalidDataException is
			// thrown.
			bool fileExists = File.Exists(path);
			if (!fileExists || (fileExists && overwrite != false))
			{
				ZipStore store = null;
				try
				{
					ZipFile zipFile = null;
					try
					{
						zipFile = ZipFile.Create(path);
						store = new ZipStore(zipFile);
						store.mDirectory = new ZipStoreDirectory(store);
						store.mDirectory.Save();
						return store;
					}
					catch (Exception)
					{
						// The inner handler closes the zip file when no store was built around it,
						// and the outer one disposes the store when one was.
						if (zipFile != null)
						{
							zipFile.Close();
						}
						throw;
					}
				}
				catch (Exception)
				{
					if (store != null)
					{
						store.Dispose();
					}
					throw;
				}
			}
			else
			{
				throw new InvalidDataException(Resources.InvalidDataException_FileAlreadyExists);
			}
		}

		/// <summary>
		/// Mounts an existing zip store around an existing zip data file
		/// </summary>
		/// <param name="path">The path of the zip file</param>
		/// <returns>A <see cref="ZipStore">ZipStore</see> object</returns>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public static ZipStore Mount(string path)
		{
			if (File.Exists(path))
			{
				ZipStore store = null;
				try
				{
					FileStream file = null;
					try
					{
						// FileMode.Open with no access argument opens the file for both reading
						// and writing, which later updates need.
						file = new FileStream(path, FileMode.Open);
						store = new ZipStore(new ZipFile(file));
						store.mDirectory = new ZipStoreDirectory(store);
						store.mDirectory.Load();
						return store;
					}
					catch (Exception)
					{
						if (file != null)
						{
							file.Dispose();
						}
						throw;
					}
				}
				catch (Exception)
				{
					if (store != null)
					{
						store.Dispose();
					}
					throw;
				}
			}
			else
			{
				throw new FileNotFoundException();
			}
		}

		/// <summary>
		/// Closes the zip file for this store
		/// </summary>
		public void Close()
		{
			// Close can be called repeatedly; after the first call the field is null and nothing
			// more happens.
			if (mZipFile != null)
			{
				mZipFile.Close();
				mZipFile = null;
			}
		}

		#endregion
		#region Internals

		internal ZipFile ZipFile
		{
			get { return mZipFile; }
		}

		internal ZipStoreDirectory Directory
		{
			get { return mDirectory; }
		}

		#endregion
		#region Data access

		/// <summary>
		/// Each call returns an independent transaction, and its changes reach the zip only when it
		/// is committed.
		/// </summary>
		public ZipStorageTransaction CreateTransaction()
		{
			return new ZipStorageTransaction(this);
		}

		/// <summary>
		/// Get data by ID from the zip file for this store
		/// </summary>
		/// <param name="friendlyName">Id of the data to retrieve</param>
		/// <returns>Data associated with the Id as a string</returns>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public string GetStringData(string friendlyName)
		{
			// An empty name is reported with ArgumentNullException here, unlike GetStream.
			if (friendlyName == null || friendlyName.Length == 0)
			{
				throw new ArgumentNullException("friendlyName");
			}

			byte[] data = GetByteData(friendlyName);
			if (data == null)
			{
				return null;
			}

			// Decodes as UTF-8, the encoding ZipStoreEntry uses for string data.
			return Encoding.UTF8.GetString(data);
		}

		/// <summary>
		/// Get data by ID from the zip file for this store
		/// </summary>
		/// <param name="friendlyName">Id of the data to retrieve</param>
		/// <returns>Data associated with the Id as a byte stream</returns>
		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public byte[] GetByteData(string friendlyName)
		{
			if (friendlyName == null || friendlyName.Length == 0)
			{
				throw new ArgumentNullException("friendlyName");
			}

			// The friendly name is turned into its zip entry name through the directory. The entry
			// index is needed to open the input stream, and the entry itself gives the size.
			long index = mZipFile.FindEntry(mDirectory.GetEntry(friendlyName), false);
			ZipEntry entry = mZipFile.GetEntry(mDirectory.GetEntry(friendlyName));
			if (entry == null)
			{
				return null;
			}

			// The buffer is sized from the entry's uncompressed Size, so a stored entry of 0 bytes
			// yields an empty array rather than null.
			byte[] data = new byte[entry.Size];

			using (Stream s = mZipFile.GetInputStream(index))
			{
				s.Read(data, 0, Convert.ToInt32(entry.Size));
			}

			return data;
		}

		/// <summary>
		/// Gets a stream of a zip store entry.
		/// </summary>
		/// <param name="friendlyName">Id of the entry to retrieve the stream to.</param>
		/// <remarks>
		/// Since this exposes the stream of the Zip file directly, other methods on the ZipStore should not be called
		/// while the returned stream object is in use. User's should also make sure to dispose the stream object
		/// otherwise they will prevent the ZipStore from working correctly.
		/// Closing the ZipStore object will also close the stream object.
		/// </remarks>
		public Stream GetStream(string friendlyName)
		{
			if (friendlyName == null)
			{
				throw new ArgumentNullException("friendlyName");
			}

			// Null and empty names give different exception types here.
			if (friendlyName.Length == 0)
			{
				throw new ArgumentException(Resources.ArgumentException_ZipStoreMustHaveName, "friendlyName");
			}

			long index = mZipFile.FindEntry(mDirectory.GetEntry(friendlyName), false);
			ZipEntry entry = mZipFile.GetEntry(mDirectory.GetEntry(friendlyName));
			// A name with no matching entry produces null, so the caller gets null rather than an
			// exception.
			if (entry == null)
			{
				return null;
			}

			return mZipFile.GetInputStream(index);
		}

		#endregion

		/// <summary>
		/// Disposing only closes the zip file, so it has the same effect as Close.
		/// </summary>
		public void Dispose()
		{
			Close();
			GC.SuppressFinalize(this);
		}
	}
}
