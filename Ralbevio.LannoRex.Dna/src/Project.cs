/*
 * Keeps a requirements project's whole object model together. The constructor builds every table,
 * the default styles, the page setups, the id counters and the reference manager. Public
 * properties hand out wrappers, while the project's own add and remove methods clear references,
 * recompute ranks and raise RecordableChange. Weight changes re-rank every requirement, and page
 * setups are checked, cloned and locked before they are stored. Nested collection classes write
 * and read their members by item name, and Load routes each named item to them, then resets
 * requirement statuses and the image manager once everything is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Ralbevio.LannoRex.Dna.Documents;
using Ralbevio.LannoRex.Dna.Ors;
using Ralbevio.LannoRex.Dna.Serialization;
using Ralbevio.LannoRex.Dna.Snapshots;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Provides access to a project.
	/// </summary>
	public class Project : ISpecificationSource, IIdentifiedObject, IDnaSerializable, INotifyPropertyChanged
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="Project"/> class.
		/// </summary>
		public Project()
		{
			// Every new project gets a fresh random identity; Load later overwrites it with the
			// stored value.
			mId						= Guid.NewGuid();
			mDefaultTabSize			= 720.0F;
			// The default weights add up to 100, and each lies inside the MinimumWeight to
			// MaximumWeight range that the setters check and Load clamps to.
			mPriorityWeight			= 30;
			mEffortWeight			= 20;
			mRiskWeight				= 50;

			// Both page setups start from the same default values and are locked at once, so the
			// stored instances are never edited in place; the setters swap in locked clones
			// instead.
			mPageSetup				= createDefaultPageSetup();
			mPageSetup.Lock();
			mReportPageSetup		= createDefaultPageSetup();
			mReportPageSetup.Lock();

			// These services are created before the items below, which are built with this project
			// and so can reach them through its internal properties.
			mReferenceManager		= new ProjectReferenceManager(this);
			mIdProvider				= new ProjectIdProvider();
			mSnapshotManager		= new SnapshotManager(this);

			mCategories				= new ObservableCollectionTable<Category>();
			// Each table is paired with a wrapper that the public property returns; the project's
			// internal add and remove methods change the underlying table.
			mReadOnlyCategories		= new RootItemCollection<Category>(mCategories);
			mRequirements			= new RequirementCollection();
			mReadOnlyRequirements	= new RootItemCollection< Requirement>(mRequirements);
			mSections				= new ObservableCollectionTable<Section>();
			mReadOnlySections		= new RootItemCollection<Section>(mSections);
			mCustomPropertyDefinitions = new CustomPropertyDefinitionCollection();
			mReadOnlyCustomPropertyDefinitions = new RootItemCollection<CustomPropertyDefinition>(mCustomPropertyDefinitions);

			// The root category and the root section are kept in their own fields rather than
			// added to the category and section tables; Save writes their child collections in
			// place of those tables.
			mRootCategory			= new CategoryRoot(this);
			mRootSection			= new Section(this, false);

			mDocumentStyles			= new DocumentStyleCollection();
			mReadOnlyDocumentStyles	= new RootItemCollection<DocumentStyle>(mDocumentStyles);
			// Init runs once the wrapper exists and adds every standard style that is missing, so
			// GetStandardStyle can find each standard id on a fresh project.
			mDocumentStyles.Init(this);

			mDocumentListStyles		= new DocumentListStyleCollection();
			// The defaults are added in a fixed order (seven bullet styles, seven numbering
			// styles, then three multilevel styles), so a new project starts with seventeen list
			// styles at known indexes 0 to 16.
			addDefaultListStyles();
			mReadOnlyDocumentListStyles = new RootItemCollection<DocumentListStyle>(mDocumentListStyles);

			mSnapshots				= new SnapshotCollection();
			mReadOnlySnapshots		= new RootItemCollection<Snapshot>(mSnapshots);

			mDocumentImages			= new DocumentImageCollection();
			mDocumentImageManager	= new DocumentImageManager(this);

			mOrsInviteeList			= new OrsInviteeCollection();
			mReadOnlyOrsInviteeList	= new RootItemCollection<OrsInvitee>(mOrsInviteeList);

			mOnlineReviews			= new OnlineReviewCollection();
			mReadOnlyOnlineReviews	= new RootItemCollection<OnlineReview>(mOnlineReviews);
		}

		#endregion Constructor

		#region Default List Styles

		/// <summary>
		/// Adds the default bullet attribute set to the info it is given and returns that same
		/// instance, so the call can wrap an object initializer inline.
		/// </summary>
		private static ListStyleInfo createBulletListStyleInfo(ListStyleInfo info)
		{
			info.AddAttributes(ListStyleInfo.DefaultBullet);
			return info;
		}

		/// <summary>
		/// Same pattern as the bullet helper, with the default numbering attributes.
		/// </summary>
		private static ListStyleInfo createNumberingListStyleInfo(ListStyleInfo info)
		{
			info.AddAttributes(ListStyleInfo.DefaultNumbering);
			return info;
		}

		/// <summary>
		/// Same pattern again, with the multilevel attributes used by the nine-level styles.
		/// </summary>
		private static ListStyleInfo createMultilevelListStyleInfo(ListStyleInfo info)
		{
			info.AddAttributes(ListStyleInfo.DefaultMultilevel);
			return info;
		}

		/// <summary>
		/// Builds one numbered level. The prefix, the suffix and the zero-based level index go to
		/// ConstructSimpleFormatString, and the index passed always matches the Level0 to Level8
		/// slot the result fills.
		/// </summary>
		private static ListLevelInfo createNumberLevel(ListNumberStyle numberingStyle, string prefix, string suffix, int level)
		{
			return new ListLevelInfo()
			{
				Type = ListLevelType.NumberList,
				NumberingStyle = numberingStyle,
				FormatString = ListLevelInfo.ConstructSimpleFormatString(prefix, suffix, level),
			};
		}

		/// <summary>
		/// Builds one bullet level from a font name and the character drawn in that font; it sets
		/// no numbering style or format string.
		/// </summary>
		private static ListLevelInfo createBulletLevel(string fontName, char bullet)
		{
			return new ListLevelInfo()
			{
				Type = ListLevelType.BulletList,
				BulletFontName = fontName,
				Bullet = bullet,
			};
		}

		/// <summary>
		/// The order of these three calls decides the starting index of every default list style,
		/// and index 0 is the front that MoveDocumentListStyleToFront checks for.
		/// </summary>
		private void addDefaultListStyles()
		{
			addDefaultBulletStyles();
			addDefaultNumberingStyles();
			addDefaultMultilevelListStyles();
		}

		/// <summary>
		/// Adds a single-level list. Its Level0 sets only the font and the character, and the
		/// bullet attributes come from createBulletListStyleInfo. The style is built with the true
		/// flag that all the defaults use.
		/// </summary>
		private void addSimpleBulletStyle(string fontName, char bullet)
		{
			mDocumentListStyles.Add(new DocumentListStyle(this, true)
			{
				Formatting = createBulletListStyleInfo(new ListStyleInfo()
				{
					IsSimpleList = true,
					Level0 = new ListLevelInfo() { BulletFontName = fontName, Bullet = bullet },
				})
			});
		}

		/// <summary>
		/// Adds a single-level numbered list whose Level0 has a null prefix and the given suffix.
		/// For example, the second default pairs Decimal with a closing parenthesis.
		/// </summary>
		private void addSimpleNumberingStyle(ListNumberStyle numberingStyle, string suffix)
		{
			mDocumentListStyles.Add(new DocumentListStyle(this, true)
			{
				Formatting = createNumberingListStyleInfo(new ListStyleInfo()
				{
					IsSimpleList = true,
					Level0 = createNumberLevel(numberingStyle, null, suffix, 0),
				})
			});
		}

		/// <summary>
		/// Adds seven single-level bullet styles, each a font name paired with one character; this
		/// order fixes their indexes at 0 to 6.
		/// </summary>
		private void addDefaultBulletStyles()
		{
			addSimpleBulletStyle("Symbol", '\u00B7');
			addSimpleBulletStyle("Courier New", 'o');
			addSimpleBulletStyle("Wingdings", 'n');
			addSimpleBulletStyle("Wingdings", 'v');
			addSimpleBulletStyle("Wingdings", '\u00D8');
			addSimpleBulletStyle("Wingdings", '\u00FC');
			addSimpleBulletStyle("Wingdings", '\u00FB');
		}

		/// <summary>
		/// Adds seven single-level numbering styles at indexes 7 to 13, which vary the number style
		/// and the suffix.
		/// </summary>
		private void addDefaultNumberingStyles()
		{
			addSimpleNumberingStyle(ListNumberStyle.Decimal, ".");
			addSimpleNumberingStyle(ListNumberStyle.Decimal, ")");
			addSimpleNumberingStyle(ListNumberStyle.UpperRomanNumeral, ".");
			addSimpleNumberingStyle(ListNumberStyle.UpperLetter, ".");
			addSimpleNumberingStyle(ListNumberStyle.LowerLetter, ")");
			addSimpleNumberingStyle(ListNumberStyle.LowerLetter, ".");
			addSimpleNumberingStyle(ListNumberStyle.LowerRomanNumeral, ".");
		}

		/// <summary>
		/// Adds three nine-level styles at indexes 14 to 16: two numbered outlines and one bulleted
		/// outline. Every slot from Level0 to Level8 is filled, so deeper nesting always has a
		/// format.
		/// </summary>
		private void addDefaultMultilevelListStyles()
		{
			mDocumentListStyles.Add(new DocumentListStyle(this, true)
			{
				Formatting = createMultilevelListStyleInfo(new ListStyleInfo()
				{
					IsSimpleList = false,
					Level0 = createNumberLevel(ListNumberStyle.UpperRomanNumeral, null, ".", 0),
					Level1 = createNumberLevel(ListNumberStyle.UpperLetter, null, ".", 1),
					Level2 = createNumberLevel(ListNumberStyle.Decimal, null, ".", 2),
					Level3 = createNumberLevel(ListNumberStyle.LowerLetter, null, ".", 3),
					Level4 = createNumberLevel(ListNumberStyle.Decimal, "(", ")", 4),
					Level5 = createNumberLevel(ListNumberStyle.LowerLetter, "(", ")", 5),
					Level6 = createNumberLevel(ListNumberStyle.LowerRomanNumeral, "(", ")", 6),
					Level7 = createNumberLevel(ListNumberStyle.LowerLetter, "(", ")", 7),
					Level8 = createNumberLevel(ListNumberStyle.LowerRomanNumeral, "(", ")", 8),
				})
			});

			// In the second outline, the levels with parentheses on both sides sit in the middle
			// (3 to 5), and the deepest levels (6 to 8) go back to a trailing period.
			mDocumentListStyles.Add(new DocumentListStyle(this, true)
			{
				Formatting = createMultilevelListStyleInfo(new ListStyleInfo()
				{
					IsSimpleList = false,
					Level0 = createNumberLevel(ListNumberStyle.Decimal, null, ")", 0),
					Level1 = createNumberLevel(ListNumberStyle.LowerLetter, null, ")", 1),
					Level2 = createNumberLevel(ListNumberStyle.LowerRomanNumeral, null, ")", 2),
					Level3 = createNumberLevel(ListNumberStyle.Decimal, "(", ")", 3),
					Level4 = createNumberLevel(ListNumberStyle.LowerLetter, "(", ")", 4),
					Level5 = createNumberLevel(ListNumberStyle.LowerRomanNumeral, "(", ")", 5),
					Level6 = createNumberLevel(ListNumberStyle.Decimal, null, ".", 6),
					Level7 = createNumberLevel(ListNumberStyle.LowerLetter, null, ".", 7),
					Level8 = createNumberLevel(ListNumberStyle.LowerRomanNumeral, null, ".", 8),
				})
			});

			// In the bulleted outline, the font and character pairs repeat every four levels from
			// Level1 on, so Level5 matches Level1 and Level8 matches Level4.
			mDocumentListStyles.Add(new DocumentListStyle(this, true)
			{
				Formatting = createMultilevelListStyleInfo(new ListStyleInfo()
				{
					IsSimpleList = false,
					Level0 = createBulletLevel("Wingdings", 'v'),
					Level1 = createBulletLevel("Wingdings", '\u00D8'),
					Level2 = createBulletLevel("Wingdings", 'n'),
					Level3 = createBulletLevel("Symbol", '\u00B7'),
					Level4 = createBulletLevel("Wingdings", 't'),
					Level5 = createBulletLevel("Wingdings", '\u00D8'),
					Level6 = createBulletLevel("Wingdings", 'n'),
					Level7 = createBulletLevel("Symbol", '\u00B7'),
					Level8 = createBulletLevel("Wingdings", 't'),
				})
			});
		}

		#endregion Default List Styles

		#region Constants

		/// <summary>
		/// Gets the minimum value for priority, effort and risk weight.
		/// </summary>
		public const int MinimumWeight = 0;
		
		/// <summary>
		/// Gets the maximum value for priority, effort and risk weight.
		/// </summary>
		public const int MaximumWeight = 999;

		#endregion Constants

		#region Public Properties

		/// <summary>
		/// Gets the id.
		/// </summary>
		public Guid Id
		{
			get { return mId; }
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		public string Name
		{
			get { return mName; }
			// The setter is internal, so code outside the assembly cannot rename the project
			// directly.
			internal set
			{
				// String inequality compares contents, so assigning an equal string raises no
				// PropertyChanged.
				if (value != mName)
				{
					mName = value;
					OnPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// Gets or sets the company name.
		/// </summary>
		public string CompanyName
		{
			get { return mCompanyName; }
			internal set
			{
				// Same rule as Name: the event fires only when the contents change.
				if (value != mCompanyName)
				{
					mCompanyName = value;
					OnPropertyChanged("CompanyName");
				}
			}
		}

		/// <summary>
		/// Gets or sets the author name.
		/// </summary>
		public string AuthorName
		{
			get { return mAuthorName; }
			internal set
			{
				// Same rule as Name: the event fires only when the contents change.
				if (value != mAuthorName)
				{
					mAuthorName = value;
					OnPropertyChanged("AuthorName");
				}
			}
		}

		/// <summary>
		/// Gets or sets the priority weight to use in requirement ranking.
		/// </summary>
		/// <remarks>
		/// This value must be between zero and <see cref="MaximumWeight"/> inclusive.
		/// </remarks>
		public int PriorityWeight
		{
			get { return mPriorityWeight; }
			internal set
			{
				// Validation runs before anything is stored, so an out-of-range value throws with
				// the old weight left intact; for example, 999 is accepted and 1000 throws.
				validateWeight(value);

				if (value != mPriorityWeight)
				{
					mPriorityWeight = value;
					// Every requirement recomputes its rank before listeners hear of the change,
					// so a PropertyChanged handler that reads ranks already sees the new weight
					// applied.
					updateRequirementRanks();
					OnPropertyChanged("PriorityWeight");
				}
			}
		}

		/// <summary>
		/// Gets or sets the effort weight to use in requirement ranking.
		/// </summary>
		/// <remarks>
		/// This value must be between zero and <see cref="MaximumWeight"/> inclusive.
		/// </remarks>
		public int EffortWeight
		{
			get { return mEffortWeight; }
			internal set
			{
				// The same inclusive 0 to 999 check as PriorityWeight, done before the value is
				// stored.
				validateWeight(value);

				if (value != mEffortWeight)
				{
					mEffortWeight = value;
					// Ranks are refreshed before the event for the same reason as PriorityWeight.
					updateRequirementRanks();
					OnPropertyChanged("EffortWeight");
				}
			}
		}

		/// <summary>
		/// Gets or sets the risk weight to use in requirement ranking.
		/// </summary>
		/// <remarks>
		/// This value must be between zero and <see cref="MaximumWeight"/> inclusive.
		/// </remarks>
		public int RiskWeight
		{
			get { return mRiskWeight; }
			internal set
			{
				// The same inclusive 0 to 999 check as the other two weights.
				validateWeight(value);

				if (value != mRiskWeight)
				{
					mRiskWeight = value;
					// Ranks are refreshed before the event, as with the other weights.
					updateRequirementRanks();
					OnPropertyChanged("RiskWeight");
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="Dna.PageSetupInfo"/> object that describes the page setup for the project.
		/// </summary>
		public PageSetupInfo PageSetup
		{
			get { return mPageSetup; }
			internal set
			{
				// A null setup is rejected before any comparison.
				if (value == null)
					throw new ArgumentNullException("value");

				// This is a reference comparison: passing back the current instance does nothing,
				// while an equal but distinct object is still checked, cloned and announced.
				if ((object)value != (object)mPageSetup)
				{
					// Margins must leave positive printable space. On the default page, 12240
					// wide, left and right margins of 720 each pass, but 6120 each (a total of
					// 12240) throw.
					if (value.LeftMargin + value.RightMargin >= value.PageWidth ||
						value.TopMargin + value.BottomMargin >= value.PageHeight)
					{
						throw new ArgumentException(Properties.Resources.ArgumentException_InvalidPageSetup);
					}

					// The caller's object is cloned before it is locked, so the caller keeps an
					// editable instance and later edits to it cannot reach the project's setup.
					PageSetupInfo pageSetup = value.Clone();
					pageSetup.Lock();
					mPageSetup = pageSetup;
					OnPropertyChanged("PageSetup");
				}
			}
		}

		/// <summary>
		/// Gets the page setup to use for report printing, distribution and review.
		/// </summary>
		public PageSetupInfo ReportPageSetup
		{
			get { return mReportPageSetup; }
			internal set
			{
				// Same null check as PageSetup.
				if (value == null)
					throw new ArgumentNullException("value");

				// Reference comparison, as in PageSetup: the current instance is a no-op.
				if ((object)value != (object)mReportPageSetup)
				{
					// Same margin rule as PageSetup, checked against this setup's own page size.
					if (value.LeftMargin + value.RightMargin >= value.PageWidth ||
						value.TopMargin + value.BottomMargin >= value.PageHeight)
					{
						throw new ArgumentException(Properties.Resources.ArgumentException_InvalidPageSetup);
					}

					// Stored as a locked clone, just like PageSetup, so the caller's object stays
					// independent.
					PageSetupInfo pageSetup = value.Clone();
					pageSetup.Lock();
					mReportPageSetup = pageSetup;
					OnPropertyChanged("ReportPageSetup");
				}
			}
		}

		/// <summary>
		/// Gets or sets the default tab size.
		/// </summary>
		public float DefaultTabSize
		{
			get { return mDefaultTabSize; }
			internal set
			{
				// The positive check sits inside the change test, so assigning the current value
				// returns before validation; any new value of zero or below throws
				// ArgumentException.
				if (value != mDefaultTabSize)
				{
					if (value <= 0)
						throw new ArgumentException(Properties.Resources.ArgumentException_InvalidDefaultTabSize);

					mDefaultTabSize = value;
					OnPropertyChanged("DefaultTabSize");
				}
			}
		}

		#endregion Public Properties

		#region Internal Properties

		/// <summary>
		/// Exposed through the interface, so callers register, unregister, restore and clear
		/// references without reaching the nested class.
		/// </summary>
		internal IProjectReferenceManager ReferenceManager
		{
			get { return mReferenceManager; }
		}

		/// <summary>
		/// Returns the single lock object created with the project; the same instance is handed out
		/// for the project's whole lifetime.
		/// </summary>
		internal object StateChangeLock
		{
			get { return mStateChangeLock; }
		}

		/// <summary>
		/// Issues sequential ids per id type; see ProjectIdProvider.NewId for how the counters
		/// advance.
		/// </summary>
		internal IIdentifierProvider IdProvider
		{
			get { return mIdProvider; }
		}

		#endregion Internal Properties

		#region Book Properties

		/// <summary>
		/// Gets a collection of the categories within the project.
		/// </summary>
		public RootItemCollection<Category> Categories
		{
			get { return mReadOnlyCategories; }
		}

		/// <summary>
		/// Gets a collection of the requirements within the project.
		/// </summary>
		public RootItemCollection< Requirement> Requirements
		{
			get { return mReadOnlyRequirements; }
		}

		/// <summary>
		/// Gets a collection of the sections in the project.
		/// </summary>
		public RootItemCollection<Section> Sections
		{
			get { return mReadOnlySections; }
		}

		/// <summary>
		/// Gets a collection of the custom property definitions in the project.
		/// </summary>
		public RootItemCollection<CustomPropertyDefinition> CustomPropertyDefinitions
		{
			get { return mReadOnlyCustomPropertyDefinitions; }
		}

		/// <summary>
		/// Gets the sub-categories of the root category.
		/// </summary>
		public ReferenceTargetCollection<Category, Category> RootSubcategories
		{
			// Top-level categories hang off the root category, and this same collection is what
			// Save writes under Categories.
			get { return mRootCategory.Subcategories; }
		}

		/// <summary>
		/// Gets the sub-sections of the root section.
		/// </summary>
		public ReferenceTargetCollection<Section, Section> RootSubsections
		{
			// Top-level sections hang off the root section, and this collection is what Save
			// writes under Sections.
			get { return mRootSection.Subsections; }
		}

		/// <summary>
		/// Gets the document styles within the project.
		/// </summary>
		public RootItemCollection<DocumentStyle> DocumentStyles
		{
			get { return mReadOnlyDocumentStyles; }
		}

		/// <summary>
		/// Gets the document list styles within the project.
		/// </summary>
		public RootItemCollection<DocumentListStyle> DocumentListStyles
		{
			get { return mReadOnlyDocumentListStyles; }
		}

		/// <summary>
		/// Gets the snapshots within the project.
		/// </summary>
		public RootItemCollection<Snapshot> Snapshots
		{
			get { return mReadOnlySnapshots; }
		}

		/// <summary>
		/// Gets the document images within the project.
		/// </summary>
		internal DocumentImageCollection Images
		{
			// Unlike the other collections, this returns the table itself rather than a wrapper;
			// only AddDocumentImage and RemoveDocumentImage also raise RecordableChange.
			get { return mDocumentImages; }
		}

		/// <summary>
		/// Gets a collection of project members that may review documents.
		/// </summary>
		public RootItemCollection<OrsInvitee> OrsInvitees
		{
			get { return mReadOnlyOrsInviteeList; }
		}

		/// <summary>
		/// Gets a collection of OnlineReviews.
		/// </summary>
		public RootItemCollection<OnlineReview> OnlineReviews
		{
			get { return mReadOnlyOnlineReviews; }
		}

		#endregion Book Properties

		#region ISpecificationSource Members

		/// <summary>
		/// Gets the project.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1033")]
		Project ISpecificationSource.Project
		{
			// The project serves as its own specification source.
			get { return this; }
		}

		/// <summary>
		/// Creates a specification object for this object, allowing it to be sent to other project members.
		/// </summary>
		public ISpecification CreateSpecification()
		{
			// Each call builds a new ProjectSpecification around this project rather than reusing
			// an earlier one.
			return new ProjectSpecification(this);
		}

		#endregion ISpecificationSource Members

		#region Book Methods

		/// <summary>
		/// Gets a document style that is defined as a standard project document style.
		/// </summary>
		/// <param name="standardStyleId">The style to get.</param>
		public DocumentStyle GetStandardStyle(StandardStyleId standardStyleId)
		{
			// Delegates to the style table's linear search, which throws ArgumentException when no
			// style carries the requested standard id.
			return mDocumentStyles.GetStandardStyle(standardStyleId);
		}

		/// <summary>
		/// Creates a snapshot of the current state of the project, and adds it to this project.
		/// </summary>
		/// <param name="name">The name of the new snapshot.</param>
		/// <param name="comment">The description for the new snapshot.</param>
		/// <returns>The newly created snapshot.</returns>
		public Snapshot CreateSnapshot(string name, string comment)
		{
			// The snapshot is built with the true flag, as fresh objects are throughout this
			// class; SnapshotCollection.Load passes false for stored ones.
			var snapshot = new Snapshot(this, true);
			// Name and comment are set before AddSnapshot, so the snapshot is complete when the
			// snapshot manager processes it.
			snapshot.Name = name;
			snapshot.Comment = comment;
			// AddSnapshot inserts it in id order and then updates the current snapshot.
			AddSnapshot(snapshot);
			return snapshot;
		}

		/// <summary>
		/// Sets a new document for the given section.
		/// </summary>
		/// <param name="section">The section to update.</param>
		/// <param name="value">The new serialized document.</param>
		/// <param name="storage">The project storage object associated with the given document data, or <see langword="null"/>
		/// if the project does not exist in storage.</param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="section"/> is <see langword="null"/>.</para>
		/// -or-
		/// <para><paramref name="value"/> is <see langword="null"/>.</para>
		/// </exception>
		/// <remarks>
		/// This method is not the preferred method of modifying a document.  The value that is set via this method
		/// will be exactly duplicated in all project copies (such as project members in the case of a distributed
		/// project) - no attempt will be made to retrieve document images (or any other data) from storage.  All
		/// of this data must be present in the new document, and corrupted image data may cause a crash when
		/// selecting the document.  Except in rare cases (such as a data recovery utility), modifying a document
		/// via this method is strongly discouraged.
		/// </remarks>
		public void UpdateSectionBody(Section section, byte[] value, ProjectStorage storage)
		{
			// Both arguments are checked here, before the action is built, because the lambda
			// below captures them and would otherwise fail only when it runs.
			if (section == null)
				throw new ArgumentNullException("section");
			if (value == null)
				throw new ArgumentNullException("value");

			// The body update is wrapped in a system action whose only effect is ChangeDocument on
			// the section's id pair. The lambda ignores the action context and passes the raw
			// bytes and the storage straight to the section.
			var updateAction = new UpdateDocumentAction(section.IdPair, (context) => section.UpdateBody(value, storage));
			// The project's controller runs the action with ExecuteDirect. Undo on
			// UpdateDocumentAction is empty, so the action cannot reverse this update.
			ActionController.GetProjectController(this).ExecuteDirect(updateAction);
		}

		#endregion Book Methods

		#region Internal / Private Properties

		internal Category RootCategory
		{
			get { return mRootCategory; }
		}

		internal Section RootSection
		{
			get { return mRootSection; }
		}

		#endregion Internal / Private Properties

		#region Internal Methods

		internal void AddCategory(Category category)
		{
			// A plain table insert: unlike sections, categories raise no RecordableChange here.
			mCategories.Add(category);
		}

		internal void RemoveCategory(Category category)
		{
			// References that point at the category are cleared while it is still in the table.
			// Every removable item type here follows the same clear-then-remove order.
			ReferenceManager.ClearReferencesToTarget(category);
			mCategories.Remove(category);
		}

		internal void AddRequirement(Requirement requirement)
		{
			// The rank is recomputed after insertion, so it reflects the project's current weights
			// from the start.
			mRequirements.Add(requirement);
			requirement.UpdateRank();
		}

		internal void RemoveRequirement(Requirement requirement)
		{
			// References to the requirement are cleared first, as for every other item type.
			ReferenceManager.ClearReferencesToTarget(requirement);
			mRequirements.Remove(requirement);
			// The rank is updated again once the requirement has left the table.
			requirement.UpdateRank();
		}

		internal void AddSection(Section section, int index)
		{
			// An index of -1 means append; any other value goes to Insert unchanged, so it must
			// lie between 0 and Count.
			if (index == -1)
				index = mSections.Count;

			mSections.Insert(index, section);
			// Sections raise RecordableChange on both add and remove, unlike categories and
			// requirements.
			NotifyRecordableChange(section, RecordableChangeAction.Added);
		}

		internal void RemoveSection(Section section)
		{
			ReferenceManager.ClearReferencesToTarget(section);
			mSections.Remove(section);
			NotifyRecordableChange(section, RecordableChangeAction.Removed);
		}

		internal void AddCustomPropertyDefinition(CustomPropertyDefinition property, int index)
		{
			// -1 appends, as in AddSection.
			if (index == -1)
				index = mCustomPropertyDefinitions.Count;

			// The project subscribes to each definition so that a DefaultValue change reaches
			// every requirement. The matching unsubscribe works because delegates to the same
			// instance method on the same target compare equal.
			property.PropertyChanged += new PropertyChangedEventHandler(customPropertyDefinition_PropertyChanged);
			mCustomPropertyDefinitions.Insert(index, property);
		}

		internal void RemoveCustomPropertyDefinition(CustomPropertyDefinition property)
		{
			property.PropertyChanged -= new PropertyChangedEventHandler(customPropertyDefinition_PropertyChanged);
			// The handler is detached before references are cleared, so changes raised during
			// unlinking are not forwarded to requirements.
			ReferenceManager.ClearReferencesToTarget(property);
			mCustomPropertyDefinitions.Remove(property);
		}

		internal void MoveCustomPropertyDefinition(CustomPropertyDefinition property, int newIndex)
		{
			// The definition's current index is looked up first, so it must already be in the
			// table.
			mCustomPropertyDefinitions.Move(mCustomPropertyDefinitions.IndexOf(property), newIndex);
		}

		internal void AddDocumentStyle(DocumentStyle style, int index)
		{
			// -1 appends, as in AddSection.
			if (index == -1)
				index = mDocumentStyles.Count;

			// Names must be unique regardless of letter case, so "Heading" collides with
			// "heading". This check runs before the index is used, and a duplicate leaves the
			// table unchanged.
			foreach (DocumentStyle s in mDocumentStyles)
			{
				if (string.Compare(s.Name, style.Name, StringComparison.OrdinalIgnoreCase) == 0)
					throw new ArgumentException(Properties.Resources.ArgumentException_DuplicateDocumentStyle, "style");
			}

			mDocumentStyles.Insert(index, style);
		}

		/// <summary>
		/// Moves the list style so that it has the highest file position.
		/// </summary>
		/// <param name="style">The list style whose file position is to be moved.</param>
		public void MoveDocumentListStyleToFront(DocumentListStyle style)
		{
			// Rejects null and styles that belong to another project, since the move action looks
			// the style up by id in this project's table.
			if (style == null)
				throw new ArgumentNullException("style");
			if ((object)style.Project != (object)this)
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ProjectMismatch);

			if (mDocumentListStyles.IndexOf(style) == 0)
				return; // Does not change the file position.

			// The move runs as a MoveListStyleAction, which remembers the old index for Undo and
			// finds the style again by Id when it executes.
			var moveAction = new MoveListStyleAction();
			moveAction.Id = style.Id;
			moveAction.NewIndex = 0;
			ActionController.GetProjectController(this).ExecuteDirect(moveAction);
		}

		internal void RemoveDocumentStyle(DocumentStyle style)
		{
			// References are cleared before removal; the style table itself refuses to remove a
			// standard style.
			ReferenceManager.ClearReferencesToTarget(style);
			mDocumentStyles.Remove(style);
		}

		internal void AddDocumentListStyle(DocumentListStyle style, int index)
		{
			// -1 appends; loading always passes -1, so stored order is kept.
			if (index == -1)
				index = mDocumentListStyles.Count;

			mDocumentListStyles.Insert(index, style);
		}

		internal void RemoveDocumentListStyle(DocumentListStyle style)
		{
			// References to the list style are cleared before it leaves the table.
			ReferenceManager.ClearReferencesToTarget(style);
			mDocumentListStyles.Remove(style);
		}

		internal void MoveDocumentListStyle(DocumentListStyle style, int newIndex)
		{
			// As with custom properties, the style must already be in the table, since its current
			// index is looked up.
			mDocumentListStyles.Move(mDocumentListStyles.IndexOf(style), newIndex);
		}

		internal void AddSnapshot(Snapshot snapshot)
		{
			// Snapshots are kept sorted by Id. The loop stops at the first snapshot with a larger
			// id and the new one is inserted there; for example, existing ids 1, 3 and 5 with a
			// new id 4 give index 2, and an equal id goes after the existing one.
			int index;
			for (index = 0; index < mSnapshots.Count; index++)
			{
				if (mSnapshots[index].Id > snapshot.Id)
					break;
			}

			mSnapshots.Insert(index, snapshot);			
			// The manager processes the new snapshot before the current snapshot is recomputed,
			// and both steps run once the table already contains it.
			mSnapshotManager.ProcessAddedSnapshot(snapshot);
			mSnapshotManager.UpdateCurrentSnapshot();
		}

		/// <summary>
		/// Removes the given snapshot from this project.
		/// </summary>
		/// <param name="snapshot">The snapshot to remove.</param>
		public void RemoveSnapshot(Snapshot snapshot)
		{
			// A snapshot that is not in the table is ignored. Otherwise references are cleared,
			// the snapshot is removed, and then the manager handles the removal and recomputes the
			// current snapshot, mirroring AddSnapshot.
			if (mSnapshots.Contains(snapshot))
			{
				ReferenceManager.ClearReferencesToTarget(snapshot);
				mSnapshots.Remove(snapshot);
				mSnapshotManager.ProcessRemovedSnapshot(snapshot);
				mSnapshotManager.UpdateCurrentSnapshot();
			}
		}

		/// <summary>
		/// Adds the specified member into the project.
		/// </summary>
		/// <param name="invitee">The <see cref="OrsInvitee"/> to add.</param>
		public void AddOrsInvitee(OrsInvitee invitee)
		{
			// Invitees are unique by email regardless of letter case, so an email differing only
			// in case is skipped silently. Both sides are lowercased, so every invitee is expected
			// to have a non-null email.
			bool emailExists = false;
			foreach (OrsInvitee i in mOrsInviteeList)
			{
				if (i.Email.ToLowerInvariant() == invitee.Email.ToLowerInvariant())
				{
					emailExists = true;
					break;
				}
			}

			if (!emailExists)
				mOrsInviteeList.Add(invitee);
		}

		/// <summary>
		/// Removes the specified member from the project.
		/// </summary>
		/// <param name="invitee">The <see cref="OrsInvitee"/> to remove.</param>
		public void RemoveOrsInvitee(OrsInvitee invitee)
		{
			// Removing an invitee that is not present does nothing; invitee changes clear no
			// references and raise no RecordableChange.
			if (mOrsInviteeList.Contains(invitee))
				mOrsInviteeList.Remove(invitee);
		}

		/// <summary>
		/// Adds the specified online review into the project.
		/// </summary>
		/// <param name="review">The <see cref="OnlineReview"/> to add.</param>
		public void AddOnlineReview(OnlineReview review)
		{
			mOnlineReviews.Add(review);

			// Two-phase adding of OnlineReview objects: There will 2 calls to AddOnlineReview - the
			// first so the UI displays that the review is currently distributing (but without the
			// actual TempDocumentStorage object since it is not yet created), followed by the call
			// to Distribute an Review's content.  Since the storable portion of the OnlineReview
			// object will be added only in the second time, only call NotifyRecordableChange
			// when we get the (now existent) TempDocumentStorage object in the review to prevent
			// the same storable object being added more than once.
			if (review.TempDocumentStorage != null)
				NotifyRecordableChange(review, RecordableChangeAction.Added);
		}

		/// <summary>
		/// Removes the specified online review from the project.
		/// </summary>
		/// <param name="review">The <see cref="OnlineReview"/> to remove.</param>
		public void RemoveOnlineReview(OnlineReview review)
		{
			// Only a review that is actually in the table is removed. Removal always raises
			// RecordableChange, whether or not the review has temporary storage.
			if (mOnlineReviews.Contains(review))
			{
				mOnlineReviews.Remove(review);
				NotifyRecordableChange(review, RecordableChangeAction.Removed);
			}
		}

		internal void AddDocumentImage(DocumentImage image)
		{
			// Images raise RecordableChange on add, and removal clears references first like the
			// other item types.
			mDocumentImages.Add(image);
			NotifyRecordableChange(image, RecordableChangeAction.Added);
		}

		internal void RemoveDocumentImage(DocumentImage image)
		{
			ReferenceManager.ClearReferencesToTarget(image);
			mDocumentImages.Remove(image);
			NotifyRecordableChange(image, RecordableChangeAction.Removed);
		}

		#endregion Internal Methods

		#region Private Methods

		private void customPropertyDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only DefaultValue changes are forwarded, and each requirement is told which
			// definition changed; other property names are ignored.
			if (e.PropertyName == "DefaultValue")
			{
				CustomPropertyDefinition property = (CustomPropertyDefinition)sender;
				foreach (Requirement r in mRequirements)
					r.HandleCustomPropertyDefaultChanged(property);
			}
		}

		/// <summary>
		/// The values use 1440 units per inch, as the inline notes show (12240 / 1440 = 8.5). Each
		/// call returns a new, unlocked instance, which the constructor then locks.
		/// </summary>
		private static PageSetupInfo createDefaultPageSetup()
		{
			return new PageSetupInfo()
			{
				PageWidth = 12240,	// 8.5"
				PageHeight = 15840, // 11"
				LeftMargin = 720,	// 0.5"
				TopMargin = 720,	// 0.5"
				RightMargin = 720,	// 0.5"
				BottomMargin = 720,	// 0.5"
			};
		}

		private static void validateWeight(int value)
		{
			// Bounds are inclusive: 0 and 999 pass, while -1 and 1000 throw
			// ArgumentOutOfRangeException with a message built from both limits in the current
			// culture.
			if (value < MinimumWeight || value > MaximumWeight)
			{
				throw new ArgumentOutOfRangeException("value", value,
					string.Format(CultureInfo.CurrentCulture, Properties.Resources.ArgumentOutOfRangeException_MinMax, MinimumWeight, MaximumWeight));
			}
		}

		/// <summary>
		/// Each weight setter calls this after storing the new weight, so UpdateRank reads the new
		/// value.
		/// </summary>
		private void updateRequirementRanks()
		{
			foreach (Requirement r in mRequirements)
				r.UpdateRank();
		}

		private void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		private void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// Raises the event with this project as the sender; when there are no subscribers,
			// nothing happens.
			if (PropertyChanged != null)
				PropertyChanged(this, e);
		}

		#endregion Private Methods

		#region INotifyPropertyChanged Members

		/// <summary>
		/// Occurs when a property value has changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion INotifyPropertyChanged Members

		/// <summary>
		/// Created by the field initializer, before any constructor code runs, so StateChangeLock
		/// never returns null.
		/// </summary>
		private object mStateChangeLock = new object();

		#region ProjectReferenceManager

		/// <summary>
		/// Tracks every registered reference in one of two places. References that currently
		/// resolve to a project item sit in a table of lists keyed by that item's id type and id;
		/// all others sit in a flat list. The mResetClearList flag links every mutating call to
		/// ClearReferencesToTarget, which uses it to detect when an unlink handler changed the
		/// lists mid-scan.
		/// </summary>
		private class ProjectReferenceManager : IProjectReferenceManager
		{
			#region Constructor

			public ProjectReferenceManager(Project project)
			{
				mProject = project;
				mUnresolvedReferences = new List<IProjectReference>();
				mResolvedReferences = new IdentifiedObjectDictionary<List<IProjectReference>>();
			}

			#endregion Constructor

			#region IProjectReferenceManagerMembers

			public void RegisterReference(IProjectReference referenceToRegister)
			{
				// A reference whose target resolves to an IProjectItem is filed under that item's
				// id pair; any other result, including null, goes to the flat unresolved list.
				IProjectItem targetAsProjectItem = referenceToRegister.GetTarget(mProject) as IProjectItem;
				if (targetAsProjectItem != null)
					placeReferenceInResolvedTable(referenceToRegister, targetAsProjectItem);
				else
					mUnresolvedReferences.Add(referenceToRegister);

				// We need this because the new reference might bump one of the markers out.
				mResetClearList = true;
			}

			/// <summary>
			/// A target's list is created on first use and shared by all references to that target;
			/// for example, two references to the same requirement end up in one list under its id
			/// type and id.
			/// </summary>
			private void placeReferenceInResolvedTable(IProjectReference referenceToRegister, IProjectItem target)
			{
				List<IProjectReference> list;
				if (!mResolvedReferences.TryGetValue(target.IdType, target.Id, out list))
				{
					list = new List<IProjectReference>();
					mResolvedReferences.Add(target.IdType, target.Id, list);
				}
				list.Add(referenceToRegister);
			}

			public void UnregisterReference(IProjectReference referenceToUnregister)
			{
				// The target is resolved again now, so a reference may be found somewhere other
				// than where it was first filed; each branch falls back to the other storage
				// before giving up.
				IProjectItem targetAsProjectItem = referenceToUnregister.GetTarget(mProject) as IProjectItem;

				// Try to unregister the reference in the resolved list
				if (targetAsProjectItem != null)
				{
					List<IProjectReference> list;
					// Removal from the target's list ends the search and flags the change for any
					// clear that is running.
					if (mResolvedReferences.TryGetValue(targetAsProjectItem.IdType, targetAsProjectItem.Id, out list) &&
						list.Remove(referenceToUnregister))
					{
						mResetClearList = true;
						return;
					}

					// A reference registered while unresolved may still be in the flat list even
					// though its target now resolves.
					if (mUnresolvedReferences.Remove(referenceToUnregister))
					{
						mResetClearList = true;
						return;
					}
				}
					// Try to unregister the reference in the unresolved list
				else
				{
					// With no resolvable target, the flat list is tried first and then every
					// resolved list is scanned; a list emptied this way is dropped from the table.
					if (mUnresolvedReferences.Remove(referenceToUnregister))
					{
						mResetClearList = true;
						return;
					}
					else
					{
						// The key is removed during enumeration, but the method returns at once,
						// so the enumeration never resumes.
						foreach (KeyValuePair<IdPair, List<IProjectReference>> pair in mResolvedReferences)
						{
							if (pair.Value.Remove(referenceToUnregister))
							{
								if (pair.Value.Count == 0)
									mResolvedReferences.Remove(pair.Key);
								mResetClearList = true;
								return;
							}
						}
					}
				}
			}

			/// <summary>
			/// Unlinks every reference whose target is the given object and raises
			/// ReferenceUnlinked for each, first in the unresolved list and then in the target's
			/// resolved list. Both passes walk backwards so that RemoveAt keeps the indexes still
			/// to be visited valid. The flag is cleared before each unlink; if a handler registers,
			/// unregisters, restores or clears a reference meanwhile, the flag comes back true and
			/// the scan restarts.
			/// </summary>
			public void ClearReferencesToTarget(object target)
			{
				// First, check the unresolved list.
				for (int i = mUnresolvedReferences.Count - 1; i >= 0; i--)
				{
					// Targets are compared by reference identity, because both sides are typed as
					// object.
					IProjectReference reference = mUnresolvedReferences[i];
					object actualTarget = reference.GetTarget(mProject);
					if (actualTarget == target)
					{
						mResetClearList = false;
						reference.Unlink(mProject, target);
						OnReferenceUnlinked(new ReferenceEventArgs(reference));

						// If the handler added a reference, we'll need to reset our marker.
						if (mResetClearList)
						{
							// A handler changed the list, so index i may no longer point at this
							// reference. It is removed by value and i restarts at Count, which the
							// loop's decrement turns into the last index; for example, with five
							// entries left, the next pass checks index 4.
							mUnresolvedReferences.Remove(reference);
							i = mUnresolvedReferences.Count;
						}
						else
						{
							// The handler changed nothing, so i still points at this reference.
							mUnresolvedReferences.RemoveAt(i);
						}
					}
					else
					{
						// See if we can move this reference to the resolved table (because it may have been restored).
						IProjectItem targetAsProjectItem = actualTarget as IProjectItem;
						// A reference that now resolves to some other project item moves to the
						// resolved table during this same pass.
						if (targetAsProjectItem != null)
						{
							placeReferenceInResolvedTable(reference, targetAsProjectItem);
							mUnresolvedReferences.RemoveAt(i);
						}
					}
				}

				// Now, check the resolved table.
				IProjectItem targetAsProjItem = target as IProjectItem;
				// Only IProjectItem targets can have resolved entries, so any other target is
				// finished after the first pass.
				if (targetAsProjItem == null)
					return;

				do
				{
					// the below code MAY include a while-loop (resetting the marker) so we
					// should only continue after this code finishes, not recursively call again.
					mResetClearList = false;

					List<IProjectReference> list;
					// The list is fetched afresh on every restart, because a handler may have
					// created or replaced it.
					if (mResolvedReferences.TryGetValue(targetAsProjItem.IdType, targetAsProjItem.Id, out list))
					{
						for (int i = list.Count - 1; i >= 0; i--)
						{
							IProjectReference reference = list[i];
							// Each reference is unlinked from this target before listeners are
							// told, so handlers see the reference already unlinked.
							reference.Unlink(mProject, target);
							OnReferenceUnlinked(new ReferenceEventArgs(reference));

							// If the handler added a reference, we'll need to reset our marker.
							if (mResetClearList)
							{
								// Removed by value because the handler may have shifted the list.
								// The break leaves the for loop, and the do-while then restarts
								// with a fresh lookup.
								list.Remove(reference);
								break;	// Will reset for-loop and set mResetClearList to false.
							}
							else
							{
								// No change by the handler, so index i still holds this reference.
								list.RemoveAt(i);
							}
						}
					}
				} while (mResetClearList);

				// Left true afterwards, so an outer clear that triggered this one through a
				// handler sees a change and restarts its own scan.
				mResetClearList = true;
			}

			public void RestoreReference(IProjectReference reference)
			{
				// Relink runs before the target is resolved, so the restored reference is filed
				// under whatever it points to afterwards.
				reference.Relink(mProject);

				IProjectItem targetAsProjectItem = reference.GetTarget(mProject) as IProjectItem;
				if (targetAsProjectItem != null)
					placeReferenceInResolvedTable(reference, targetAsProjectItem);
				else
					mUnresolvedReferences.Add(reference);

				// We need this because the new reference might bump one of the markers out.
				mResetClearList = true;
			}

			private void OnReferenceUnlinked(ReferenceEventArgs e)
			{
				if (ReferenceUnlinked != null)
					ReferenceUnlinked(this, e);
			}
			public event EventHandler<ReferenceEventArgs> ReferenceUnlinked;

			#endregion IProjectReferenceManagerMembers

			#region Member Variables

			private Project mProject;

			private List<IProjectReference> mUnresolvedReferences;
			private IdentifiedObjectDictionary<List<IProjectReference>> mResolvedReferences;
			private bool mResetClearList;	// Will be set to false when a change to a reference list occurs.

			#endregion Member Variables
		}

		#endregion ProjectReferenceManager

		#region ProjectIdProvider

		/// <summary>
		/// Issues ids from a counter per id type and saves and loads those counters, so ids
		/// continue after a reload instead of starting again at 1.
		/// </summary>
		private class ProjectIdProvider : IIdentifierProvider,
										  IDnaSerializable
		{
			#region Constructor

			public ProjectIdProvider()
			{
				mLastIdTable = new Dictionary<string, long>();
			}

			#endregion Constructor

			#region IIdentifierProviderMembers

			public long NewId(string idType)
			{
				long lastId;

				// Locking the dictionary makes the read, increment and store one step, so two
				// threads asking for the same type never get the same id.
				lock (mLastIdTable)
				{
					// A null type shares the counter of the empty string.
					if (idType == null)
						idType = string.Empty;

					// The first request for a type starts from 0 and returns 1. For example, after
					// ids 1 and 2 for one type, the next call returns 3 for it, while a new type
					// returns 1.
					if (!mLastIdTable.TryGetValue(idType, out lastId))
						lastId = 0;

					lastId++;
					mLastIdTable[idType] = lastId;
				}

				return lastId;
			}

			public void Save(IDnaSerializationContext context)
			{
				lock (mLastIdTable)
				{
					// Writes one TypeState item per type, each holding the type and its last
					// issued id.
					foreach (KeyValuePair<string, long> pair in mLastIdTable)
						context.WriteItem("TypeState", new IdStateContainer() { Pair = pair });
				}
			}

			public void Load(IDnaDeserializationContext context)
			{
				lock (mLastIdTable)
				{
					// The counters are replaced wholesale, and reading stops at the first item not
					// named TypeState; a type stored twice would make Add throw.
					mLastIdTable.Clear();
					// One container is reused for every item; each read overwrites its Pair, which
					// is copied into the dictionary straight away.
					IdStateContainer container = new IdStateContainer();

					while (context.NextItem() == "TypeState")
					{
						context.ReadItem(container);
						mLastIdTable.Add(container.Pair.Key, container.Pair.Value);
					}
				}
			}

			#endregion IIdentifierProviderMembers

			#region Member Variables

			private Dictionary<string, long> mLastIdTable;

			#endregion Member Variables

			#region IdStateContainer

			/// <summary>
			/// Carries one counter entry between the dictionary and the serializer as Type and Last
			/// data values.
			/// </summary>
			class IdStateContainer : IDnaSerializable
			{
				public KeyValuePair<string, long> Pair;

				public void Save(IDnaSerializationContext context)
				{
					context.WriteData("Type", Pair.Key);
					context.WriteData("Last", Pair.Value);
				}

				public void Load(IDnaDeserializationContext context)
				{
					Pair = new KeyValuePair<string, long>(context.ReadString("Type"), context.ReadInt64("Last"));
				}
			}

			#endregion IdStateContainer
		}

		#endregion ProjectIdProvider

		#region CategoryRoot

		/// <summary>
		/// A private category subclass used only as the hidden root whose subcategories are the
		/// project's top-level categories.
		/// </summary>
		private class CategoryRoot : Category
		{
			#region Constructor

			public CategoryRoot(Project project)
				: base(project, false)
			{
			}

			#endregion Constructor
		}

		#endregion CategoryRoot

		#region RequirementCollection

		/// <summary>
		/// Provides an object model collection for <see cref="Requirement"/> objects.
		/// </summary>
		private class RequirementCollection : ObservableCollectionTable< Requirement>,
											  IDnaSerializable
		{
			public RequirementCollection()
			{
			}

			#region IDnaSerializable Members

			/// <summary>
			/// Requirements are written in table order, as items named Requirement.
			/// </summary>
			public void Save(IDnaSerializationContext context)
			{
				foreach (Requirement r in this)
					context.WriteItem("Requirement", r);
			}

			/// <summary>
			/// The context's parent item is the project being loaded. Each requirement is read into
			/// a new instance and added through AddRequirement, so it is ranked as it arrives.
			/// Reading stops at the first item with another name.
			/// </summary>
			public void Load(IDnaDeserializationContext context)
			{
				Project project = (Project)context.ParentItem;
				while (context.NextItem() == "Requirement")
				{
					Requirement requirement = new Requirement(project, false);
					context.ReadItem(requirement);
					project.AddRequirement(requirement);
				}
			}

			#endregion IDnaSerializable Members
		}

		#endregion RequirementCollection

		#region CustomPropertyDefinitionCollection

		/// <summary>
		/// Provides an object model collection for <see cref="CustomPropertyDefinition"/> objects.
		/// </summary>
		private class CustomPropertyDefinitionCollection : ObservableCollectionTable<CustomPropertyDefinition>,
														   IDnaSerializable
		{
			public CustomPropertyDefinitionCollection()
			{
			}

			#region IDnaSerializable Members

			/// <summary>
			/// The item name encodes the definition's type: a Text definition is written as
			/// TextProperty, which Load parses back.
			/// </summary>
			public void Save(IDnaSerializationContext context)
			{
				foreach (CustomPropertyDefinition c in this)
					context.WriteItem(c.PropertyType.ToString() + "Property", c);
			}

			public void Load(IDnaDeserializationContext context)
			{
				Project project = (Project)context.ParentItem;
				string nextItem;
				while ((nextItem = context.NextItem()) != null)
				{
					// Items without the Property suffix are skipped. The eight characters cut off
					// are that suffix, so WholeNumberProperty yields WholeNumber; a prefix that
					// names no CustomPropertyType makes Enum.Parse throw ArgumentException.
					if (nextItem.EndsWith("Property", StringComparison.Ordinal))
					{
						// Cut off the trailing "Property" string to parse the type.
						string typeName = nextItem.Substring(0, nextItem.Length - 8);
						CustomPropertyType propertyType = (CustomPropertyType)Enum.Parse(typeof(CustomPropertyType), typeName);

						CustomPropertyDefinition propertyDefinition;
						switch (propertyType)
						{
							case CustomPropertyType.Text:
								propertyDefinition = new TextPropertyDefinition(project, false);
								break;
							case CustomPropertyType.WholeNumber:
								propertyDefinition = new WholeNumberPropertyDefinition(project, false);
								break;
							case CustomPropertyType.Number:
								propertyDefinition = new NumberPropertyDefinition(project, false);
								break;
							case CustomPropertyType.Boolean:
								propertyDefinition = new BooleanPropertyDefinition(project, false);
								break;
							// Enum values that have no definition class here are skipped without
							// reading their contents.
							default:
								propertyDefinition = null;
								break;
						}

						if (propertyDefinition != null)
						{
							context.ReadItem(propertyDefinition);
							// Added through AddCustomPropertyDefinition so that the project
							// subscribes to its DefaultValue changes.
							project.AddCustomPropertyDefinition(propertyDefinition, -1);
						}
					}
				}
			}

			#endregion IDnaSerializable Members
		}

		#endregion CustomPropertyDefinitionCollection

		#region NormalStyle

		/// <summary>
		/// Provides NormalStyle-specific logic for a Normal document style.
		/// </summary>
		private class NormalStyle : ParagraphStyle, IDnaSerializable
		{
			/// <summary>
			/// The Normal style is fixed to the Normal standard id and sits at the top of the style
			/// tree: ParentStyle always returns null, and no candidate parent is accepted.
			/// </summary>
			public NormalStyle(Project project)
				: base(project, false)
			{
				SetStandardStyleId(StandardStyleId.Normal);
			}

			public override DocumentStyle ParentStyle
			{
				get { return null; }
			}

			internal override bool IsValidParentStyleCore(DocumentStyle parentStyle)
			{ return false; }

			/// <summary>
			/// Writes the id, the standard id, an optional following style and both formatting
			/// blocks. StandardId is read through Value, so it must be set, which the constructor
			/// guarantees.
			/// </summary>
			void IDnaSerializable.Save(IDnaSerializationContext context)
			{
				context.WriteData("Id", IdPair);
				context.WriteData("StandardId", StandardId.Value.ToString());
				if (FollowingStyle != null)
					context.WriteData("FollowingStyleId", FollowingStyle.IdPair);
				context.WriteItem("ParagraphFormatting", ParagraphFormatting);
				context.WriteItem("CharacterFormatting", CharacterFormatting);
			}

			void IDnaSerializable.Load(IDnaDeserializationContext context)
			{
				SetSpecificId(context.ReadMappedId("Id", Project.IdProvider).Value);
				if (context.HasData("FollowingStyleId"))
				{
					// The stored id goes through ReadMappedId with the project's id provider, and
					// the Value of the result selects the following style.
					IdPair id = context.ReadMappedId("FollowingStyleId", Project.IdProvider);
					SetFollowingStyleById(id.Value);
				}
				else
				{
					// When no following style is stored, the following style is explicitly set to
					// none.
					SetFollowingStyleById(null);
				}

				// Fresh formatting objects are filled only when their items appear; missing items
				// leave them at their defaults, and unknown item names are ignored.
				ParagraphStyleInfo paragraphStyleInfo = new ParagraphStyleInfo();
				CharacterStyleInfo characterStyleInfo = new CharacterStyleInfo();
				string nextItem;
				while ((nextItem = context.NextItem()) != null)
				{
					switch (nextItem)
					{
						case "ParagraphFormatting":
							context.ReadItem(paragraphStyleInfo);
							break;
						case "CharacterFormatting":
							context.ReadItem(characterStyleInfo);
							break;
					}
				}

				// Both formatting blocks are applied directly, and only after the whole item has
				// been read.
				SetParagraphFormattingDirect(paragraphStyleInfo);
				SetCharacterFormattingDirect(characterStyleInfo);
			}
		}

		#endregion NormalStyle

		#region DocumentStyleCollection

		/// <summary>
		/// Provides an object model collection for <see cref="DocumentStyle"/> objects.
		/// </summary>
		private class DocumentStyleCollection : ObservableCollectionTable<DocumentStyle>,
												IDnaSerializable
		{
			public DocumentStyleCollection()
			{
			}

			public void Init(Project project)
			{
				ensureStandardStyles(project);
			}

			/// <summary>
			/// A linear search for the first style whose nullable StandardId equals the requested
			/// id; styles without a standard id are passed over.
			/// </summary>
			public DocumentStyle GetStandardStyle(StandardStyleId standardStyleId)
			{
				foreach (DocumentStyle ds in this)
				{
					StandardStyleId? styleId = ds.StandardId;
					if (styleId.HasValue && styleId.Value == standardStyleId)
						return ds;
				}

				throw new ArgumentException(Properties.Resources.ArgumentException_InvalidStandardStyleId, "standardStyleId");
			}

			/// <summary>
			/// Adds a style for every standard id that no existing style already carries. The id's
			/// kind chooses a paragraph style, a character style or the Normal style, and
			/// StyleUtility supplies the formatting. This runs on construction and again after
			/// loading, so stored projects that lack some standard styles get them back.
			/// </summary>
			private void ensureStandardStyles(Project project)
			{
				var existingIds = new HashSet<StandardStyleId>();

				foreach (DocumentStyle style in this)
				{
					StandardStyleId? styleId = style.StandardId;
					if (styleId.HasValue)
						existingIds.Add(styleId.Value);
				}

				foreach (StandardStyleId id in StandardStyleId.GetValues())
				{
					if (!existingIds.Contains(id))
					{
						DocumentStyle newStyle;
						if (StandardStyleId.IsParagraphStyle(id))
						{
							newStyle = new ParagraphStyle(project, true);
							((ParagraphStyle)newStyle).ParagraphFormatting = StyleUtility.CreateStandardParagraphFormatting(id);
							newStyle.CharacterFormatting = StyleUtility.CreateStandardCharacterFormatting(id);
						}
						else if (StandardStyleId.IsCharacterStyle(id))
						{
							newStyle = new CharacterStyle(project, true);
							newStyle.CharacterFormatting = StyleUtility.CreateStandardCharacterFormatting(id);
						}
						else if (id == StandardStyleId.Normal)
						{
							newStyle = new NormalStyle(project);
							((ParagraphStyle)newStyle).ParagraphFormatting = StyleUtility.CreateStandardParagraphFormatting(id);
							newStyle.CharacterFormatting = StyleUtility.CreateStandardCharacterFormatting(id);
						}
						else
						{
							newStyle = null;
						}

						// The standard id is assigned after the formatting, whichever kind of
						// style was built.
						newStyle.SetStandardStyleId(id);
						Add(newStyle);
					}
				}

				// Once every standard style exists, TocNumber is given TocEntry as its parent;
				// each lookup throws if its style is absent.
				GetStandardStyle(StandardStyleId.TocNumber).SetParentStyleById( GetStandardStyle(StandardStyleId.TocEntry).Id );
			}

			/// <summary>
			/// Clearing through the public API is refused; Load calls base.ClearItems directly to
			/// get past this.
			/// </summary>
			protected override void ClearItems()
			{
				throw new NotSupportedException();
			}

			protected override void RemoveItem(int index)
			{
				// Removing a standard style throws; an index out of range is left to the base
				// class to report.
				checkForStandardStyleAtIndex(index);
				base.RemoveItem(index);
			}

			protected override void SetItem(int index, DocumentStyle item)
			{
				// Replacing a standard style in place is refused for the same reason as removing
				// it.
				checkForStandardStyleAtIndex(index);
				base.SetItem(index, item);
			}

			private void checkForStandardStyleAtIndex(int index)
			{
				if (index >= 0 && index < Count)
				{
					if (this[index].IsStandardStyle)
						throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotRemoveStandardStyles);
				}
			}

			void IDnaSerializable.Save(IDnaSerializationContext context)
			{
				// The item name records the concrete kind of style. NormalStyle is tested before
				// ParagraphStyle because it derives from it and would otherwise be written as a
				// plain paragraph style.
				foreach (DocumentStyle style in this)
				{
					CharacterStyle characterStyle = style as CharacterStyle;
					if (characterStyle != null)
						context.WriteItem("CharacterStyle", characterStyle);
					else
					{
						NormalStyle normalStyle = style as NormalStyle;
						if (normalStyle != null)
							context.WriteItem("NormalStyle", normalStyle);
						else
						{
							// Styles of any other type are not written.
							ParagraphStyle paragraphStyle = style as ParagraphStyle;
							if (paragraphStyle != null)
								context.WriteItem("ParagraphStyle", paragraphStyle);
						}
					}
				}
			}

			void IDnaSerializable.Load(IDnaDeserializationContext context)
			{
				// Existing styles, including the standard ones the constructor made, are dropped
				// without the standard-style guard. They are then rebuilt from storage through
				// AddDocumentStyle, so the duplicate-name rule applies to stored styles too.
				base.ClearItems();
				Project project = (Project)context.ParentItem;

				string nextItem;
				while ((nextItem = context.NextItem()) != null)
				{
					DocumentStyle style;
					switch (nextItem)
					{
						case "ParagraphStyle":
							style = new ParagraphStyle(project, false);
							break;
						case "CharacterStyle":
							style = new CharacterStyle(project, false);
							break;
						case "NormalStyle":
							style = new NormalStyle(project);
							break;
						default:
							style = null;
							break;
					}

					if (style != null)
					{
						context.ReadItem((IDnaSerializable)style);
						project.AddDocumentStyle(style, -1);
					}
				}

				// Any standard style missing from storage is recreated, and TocNumber's parent is
				// set again.
				ensureStandardStyles(project);
			}
		}

		#endregion DocumentStyleCollection

		#region DocumentListStyleCollection

		/// <summary>
		/// Provides an object model collection for <see cref="DocumentListStyle"/> objects.
		/// </summary>
		private class DocumentListStyleCollection : ObservableCollectionTable<DocumentListStyle>,
													IDnaSerializable
		{
			public DocumentListStyleCollection()
			{
			}

			void IDnaSerializable.Save(IDnaSerializationContext context)
			{
				// List styles are written in table order, so their indexes survive a reload.
				foreach (DocumentListStyle style in this)
					context.WriteItem("Style", style);
			}

			void IDnaSerializable.Load(IDnaDeserializationContext context)
			{
				// Replaces the seventeen default list styles built by the constructor with the
				// stored ones, in stored order; items not named Style are skipped.
				base.ClearItems();
				Project project = (Project)context.ParentItem;

				string nextItem;
				while ((nextItem = context.NextItem()) != null)
				{
					if (nextItem == "Style")
					{
						DocumentListStyle style = new DocumentListStyle(project, false);
						context.ReadItem(style);
						project.AddDocumentListStyle(style, -1);
					}
				}
			}
		}

		#endregion DocumentListStyleCollection

		#region SnapshotCollection

		/// <summary>
		/// Provides an object model collection for <see cref="Snapshot"/> objects.
		/// </summary>
		private class SnapshotCollection : ObservableCollectionTable<Snapshot>,
										   IDnaSerializable
		{
			public SnapshotCollection()
			{
			}

			public void Save(IDnaSerializationContext context)
			{
				foreach (Snapshot sn in this)
					context.WriteItem("Snapshot", sn);
			}

			/// <summary>
			/// Each snapshot is added through AddSnapshot, so the table ends up sorted by id and
			/// the manager processes each snapshot as it arrives.
			/// </summary>
			public void Load(IDnaDeserializationContext context)
			{
				Project project = (Project)context.ParentItem;
				while (context.NextItem() == "Snapshot")
				{
					Snapshot snapshot = new Snapshot(project, false);
					context.ReadItem(snapshot);
					project.AddSnapshot(snapshot);
				}
			}
		}

		#endregion SnapshotCollection

		#region OrsInviteeCollection

		/// <summary>
		/// Provides an object model collection for <see cref="OrsInvitee"/> objects.
		/// </summary>
		private class OrsInviteeCollection : ObservableCollectionTable<OrsInvitee>,
											 IDnaSerializable
		{
			public OrsInviteeCollection()
			{
			}

			public void Save(IDnaSerializationContext context)
			{
				foreach (OrsInvitee i in this)
					context.WriteItem("OrsInvitee", i);
			}

			/// <summary>
			/// Loading goes through AddOrsInvitee, so an entry whose email repeats an earlier one,
			/// ignoring letter case, is dropped.
			/// </summary>
			public void Load(IDnaDeserializationContext context)
			{
				Project project = (Project)context.ParentItem;
				while (context.NextItem() == "OrsInvitee")
				{
					OrsInvitee invitee = new OrsInvitee(project, false);
					context.ReadItem(invitee);
					project.AddOrsInvitee(invitee);
				}
			}
		}

		#endregion OrsInviteeCollection

		#region OnlineReviewCollection

		/// <summary>
		/// Provides an object model collection for <see cref="OnlineReview"/> objects.
		/// </summary>
		private class OnlineReviewCollection : ObservableCollectionTable<OnlineReview>,
											   IDnaSerializable
		{
			public OnlineReviewCollection()
			{
			}

			public void Save(IDnaSerializationContext context)
			{
				foreach (OnlineReview review in this)
					context.WriteItem("OnlineReview", review);
			}

			/// <summary>
			/// Each loaded review goes through AddOnlineReview, so one with TempDocumentStorage set
			/// raises RecordableChange during loading too.
			/// </summary>
			public void Load(IDnaDeserializationContext context)
			{
				Project project = (Project)context.ParentItem;
				while (context.NextItem() == "OnlineReview")
				{
					OnlineReview review = new OnlineReview(project, false);
					context.ReadItem(review);
					project.AddOnlineReview(review);
				}
			}
		}

		#endregion OnlineReviewCollection

		#region Member Variables

		private Guid							mId;
		private string							mName;
		private string							mCompanyName;
		private string							mAuthorName;
		private int								mPriorityWeight;
		private int								mEffortWeight;
		private int								mRiskWeight;
		private float							mDefaultTabSize;
		/// <summary>
		/// Always a locked instance: only the constructor, the setter and Load assign it, and each
		/// locks it first.
		/// </summary>
		private PageSetupInfo					mPageSetup;
		private PageSetupInfo					mReportPageSetup;

		private ProjectReferenceManager			mReferenceManager;
		private ProjectIdProvider				mIdProvider;
		private SnapshotManager					mSnapshotManager;
		/// <summary>
		/// Used in this class only by the Reset call at the end of Load.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
		private DocumentImageManager			mDocumentImageManager;

		/// <summary>
		/// Each item table below is paired with a wrapper field that the public property returns.
		/// </summary>
		private ObservableCollectionTable<Category>	mCategories;
		private RootItemCollection<Category>		mReadOnlyCategories;
		private RequirementCollection				mRequirements;
		private RootItemCollection< Requirement>	mReadOnlyRequirements;
		private CategoryRoot						mRootCategory;
		private ObservableCollectionTable<Section>	mSections;
		private RootItemCollection<Section>			mReadOnlySections;
		private Section								mRootSection;
		private CustomPropertyDefinitionCollection	mCustomPropertyDefinitions;
		private RootItemCollection<CustomPropertyDefinition> mReadOnlyCustomPropertyDefinitions;
		private DocumentStyleCollection				mDocumentStyles;
		private RootItemCollection<DocumentStyle>	mReadOnlyDocumentStyles;
		private DocumentListStyleCollection			mDocumentListStyles;
		private RootItemCollection<DocumentListStyle> mReadOnlyDocumentListStyles;
		private SnapshotCollection					mSnapshots;
		private RootItemCollection<Snapshot>		mReadOnlySnapshots;
		private DocumentImageCollection				mDocumentImages;
		private OrsInviteeCollection				mOrsInviteeList;
		private RootItemCollection<OrsInvitee>		mReadOnlyOrsInviteeList;
		private OnlineReviewCollection				mOnlineReviews;
		private RootItemCollection<OnlineReview>	mReadOnlyOnlineReviews;

		#endregion Member Variables

		#region IDnaSerializable Members

		void IDnaSerializable.Save(IDnaSerializationContext context)
		{
			// Scalar values are written as data first, then each collection as a named item, with
			// the page setups last. Load switches on item names, so the item order is not
			// load-bearing.
			context.WriteData("Id", mId);
			context.WriteData("Name", mName);
			context.WriteData("CompanyName", mCompanyName);
			context.WriteData("AuthorName", mAuthorName);
			context.WriteData("PriorityWeight", mPriorityWeight);
			context.WriteData("EffortWeight", mEffortWeight);
			context.WriteData("RiskWeight", mRiskWeight);
			context.WriteData("DefaultTabSize", mDefaultTabSize);

			context.WriteItem("IdState", mIdProvider);
			// Only the root's subcategories and subsections are written; the flat category and
			// section tables are not saved directly.
			context.WriteItem("Categories", (IDnaSerializable)mRootCategory.Subcategories);
			context.WriteItem("Requirements", mRequirements);
			context.WriteItem("Sections", (IDnaSerializable)mRootSection.Subsections);
			context.WriteItem("CustomPropertyDefinitions", mCustomPropertyDefinitions);
			context.WriteItem("DocumentStyles", mDocumentStyles);
			context.WriteItem("Snapshots", mSnapshots);
			context.WriteItem("DocumentImages", mDocumentImages);
			context.WriteItem("OrsInvitees", mOrsInviteeList);
			context.WriteItem("OnlineReviews", mOnlineReviews);
			context.WriteItem("DocumentListStyles", mDocumentListStyles);

			context.WriteItem("PageSetup", mPageSetup);
			context.WriteItem("ReportPageSetup", mReportPageSetup);
		}
		
		void IDnaSerializable.Load(IDnaDeserializationContext context)
		{
			// Data values are read before any item, so the weights that AddRequirement uses for
			// ranking are in place when requirements load.
			mId = context.ReadGuid("Id");
			mName = context.ReadString("Name");
			mCompanyName = context.ReadString("CompanyName");
			mAuthorName = context.ReadString("AuthorName");
			// Stored weights are clamped rather than validated, so 1200 loads as 999 and -5 as 0;
			// no PropertyChanged or re-ranking happens here.
			mPriorityWeight = Math.Min(Math.Max(context.ReadInt32("PriorityWeight"), MinimumWeight), MaximumWeight);
			mEffortWeight = Math.Min(Math.Max(context.ReadInt32("EffortWeight"), MinimumWeight), MaximumWeight);
			mRiskWeight = Math.Min(Math.Max(context.ReadInt32("RiskWeight"), MinimumWeight), MaximumWeight);
			// The tab size is taken as stored, without the positive-value check that the setter
			// applies.
			mDefaultTabSize = context.ReadSingle("DefaultTabSize");

			string nextItem;
			while ((nextItem = context.NextItem()) != null)
			{
				switch (nextItem)
				{
					// Restoring the counters lets later NewId calls continue past ids that loaded
					// items already use.
					case "IdState":
						context.ReadItem(mIdProvider);
						break;
					case "Categories":
						context.ReadItem((IDnaSerializable)mRootCategory.Subcategories);
						break;
					case "Requirements":
						context.ReadItem(mRequirements);
						break;
					case "Sections":
						context.ReadItem((IDnaSerializable)mRootSection.Subsections);
						break;
					case "CustomPropertyDefinitions":
						context.ReadItem(mCustomPropertyDefinitions);
						break;
					case "DocumentStyles":
						context.ReadItem(mDocumentStyles);
						break;
					case "DocumentListStyles":
						context.ReadItem(mDocumentListStyles);
						break;
					case "Snapshots":
						context.ReadItem(mSnapshots);
						break;
					case "DocumentImages":
						context.ReadItem(mDocumentImages);
						break;
					case "OrsInvitees":
						context.ReadItem(mOrsInviteeList);
						break;
					case "OnlineReviews":
						context.ReadItem(mOnlineReviews);
						break;
					case "PageSetup":
						// Each page setup is read into a new instance and locked, without the
						// margin check the setter applies, and no PropertyChanged is raised.
						PageSetupInfo psi = new PageSetupInfo();
						context.ReadItem(psi);
						psi.Lock();
						mPageSetup = psi;
						break;
					case "ReportPageSetup":
						PageSetupInfo rpsi = new PageSetupInfo();
						context.ReadItem(rpsi);
						rpsi.Lock();
						mReportPageSetup = rpsi;
						break;
				}
			}

			// Need to reset the status, because their statuses will be determined by the IDs of the columns,
			// and these became valid only after all the columns are loaded.
			foreach (Requirement r in mRequirements)
				r.ResetStatus();

			// The image manager is reset last, after every item, including the images, has been
			// read.
			mDocumentImageManager.Reset();
		}

		/// <summary>
		/// The project uses the fixed id pair PRJ/0 rather than an issued id; its Guid is a
		/// separate, public identity.
		/// </summary>
		long IIdentifiedObject.Id
		{
			get { return 0; }
		}

		[SuppressMessage("Microsoft.Design", "CA1033")]
		string IIdentifiedObject.IdType
		{
			get { return "PRJ"; }
		}

		[SuppressMessage("Microsoft.Design", "CA1033")]
		IdPair IIdentifiedObject.IdPair
		{
			// A new IdPair is built on each access, with the same type and id as the two
			// properties above.
			get { return new IdPair("PRJ", 0); }
		}

		#endregion IDnaSerializable Members

		/// <summary>
		/// Wraps the changed object and the action in event args and raises RecordableChange; in
		/// this class it is called for sections, images and online reviews.
		/// </summary>
		internal void NotifyRecordableChange(object changedObject, RecordableChangeAction action)
		{
			OnRecordableChange(new RecordableChangeEventArgs(changedObject, action));
		}

		private void OnRecordableChange(RecordableChangeEventArgs e)
		{
			if (RecordableChange != null)
				RecordableChange(this, e);
		}

		internal event EventHandler<RecordableChangeEventArgs> RecordableChange;

		#region UpdateDocumentAction

		/// <summary>
		/// A one-shot action around a callback. HasExecuted always reports false, Description is
		/// empty and Undo does nothing, so the action only reports one ChangeDocument effect and
		/// runs the callback.
		/// </summary>
		private class UpdateDocumentAction : ISystemAction
		{
			#region Constructor

			public UpdateDocumentAction(IdPair idPair, Action<ActionContext> callback)
			{
				mIdPair = idPair;
				mCallback = callback;
			}

			#endregion Constructor

			#region ISystemAction Members

			public bool HasExecuted
			{
				get { return false; }
			}

			public string Description
			{
				get { return string.Empty; }
			}

			public void Execute(ActionContext context)
			{
				// The callback receives the context unchanged; whatever it throws propagates to
				// the controller.
				mCallback(context);
			}

			public void Undo(ActionContext context)
			{ }

			public IEnumerable<ActionEffect> GetEffects(ActionContext context)
			{
				// Being an iterator, it yields its single effect lazily, each time the sequence is
				// enumerated.
				yield return new ActionEffect(ActionEffectType.ChangeDocument, mIdPair);
			}

			#endregion ISystemAction Members

			#region Member Variables

			private IdPair mIdPair;
			private Action<ActionContext> mCallback;

			#endregion Member Variables
		}

		#endregion UpdateDocumentAction

		#region MoveListStyleAction

		/// <summary>
		/// Moves a list style by id and remembers its previous index for Undo. Id and NewIndex can
		/// only be set before Execute, and Undo before Execute throws.
		/// </summary>
		private class MoveListStyleAction : ISystemAction
		{
			public MoveListStyleAction()
			{
				mNewIndex = -1;	// Must be explicitly set.
			}

			public bool HasExecuted
			{
				get { return mHasExecuted; }
			}

			public long Id
			{
				get { return mId; }
				set
				{
					// Once executed, the action is frozen, so Undo always targets the style it
					// moved.
					if (HasExecuted)
						throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionHasExecuted);
					mId = value;
				}
			}

			public int NewIndex
			{
				get { return mNewIndex; }
				set
				{
					if (HasExecuted)
						throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionHasExecuted);
					mNewIndex = value;
				}
			}

			public string Description
			{
				get { return Properties.Resources.DocumentListStyle_MoveAction; }
			}

			public IEnumerable<ActionEffect> GetEffects(ActionContext context)
			{
				// The effect names the moved style by the DLS id type and the stored id.
				yield return new ActionEffect(ActionEffectType.Move, new IdPair("DLS", mId));
			}

			public void Execute(ActionContext context)
			{
				if (context == null)
					throw new ArgumentNullException("context");

				// The style is looked up by id when the action executes, so it acts on the
				// instance the executing project holds.
				var style = context.Project.DocumentListStyles.GetById(mId);
				// The current index is saved for Undo before the move; for example, a style at
				// index 5 moved to 0 stores 5, and Undo moves it from 0 back to 5.
				mOldIndex = context.Project.DocumentListStyles.IndexOf(style);
				context.Project.MoveDocumentListStyle(style, mNewIndex);

				// The flag is set only after the move succeeds, so a failed move leaves the action
				// unexecuted and still editable.
				mHasExecuted = true;
			}

			public void Undo(ActionContext context)
			{
				if (context == null)
					throw new ArgumentNullException("context");
				if (!HasExecuted)
					throw new InvalidOperationException(Properties.Resources.InvalidOperationException_UndoBeforeExecute);

				var style = context.Project.DocumentListStyles.GetById(mId);
				// Undo moves the style back to the saved index; HasExecuted stays true, so Id and
				// NewIndex remain frozen.
				context.Project.MoveDocumentListStyle(style, mOldIndex);
			}

			private long mId;
			private int mNewIndex;
			private int mOldIndex;
			private bool mHasExecuted;
		}

		#endregion MoveListStyleAction
	}
}
