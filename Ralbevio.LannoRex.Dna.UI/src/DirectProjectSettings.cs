/*
 * Holds the options used when generating requirement reports and specification documents, and can
 * wrap them so that edits become undoable project actions. Every property follows one pattern: a
 * backing field, serialized as an XML attribute, with a setter that raises PropertyChanged only
 * when the value really changes. CreateFacade returns a DocumentOptionsFacade that reads from the
 * wrapped settings but routes writes to four virtual properties through the project's action
 * controller. Each action writes back through the wrapped settings' own setter. The resulting
 * PropertyChanged reaches the facade through a weak event listener, and the facade raises it
 * again, so bindings on either object see the change.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Actions;
using System.Windows;
using Ralbevio.LannoRex.Dna.UI.Properties;
using System.Xml.Serialization;

namespace Ralbevio.LannoRex.Dna.UI
{
	public partial class DirectProjectSettings : NotifyPropertyChanged
	{
		/// <summary>
		/// String defaults come from localized resources. The boolean defaults are set explicitly,
		/// except InsertStructuredNumbering, which keeps the CLR default of false.
		/// </summary>
		public DirectProjectSettings()
		{
			// GridSetups has only a getter, so this collection is the one instance the object ever
			// exposes; callers change its contents, not the reference.
			this.mGridSetups = new GridSetupCollection();
			this.mRequirementReportTitle = Resources.RequirementReport_Title;
			this.mFooterPageNumberFormat = Resources.Document_FooterPageNumberFormat;

			this.mReportDeletedItemsHeading = Resources.RequirementReport_DeletedItemsHeading;
			this.mSpecDeletedItemsTocHeading = Resources.Spec_DeletedSectionsTocHeader;
			this.mChangedAnnotation = Resources.Spec_ChangedAnnotation_Title;
			this.mNewAnnotation = Resources.Spec_AddedAnnotation_Title;
			this.mDeletedSectionAnnotation = Resources.Spec_DeletedAnnotation_Title;
			this.mDeletedRequirementAnnotation = Resources.Spec_DeletedAnnotation_Requirement;
			this.mDefinedRequirementsHeader = Resources.Spec_DefinedRequirements_Heading;
			this.mRelatedSectionsHeader = Resources.Spec_RelatedSections_Heading;
			this.mRelatedSectionWithPageFormat = Resources.Spec_RelatedSectionWithPageFormat;
			this.mRelatedSectionWithoutPageFormat = Resources.Spec_RelatedSectionWithoutPageFormat;
			this.mProjectSourceName = Resources.Spec_ProjectSourceName;

			this.mTreatFirstSectionAsTitlePage = true;
			this.mSaveSnapshotWhenSharing = true;

			this.mIncludeSectionPageBreaks = false;
			this.mIncludeRelatedSectionLinks = true;
			this.mIncludeDefinedRequirementLists = true;
			this.mAlwaysShowRequirementDescriptions = true;
			this.mIncludeRequirementTitlePage = true;
		}

		private bool mTreatFirstSectionAsTitlePage;
		/// <summary>
		/// Virtual so DocumentOptionsFacade can turn assignments into undoable actions. The string
		/// != comparison is by value, so assigning an equal string raises no PropertyChanged.
		/// </summary>
		[XmlAttribute]
		public virtual string RequirementReportTitle
		{
			get
			{
				return this.mRequirementReportTitle;
			}
			set
			{
				if (value != this.mRequirementReportTitle)
				{
					this.mRequirementReportTitle = value;
					OnPropertyChanged("RequirementReportTitle");
				}
			}
		}
		/// <summary>
		/// Virtual for the same reason as RequirementReportTitle; the facade overrides both
		/// accessors.
		/// </summary>
		[XmlAttribute]
		public virtual string FooterPageNumberFormat
		{
			get
			{
				return this.mFooterPageNumberFormat;
			}
			set
			{
				if (value != this.mFooterPageNumberFormat)
				{
					this.mFooterPageNumberFormat = value;
					OnPropertyChanged("FooterPageNumberFormat");
				}
			}
		}

		private bool mSaveSnapshotWhenSharing;
		private string mRequirementReportTitle;
		private string mFooterPageNumberFormat;

		/// <summary>
		/// This and the following string settings are not virtual, so DocumentOptionsFacade does
		/// not override them and no action is created for them.
		/// </summary>
		[XmlAttribute]
		public string ReportDeletedItemsHeading
		{
			get
			{
				return this.mReportDeletedItemsHeading;
			}
			set
			{
				if (value != this.mReportDeletedItemsHeading)
				{
					this.mReportDeletedItemsHeading = value;
					OnPropertyChanged("ReportDeletedItemsHeading");
				}
			}
		}
		[XmlAttribute]
		public string SpecDeletedItemsTocHeading
		{
			get
			{
				return this.mSpecDeletedItemsTocHeading;
			}
			set
			{
				if (value != this.mSpecDeletedItemsTocHeading)
				{
					this.mSpecDeletedItemsTocHeading = value;
					OnPropertyChanged("SpecDeletedItemsTocHeading");
				}
			}
		}
		[XmlAttribute]
		public string ChangedAnnotation
		{
			get
			{
				return this.mChangedAnnotation;
			}
			set
			{
				if (value != this.mChangedAnnotation)
				{
					this.mChangedAnnotation = value;
					OnPropertyChanged("ChangedAnnotation");
				}
			}
		}
		[XmlAttribute]
		public string NewAnnotation
		{
			get
			{
				return this.mNewAnnotation;
			}
			set
			{
				if (value != this.mNewAnnotation)
				{
					this.mNewAnnotation = value;
					OnPropertyChanged("NewAnnotation");
				}
			}
		}
		[XmlAttribute]
		public string DeletedSectionAnnotation
		{
			get
			{
				return this.mDeletedSectionAnnotation;
			}
			set
			{
				if (value != this.mDeletedSectionAnnotation)
				{
					this.mDeletedSectionAnnotation = value;
					OnPropertyChanged("DeletedSectionAnnotation");
				}
			}
		}
		[XmlAttribute]
		public string DeletedRequirementAnnotation
		{
			get
			{
				return this.mDeletedRequirementAnnotation;
			}
			set
			{
				if (value != this.mDeletedRequirementAnnotation)
				{
					this.mDeletedRequirementAnnotation = value;
					OnPropertyChanged("DeletedRequirementAnnotation");
				}
			}
		}
		[XmlAttribute]
		public string DefinedRequirementsHeader
		{
			get
			{
				return this.mDefinedRequirementsHeader;
			}
			set
			{
				if (value != this.mDefinedRequirementsHeader)
				{
					this.mDefinedRequirementsHeader = value;
					OnPropertyChanged("DefinedRequirementsHeader");
				}
			}
		}
		[XmlAttribute]
		public string RelatedSectionsHeader
		{
			get
			{
				return this.mRelatedSectionsHeader;
			}
			set
			{
				if (value != this.mRelatedSectionsHeader)
				{
					this.mRelatedSectionsHeader = value;
					OnPropertyChanged("RelatedSectionsHeader");
				}
			}
		}
		[XmlAttribute]
		public string RelatedSectionWithPageFormat
		{
			get
			{
				return this.mRelatedSectionWithPageFormat;
			}
			set
			{
				if (value != this.mRelatedSectionWithPageFormat)
				{
					this.mRelatedSectionWithPageFormat = value;
					OnPropertyChanged("RelatedSectionWithPageFormat");
				}
			}
		}
		[XmlAttribute]
		public string RelatedSectionWithoutPageFormat
		{
			get
			{
				return this.mRelatedSectionWithoutPageFormat;
			}
			set
			{
				if (value != this.mRelatedSectionWithoutPageFormat)
				{
					this.mRelatedSectionWithoutPageFormat = value;
					OnPropertyChanged("RelatedSectionWithoutPageFormat");
				}
			}
		}
		[XmlAttribute]
		public string ProjectSourceName
		{
			get
			{
				return this.mProjectSourceName;
			}
			set
			{
				if (value != this.mProjectSourceName)
				{
					this.mProjectSourceName = value;
					OnPropertyChanged("ProjectSourceName");
				}
			}
		}

		private string mReportDeletedItemsHeading;
		private string mSpecDeletedItemsTocHeading;
		private string mChangedAnnotation;
		private string mNewAnnotation;
		private string mDeletedSectionAnnotation;
		private string mDeletedRequirementAnnotation;
		private string mDefinedRequirementsHeader;
		private string mRelatedSectionsHeader;
		private string mRelatedSectionWithPageFormat;
		private string mRelatedSectionWithoutPageFormat;
		private string mProjectSourceName;
		/// <summary>
		/// One of the two virtual booleans the facade overrides; it defaults to true in the
		/// constructor.
		/// </summary>
		[XmlAttribute]
		public virtual bool TreatFirstSectionAsTitlePage
		{
			get
			{
				return this.mTreatFirstSectionAsTitlePage;
			}
			set
			{
				if (value != this.mTreatFirstSectionAsTitlePage)
				{
					this.mTreatFirstSectionAsTitlePage = value;
					OnPropertyChanged("TreatFirstSectionAsTitlePage");
				}
			}
		}
		/// <summary>
		/// Also overridden by the facade; it defaults to true in the constructor.
		/// </summary>
		[XmlAttribute]
		public virtual bool SaveSnapshotWhenSharing
		{
			get
			{
				return this.mSaveSnapshotWhenSharing;
			}
			set
			{
				if (value != this.mSaveSnapshotWhenSharing)
				{
					this.mSaveSnapshotWhenSharing = value;
					OnPropertyChanged("SaveSnapshotWhenSharing");
				}
			}
		}
		/// <summary>
		/// The boolean options from here on are not virtual and are not intercepted by the facade.
		/// Only this one defaults to false in the constructor.
		/// </summary>
		[XmlAttribute]
		public bool IncludeSectionPageBreaks
		{
			get
			{
				return this.mIncludeSectionPageBreaks;
			}
			set
			{
				if (value != this.mIncludeSectionPageBreaks)
				{
					this.mIncludeSectionPageBreaks = value;
					OnPropertyChanged("IncludeSectionPageBreaks");
				}
			}
		}
		[XmlAttribute]
		public bool IncludeRelatedSectionLinks
		{
			get
			{
				return this.mIncludeRelatedSectionLinks;
			}
			set
			{
				if (value != this.mIncludeRelatedSectionLinks)
				{
					this.mIncludeRelatedSectionLinks = value;
					OnPropertyChanged("IncludeRelatedSectionLinks");
				}
			}
		}
		[XmlAttribute]
		public bool IncludeDefinedRequirementLists
		{
			get
			{
				return this.mIncludeDefinedRequirementLists;
			}
			set
			{
				if (value != this.mIncludeDefinedRequirementLists)
				{
					this.mIncludeDefinedRequirementLists = value;
					OnPropertyChanged("IncludeDefinedRequirementLists");
				}
			}
		}

		private bool mIncludeSectionPageBreaks;
		private bool mIncludeRelatedSectionLinks;
		private bool mIncludeDefinedRequirementLists;
		/// <summary>
		/// Not assigned in the constructor, so a new instance starts with structured numbering off.
		/// </summary>
		private bool mInsertStructuredNumbering;
		[XmlAttribute]
		public bool InsertStructuredNumbering
		{
			get
			{
				return this.mInsertStructuredNumbering;
			}
			set
			{
				if (value != this.mInsertStructuredNumbering)
				{
					this.mInsertStructuredNumbering = value;
					OnPropertyChanged("InsertStructuredNumbering");
				}
			}
		}
		[XmlAttribute]
		public bool AlwaysShowRequirementDescriptions
		{
			get
			{
				return this.mAlwaysShowRequirementDescriptions;
			}
			set
			{
				if (value != this.mAlwaysShowRequirementDescriptions)
				{
					this.mAlwaysShowRequirementDescriptions = value;
					OnPropertyChanged("AlwaysShowRequirementDescriptions");
				}
			}
		}
		[XmlAttribute]
		public bool IncludeRequirementTitlePage
		{
			get
			{
				return this.mIncludeRequirementTitlePage;
			}
			set
			{
				if (value != this.mIncludeRequirementTitlePage)
				{
					this.mIncludeRequirementTitlePage = value;
					OnPropertyChanged("IncludeRequirementTitlePage");
				}
			}
		}

		private bool mAlwaysShowRequirementDescriptions;
		private bool mIncludeRequirementTitlePage;
		private GridSetupCollection mGridSetups;
		/// <summary>
		/// Read-only: the collection created in the constructor is returned on every call.
		/// </summary>
		public GridSetupCollection GridSetups
		{
			get
			{
				return this.mGridSetups;
			}
		}

		/// <summary>
		/// The returned object has the settings type, so consumers bind to it like plain settings.
		/// Reads come from this instance, and writes to the four overridden properties go through
		/// actions on the given project.
		/// </summary>
		internal DirectProjectSettings CreateFacade(Project project)
		{
			return new DocumentOptionsFacade(this, project);
		}

		/// <summary>
		/// Wraps a settings object and shares its type. The overridden getters read from mOptions
		/// and the overridden setters run actions. Implementing IWeakEventListener lets the facade
		/// re-raise the wrapped object's change notifications without that object's event holding a
		/// strong reference to the facade.
		/// </summary>
		private class DocumentOptionsFacade : DirectProjectSettings, IWeakEventListener
		{
			/// <summary>
			/// Both arguments are required; a null for either throws ArgumentNullException before
			/// anything is subscribed. The base constructor still runs, so the facade also carries
			/// its own default-valued fields.
			/// </summary>
			public DocumentOptionsFacade(DirectProjectSettings options, Project project)
			{
				if (options == null)
				{
					throw new ArgumentNullException("options");
				}

				if (project == null)
				{
					throw new ArgumentNullException("project");
				}

				this.mOptions = options;
				this.mProject = project;

				// An empty property name registers for changes to every property of the wrapped
				// settings, not one named property.
				PropertyChangedEventManager.AddListener(this.mOptions, this, string.Empty);
			}

			public override string RequirementReportTitle
			{
				get
				{
					return this.mOptions.RequirementReportTitle;
				}
				set
				{
					// The value is not stored here. An action carrying NewValue is executed on the
					// project's controller; its SetValue assigns mOptions.RequirementReportTitle,
					// and the resulting change notification returns through ReceiveWeakEvent.
					ActionController.GetProjectController(this.mProject).Execute(new RequirementReportTitleAction(this.mProject, this.mOptions) { NewValue = value });
				}
			}

			/// <summary>
			/// A minimal ProjectItem that gives the generic PropertyAction a target of its required
			/// type, while carrying the settings the action really edits. IdType returns an empty
			/// string.
			/// </summary>
			private class DummyItem : ProjectItem
			{
				public DirectProjectSettings Options;
				public DummyItem(Project project, DirectProjectSettings options)
					: base(project)
				{
					Options = options;
				}
				#region IdentifiedObject Members

				public override string IdType
				{
					get
					{
						return string.Empty;
					}
				}

				#endregion
			}


			/// <summary>
			/// Base for the settings actions: each action builds its own DummyItem once, in the
			/// constructor.
			/// </summary>
			private abstract class DocumentOptionsPropertyAction<T> : PropertyAction< DummyItem, T>
			{
				public DocumentOptionsPropertyAction(Project project, DirectProjectSettings options)
				{
					mDummy = new DummyItem(project, options);
				}

				private DummyItem mDummy;
				/// <summary>
				/// Always returns the stored item and ignores the context and failIfNotFound, so
				/// target lookup cannot fail for these actions.
				/// </summary>
				protected override DummyItem GetTarget(ActionContext context, bool failIfNotFound)
				{
					return mDummy;
				}

			}

			/// <summary>
			/// Undoable change of the report title, shown in the action history by the localized
			/// Description.
			/// </summary>
			private class RequirementReportTitleAction : DocumentOptionsPropertyAction<string>
			{
				public RequirementReportTitleAction(Project project, DirectProjectSettings options)
					: base(project, options)
				{

				}

				public override string Description
				{
					get
					{
						return Resources.DirectProjectSettings_RequirementReportTitleAction;
					}
				}

				[SuppressMessage(
					"Microsoft.Design",
					"CA1062:Validate arguments of public methods",
					MessageId = "0"
					)]
				protected override string GetValue(DummyItem target)
				{
					// Reads the wrapped settings' backing field directly, which gives the same
					// value as the getter.
					return target.Options.mRequirementReportTitle;
				}

				[SuppressMessage(
					"Microsoft.Design",
					"CA1062:Validate arguments of public methods",
					MessageId = "0"
					)]
				protected override void SetValue(DummyItem target, string value)
				{
					// Assigns through the property rather than the field, so the wrapped settings
					// raise PropertyChanged and the facade relays it.
					target.Options.RequirementReportTitle = value;
				}

				/// <summary>
				/// Merging is allowed only when IsSamePropertyAction accepts the other action.
				/// </summary>
				protected override bool CanMergeCore(ISystemAction actionToMerge)
				{
					return IsSamePropertyAction(actionToMerge);
				}

				protected override void MergeCore(ISystemAction actionToMerge)
				{
					// The incoming action's NewValue replaces this one's, so edits setting "Q" and
					// then "Q1" become one action whose new value is "Q1". The cast depends on
					// CanMergeCore having accepted the action.
					ReplaceNewValue(((RequirementReportTitleAction)actionToMerge).NewValue);
				}
			}

			public override string FooterPageNumberFormat
			{
				get
				{
					return this.mOptions.FooterPageNumberFormat;
				}
				set
				{
					// Same routing as RequirementReportTitle: an action is executed on the project
					// controller instead of storing the value.
					ActionController.GetProjectController(this.mProject).Execute(new FooterPageNumberFormatAction(this.mProject, this.mOptions) { NewValue = value });
				}
			}

			/// <summary>
			/// Same shape as RequirementReportTitleAction, except that GetValue reads through the
			/// public getter.
			/// </summary>
			private class FooterPageNumberFormatAction : DocumentOptionsPropertyAction<string>
			{
				public FooterPageNumberFormatAction(Project project, DirectProjectSettings options)
					: base(project, options)
				{

				}

				public override string Description
				{
					get
					{
						return Resources.DirectProjectSettings_FooterPageNumberFormatAction;
					}
				}

				[SuppressMessage(
					"Microsoft.Design",
					"CA1062:Validate arguments of public methods",
					MessageId = "0"
					)]
				protected override string GetValue(DummyItem target)
				{
					return target.Options.FooterPageNumberFormat;
				}

				[SuppressMessage(
					"Microsoft.Design",
					"CA1062:Validate arguments of public methods",
					MessageId = "0"
					)]
				protected override void SetValue(DummyItem target, string value)
				{
					target.Options.FooterPageNumberFormat = value;
				}

				protected override bool CanMergeCore(ISystemAction actionToMerge)
				{
					return IsSamePropertyAction(actionToMerge);
				}

				protected override void MergeCore(ISystemAction actionToMerge)
				{
					ReplaceNewValue(((FooterPageNumberFormatAction)actionToMerge).NewValue);
				}
			}

			public override bool TreatFirstSectionAsTitlePage
			{
				get
				{
					return this.mOptions.TreatFirstSectionAsTitlePage;
				}
				set
				{
					// The bool is passed as NewValue, and the wrapped settings change only when
					// the action runs.
					ActionController.GetProjectController(this.mProject).Execute(new TreatFirstSectionAsTitlePageAction(this.mProject, this.mOptions) { NewValue = value });
				}
			}

			private class TreatFirstSectionAsTitlePageAction : DocumentOptionsPropertyAction<bool>
			{
				public TreatFirstSectionAsTitlePageAction(Project project, DirectProjectSettings options)
					: base(project, options)
				{

				}

				public override string Description
				{
					get
					{
						return Resources.DirectProjectSettings_TreatFirstSectionAsTitlePageAction;
					}
				}

				[SuppressMessage(
									"Microsoft.Design",
									"CA1062:Validate arguments of public methods",
									MessageId = "0"
									)]
				protected override bool GetValue(DummyItem target)
				{
					// Reads the backing field of the wrapped settings, bypassing the facade's
					// override.
					return target.Options.mTreatFirstSectionAsTitlePage;
				}

				[SuppressMessage(
									"Microsoft.Design",
									"CA1062:Validate arguments of public methods",
									MessageId = "0"
									)]
				protected override void SetValue(DummyItem target, bool value)
				{
					target.Options.TreatFirstSectionAsTitlePage = value;
				}

				protected override bool CanMergeCore(ISystemAction actionToMerge)
				{
					return IsSamePropertyAction(actionToMerge);
				}

				protected override void MergeCore(ISystemAction actionToMerge)
				{
					// As with the string actions, a merge keeps only the latest requested value,
					// e.g. true then false becomes false.
					ReplaceNewValue(((TreatFirstSectionAsTitlePageAction)actionToMerge).NewValue);
				}
			}

			public override bool SaveSnapshotWhenSharing
			{
				get
				{
					return this.mOptions.SaveSnapshotWhenSharing;
				}
				set
				{
					// Routed through an action like the other overridden properties.
					ActionController.GetProjectController(this.mProject).Execute(new SaveSnapshotWhenSharingAction(this.mProject, this.mOptions) { NewValue = value });
				}
			}

			private class SaveSnapshotWhenSharingAction : DocumentOptionsPropertyAction<bool>
			{
				public SaveSnapshotWhenSharingAction(Project project, DirectProjectSettings options)
					: base(project, options)
				{

				}

				public override string Description
				{
					get
					{
						return Resources.DirectProjectSettings_SaveSnapshotWhenSharingAction;
					}
				}

				[SuppressMessage(
									"Microsoft.Design",
									"CA1062:Validate arguments of public methods",
									MessageId = "0"
									)]
				protected override bool GetValue(DummyItem target)
				{
					// Reads the wrapped settings' field, so the value comes from the real settings
					// rather than the facade's own default.
					return target.Options.mSaveSnapshotWhenSharing;
				}

				[SuppressMessage(
									"Microsoft.Design",
									"CA1062:Validate arguments of public methods",
									MessageId = "0"
									)]
				protected override void SetValue(DummyItem target, bool value)
				{
					target.Options.SaveSnapshotWhenSharing = value;
				}

				protected override bool CanMergeCore(ISystemAction actionToMerge)
				{
					return IsSamePropertyAction(actionToMerge);
				}

				protected override void MergeCore(ISystemAction actionToMerge)
				{
					ReplaceNewValue(((SaveSnapshotWhenSharingAction)actionToMerge).NewValue);
				}
			}

			/// <summary>
			/// mOptions holds the real values; mProject selects which action controller records the
			/// changes.
			/// </summary>
			private DirectProjectSettings mOptions;
			private Project mProject;
			#region IWeakEventListener Members

			/// <summary>
			/// Handles only events delivered by PropertyChangedEventManager, returning true for
			/// them even when the args are of another type; events from any other manager return
			/// false.
			/// </summary>
			public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
			{
				if (managerType == typeof(PropertyChangedEventManager))
				{
					PropertyChangedEventArgs propertyEventArgs = e as PropertyChangedEventArgs;
					if (propertyEventArgs != null)
					{
						// Re-raises with the same args, so a change to "RequirementReportTitle" on
						// the wrapped settings is reported under the identical name on the facade.
						OnPropertyChanged(propertyEventArgs);
					}
					return true;
				}
				return false;
			}

			#endregion
		}
	}
}
