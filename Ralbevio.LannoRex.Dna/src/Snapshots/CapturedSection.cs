using Ralbevio.LannoRex.Dna.Documents;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Snapshots
{
	/// <summary>
	/// Stores an <see cref="Section"/>'s body.
	/// </summary>
	internal class CapturedSectionBody : CapturedDocument
	{
		private long mSectionId;
		private IdPair? mUncapturedSectionDocumentIdPair;

		/// <summary>
		/// Initializes an empty CapturedSectionBody instance.
		/// </summary>
		public CapturedSectionBody()
		{
			Content = new DocumentData(false);
		}

		/// <summary>
		/// Initializes a CapturedSectionBody instance containing data from the specified
		/// <see cref="Section"/> instance.
		/// </summary>
		public CapturedSectionBody(Section section)
		{
			IDocumentProvider source = section;

			Content = source.DocumentData;
			if (!Content.IsDataLoaded)
				mUncapturedSectionDocumentIdPair = source.DocumentId;

			mSectionId = section.Id;
		}

		internal override bool IsMissingOriginalDocument
		{
			get { return !IsContentLoaded && mUncapturedSectionDocumentIdPair != null; }
		}

		/// <summary>
		/// The ID of the section this object represents.
		/// </summary>
		public long SectionId
		{
			get { return mSectionId; }
		}

		protected override void LoadContentCore(ProjectStorage storage, Snapshot owner, Capture capture) 
		{
			if (mUncapturedSectionDocumentIdPair != null)
			{
				// Since the body is not stored here, it must be loaded from the original section.
				try
				{
					Content.LoadData(storage, owner.Project, mUncapturedSectionDocumentIdPair.Value);
				}
				catch(StorageSlotMissingException)
				{
					// The body is missing - this is OK if we don't expect it anyway - see IsMissingOriginalDocument
					Content.ResetData();
				}

				mUncapturedSectionDocumentIdPair = null;
			}
			else
			{
				// The content is stored in the capture file, so hand over control to the base class.
				base.LoadContentCore(storage, owner, capture);
			}
		}

		public override void Save(IDnaSerializationContext context)
		{
			context.WriteData("SectionId", mSectionId);
			context.WriteItem("Body", Content);
		}

		public override void Load(IDnaDeserializationContext context)
		{
			Project project = (Project)context.RootItem;

			mSectionId = context.MapId(new IdPair("SEC", context.ReadInt64("SectionId")), project.IdProvider).Value;
			
			if (context.NextItem() == "Body")
				context.ReadItem(Content);
		}
	}

	/// <summary>
	/// Stores the captured data of a <see cref="Section"/> object.
	/// This excludes the body, specify bodies in <see cref="CapturedSectionBody"/> instances.
	/// </summary>
	internal class CapturedSectionData : IDnaSerializable
	{
		private string mName;
		private bool mIsHidden;
		private bool mStartOnNewPage;
		private bool mCombineChildSectionRelations;

		public CapturedSectionData()
		{
		}

		public CapturedSectionData(Section section)
		{
			mName = section.Name;
			mIsHidden = section.IsHidden;
			mStartOnNewPage = section.StartOnNewPage;
			mCombineChildSectionRelations = section.CombineChildSectionRelations;
		}

		public string Name
		{
			get { return mName; }
		}

		public bool IsHidden
		{
			get { return mIsHidden; }
		}

		public bool StartOnNewPage
		{
			get { return mStartOnNewPage; }
		}

		public bool CombineChildSectionRelations
		{
			get { return mCombineChildSectionRelations; }
		}

		#region IDnaSerializable Members

		public void Save(IDnaSerializationContext context)
		{
			context.WriteData("Name", mName);
			context.WriteData("IsHidden", mIsHidden);
			context.WriteData("StartOnNewPage", mStartOnNewPage);
			context.WriteData("CombineChildSectionRelations", mCombineChildSectionRelations);
		}

		public void Load(IDnaDeserializationContext context)
		{
			mName = context.ReadString("Name");
			mIsHidden = context.ReadBoolean("IsHidden");
			mStartOnNewPage = context.ReadBoolean("StartOnNewPage");
			mCombineChildSectionRelations = context.ReadBoolean("CombineChildSectionRelations");
		}

		#endregion
	}

	/// <summary>
	/// Contains the mapped ID of a section's parent.
	/// </summary>
	internal class CapturedParentId : IDnaSerializable
	{
		private long mId;

		public CapturedParentId()
		{
		}

		public CapturedParentId(long id)
		{
			mId = id;
		}

		/// <summary>
		/// Gets the captured category ID.
		/// </summary>
		public long Id
		{
			get { return mId; }
		}

		#region IDnaSerializable Members

		public void Save(IDnaSerializationContext context)
		{
			context.WriteData("Id", mId);
		}

		public void Load(IDnaDeserializationContext context)
		{
			mId = context.ReadInt64("Id");
		}

		#endregion
	}

	/// <summary>
	/// Stores the name of a <see cref="Category"/>.
	/// </summary>
	internal class CapturedCategory : IDnaSerializable
	{
		private string mCategoryName;

		/// <summary>
		/// Creates an empty instance.
		/// </summary>
		public CapturedCategory()
		{
		}

		/// <summary>
		/// Creates a new instance capturing the specified category
		/// </summary>
		public CapturedCategory(Category category)
		{
			mCategoryName = category.CategoryName;
		}

		/// <summary>
		/// Gets the stored category name.
		/// </summary>
		public string CategoryName
		{
			get { return mCategoryName; }
		}

		#region IDnaSerializable Members

		public void Save(IDnaSerializationContext context)
		{
			context.WriteData("CategoryName", mCategoryName);
		}

		public void Load(IDnaDeserializationContext context)
		{
			mCategoryName = context.ReadString("CategoryName");
		}

		#endregion
	}
}
