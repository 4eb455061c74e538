using System;
using System.Diagnostics.CodeAnalysis;

using Ralbevio.LannoRex.Dna.Documents;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Snapshots
{
	/// <summary>
	/// Stores the current state of auto-storing documentable objects in serializable form.
	/// </summary>
	internal abstract class CapturedDocument : IDnaSerializable
	{
		private DocumentData mContent;

		/// <summary>
		/// Initializes an empty CapturedDocument instance.
		/// </summary>
		protected CapturedDocument()
		{
		}

		/// <summary>
		/// Gets the data container for the currently loaded document data.
		/// </summary>
		public DocumentData Content
		{
			get { return mContent; }
			protected set { mContent = value; }
		}

		/// <summary>
		/// Tells if the complete content of this document has been loaded.
		/// </summary>
		public bool IsContentLoaded
		{
			get { return mContent != null && mContent.IsDataLoaded; }
		}

		/// <summary>
		/// If true, loading the original document to <see cref="Content"/>
		/// is expected to fail.
		/// </summary>
		internal virtual bool IsMissingOriginalDocument
		{
			get { return false; }
		}

		public void LoadContent(ProjectStorage storage, Snapshot owner, Capture capture)
		{
			if (storage == null)
				throw new ArgumentNullException("storage");

			if (owner == null)
				throw new ArgumentNullException("owner");

			LoadContentCore(storage, owner, capture);
		}

		protected virtual void LoadContentCore(ProjectStorage storage, Snapshot owner, Capture capture)
		{
			if (capture != null)
				mContent.LoadData(storage, owner.Project, ((IDocumentProvider)capture).DocumentId);
		}

		#region IDnaSerializable Members

		public virtual void Save(IDnaSerializationContext context)
		{
		}

		public virtual void Load(IDnaDeserializationContext context)
		{
		}

		#endregion
	}
}
