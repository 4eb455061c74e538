/*
 * Keeps the in-memory map from friendly names to the GUIDs used as zip entry names, and stores it
 * in the zip as one binary-serialized entry under a fixed name. Load replaces the map with the
 * stored one and accepts only the few types the map is made of. Save writes the whole map back in
 * its own zip update. The other members read and edit the map in memory only, so changes reach the
 * zip only when Save runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;

namespace Ralbevio.LannoRex.Dna.ZipPersist
{
	/// <summary>
	/// Represents the directory of IDs to zip entries in the zip file
	/// </summary>
	internal class ZipStoreDirectory
	{
		/// <summary>
		/// Fixed zip entry name for the serialized map. It cannot match a data entry, because data
		/// entries are named by 32 hex digits.
		/// </summary>
		private const string DIRECTORYENTRY = "ZipStoreDirectoryEntry";

		/// <summary>
		/// Uses the default string comparer, so names are matched case-sensitively.
		/// </summary>
		private Dictionary<string, Guid> mIndex;
		private ZipStore mZipStore;

		internal ZipStoreDirectory(ZipStore zipStore)
		{
			mIndex = new Dictionary<string, Guid>();
			mZipStore = zipStore;
		}

		/// <summary>
		/// Loads the directory from the zip file
		/// </summary>
		internal void Load()
		{
			// Replaces the whole map, which discards unsaved in-memory changes;
			// ZipStorageTransaction relies on this to undo a failed commit.
			long index = mZipStore.ZipFile.FindEntry(DIRECTORYENTRY, false);
			using (Stream stream = mZipStore.ZipFile.GetInputStream(index))
			{
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				// The binder rejects every type outside the map's own parts, so the stored data
				// cannot make the formatter build other objects.
				binaryFormatter.Binder = new DirectoryBinder();
				mIndex = (Dictionary<string, Guid>)binaryFormatter.Deserialize(stream);
			}
		}

		/// <summary>
		/// Saves the directory to the zip file
		/// Uses its own add and commit methods.  Should only be used when a entry isn't wanted in
		/// a transaction
		/// </summary>
		internal void Save()
		{
			// Save to zip file
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			using (MemoryStream memoryOutputStream = new MemoryStream())
			{
				// The whole map is serialized on every save, not just the changed names.
				binaryFormatter.Serialize(memoryOutputStream, mIndex);
				memoryOutputStream.Position = 0;

				// Save runs its own zip update, which is why ZipStorageTransaction calls it only
				// after its own CommitUpdate has finished.
				mZipStore.ZipFile.BeginUpdate();
				mZipStore.ZipFile.Add(new MemoryFile(memoryOutputStream), DIRECTORYENTRY);
				mZipStore.ZipFile.CommitUpdate();
			}
		}

		/// <summary>
		/// Returns the directory entries
		/// </summary>
		internal IEnumerable<string> GetEntryNames()
		{
			foreach (string name in mIndex.Keys)
			{
				yield return name;
			}
		}

		/// <summary>
		/// Determines if the directory already contains a friendlyName
		/// </summary>
		/// <param name="friendlyName">The friendlyName to test for</param>
		/// <returns>True if the directory contains the name, false otherwise</returns>
		internal bool Contains(string friendlyName)
		{
			return mIndex.ContainsKey(friendlyName);
		}

		/// <summary>
		/// Removes the friendlyName from the directory
		/// </summary>
		/// <param name="friendlyName">The friendlyName to remove</param>
		/// <returns>True if the entry was removed, false otherwise</returns>
		internal bool Remove(string friendlyName)
		{
			return mIndex.Remove(friendlyName);
		}

		/// <summary>
		/// Add a key -> Guid value for the zip store entry
		/// </summary>
		/// <param name="friendlyName">The key to use to find the Guid</param>
		/// <param name="identifier">The identifier to associate with the entry</param>
		internal void AddEntry(string friendlyName, Guid identifier)
		{
			// An existing mapping is replaced, so a friendly name always points to the latest
			// identifier given.
			if (mIndex.ContainsKey(friendlyName))
			{
				mIndex[friendlyName] = identifier;
			}
			else
			{
				mIndex.Add(friendlyName, identifier);
			}
		}

		/// <summary>
		/// Gets the encoded Id for a friendly name
		/// </summary>
		/// <param name="friendlyName">The friendlyName to get the encoded identifier for.</param>
		/// <returns>Returns an encoded identifier for use in the zip file. An encoded identifier is
		/// the binary form of a GUID encoded as a hex string.</returns>
		internal string GetEntry(string friendlyName)
		{
			if (friendlyName == null)
			{
				throw new ArgumentNullException("friendlyName");
			}

			if (mIndex.ContainsKey(friendlyName))
			{
				// Format "N" writes the GUID as 32 hex digits without hyphens, the same form
				// ZipStoreEntry uses to name the zip entry. Unknown names return null.
				return mIndex[friendlyName].ToString("N");
			}

			return null;
		}

		/// <summary>
		/// Restricts deserialization of the directory to the types that make up the index.
		/// </summary>
		private sealed class DirectoryBinder : SerializationBinder
		{
			/// <summary>
			/// Lists the dictionary, its key-value pair and pair array, both element types, and the
			/// string comparer type that the dictionary serializes with it.
			/// </summary>
			private static readonly Type[] AllowedTypes = new Type[]
			{
				typeof(Dictionary<string, Guid>),
				typeof(KeyValuePair<string, Guid>),
				typeof(KeyValuePair<string, Guid>[]),
				typeof(Guid),
				typeof(string),
				EqualityComparer<string>.Default.GetType()
			};

			public override Type BindToType(string assemblyName, string typeName)
			{
				// A type name that cannot be resolved, or any type not in the list, throws, so
				// Load fails instead of creating other objects.
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if (type == null || Array.IndexOf(AllowedTypes, type) < 0)
				{
					throw new SerializationException("Unexpected type in the zip store directory.");
				}

				return type;
			}
		}
	}
}
