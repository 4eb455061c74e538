/*
 * Stores one project at a time in named data slots: a root XML slot called Project, annotation
 * slots prefixed ANN:, document slots prefixed DOC:, and slots named after image, review, section
 * and capture id pairs. Every save runs through a transaction from BeginTransaction. A project
 * that is not yet known is written in full after every non-annotation slot is wiped. The known
 * project is resaved incrementally, using the change monitors that assignProject creates. Loading
 * reads only the root slot and makes that project the known one; section bodies, documents, images
 * and reviews are fetched on demand, and those reads fail for any other project instance. A
 * background save leaves its transaction uncommitted until the callback commits it, and Dispose
 * waits for that to finish.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.IO;
using System.Xml;
using Ralbevio.LannoRex.Dna.Documents;
using Ralbevio.LannoRex.Dna.Properties;
using Ralbevio.LannoRex.Dna.Snapshots;
using Ralbevio.LannoRex.Dna.Ors;

namespace Ralbevio.LannoRex.Dna.Serialization
{
	/// <summary>
	/// Represents a project that can be saved to or loaded from storage.
	/// </summary>
	public abstract class ProjectStorage : INotifyPropertyChanged, IDisposable
	{
		#region Fields

		/// <summary>
		/// Name of the root slot that holds the serialized project; LoadProject also requires the
		/// XML root item to carry this same name.
		/// </summary>
		private const string ProjectSlotName = "Project";
		/// <summary>
		/// Annotation slots survive a full save of a new project and are copied from a source
		/// storage; a key such as Layout maps to the slot ANN:Layout.
		/// </summary>
		private const string AnnotationSlotPrefix = "ANN:";
		/// <summary>
		/// Prefix for section and captured-document slots written by saveDocument, followed by the
		/// text of the provider's document id.
		/// </summary>
		private const string DocumentSlotPrefix = "DOC:";
		/// <summary>
		/// Guards the check-and-set of mBackgroundThreadWaitHandle in SaveProject and the read of
		/// it in Dispose.
		/// </summary>
		private object mBackgroundThreadLock;
		/// <summary>
		/// Non-null while a background transaction is pending. SaveProject sets it under the lock,
		/// and commitBackgroundTransaction clears it without the lock, which is why the field is
		/// volatile.
		/// </summary>
		private volatile ManualResetEvent mBackgroundThreadWaitHandle;
		/// <summary>
		/// Records per-object added, changed and removed status, which resaveProject uses to write
		/// only what changed; null whenever mKnownProject is null.
		/// </summary>
		private RecordableChangeMonitor mProjectObjectMonitor;
		/// <summary>
		/// Supplies the overall changed flag behind IsKnownProjectChanged and raises
		/// IsChangedChanged; null whenever mKnownProject is null.
		/// </summary>
		private ProjectChangeMonitor mProjectMonitor;
		/// <summary>
		/// The project this storage's slots currently describe; loadSubItemBytes refuses reads for
		/// any other project instance.
		/// </summary>
		private Project mKnownProject;
		/// <summary>
		/// Set at the end of Dispose; members that call checkDisposed then throw
		/// ObjectDisposedException.
		/// </summary>
		private bool mDisposed;
		private string mName;

		#endregion

		#region Constructors & Destructors

		/// <summary>
		/// Instantiates a new <see cref="ProjectStorage"/> instance.
		/// </summary>
		internal ProjectStorage()
		{
			mBackgroundThreadLock = new object();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the name of this instance.
		/// </summary>
		/// <value>The name of this instance.</value>
		public string Name
		{
			get { return mName; }
			set
			{
				// Raises PropertyChanged only when the value really changes; string != compares
				// text, so assigning the same name again is silent.
				if (value != mName)
				{
					mName = value;
					OnPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// Gets a value indicated whether a save is in progress on a background thread.
		/// </summary>
		/// <value>A value indicated whether a save is in progress on a background thread.</value>
		public bool IsBackgroundSaveInProgress
		{
			// Reads the volatile handle without taking the lock, so the answer can change right
			// after it is returned.
			get { return (mBackgroundThreadWaitHandle != null); }
		}

		/// <summary>
		/// Gets the project currently known by this storage object.
		/// </summary>
		/// <value>The project currently known by this storage; or <c>null</c> if no project is known.</value>
		public Project KnownProject
		{
			get
			{
				checkDisposed();
				return mKnownProject;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="KnownProject">known project</see> has been
		/// changed since it was last saved.
		/// </summary>
		/// <value>A value indicating whether the <see cref="KnownProject">known project</see> has been
		/// changed since it was last saved.</value>
		public bool IsKnownProjectChanged
		{
			get
			{
				checkDisposed();
				// The null check comes first because the monitor is null whenever no project is
				// known.
				return (mKnownProject != null && mProjectMonitor.IsChanged);
			}
		}

		#endregion

		#region Methods

		#region Abstracts

		/// <summary>
		/// Writes and deletes go through a transaction, whereas ReadDataSlot, HasDataSlot and
		/// GetDataSlotNames take none; callers here treat a null result from ReadDataSlot as a
		/// missing slot.
		/// </summary>
		internal abstract IStorageTransaction BeginTransaction();
		internal abstract void WriteDataSlot(IStorageTransaction transaction, string slotName, byte[] data);
		internal abstract void DeleteDataSlot(IStorageTransaction transaction, string slotName);
		internal abstract Stream ReadDataSlot(string slotName);
		internal abstract bool HasDataSlot(string slotName);
		internal abstract IEnumerable<string> GetDataSlotNames();

		#endregion

		#region Internal & Public Instance

		/// <summary>
		/// Adopts the other storage's known project and builds fresh change monitors for it; no
		/// slot data is copied.
		/// </summary>
		internal void CopyFrom(ProjectStorage original)
		{
			assignProject(original.mKnownProject);
		}

		/// <summary>
		/// Saves a hydrated (fully loaded) project instance to storage.
		/// </summary>
		/// <param name="project">The project to save.</param>
		public void SaveProject(Project project)
		{
			// Commits synchronously; the overload returns null in that case, so nothing is lost by
			// discarding its result.
			SaveProject(project, false);
		}

		/// <summary>
		/// Saves a hydrated (fully loaded) project instance to storage.
		/// </summary>
		/// <param name="project">The project to save.</param>
		/// <param name="useBackgroundThread">Indicates whether to save the project on the background thread.</param>
		/// <returns>A <see cref="DelayedProjectTransaction"/> object if <paramref name="useBackgroundThread"/>
		/// is <c>true</c>; otherwise, <c>null</c>.</returns>
		public DelayedProjectTransaction SaveProject(Project project, bool useBackgroundThread)
		{
			if (project == null) { throw new ArgumentNullException("project"); }
			checkDisposed();

			// The lock makes the in-progress check and the setting of the wait handle atomic, so
			// two saves cannot both start a background commit.
			lock (mBackgroundThreadLock)
			{
				if (mBackgroundThreadWaitHandle != null)
				{
					throw new InvalidOperationException("Cannot save while a background save is in progress.");
				}

				IStorageTransaction dataTransaction = null;
				try
				{
					dataTransaction = BeginTransaction();
					// Reference equality picks the path. The known project gets an incremental
					// resave. Any other instance is written in full with no source storage, so all
					// of its data must already be in memory or the save throws.
					if (project == mKnownProject)
					{
						resaveProject(project, dataTransaction);
					}
					else
					{
						saveNewProject(project, dataTransaction, null);
					}

					// Only the commit is deferred; every slot write above has already run on this
					// thread. The returned object carries the transaction together with the commit
					// callback.
					if (useBackgroundThread)
					{
						mBackgroundThreadWaitHandle = new ManualResetEvent(false);
						return new DelayedProjectTransaction(commitBackgroundTransaction, dataTransaction);
					}
					else
					{
						dataTransaction.Commit();
					}
				}
				finally
				{
					// A non-null handle means the background commit now holds the transaction, so
					// it is not disposed here; otherwise it is disposed after the commit or after
					// any exception.
					if (mBackgroundThreadWaitHandle == null && dataTransaction != null)
					{
						dataTransaction.Dispose();
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Saves the project known to <paramref name="source"/> to storage in full, without regard to any project
		/// that may be known to this instance.
		/// </summary>
		/// <param name="source">The other instance providing the project to save.</param>
		public void SaveProjectFrom(ProjectStorage source)
		{
			if (source == null) { throw new ArgumentNullException("source"); }
			checkDisposed();
			// Saves the source's known project and reads from the source any images, reviews,
			// documents and annotation slots that are not held in memory.
			if (source.KnownProject == null)
			{
				throw new InvalidOperationException(Resources.InvalidOperationException_CannotSaveFromNullProject);
			}

			using (var dataTransaction = BeginTransaction())
			{
				// saveNewProject ends by assigning the source's project instance as this storage's
				// known project.
				saveNewProject(source.KnownProject, dataTransaction, source);
				dataTransaction.Commit();
			}
		}

		/// <summary>
		/// Saves or deletes the specified application-specific data for the current project.
		/// </summary>
		/// <param name="key">The key identifying the annotation data.</param>
		/// <param name="data">The annotation data to write, or <c>null</c> to delete any existing data.</param>
		/// <param name="transaction">A transaction instance obtained from <see cref="SaveProject(Project,bool)"/>, or
		/// <c>null</c> to create a one-time transaction.</param>
		/// <exception cref="ArgumentNullException"><paramref name="key"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException"><paramref name="key"/> is a blank string.</exception>
		public void SaveProjectAnnotation(string key, byte[] data, DelayedProjectTransaction transaction)
		{
			// The key is validated before any transaction starts, so a null or empty key throws
			// without side effects.
			string slotName = getAnnotationSlotName(key);
			IStorageTransaction dataTransaction = null;
			try
			{
				// Sharing a background save's transaction makes the annotation part of that
				// pending commit; the caller's transaction is neither committed nor disposed here.
				if (transaction != null)
				{
					dataTransaction = transaction.Transaction;
				}
				else
				{
					dataTransaction = BeginTransaction();
				}

				// Null data deletes the slot rather than writing an empty one.
				if (data != null)
				{
					WriteDataSlot(dataTransaction, slotName, data);
				}
				else
				{
					DeleteDataSlot(dataTransaction, slotName);
				}

				if (transaction == null)
				{
					dataTransaction.Commit();
					// Setting this to null marks the one-time transaction as committed, so the
					// finally block disposes it only on the failure path.
					dataTransaction = null;
				}
			}
			finally
			{
				if (transaction == null && dataTransaction != null)
				{
					dataTransaction.Dispose();
				}
			}
		}

		/// <summary>
		/// Loads a (partially-loaded) project instance from storage.
		/// </summary>
		/// <returns>A project instance.</returns>
		[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public Project LoadProject()
		{
			checkDisposed();
			var project = new Project();
			// The root slot must exist and its XML root item must be named Project; either failure
			// throws the same missing-project error.
			using (var rootStream = ReadDataSlot(ProjectSlotName))
			{
				if (rootStream == null) { throw new InvalidOperationException(Resources.InvalidOperationException_CannotLoadMissingProject); }

				var xrsettings = new XmlReaderSettings();
				// Leaves rootStream open when the reader is disposed; the outer using block closes
				// it.
				xrsettings.CloseInput = false;
				using (var xr = XmlReader.Create(rootStream, xrsettings))
				{
					var deserializer = new DnaXmlDeserializer(xr);
					if (deserializer.RootItemName != ProjectSlotName)
					{
						throw new InvalidOperationException(Resources.InvalidOperationException_CannotLoadMissingProject);
					}

					try
					{
						// mapIdToSelf keeps every stored id unchanged while reading; the handler
						// is detached in the finally block so repeated loads don't stack handlers.
						deserializer.MappingId += mapIdToSelf;
						deserializer.ReadItem(project);
						// Only the root slot has been read. Making the loaded project the known
						// one is what lets later on-demand loads of its bodies, images and
						// documents succeed.
						assignProject(project);
						return project;
					}
					finally
					{
						deserializer.MappingId -= mapIdToSelf;
					}
				}
			}
		}

		/// <summary>
		/// Loads a project from storage together with all of its section bodies, captured documents and images.
		/// </summary>
		/// <param name="treatAsFullProject"><c>true</c> to keep dates and load reviews; <c>false</c> to reset
		/// dates and discard reviews.</param>
		/// <returns>A fully loaded project instance.</returns>
		public Project LoadProjectTemplate(bool treatAsFullProject)
		{
			// This call already makes the project known to this storage, which the body, document,
			// image and review loads below rely on.
			var project = LoadProject();
			if (project != null)
			{
				if (!treatAsFullProject)
				{
					// Reset all created/modified date info
					var now = DateTimeOffset.Now;
					// All sections and requirements receive the same timestamp, taken once above.
					foreach (var section in project.Sections)
					{
						section.CreatedDate = now;
					}
					foreach (var requirement in project.Requirements)
					{
						requirement.DateCreated = now;
						requirement.DateLastModified = now;
					}
				}

				// Load all section bodies
				foreach (var section in project.Sections)
				{
					// Each LoadBody reads through this storage, so afterwards every body is in
					// memory and a later full save needs no source.
					section.LoadBody(this);
				}

				// Load all captured documents
				foreach (var snapshot in project.Snapshots)
				{
					foreach (var capture in snapshot.Captures.Values)
					{
						// Only captures whose restoration data is a captured document have content
						// to load.
						var document = capture.RestorationData as CapturedDocument;
						if (document != null)
						{
							document.LoadContent(this, snapshot, capture);
						}
					}
				}

				// Load all images
				foreach (var image in project.Images)
				{
					image.LoadData(this);
				}

				if (treatAsFullProject)
				{
					// Load all reviews
					foreach (var review in project.OnlineReviews)
					{
						review.LoadXps(this, true);
					}
				}
				else
				{
					// Discard all reviews
					for (int i = project.OnlineReviews.Count - 1; i >= 0; --i)
					{
						// Removes from the end so the remaining indexes stay valid; with three
						// reviews it removes index 2, then 1, then 0.
						project.RemoveOnlineReview(project.OnlineReviews[i]);
					}
				}
			}
			return project;
		}

		/// <summary>
		/// Reads the specified application-specific data for the current project.
		/// </summary>
		/// <param name="key">The key identifying the annotation data.</param>
		/// <returns>The application-specific data, or <c>null</c> if no annotation data
		/// exists for the specified key.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="key"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException"><paramref name="key"/> is a blank string.</exception>
		public byte[] LoadProjectAnnotation(string key)
		{
			checkDisposed();
			// A missing annotation returns null instead of throwing, unlike the sub-item loads.
			using (var dataStream = ReadDataSlot(getAnnotationSlotName(key)))
			{
				if (dataStream == null) { return null; }
				using (var memStream = new MemoryStream())
				{
					var buffer = new byte[4096];
					int n;
					// Copies the slot in 4096-byte chunks until Read returns 0, so the whole slot
					// is read even from a non-seekable stream.
					while ((n = dataStream.Read(buffer, 0, buffer.Length)) != 0)
					{
						memStream.Write(buffer, 0, n);
					}
					return memStream.ToArray();
				}
			}
		}

		/// <summary>
		/// Loads the specified <paramref name="project"/> instance from storage.
		/// </summary>
		/// <param name="project">The project instance which requires loading.</param>
		/// <param name="sectionId">The project subitem ID of the <see cref="Section"/> whose
		/// body data must be loaded.</param>
		/// <returns>The bytes of the section body.</returns>
		internal byte[] LoadSection(Project project, long sectionId)
		{
			checkDisposed();
			if (project == null) { throw new ArgumentNullException("project"); }
			// The slot name is the text of a SEC id pair. deleteDocument falls back to the same
			// form, a section's id pair text, when no DOC: slot exists.
			var sectionSlotName = new IdPair("SEC", sectionId).ToString();
			return loadSubItemBytes(project, sectionSlotName);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Cleans up a transaction being committed on a background thread.
		/// </summary>
		/// <param name="data">The data.</param>
		private void commitBackgroundTransaction(object data)
		{
			try
			{
				// Runs the deferred commit. Whether it succeeds or throws, the finally block
				// releases a waiting Dispose and clears the handle.
				var transaction = (IStorageTransaction)data;
				transaction.Commit();
			}
			finally
			{
				// Set wakes a Dispose blocked in WaitOne. Setting the field to null makes
				// IsBackgroundSaveInProgress false and lets SaveProject run again.
				mBackgroundThreadWaitHandle.Set();
				mBackgroundThreadWaitHandle.Close();
				mBackgroundThreadWaitHandle = null;
			}
		}

		/// <summary>
		/// Loads the specified <paramref name="image"/> instance from storage.
		/// </summary>
		/// <param name="image">The image instance, which must have been loaded from this instance.</param>
		/// <returns>The bytes of the image data.</returns>
		internal byte[] LoadDocumentImage(DocumentImage image)
		{
			checkDisposed();
			if (image == null) { throw new ArgumentNullException("image"); }
			// Images are stored under the plain text of their id pair, with no prefix.
			var slotName = XmlSerializationUtility.ToString(image.IdPair);
			// Passing the image's own project makes the load fail unless that project is the known
			// one.
			return loadSubItemBytes(image.Project, slotName);
		}

		/// <summary>
		/// Writes the specified document to the specified data storage transaction.
		/// </summary>
		/// <param name="transaction">The transaction to write into.</param>
		/// <param name="source">The other instance providing source data, for documents not loaded in memory.</param>
		/// <param name="image">The document to write.</param>
		private void saveDocumentImage(IStorageTransaction transaction, ProjectStorage source, DocumentImage image)
		{
			// There are three cases. In-memory data is written through DataSlotWriter. Data that
			// was never loaded is copied byte for byte from the source's slot of the same name.
			// With no source, as in a resave, unloaded data throws.
			string slotName = XmlSerializationUtility.ToString(image.IdPair);
			if (image.IsDataLoaded)
			{
				// This document was loaded or modified, use in-memory data
				image.WriteData(new DataSlotWriter(this, transaction, slotName));
			}
			else if (source != null)
			{
				// The document hasn't been loaded, so just copy from the other storage
				using (var stream = source.ReadDataSlot(slotName))
				{
					if (stream != null)
					{
						WriteDataSlot(transaction, slotName, getStreamBytes(stream));
					}
					else
					{
						// The source lacks the slot too, so there is nothing to copy.
						throw new InvalidOperationException(Resources.InvalidOperationException_NoSourceForPartiallyLoadedProject);
					}
				}
			}
			else
			{
				throw new InvalidOperationException(Resources.InvalidOperationException_CannotResaveIncompleteProjectWithMissingData);
			}
		}

		/// <summary>
		/// Writes the specified review document to the specified data storage transaction.
		/// </summary>
		/// <param name="transaction">The transaction to write into.</param>
		/// <param name="source">The other instance providing source data, for documents not loaded in memory.</param>
		/// <param name="review">The review whose document to write.</param>
		private void saveReviewXps(IStorageTransaction transaction, ProjectStorage source, OnlineReview review)
		{
			// A review holds its document in memory as TempDocumentStorage bytes; null means it
			// was never loaded, and the same copy-or-throw fallback as for images applies.
			string slotName = XmlSerializationUtility.ToString(review.IdPair);
			if (review.TempDocumentStorage != null)
			{
				// This document was loaded or modified, use in-memory data
				WriteDataSlot(transaction, slotName, review.TempDocumentStorage);
			}
			else if (source != null)
			{
				// The document hasn't been loaded, so just copy from the other storage
				using (var stream = source.ReadDataSlot(slotName))
				{
					if (stream != null)
					{
						WriteDataSlot(transaction, slotName, getStreamBytes(stream));
					}
					else
					{
						throw new InvalidOperationException(Resources.InvalidOperationException_NoSourceForPartiallyLoadedProject);
					}
				}
			}
			else
			{
				throw new InvalidOperationException(Resources.InvalidOperationException_CannotResaveIncompleteProjectWithMissingData);
			}
		}

		/// <summary>
		/// Deletes the specified document from the specified data storage transaction.
		/// </summary>
		/// <param name="transaction">The transaction to delete from.</param>
		/// <param name="image">The document to delete.</param>
		private void deleteDocumentImage(IStorageTransaction transaction, DocumentImage image)
		{
			string slotName = XmlSerializationUtility.ToString(image.IdPair);
			// Deletes only a slot that HasDataSlot reports as present, so removing an image that
			// was never stored is a no-op.
			if (HasDataSlot(slotName))
			{
				DeleteDataSlot(transaction, slotName);
			}
		}

		/// <summary>
		/// Deletes the specified review document from the specified data storage transaction.
		/// </summary>
		/// <param name="transaction">The transaction to delete from.</param>
		/// <param name="review">The review whose document to delete.</param>
		private void deleteOnlineReview(IStorageTransaction transaction, OnlineReview review)
		{
			// The same existence check as for images, applied to the slot named by the review's id
			// pair.
			string slotName = XmlSerializationUtility.ToString(review.IdPair);
			if (HasDataSlot(slotName))
			{
				DeleteDataSlot(transaction, slotName);
			}
		}

		/// <summary>
		/// Loads the specified <paramref name="project"/> instance from storage.
		/// </summary>
		/// <param name="project">The project instance which requires loading.</param>
		/// <param name="id">The identifier of the document to load.</param>
		/// <returns>The bytes of the document instance.</returns>
		internal byte[] LoadDocument(Project project, IdPair id)
		{
			checkDisposed();
			if (project == null) { throw new ArgumentNullException("project"); }
			// Document slots are DOC: followed by the id pair text; only documents of the known
			// project can be loaded.
			var slotName = DocumentSlotPrefix + XmlSerializationUtility.ToString(id);
			return loadSubItemBytes(project, slotName);
		}

		/// <summary>
		/// Writes the specified document to the specified data storage transaction.
		/// </summary>
		/// <param name="transaction">The transaction to write into.</param>
		/// <param name="source">The other instance providing source data, for documents not loaded in memory.</param>
		/// <param name="provider">The document provider with document to write.</param>
		private void saveDocument(IStorageTransaction transaction, ProjectStorage source, IDocumentProvider provider)
		{
			string slotName = DocumentSlotPrefix + XmlSerializationUtility.ToString(provider.DocumentId);
			if (provider.DocumentData.IsDataLoaded)
			{
				// This document was loaded or modified, use in-memory data
				provider.DocumentData.WriteData(new DataSlotWriter(this, transaction, slotName));
			}
			else if (source != null)
			{
				// The document hasn't been loaded, so just copy from the other storage
				string sourceSlotName = slotName;
				// If this data is not found in the doc section, we need to get it from the
				// Capture's slot.
				if (!source.HasDataSlot(sourceSlotName))
				{
					// Is the target a captured document?
					var capture = provider as Capture;
					// A capture whose document sits under the capture slot name (id pair, colon,
					// global index) is read from there. It is then written below under the DOC:
					// name, so a full save from a source stores it under DOC: naming.
					if (capture != null)
					{
						sourceSlotName = getCapturedDocumentSlotName(capture);
					}
				}
				// If neither slot exists in the source, ReadDataSlot yields null and the save
				// throws.
				using (var stream = source.ReadDataSlot(sourceSlotName))
				{
					if (stream != null)
					{
						WriteDataSlot(transaction, slotName, getStreamBytes(stream));
					}
					else
					{
						throw new InvalidOperationException(Resources.InvalidOperationException_NoSourceForPartiallyLoadedProject);
					}
				}
			}
			else
			{
				throw new InvalidOperationException(Resources.InvalidOperationException_CannotResaveIncompleteProjectWithMissingData);
			}
		}

		/// <summary>
		/// Deletes the document of the specified provider from the specified data storage transaction.
		/// </summary>
		/// <param name="transaction">The transaction to delete from.</param>
		/// <param name="provider">The document provider whose document to delete.</param>
		private void deleteDocument(IStorageTransaction transaction, IDocumentProvider provider)
		{
			// Tries the DOC: name first. If that slot is absent, it falls back to the other name
			// used for the provider's kind: the capture slot name for a capture, or the section's
			// id pair text for a section.
			string slotName = DocumentSlotPrefix + XmlSerializationUtility.ToString(provider.DocumentId);
			if (!HasDataSlot(slotName))
			{
				var capture = provider as Capture;
				if (capture != null)
				{
					slotName = getCapturedDocumentSlotName(capture);
				}
				else
				{
					var section = provider as Section;
					if (section != null)
					{
						slotName = section.IdPair.ToString();
					}
				}
			}
			// Nothing is deleted when no candidate slot exists, so deleting a document that was
			// never saved is a no-op.
			if (HasDataSlot(slotName))
			{
				DeleteDataSlot(transaction, slotName);
			}
		}

		/// <summary>
		/// Loads the specified <paramref name="capture"/> instance from storage.
		/// </summary>
		/// <param name="snapshot">The parent snapshot for the capture.</param>
		/// <param name="capture">The capture instance, which requires loading.</param>
		/// <returns>The bytes of the capture instance.</returns>
		internal byte[] LoadCapturedDocument(Snapshot snapshot, Capture capture)
		{
			checkDisposed();
			if (snapshot == null) { throw new ArgumentNullException("snapshot"); }
			if (capture == null) { throw new ArgumentNullException("capture"); }

			// Reads the capture slot name (the capture's id pair, a colon, then its global index).
			var slotName = getCapturedDocumentSlotName(capture);
			// The snapshot's project must be the known project, or loadSubItemBytes throws.
			return loadSubItemBytes(snapshot.Project, slotName);
		}

		/// <summary>
		/// Loads the specified bytes of a project sub-item from the specified slot name.
		/// </summary>
		/// <param name="project">The owning project.</param>
		/// <param name="slotName">The project sub-item slot name.</param>
		/// <returns>The bytes of the sub-item instance.</returns>
		private byte[] loadSubItemBytes(Project project, string slotName)
		{
			// Only the known project may read sub-items, and a missing slot throws
			// StorageSlotMissingException rather than returning null.
			if (project != mKnownProject)
			{
				throw new InvalidOperationException(Resources.InvalidOperationException_StorageProjectMismatch);
			}
			using (var stream = ReadDataSlot(slotName))
			{
				if (stream == null) { throw new StorageSlotMissingException(); }
				return getStreamBytes(stream);
			}
		}

		/// <summary>
		/// Callback method for normally saving a new project containing data
		/// or saving a new full project from a template project.
		/// </summary>
		/// <param name="project">The project to save.</param>
		/// <param name="transaction">The transaction into which to save documents or data instances.</param>
		/// <param name="source">The other instance, providing source data.</param>
		private void saveNewProject(Project project, IStorageTransaction transaction, ProjectStorage source)
		{
			// Write root item
			foreach (var slotName in GetDataSlotNames())
			{
				// Wipes every slot except annotations, so nothing from a previously stored project
				// remains; annotations already in this storage are kept. These deletes and all
				// writes below share one transaction.
				if (!isAnnotationSlot(slotName))
				{
					DeleteDataSlot(transaction, slotName);
				}
			}
			// The root item is written after the wipe, so the Project slot deleted above is
			// rewritten within the same transaction.
			WriteDataSlot(transaction, ProjectSlotName, getSerializedItem(project, ProjectSlotName, project.Id));

			// Copy the annotation slots from the source
			if (source != null)
			{
				// Annotation slots from the source are written over same-named ones here;
				// annotations that exist only in this storage stay.
				foreach (var slotName in source.GetDataSlotNames())
				{
					if (isAnnotationSlot(slotName))
					{
						copySlot(transaction, source, slotName);
					}
				}
			}

			// Load snapshot-owned but uncaptured documents from the source storage
			// This must be done before sections.
			loadUncapturedSnapshotDocuments(project, source);

			// Write documents
			foreach (var section in project.Sections)
			{
				// Every section and captured document is written, not just the changed ones. With
				// a null source, each must already be in memory or saveDocument throws.
				saveDocument(transaction, source, section);
			}
			foreach (var snapshot in project.Snapshots)
			{
				foreach (var capture in snapshot.Captures.Values)
				{
					if (capture.RestorationData is CapturedDocument)
					{
						saveDocument(transaction, source, (IDocumentProvider)capture);
					}
				}
			}

			// Write images
			foreach (var image in project.Images)
			{
				// Images and reviews follow the same rule: written from memory, otherwise copied
				// from the source, otherwise an error.
				saveDocumentImage(transaction, source, image);
			}

			// Write review XPSs
			foreach (var review in project.OnlineReviews)
			{
				saveReviewXps(transaction, source, review);
			}

			// Assign the new project to this storage
			assignProject(project);
		}

		/// <summary>
		/// Callback method for re-saving a project already connected to this storage instance.
		/// </summary>
		/// <param name="project">The project to save.</param>
		/// <param name="transaction">The transaction into which to save documents or data instances.</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private void resaveProject(Project project, IStorageTransaction transaction)
		{
			// Resave root project (always save in case metadata changed, etc.)
			WriteDataSlot(transaction, ProjectSlotName, getSerializedItem(project, ProjectSlotName, project.Id));

			// Load snapshot-owned but uncaptured documents from the source storage
			// This needs to be done before sections.
			loadUncapturedSnapshotDocuments(project, this);

			// Handle any changed or added documents
			foreach (var section in project.Sections)
			{
				// Only Changed and Added sections are written; unchanged ones keep their existing
				// slots. The source is null, so a changed or added section whose data isn't loaded
				// throws.
				var status = mProjectObjectMonitor.GetObjectStatus(section);
				switch (status)
				{
					// Always write changed docs
					case RecordableChangeAction.Changed:
					// New docs may not be in this storage yet
					case RecordableChangeAction.Added:
						saveDocument(transaction, null, section);
						break;
				}
			}

			foreach (var snapshot in project.Snapshots)
			{
				foreach (var capture in snapshot.Captures.Values)
				{
					if (capture.RestorationData is CapturedDocument)
					{
						// The same rule holds for captured documents; captures with other
						// restoration data have no document slot.
						var status = mProjectObjectMonitor.GetObjectStatus(capture);
						switch (status)
						{
							// Always write changed docs
							case RecordableChangeAction.Changed:
							// New docs may not be in this storage yet
							case RecordableChangeAction.Added:
								saveDocument(transaction, null, (IDocumentProvider)capture);
								break;
						}
					}
				}
			}

			// Write changed images
			foreach (var image in project.Images)
			{
				// Images that are unchanged keep their stored slot; changed or added ones must be
				// loaded in memory.
				switch (mProjectObjectMonitor.GetObjectStatus(image))
				{
					// Always write changed images
					case RecordableChangeAction.Changed:
					// New images may not be in this storage yet
					case RecordableChangeAction.Added:
						saveDocumentImage(transaction, null, image);
						break;
				}
			}

			// Write new review XPSs
			foreach (var review in project.OnlineReviews)
			{
				var status = mProjectObjectMonitor.GetObjectStatus(review);
				// Reviews are written only when Added; a review in any other state is not
				// rewritten here.
				if (status == RecordableChangeAction.Added)
				{
					saveReviewXps(transaction, null, review);
				}
			}

			// Delete removed documents
			foreach (var removedObject in mProjectObjectMonitor.GetRemovedObjects())
			{
				var removedSection = removedObject as Section;
				if (removedSection != null)
				{
					deleteDocument(transaction, removedSection);
				}
				var removedCapture = removedObject as Capture;
				if (removedCapture != null && removedCapture.RestorationData is CapturedDocument)
				{
					deleteDocument(transaction, (IDocumentProvider)removedCapture);
				}
				var removedImage = removedObject as DocumentImage;
				if (removedImage != null)
				{
					deleteDocumentImage(transaction, removedImage);
				}
				var removedReview = removedObject as OnlineReview;
				if (removedReview != null)
				{
					deleteOnlineReview(transaction, removedReview);
				}
			}

			// Both monitors are reset before the caller commits, so the next resave starts from a
			// clean baseline; if anything above throws, they keep their recorded changes.
			mProjectMonitor.ResetIsChanged();
			mProjectObjectMonitor.MarkAllUnchanged();
		}

		/// <summary>
		/// Tells any snapshot-owned but uncaptured documents to reload from the
		/// specified storage so they can be written into a new project.
		/// </summary>
		/// <param name="project">The project containing the data instances.</param>
		/// <param name="source">The other storage provider.</param>
		private static void loadUncapturedSnapshotDocuments(Project project, ProjectStorage source)
		{
			foreach (var snapshot in project.Snapshots)
			{
				foreach (var capture in snapshot.Captures.Values)
				{
					var document = capture.RestorationData as CapturedDocument;
					// Only captured documents flagged IsMissingOriginalDocument are loaded, and
					// they are loaded from source, which is this storage itself during a resave.
					if (document != null && document.IsMissingOriginalDocument)
					{
						document.LoadContent(source, snapshot, capture);
					}
				}
			}
		}

		/// <summary>
		/// Gets the slot name identifier of a document owned by a capture.
		/// </summary>
		/// <param name="capture">The capture containing the document.</param>
		/// <returns>A unique identifier for the saved delta, which can be used as an index key.</returns>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifierContainsTypeName", MessageId = "int")]
		private static string getCapturedDocumentSlotName(Capture capture)
		{
			// Builds a new IdPair from the capture id's type and value, then appends a colon and
			// the global index; a capture with GlobalIndex 3 gets its id pair text followed by :3.
			var capturedDocIdPair = new IdPair(capture.Id.IdType, capture.Id.Id);
			return capturedDocIdPair + ":" + XmlConvert.ToString(capture.GlobalIndex);
		}

		/// <summary>
		/// Sets the specified project to be the known project of this storage.
		/// </summary>
		/// <param name="project">The project to assume.</param>
		private void assignProject(Project project)
		{
			// Reassigning the same project does nothing, so its existing monitors and their
			// recorded changes are kept.
			if (project != mKnownProject)
			{
				// Captured before the swap so the changed notification fires only when the flag
				// actually flips; for example, replacing a changed project with null turns true
				// into false and raises it.
				bool oldChange = IsKnownProjectChanged;
				if (mKnownProject != null)
				{
					// Unsubscribes before disposing so the old monitor can no longer raise
					// IsKnownProjectChanged for a project this storage has dropped.
					mProjectMonitor.IsChangedChanged -= mProjectMonitor_IsChangedChanged;
					mProjectMonitor.Dispose();
					mProjectObjectMonitor.Dispose();
					mProjectMonitor = null;
					mProjectObjectMonitor = null;
				}
				mKnownProject = project;
				if (project != null)
				{
					// Fresh monitors are built for every newly known project, so change tracking
					// starts over with each assignment.
					mProjectMonitor = new ProjectChangeMonitor(project, true);
					mProjectObjectMonitor = new RecordableChangeMonitor(project);
					mProjectMonitor.IsChangedChanged += mProjectMonitor_IsChangedChanged;
				}
				OnPropertyChanged("KnownProject");
				if (IsKnownProjectChanged != oldChange)
				{
					OnPropertyChanged("IsKnownProjectChanged");
				}
			}
		}

		/// <summary>
		/// Monitor the change flag of the project monitor.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void mProjectMonitor_IsChangedChanged(object sender, EventArgs e)
		{
			// Forwards the monitor's flag change as a PropertyChanged notification for
			// IsKnownProjectChanged.
			OnPropertyChanged("IsKnownProjectChanged");
		}

		/// <summary>
		/// Copies the named data slot from the source storage into the specified transaction.
		/// </summary>
		/// <param name="transaction">The transaction to write into.</param>
		/// <param name="source">The other instance providing the slot data.</param>
		/// <param name="name">The name of the slot to copy.</param>
		private void copySlot(IStorageTransaction transaction, ProjectStorage source, string name)
		{
			// Reads the slot from source and writes its bytes under the same name; a null source
			// or a missing slot throws.
			Stream stream = null;
			if (source != null)
			{
				stream = source.ReadDataSlot(name);
			}
			if (stream != null)
			{
				WriteDataSlot(transaction, name, getStreamBytes(stream));
				stream.Close();
			}
			else
			{
				throw new InvalidOperationException(Resources.InvalidOperationException_NoSourceForPartiallyLoadedProject);
			}
		}

		/// <summary>
		/// Validates the specified
		/// <paramref name="key"/> and converts it into a valid slot name.
		/// </summary>
		/// <param name="key">The key id for the requested data.</param>
		/// <returns>The converted project data slot name.</returns>
		private static string getAnnotationSlotName(string key)
		{
			// Null and empty keys throw different exceptions, while whitespace-only keys are
			// accepted; a key of Layout becomes ANN:Layout.
			if (key == null) { throw new ArgumentNullException("key"); }
			if (string.IsNullOrEmpty(key))
			{
				throw new ArgumentException(Resources.ArgumentException_BlankAnnotationKey, "key");
			}
			return AnnotationSlotPrefix + key;
		}

		/// <summary>
		/// Checks whether the specified slot name holds annotation data.
		/// </summary>
		/// <param name="name">The name of the project data slot.</param>
		/// <returns><c>true</c> if the specified slot holds annotation data; otherwise, <c>false</c>.</returns>
		private static bool isAnnotationSlot(string name)
		{
			// The match is ordinal and case-sensitive, so ann:Layout is not treated as an
			// annotation slot.
			return name.StartsWith(AnnotationSlotPrefix, StringComparison.Ordinal);
		}

		/// <summary>
		/// Gets a byte buffer containing the contents of the specified stream.
		/// </summary>
		/// <param name="stream">The stream to read.</param>
		/// <returns>The bytes within the stream.</returns>
		private static byte[] getStreamBytes(Stream stream)
		{
			// Is the stream seekable?
			if (stream.CanSeek)
			{
				// Read from the start until the buffer is full
				stream.Position = 0;
				var data = new byte[stream.Length];
				int total = 0;
				int read;
				while (total < data.Length && (read = stream.Read(data, total, data.Length - total)) > 0)
				{
					total += read;
				}
				return data;
			}
			// Need to read subsequent chunks
			using (var memStream = new MemoryStream())
			{
				// Non-seekable streams are copied in 4096-byte chunks until Read returns 0.
				var buffer = new byte[4096];
				int n;
				while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					memStream.Write(buffer, 0, n);
				}
				return memStream.ToArray();
			}
		}

		/// <summary>
		/// Maps identifiers to themselves during deserialization.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Ralbevio.LannoRex.Dna.MappingIdEventArgs"/> instance containing the event data.</param>
		private void mapIdToSelf(object sender, MappingIdEventArgs e)
		{
			// Keeps each original id as it is and marks the event handled, so the loaded project
			// carries the ids stored in the slot.
			e.NewId = e.OriginalIdPair.Value;
			e.Handled = true;
		}

		/// <summary>
		/// Checks whether this instance has been disposed, throwing if it has.
		/// </summary>
		private void checkDisposed()
		{
			// mDisposed becomes true only at the end of Dispose, after any wait and after the
			// known project is released.
			if (mDisposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
		}

		/// <summary>
		/// Serializes one item as tab-indented UTF-8 XML under the root name itemName, passing
		/// projectId to the serializer. CloseOutput is false so memStream stays usable after the
		/// writer's using block, which flushes the XML before ToArray copies it.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		private static byte[] getSerializedItem(IDnaSerializable item, string itemName, Guid projectId)
		{
			using (var memStream = new MemoryStream())
			{
				var xwsettings = new XmlWriterSettings();
				xwsettings.Encoding = System.Text.UTF8Encoding.UTF8;
				xwsettings.CloseOutput = false;
				xwsettings.Indent = true;
				xwsettings.IndentChars = "\t";
				using (XmlWriter xw = XmlWriter.Create(memStream, xwsettings))
				{
					var serializer = new DnaXmlSerializer(xw, projectId);
					serializer.WriteItem(itemName, item);
				}
				return memStream.ToArray();
			}
		}

		#endregion

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Closes all resources in used by this instance.
		/// </summary>
		public void Close()
		{
			// Behaves exactly like Dispose, including the wait for a pending background commit.
			Dispose();
		}

		/// <summary>
		/// Frees all resources in use by this instance.
		/// </summary>
		/// <param name="disposing"><c>true</c> if called from the public <see cref="Dispose()"/> method; otherwise, <c>false</c>.</param>
		[SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "mBackgroundThreadWaitHandle")]
		protected virtual void Dispose(bool disposing)
		{
			// If we're waiting for a background thread save to complete, wait now
			ManualResetEvent handle = null;
			// The lock only takes a snapshot of the handle; the wait happens outside the lock, and
			// the background commit clears the handle without taking it.
			lock (mBackgroundThreadLock)
			{
				handle = mBackgroundThreadWaitHandle;
			}
			if (handle != null)
			{
				// Blocks until commitBackgroundTransaction sets the handle.
				try
				{
					handle.WaitOne();
				}
				catch (ObjectDisposedException)
				{
					// The handle is closed only after the commit has finished, so there is nothing to wait for.
				}
			}

			// Releasing the known project disposes both change monitors and raises KnownProject,
			// plus IsKnownProjectChanged if the flag flips.
			if (disposing)
			{
				// Free managed resources
				assignProject(null);
			}

			// Set even when disposing is false, so later calls still throw
			// ObjectDisposedException.
			mDisposed = true;
		}

		/// <summary>
		/// Frees all resources in use by this instance.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region INotifyPropertyChanged Members

		/// <summary>
		/// Raised when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event for the specified property name.
		/// </summary>
		/// <param name="propertyName">The name of the property that changed.</param>
		protected void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event using the specified
		/// <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance.
		/// </summary>
		/// <param name="e">The arguments containing data about the event.</param>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// Copied to a local so a handler removed between the null check and the call can't
			// cause a null reference.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#endregion

		/// <summary>
		/// Adapter that lets image and document data objects write their bytes into one named slot
		/// of a given transaction without reaching the storage itself.
		/// </summary>
		private class DataSlotWriter : IDataWriter
		{
			private ProjectStorage mStorage;
			private IStorageTransaction mTransaction;
			private string mSlotName;

			public DataSlotWriter(ProjectStorage storage, IStorageTransaction transaction, string slotName)
			{
				mStorage = storage;
				mTransaction = transaction;
				mSlotName = slotName;
			}

			public void WriteData(byte[] data)
			{
				mStorage.WriteDataSlot(mTransaction, mSlotName, data);
			}
		}
	}
}
