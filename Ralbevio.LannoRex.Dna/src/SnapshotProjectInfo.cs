/*
 * Builds a read-only view of a project as it stood in a captured snapshot. Each reconstructed
 * requirement, category and custom property definition is wrapped in a private item class that
 * forwards its members to the captured data. Items keep a back reference to this object, so values
 * such as rank, status, category and custom property values are worked out on each access from its
 * shared collections and snapshot. The constructor has to create the category list before building
 * the category tree, because tree building looks every entry up by ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

using Ralbevio.LannoRex.Dna.Snapshots;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Exposes information about the requirements, <see cref="Category">categories</see>,
	/// and custom properties of a project based on a captured <see cref="Snapshot"/>.
	/// </summary>
	public class SnapshotProjectInfo : ICapturedCustomPropertyProvider
	{
		#region SnapshotProjectItem

		/// <summary>
		/// Represents an item of a snapshot project.
		/// </summary>
		private abstract class SnapshotProjectItem : IIdentifiedObject
		{
			/// <summary>
			/// The owning project info, shared by all items so they can reach the snapshot and the
			/// other collections.
			/// </summary>
			private SnapshotProjectInfo mProjectInfo;
			/// <summary>
			/// The captured object; derived classes cast it back to the IdentifiedData type their
			/// constructor accepted.
			/// </summary>
			private IIdentifiedObject mDataSource;

			protected SnapshotProjectItem(SnapshotProjectInfo projectInfo, IIdentifiedObject dataSource)
			{
				mProjectInfo = projectInfo;
				mDataSource = dataSource;
			}

			#region IIdentifiedObject Members

			public long Id
			{
				get { return mDataSource.Id; }
			}

			public string IdType
			{
				get { return mDataSource.IdType; }
			}

			public IdPair IdPair
			{
				get { return mDataSource.IdPair; }
			}

			#endregion

			/// <summary>
			/// Reads the project through the owning info's snapshot on each access; it is not
			/// stored per item.
			/// </summary>
			public Project Project
			{
				get { return mProjectInfo.mSnapshot.Project; }
			}

			/// <summary>
			/// Gets the original, captured object based on this information.
			/// </summary>
			internal IIdentifiedObject DataSource
			{
				get { return mDataSource; }
			}

			/// <summary>
			/// Gets the project info this item belongs to.
			/// </summary>
			protected SnapshotProjectInfo ProjectInfo
			{
				get { return mProjectInfo; }
			}
		}

		#endregion

		#region SnapshotCustomPropertyDefinition

		/// <summary>
		/// Represents a snapshot version of a <see cref="CustomPropertyDefinition"/>.
		/// </summary>
		private class SnapshotCustomPropertyDefinition : SnapshotProjectItem, ICustomPropertyInfo
		{
			/// <summary>
			/// The constructor only accepts this data type, so the cast in CustomProperty always
			/// succeeds.
			/// </summary>
			public SnapshotCustomPropertyDefinition(SnapshotProjectInfo projectInfo, IdentifiedData<CapturedCustomPropertyDefinition> dataSource)
				: base(projectInfo, dataSource)
			{
			}

			private CapturedCustomPropertyDefinition CustomProperty
			{
				get { return ((IdentifiedData<CapturedCustomPropertyDefinition>)DataSource).Data; }
			}

			#region ICustomPropertyInfo Members

			public object DefaultValue
			{
				get { return CustomProperty.DefaultValue; }
			}

			public string Name
			{
				get { return CustomProperty.Name; }
			}

			public CustomPropertyType PropertyType
			{
				get { return CustomProperty.PropertyType; }
			}

			public Type PropertyValueType
			{
				get { return CustomProperty.PropertyValueType; }
			}

			/// <summary>
			/// Dispatches on the captured property type to the static comparison helper of the
			/// matching definition class. Text, Number, WholeNumber and Boolean are handled, and
			/// any other type throws NotSupportedException.
			/// </summary>
			public int CompareValues(object value1, object value2)
			{
				switch (PropertyType)
				{
					case CustomPropertyType.Text:
						return TextPropertyDefinition.CompareValuesHelper(value1, value2);

					case CustomPropertyType.Number:
						return NumberPropertyDefinition.CompareValuesHelper(value1, value2);

					case CustomPropertyType.WholeNumber:
						return WholeNumberPropertyDefinition.CompareValuesHelper(value1, value2);

					case CustomPropertyType.Boolean:
						return BooleanPropertyDefinition.CompareValuesHelper(value1, value2);
				}

				throw new NotSupportedException();
			}

			#endregion
		}

		#endregion

		#region SnapshotCategory

		/// <summary>
		/// Represents a snapshot version of a <see cref="Category"/> object.
		/// </summary>
		private class SnapshotCategory : SnapshotProjectItem, ICategoryInfo
		{
			/// <summary>
			/// The cached depth, null until Depth is first read.
			/// </summary>
			private int? mDepth;

			private ICategoryInfo mParentCategory;
			private ReadOnlyCollection<ICategoryInfo> mSubcategories;

			public SnapshotCategory(SnapshotProjectInfo projectInfo, IdentifiedData<CapturedCategory> dataSource)
				: base(projectInfo, dataSource)
			{
			}

			/// <summary>
			/// Called once for each category by buildCategoryTreeRecursive. The array it receives
			/// is freshly built and only wrapped here, so nothing else changes it afterwards.
			/// </summary>
			internal void SetTreeInfo(ICategoryInfo parentCategory, ICategoryInfo[] subcategories)
			{
				mParentCategory = parentCategory;
				mSubcategories = new ReadOnlyCollection<ICategoryInfo>(subcategories);
			}

			private CapturedCategory Category
			{
				get { return ((IdentifiedData<CapturedCategory>)DataSource).Data; }
			}

			#region ICategoryInfo Members

			public string CategoryName
			{
				get { return Category.CategoryName; }
			}

			/// <summary>
			/// Counts ancestors by following ParentCategory up to null: a root category gives 0,
			/// its child 1, and a grandchild 2. The result is cached on first read, so it is only
			/// right once SetTreeInfo has run, which the constructor ensures before it returns.
			/// </summary>
			public int Depth
			{
				get
				{
					if (mDepth == null)
					{
						int depth = 0;

						for (ICategoryInfo current = ParentCategory; current != null; current = current.ParentCategory)
						{
							depth++;
						}

						mDepth = depth;
					}

					return mDepth.Value;
				}
			}

			/// <summary>
			/// A leaf returns an empty collection, because buildCategoryTreeRecursive turns a null
			/// subitem list into an empty array.
			/// </summary>
			public IList<ICategoryInfo> GetSubcategories()
			{
				return mSubcategories;
			}

			public ICategoryInfo ParentCategory
			{
				get { return mParentCategory; }
			}

			#endregion
		}

		#endregion

		#region SnapshotRequirement

		/// <summary>
		/// Represents a snapshot version of a <see cref="Requirement"/> object.
		/// </summary>
		private class SnapshotRequirement : SnapshotProjectItem, IRequirementInfo
		{
			public SnapshotRequirement(SnapshotProjectInfo projectInfo, IdentifiedData<CapturedRequirement> dataSource)
				: base(projectInfo, dataSource)
			{
			}

			private CapturedRequirement Requirement
			{
				get { return ((IdentifiedData<CapturedRequirement>)DataSource).Data; }
			}

			#region IRequirement Members

			public string Name
			{
				get { return Requirement.Name; }
			}

			public string Description
			{
				get { return Requirement.Description; }
			}

			public RequirementType RequirementType
			{
				get { return Requirement.RequirementType; }
			}

			public RequirementRank Priority
			{
				get { return Requirement.Priority; }
			}

			public RequirementRank Effort
			{
				get { return Requirement.Effort; }
			}

			public RequirementRank Risk
			{
				get { return Requirement.Risk; }
			}

			/// <summary>
			/// Not stored: on each read it is recomputed from the captured priority, effort and
			/// risk together with the snapshot's project.
			/// </summary>
			public double Rank
			{
				get { return Ralbevio.LannoRex.Dna.Requirement.CalculateRank(ProjectInfo.mSnapshot.Project, Priority, Effort, Risk); }
			}

			public DateTimeOffset DateCreated
			{
				get { return Requirement.DateCreated; }
			}

			public DateTimeOffset DateLastModified
			{
				get { return Requirement.DateLastModified; }
			}

			public bool IsDefined
			{
				get { return Requirement.IsDefined; }
			}

			/// <summary>
			/// Returns null when the requirement has no category ID, or when that ID is not among
			/// this snapshot's categories.
			/// </summary>
			public ICategoryInfo Category
			{
				get
				{
					ICategoryInfo category;

					return
						(Requirement.CategoryId != null && ProjectInfo.mCategories.TryGetById(Requirement.CategoryId.Value, out category))
							? category
							: null;
				}
			}

			/// <summary>
			/// The check for whether any section-defined list contains this requirement is passed
			/// as a delegate. The linear scan over every list therefore runs only when
			/// CalculateStatus invokes it.
			/// </summary>
			public RequirementStatus Status
			{
				get
				{
					return Ralbevio.LannoRex.Dna.Requirement.CalculateStatus(IsDefined, () =>
					{
						foreach (List<long> sectionRequirements in ProjectInfo.mSectionDefinedRequirementLists.Values)
						{
							if (sectionRequirements.Contains(Id))
								return true;
						}

						return false;
					});
				}
			}

			/// <summary>
			/// Matches only by the property's ID, so a definition from another source with the same
			/// ID gives the same answer.
			/// </summary>
			public bool HasCustomProperty(ICustomPropertyInfo property)
			{
				if (property == null)
					throw new ArgumentNullException("property");

				return Requirement.HasCustomProperty(property.Id);
			}

			/// <summary>
			/// Falls back to the definition's DefaultValue when the captured requirement stores no
			/// value. This project info is passed along because it implements
			/// ICapturedCustomPropertyProvider.
			/// </summary>
			public object GetCustomProperty(ICustomPropertyInfo property)
			{
				if (property == null)
					throw new ArgumentNullException("property");

				object result;
				if (Requirement.TryGetCustomProperty(ProjectInfo, property.Id, out result))
					return result;
				else
					return property.DefaultValue;
			}

			#endregion
		}

		#endregion

		/// <summary>
		/// Set once in the constructor, like every other field here, and never replaced afterwards.
		/// </summary>
		private Snapshot mSnapshot;
		private RootItemCollection<IRequirementInfo> mRequirements;
		private RootItemCollection<ICategoryInfo> mCategories;
		private ReadOnlyCollection<ICategoryInfo> mRootSubcategories;
		private RootItemCollection<ICustomPropertyInfo> mCustomProperties;
		/// <summary>
		/// Taken from the reconstructor as a reference, not a copy. Only its values are read, by
		/// SnapshotRequirement.Status.
		/// </summary>
		private Dictionary<long, List<long>> mSectionDefinedRequirementLists;

		/// <summary>
		/// Both arguments are required. The steps run in order: the custom property and category
		/// tables are filled first, then categories are linked into a tree, then requirements are
		/// wrapped.
		/// </summary>
		internal SnapshotProjectInfo(Snapshot snapshot, Reconstructor reconstructor)
		{
			if (snapshot == null)
				throw new ArgumentNullException("snapshot");

			if (reconstructor == null)
				throw new ArgumentNullException("reconstructor");

			mSnapshot = snapshot;

			// Create custom property info list
			{
				ObservableCollectionTable<ICustomPropertyInfo> customProperties = new ObservableCollectionTable<ICustomPropertyInfo>();
				foreach (IdentifiedData<CapturedCustomPropertyDefinition> customProperty in reconstructor.CustomProperties)
				{
					customProperties.Add(new SnapshotCustomPropertyDefinition(this, customProperty));
				}

				mCustomProperties = new RootItemCollection<ICustomPropertyInfo>(customProperties);
			}

			// Create category info list
			{
				ObservableCollectionTable<ICategoryInfo> categories = new ObservableCollectionTable<ICategoryInfo>();
				foreach (IdentifiedData<CapturedCategory> category in reconstructor.Categories)
				{
					categories.Add(new SnapshotCategory(this, category));
				}

				mCategories = new RootItemCollection<ICategoryInfo>(categories);
			}

			// Build category tree
			{
				// Needs mCategories to be complete already, since every tree entry is resolved
				// through it by ID.
				mRootSubcategories = new ReadOnlyCollection<ICategoryInfo>(buildCategoryTreeRecursive(null, reconstructor.RootCategories));
			}
			
			// Create requirement info list
			{
				ObservableCollectionTable<IRequirementInfo> requirements = new ObservableCollectionTable<IRequirementInfo>();
				foreach (IdentifiedData<CapturedRequirement> requirement in reconstructor.Requirements)
				{
					requirements.Add(new SnapshotRequirement(this, requirement));
				}

				mRequirements = new RootItemCollection<IRequirementInfo>(requirements);
				// The requirement wrappers read this dictionary lazily, so it only has to be set
				// before any Status is read.
				mSectionDefinedRequirementLists = reconstructor.SectionDefinedRequirementLists;
			}
		}

		#region Properties

		/// <summary>
		/// The snapshot this snapshot project information was constructed for.
		/// </summary>
		public Snapshot Snapshot
		{
			get { return mSnapshot; }
		}

		/// <summary>
		/// The collection of all requirements in the project.
		/// </summary>
		public RootItemCollection<IRequirementInfo> Requirements
		{
			get { return mRequirements; }
		}

		/// <summary>
		/// The collection of all categories in the project.
		/// </summary>
		public RootItemCollection<ICategoryInfo> Categories
		{
			get { return mCategories; }
		}

		/// <summary>
		/// The collection of all custom properties in the project.
		/// </summary>
		public RootItemCollection<ICustomPropertyInfo> CustomPropertyDefinitions
		{
			get { return mCustomProperties; }
		}

		/// <summary>
		/// All categories without parent.
		/// </summary>
		public ReadOnlyCollection<ICategoryInfo> RootSubcategories
		{
			get { return mRootSubcategories; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Maps an ID to the captured definition by unwrapping the snapshot item found in
		/// mCustomProperties and casting back to its data type.
		/// </summary>
		CapturedCustomPropertyDefinition ICapturedCustomPropertyProvider.GetCustomPropertyById(long id)
		{
			return ((IdentifiedData<CapturedCustomPropertyDefinition>)((SnapshotCustomPropertyDefinition)mCustomProperties.GetById(id)).DataSource).Data;
		}

		#endregion

		/// <summary>
		/// Walks the reconstructed tree depth first. For each entry it finds the category wrapper
		/// by ID and gives it its parent and its recursively built children. For example, roots [A
		/// with child B] yield A with parent null and children [B], and B with parent A and no
		/// children. A null list yields an empty array.
		/// </summary>
		private ICategoryInfo[] buildCategoryTreeRecursive(ICategoryInfo parent, List<ReconstructedTreeEntry> originalList)
		{
			if (originalList != null)
			{
				ICategoryInfo[] newList = new ICategoryInfo[originalList.Count];
				for (int i = 0; i < newList.Length; i++)
				{
					// The cast to SnapshotCategory holds because mCategories is filled only with
					// SnapshotCategory items.
					newList[i] = mCategories.GetById(originalList[i].Id);
					((SnapshotCategory)newList[i]).SetTreeInfo(parent, buildCategoryTreeRecursive(newList[i], originalList[i].Subitems));
				}

				return newList;
			}
			else
			{
				return new ICategoryInfo[0];
			}
		}
	}
}
