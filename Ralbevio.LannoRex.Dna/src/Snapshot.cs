/*
 * A Snapshot is a named, dated project item that holds its captures in a dictionary keyed by
 * CaptureId. It saves and loads its id, name, comment, creation date and captures, and passes
 * specification, section and project-info requests to SnapshotManager along with itself.
 * CaptureCollection writes each capture under an element name for its concrete kind and rebuilds
 * the same kind from that name on load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Ralbevio.LannoRex.Dna.Properties;
using Ralbevio.LannoRex.Dna.Serialization;
using Ralbevio.LannoRex.Dna.Snapshots;

namespace Ralbevio.LannoRex.Dna
{
    public class Snapshot : ProjectItem, ISpecificationSource, IIdentifiedObject, IDnaSerializable
    {
		/// <summary>
		/// The element name records the capture's concrete class, because Load must create an
		/// instance of that class before reading the capture's data into it.
		/// </summary>
		private class CaptureCollection : Dictionary<CaptureId, Capture>, IDnaSerializable
		{
			public void Save(IDnaSerializationContext context)
			{
				foreach (Capture capture in this.Values)
				{
					if (capture is DeleteCapture)
					{
						context.WriteItem("Delete", capture);
					}
					else if (capture is AddCapture)
					{
						context.WriteItem("Add", capture);
					}
					else if (capture is ChangeCapture)
					{
						context.WriteItem("Change", capture);
					}
					else
					{
						throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidOperationException_UnknownCaptureType, capture.GetType().FullName));
					}
				}
			}

            public void Load(IDnaDeserializationContext context)
			{
				// Relies on the deserialization context's ParentItem being the Snapshot that is
				// loading this collection.
				Snapshot snapshot = (Snapshot) context.ParentItem;
				string itemName;
				while ((itemName = context.NextItem()) != null)
				{
					Capture capture = null;
					if (itemName == "Delete")
					{
						capture = new DeleteCapture();
					}
					else if (itemName == "Add")
					{
						capture = new AddCapture();
					}
					else if (itemName == "Change")
					{
						capture = new ChangeCapture();
					}
					else
					{
						throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidOperationException_UnknownCaptureType, itemName));
					}
						
					context.ReadItem(capture);
					// Recordable captures are reported to the project as Added as soon as they are
					// read.
					if (capture.IsRecordable)
					{
						snapshot.Project.NotifyRecordableChange(capture, RecordableChangeAction.Added);
					}
						
					// Dictionary.Add throws ArgumentException if the saved data holds two captures
					// with the same CaptureId.
					Add(capture.Id, capture);
				}
			}
		}
		
		#region Instance Variables
		
		private CaptureCollection mCaptures;
		private DateTimeOffset mCreationDate;
		private string mName;
        private string mComment;
		
		#endregion
        #region Project Item Overrides
		
		/// <summary>
		/// Only a new snapshot gets a fresh id here. A snapshot read from saved data gets its id,
		/// and its real creation date, from Load.
		/// </summary>
		internal Snapshot(Project project, bool creatingNew) : base(project)
		{
			if (creatingNew)
			{
				SetNewId(project.IdProvider);
			}
			
			mCreationDate = DateTimeOffset.Now;
			mCaptures = new CaptureCollection();
		}
		
        public override string IdType
        {
            get
			{
                return "SNP";
			}
        }
		
		#endregion
		#region Public Interface
		
        public string Name
        {
			get
			{
				return mName;
			}
			internal set
			{
				if (value != mName)
				{
					mName = value;
                    OnPropertyChanged("Name");
				}
			}
		}

        public string Comment
        {
            get
            {
                return mComment;
            }
            internal set
            {
                if (value != mComment)
                {
                    mComment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }

        public DateTimeOffset CreationDate
        {
			get
			{
				return mCreationDate;
			}
			internal set
			{
				if (value != mCreationDate)
				{
					mCreationDate = value;
                    OnPropertyChanged("CreationDate");
				}
			}
		}
		
		/// <summary>
		/// True once any capture is held. A snapshot with no captures reports no changes.
		/// </summary>
		public bool HasChanges
		{
			get
			{
				return mCaptures.Count > 0;
			}
		}
		
		#endregion
        #region Internal Interface
		
		internal IDictionary<CaptureId, Capture> Captures
		{
			get
			{
				return mCaptures;
			}
		}
		
		#endregion
        #region Snapshot Features
		
        public ISpecification CreateSpecification()
		{
			return SnapshotManager.GenerateSnapshotSpecification(this);
		}
		
		public bool CheckHasSection(long sectionId)
		{
			return SnapshotManager.CheckSnapshotHasSection(this, sectionId);
		}
		
		public IDocumentSource GetSectionBody(long sectionId)
		{
			return SnapshotManager.GetSectionBody(this, sectionId);
		}
		
		public SnapshotProjectInfo CreateProjectInfo()
		{
			return SnapshotManager.GenerateProjectInfo(this);
		}
		
		#endregion
        #region Serialization
		
        void IDnaSerializable.Save(IDnaSerializationContext context)
		{
			context.WriteData("Id", IdPair);
			context.WriteData("Name", mName);
            context.WriteData("Comment", mComment);
			context.WriteData("CreationDate", mCreationDate);
			
			context.WriteItem("Captures", mCaptures);
		}
		
        void IDnaSerializable.Load(IDnaDeserializationContext context)
		{
            // The saved id passes through the project's IdProvider mapping before it is set.
            SetSpecificId(context.ReadMappedId("Id", Project.IdProvider).Value);
			mName = context.ReadString("Name");
            mComment = context.ReadString("Comment");
			mCreationDate = context.ReadDateTimeOffset("CreationDate");
			
			// Cleared first so that loading into a snapshot that already holds captures does not
			// mix old and loaded captures. Items with any name other than "Captures" are skipped.
			mCaptures.Clear();
			
			string itemName;
            while ((itemName = context.NextItem()) != null)
			{
				if (itemName == "Captures")
				{
					context.ReadItem(mCaptures);
				}
			}
		}
		
        #endregion
    }
}
