/*
 * Collects pending writes and deletions for a ZipStore and applies them in Commit. An add and a
 * remove for the same name cancel each other, so only the last call per name counts. Commit writes
 * new entries under fresh identifiers in one zip update, saves the directory index, and only then
 * deletes the zip entries that were replaced or removed. After Commit or Rollback, every further
 * call throws, and Dispose rolls back a transaction that was never finished.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Ralbevio.LannoRex.Dna.Properties;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.ZipPersist
{
	internal class ZipStorageTransaction : IStorageTransaction
	{
		private ZipStore mZipStore;

		private bool mComplete;

		/// <summary>
		/// Both collections compare names ordinally, so names differing only in case are separate
		/// entries.
		/// </summary>
		private Dictionary<string, ZipStoreEntry> mAddList = new Dictionary<string, ZipStoreEntry>(StringComparer.Ordinal);
		private HashSet<string> mRemoveList = new HashSet<string>(StringComparer.Ordinal);

		internal ZipStorageTransaction(ZipStore zipStore)
		{
			mZipStore = zipStore;
		}

		internal ZipStore ZipStore
		{
			get { return mZipStore; }
		}

		public void AddData(string friendlyName, byte[] data)
		{
			checkComplete();

			// A later add of the same name replaces the earlier pending data.
			mAddList[friendlyName] = new ZipStoreEntry(friendlyName, data);
			mRemoveList.Remove(friendlyName);
		}

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public void AddData(string friendlyName, string data)
		{
			checkComplete();

			mAddList[friendlyName] = new ZipStoreEntry(friendlyName, data);
			mRemoveList.Remove(friendlyName);
		}

		public void RemoveData(string friendlyName)
		{
			checkComplete();

			mRemoveList.Add(friendlyName);
			mAddList.Remove(friendlyName);
		}

		public void Commit()
		{
			checkComplete();

			// Holds zip entry names, not friendly names, of data to delete after the new index has
			// been saved.
			HashSet<string> removeOldEntries = new HashSet<string>(StringComparer.Ordinal);

			try
			{
				mZipStore.ZipFile.BeginUpdate();	//Start flushing the changes to the zip stream

				//Add all the items to the zip
				foreach (ZipStoreEntry data in mAddList.Values)
				{
					data.AddToZip(mZipStore);

					//Add the entry to be removed, if there is one
					if (data.PreviousIdentifier != null)
					{
						removeOldEntries.Add(data.PreviousIdentifier);
					}
				}

				//Remove all the removed items from the zip
				foreach (string name in mRemoveList)
				{
					// A name that was never stored leaves nothing to delete, and the Remove call
					// below then just returns false.
					if (mZipStore.Directory.Contains(name))
					{
						removeOldEntries.Add(mZipStore.Directory.GetEntry(name));
					}

					mZipStore.Directory.Remove(name);
				}

				mZipStore.ZipFile.CommitUpdate();	//Commit the changes, done
			}
			catch (Exception)
			{
				mZipStore.ZipFile.AbortUpdate();	//Abort the changes if there was an error
				// AddToZip and Remove already changed the index in memory, so it is reloaded from
				// the zip to match the aborted state.
				mZipStore.Directory.Load();			//Revert the directory index.
				throw;
			}

			mZipStore.Directory.Save();		//Save the directory index.

			//Remove the entires marked to be removed after the commit has succeeded.
			if (removeOldEntries.Count > 0)
			{
				// Old entries are deleted only after the new index is saved, so any failure before
				// this point leaves the previously indexed data readable.
				mZipStore.ZipFile.BeginUpdate();
				foreach (string entryName in removeOldEntries)
				{
					mZipStore.ZipFile.Delete(entryName);
				}
				mZipStore.ZipFile.CommitUpdate();
			}

			finish();
		}

		public void Rollback()
		{
			checkComplete();
			// Nothing reaches the zip before Commit, so dropping the pending lists is all a
			// rollback needs.
			finish();
		}

		public void Dispose()
		{
			if (!mComplete)
			{
				Rollback();
			}
			else
			{
				finish();
			}

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// mComplete is what blocks further use; clearing the references lets the store and pending
		/// data be collected.
		/// </summary>
		private void finish()
		{
			mComplete = true;

			mAddList = null;
			mRemoveList = null;
			mZipStore = null;
		}

		private void checkComplete()
		{
			if (mComplete)
			{
				throw new InvalidOperationException(Resources.InvalidOperationException_TransactionAlreadyComplete);
			}
		}
	}
}
