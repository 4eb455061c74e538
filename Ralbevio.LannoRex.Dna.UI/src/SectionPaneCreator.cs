/*
 * Creates section editor panes and initializes them either from a section id looked up in the
 * project or from an editor that is already loaded. It then sets the second editor's comparing
 * mode and snapshot. Matching and validity both go by section id alone, so two creators for the
 * same section match whatever their other settings.
 */
using DevExpress.XtraRichEdit.API.Native;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class SectionPaneCreator : ContentPaneCreator
	{
		/// <summary>
		/// Leaves the section id at 0 and the other fields null or false until the properties are
		/// set.
		/// </summary>
		public SectionPaneCreator() { }
		public SectionPaneCreator(long sectionId) : this(sectionId, null) { }
		public SectionPaneCreator(long sectionId, long? requirementId)
		{
			this.mSectionId = sectionId;
			this.mRequirementId = requirementId;
		}

        public SectionPaneCreator(DocumentEditor preloadedEditor, long? requirementId)
        {
            this.mPreloadedEditor = preloadedEditor;
            this.mRequirementId = requirementId;
        }


		public long SectionId
		{
			get { return this.mSectionId; }
			set { this.mSectionId = value; }
		}

		public long? RequirementId
		{
			get { return this.mRequirementId; }
			set { this.mRequirementId = value; }
		}

		public long? SecondPaneSnapshotId
		{
			get { return this.mSecondPaneSnapshotId; }
			set { this.mSecondPaneSnapshotId = value; }
		}

		public bool SecondPaneIsComparing
		{
			get { return this.mSecondPaneIsComparing; }
			set { this.mSecondPaneIsComparing = value; }
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		protected override ContentPane CreatePaneCore(ApplicationContext context)
		{
			return new SectionEditorPane();
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void InitializeNewPaneCore(ApplicationContext context, ContentPane pane)
        {
            SectionEditorPane typedPane = (SectionEditorPane)pane;

            // On the preloaded path, the section id is taken from the pane after SetEditor, or set
            // to 0 when the pane has no section, so that MatchesCore and IsValidCore work from it.
            if (this.mPreloadedEditor != null)
            {
                typedPane.SetEditor(this.mPreloadedEditor);
                if (typedPane.Section != null)
                {
                    this.mSectionId = typedPane.Section.Id;
                }
                else
                {
                    this.mSectionId = 0;
                }
            }
            else
            {
				typedPane.Section = context.Project.Sections.GetById(mSectionId);
            }

			typedPane.secondEditor.IsComparing = mSecondPaneIsComparing;

			Snapshot snapshot;
			// The snapshot is assigned only when an id is set and the project finds it; otherwise
			// the second editor's snapshot is left as it is.
			if (mSecondPaneSnapshotId != null && context.Project.Snapshots.TryGetById(mSecondPaneSnapshotId.Value, out snapshot))
				typedPane.secondEditor.Snapshot = snapshot;
        }

		protected override bool MatchesCore(ContentPaneCreator other)
		{
			// The other creator must be a SectionPaneCreator, or the cast throws.
			return this.mSectionId == ((SectionPaneCreator)other).mSectionId;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override bool IsValidCore(ApplicationContext context)
		{
			// False when no project is open or the project no longer contains the section id.
			return (context.Project != null && context.Project.Sections.ContainsId(this.mSectionId));
		}

		private long mSectionId;
		private long? mRequirementId;
		private long? mSecondPaneSnapshotId;
		private bool mSecondPaneIsComparing;
        private DocumentEditor mPreloadedEditor;
	}
}
