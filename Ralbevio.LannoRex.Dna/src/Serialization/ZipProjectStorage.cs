/*
 * Stores a project as named data slots inside a zip archive held in a caller-supplied stream;
 * writes and deletes go through transactions created by the same ZipStore. Instances come from
 * OpenNew, OpenExisting or OpenFrom, and disposing one disposes both the store and the stream it
 * was given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ralbevio.LannoRex.Dna.Properties;
using Ralbevio.LannoRex.Dna.ZipPersist;

namespace Ralbevio.LannoRex.Dna.Serialization {
	/// <summary>
	/// Provides <see cref="ProjectStorage"/> via zip64 files, supporting random access and efficient updates.
	/// </summary>
	/// <seealso cref="ZipStore"/>
	internal class ZipProjectStorage : ProjectStorage {
		ZipStore mZipStore;
		Stream mStream;

		public static ZipProjectStorage OpenNew(Stream stream) {
			return new ZipProjectStorage(stream, false);
		}

		public static ZipProjectStorage OpenExisting(Stream stream) {
			return new ZipProjectStorage(stream, true);
		}

		/// <summary>
		/// Copies the whole source stream into the target stream at the target's current position
		/// and restores the source position afterwards; it then mounts the copy and calls CopyFrom
		/// with the source.
		/// </summary>
		internal static ZipProjectStorage OpenFrom(Stream stream, ZipProjectStorage source) {
			ZipProjectStorage storage = new ZipProjectStorage(stream);

			byte[] buffer = new byte[4096];
			int bytesRead;
			long savedPosition = source.mStream.Position;
			source.mStream.Position = 0;

			while ((bytesRead = source.mStream.Read(buffer, 0, buffer.Length)) > 0) {
				storage.mStream.Write(buffer, 0, bytesRead);
			}
			source.mStream.Position = savedPosition;

			storage.mZipStore = ZipStore.Mount(stream);
			storage.CopyFrom(source);

			return storage;
		}

		/// <summary>
		/// Leaves mZipStore unset; OpenFrom mounts it once the bytes are in place.
		/// </summary>
		private ZipProjectStorage(Stream stream) {
			this.mStream = stream;
		}

		private ZipProjectStorage(Stream stream, bool open) : this(stream) {
			if (open) {
				this.mZipStore = ZipStore.Mount(stream);
			} else {
				this.mZipStore = ZipStore.Create(stream);
			}
		}

		internal override IStorageTransaction BeginTransaction() {
			return this.mZipStore.CreateTransaction();
		}

		internal override void WriteDataSlot(IStorageTransaction transaction, string slotName, byte[] data) {
			// Rejects a null transaction and one created by a different store; null data is stored
			// as an empty slot.
			ZipStorageTransaction zipTransaction = checkTransaction(transaction);
			checkSlotName(slotName);
			zipTransaction.AddData(slotName, data ?? new byte[0]);
		}

		internal override void DeleteDataSlot(IStorageTransaction transaction, string slotName) {
			ZipStorageTransaction zipTransaction = checkTransaction(transaction);
			// Unlike WriteDataSlot, this does not check the slot name.
			zipTransaction.RemoveData(slotName);
		}

		internal override Stream ReadDataSlot(string slotName) {
			return this.mZipStore.GetStream(slotName);
		}

		internal override IEnumerable<string> GetDataSlotNames() {
			return this.mZipStore.Directory.GetEntryNames();
		}

		internal override bool HasDataSlot(string slotName) {
			return this.mZipStore.Directory.Contains(slotName);
		}

		ZipStorageTransaction checkTransaction(IStorageTransaction transaction) {
			if (transaction == null) {
				throw new ArgumentNullException("transaction");
			}

			ZipStorageTransaction zipTransaction = transaction as ZipStorageTransaction;
			if (zipTransaction == null || zipTransaction.ZipStore != this.mZipStore) {
				throw new ArgumentException(Resources.InvalidOperationException_InvalidTransaction, "transaction");
			}

			return zipTransaction;
		}

		static void checkSlotName(string slotName) {
			if (string.IsNullOrEmpty(slotName)) {
				throw new ArgumentException(Resources.ArgumentException_BlankSlotName, "slotName");
			}
		}

		protected override void Dispose(bool disposing) {
			try {
				if (disposing) {
					// The storage owns the stream it was opened on, so the caller's stream is
					// closed here too, after the store.
					this.mZipStore.Dispose();
					this.mStream.Dispose();
				}
			} finally {
				base.Dispose(disposing);
			}
		}
	}
}
