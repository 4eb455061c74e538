/*
 * Represents one project section: its name, flags, creation time, a document body and two id-based
 * reference collections, one for the requirements it defines and one for its subsections, plus a
 * reference to its parent. Every link is a reference registered with the project's
 * ReferenceManager, which later calls its UnlinkCore and RelinkCore to detach it and restore it at
 * a remembered index. Moving a section goes through AddSubsection, which takes the section out of
 * its old parent, inserts the reference and rewrites the child's parent reference; that rewrite
 * resets the cached depth of the whole subtree. Save writes the scalar values and then three
 * nested items, and Load reads them back, building and attaching a Section for every saved
 * subsection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security;
using System.Windows;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna {
	/// <summary>
	/// A section of the project.
	/// </summary>
	[BindingFacadeAttribute( true )]
	[DebuggerDisplay( "{IdPair}: {Name}" )]
	public class Section : ProjectItem, IDnaSerializable, Documents.IDocumentProvider, IDocumentSource {
		#region Constructor

		/// <summary>
		/// Only a new section gets a fresh id from the project's IdProvider and the current time; a
		/// section built for loading leaves both for Load to set.
		/// </summary>
		internal Section( Project project, bool creatingNew )
			: base( project ) {
			if( creatingNew ) {
				SetNewId( project.IdProvider );
				mCreatedDate = DateTimeOffset.Now;
			}

			// The default name uses the first number n, counting up from 1, for which the
			// Section_NewNameFormat resource formatted with n matches no existing section name,
			// ignoring case; e.g. if the names for 1 and 2 are taken, n = 3 is used.
			HashSet<string> usedNames = new HashSet<string>( StringComparer.OrdinalIgnoreCase );
			foreach( Section sect in Project.Sections ) { usedNames.Add( sect.Name ); }
			for( ulong nu = 1; nu <= ulong.MaxValue; nu++ ) {
				mName = string.Format( System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.Section_NewNameFormat, nu );
				if( usedNames.Contains( mName ) == false ) { break; }
			}

			// The body is marked new only for a newly created section, and every section starts on
			// a new page by default.
			mDefinedRequirements = new DefinedRequirementCollection( project );
			mBody = new Documents.DocumentData( creatingNew );
			mSubsections = new SubsectionCollection( project );
			mStartOnNewPage = true;
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the name of the section.
		/// </summary>
		/// <exception cref="T:System.ArgumentException">
		/// <paramref name="value"/> is another section's name.
		/// </exception>
		[FacadeAccess( FacadeAccess.Both, typeof( Actions.SectionPropertyActions ), "Name" )]
		public string Name {
			get { return mName; }
			// The duplicate test runs first and ignores case, so taking another section's name in
			// any casing throws, while a case variant of this section's own name is allowed. An
			// empty name passes that test but is then ignored, with no change and no notification.
			internal set {
				foreach( Section sect in Project.Sections ) {
					if( ( sect != this ) && ( string.Compare( sect.Name, value, StringComparison.OrdinalIgnoreCase ) == 0 ) ) { throw new ArgumentException( Properties.Resources.ArgumentException_DuplicateSectionName, "value" ); }
				}

				if( ( value != mName ) && ( value.Length > 0 ) ) {
					mName = value;
					OnPropertyChanged( "Name" );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this section is hidden.
		/// This is used by the processor and can be ignored.
		/// </summary>
		[FacadeAccess( FacadeAccess.Both, typeof( Actions.SectionPropertyActions ), "IsHidden" )]
		public bool IsHidden {
			get { return mIsHidden; }
			internal set {
				// Like the other flag and date setters, this raises PropertyChanged only when the
				// value actually changes.
				if( value != mIsHidden ) {
					mIsHidden = value;
					OnPropertyChanged( "IsHidden" );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether
		/// this section starts on a new page.
		/// </summary>
		[FacadeAccess( FacadeAccess.Both, typeof( Actions.SectionPropertyActions ), "StartOnNewPage" )]
		public bool StartOnNewPage {
			get { return mStartOnNewPage; }
			internal set {
				if( value != mStartOnNewPage ) {
					mStartOnNewPage = value;
					OnPropertyChanged( "StartOnNewPage" );
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether child section relations
		/// are combined. This is used by the report generator and can
		/// be ignored.
		/// </summary>
		[FacadeAccess( FacadeAccess.Both, typeof( Actions.SectionPropertyActions ), "CombineChildSectionRelations" )]
		public bool CombineChildSectionRelations {
			get { return mCombineChildSectionRelations; }
			internal set {
				if( value != mCombineChildSectionRelations ) {
					mCombineChildSectionRelations = value;
					OnPropertyChanged( "CombineChildSectionRelations" );
				}
			}
		}

		/// <summary>
		/// Gets or sets the section's created date and time.
		/// </summary>
		public DateTimeOffset CreatedDate {
			get { return mCreatedDate; }
			internal set {
				if( value != mCreatedDate ) {
					mCreatedDate = value;
					OnPropertyChanged( "CreatedDate" );
				}
			}
		}

		/// <inheritdoc/>
		public override sealed String IdType {
			get { return "SEC"; }
		}

		/// <summary>
		/// Gets all the requirements defined in this section.
		/// </summary>
		public ReferenceTargetCollection<Section, Requirement> DefinedRequirements {
			get { return mDefinedRequirements; }
		}

		/// <summary>
		/// Gets the subsections of this section.
		/// </summary>
		public ReferenceTargetCollection<Section, Section> Subsections {
			get { return mSubsections; }
		}

		/// <summary>
		/// Gets the section's depth (level).
		/// </summary>
		public int Depth {
			get {
				// mDepth is a cache that resetDepth clears. The depth counts the ancestors that
				// resolve, so a section whose ParentSection is null has depth 0, and a section two
				// levels below such a section has depth 2.
				if( mDepth.HasValue == false ) {
					// We do the total count loop in a O(n^2) way. We could instead start
					// at the top, which would switch us to O(n * m), where n is the number
					// of levels and m is the number of sections; but we won't bother, as we
					// have other O(n * m)-ish issues in our code, and this is much easier.
					int dep = 0;
					for( Section sect = ParentSection; sect != null; sect = sect.ParentSection ) { dep++; }
					mDepth = dep;
				}

				return mDepth.Value;
			}
		}

		/// <summary>
		/// Gets the parent section of this one.
		/// </summary>
		public Section ParentSection {
			get {
				// Uses GetTarget, so a parent id that is no longer among the project's sections
				// gives null here, unlike ParentSectionInternal.
				if( mParentSection != null ) { return mParentSection.GetTarget( Project ); }
				return null;
			}
		}

		/// <summary>
		/// Gets or sets the parent section of this one.
		/// </summary>
		/// <remarks>
		/// This returns the project's root if the parent section was not
		/// found (<see cref="ParentSection"/> is <see langword="null"/>,
		/// but the section does have a <see cref="ParentSectionReference"/>).
		/// </remarks>
		internal Section ParentSectionInternal {
			get {
				// Falls back to the project's RootSection when the stored parent id can't be
				// resolved; it returns null only when there is no parent reference at all.
				if( mParentSection != null ) { return mParentSection.GetTargetInternal( Project ); }
				return null;
			}
			set {
				// The comparison uses the resolved old parent, so assigning the root while the
				// stored parent is missing counts as no change. The old reference is unregistered
				// before its replacement is registered.
				Section oldParent = ParentSectionInternal;
				if( oldParent != value ) {
					if( mParentSection != null ) { Project.ReferenceManager.UnregisterReference( mParentSection ); }
					if( value != null ) {
						mParentSection = new ParentSectionReference( this, value.Id );
						Project.ReferenceManager.RegisterReference( mParentSection );
					}
					else { mParentSection = null; }

					// A new parent changes the depth of this section and of every descendant, so
					// resetDepth runs after the notification.
					OnPropertyChanged( "ParentSection" );
					resetDepth();
				}
			}
		}

		// Resets the depth property in this section and all its
		// children.
		private void resetDepth() {
			// Reads the cached depth, computing it if needed, then clears the cache and computes
			// it again. Depth is announced only if the value differs, but the recursion into
			// subsections runs either way.
			int oldDepth = Depth;
			mDepth = null;
			int newDepth = Depth;
			if( newDepth != oldDepth ) { OnPropertyChanged( "Depth" ); }

			ReferenceTargetCollection<Section, Section> subs = Subsections;
			if( subs != null ) { foreach( Section sub in subs ) { sub.resetDepth(); } }
		}

		/// <summary>
		/// Gets whether the body of the section is loaded.
		/// </summary>
		public bool IsBodyLoaded {
			get { return mBody.IsDataLoaded; }
		}
		#endregion

		#region Document provider

		/// <summary>
		/// The provider's identity is the section's IdPair, the same id that LoadBody passes to
		/// DocumentData.LoadData.
		/// </summary>
		IdPair Dna.Documents.IDocumentProvider.DocumentId {
			get { return IdPair; }
		}

		Documents.DocumentData Documents.IDocumentProvider.DocumentData {
			get { return mBody; }
		}

		/// <summary>
		/// Gets a byte array matching the body.
		/// </summary>
		[SuppressMessage( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate" )]
		public byte[] GetBody() { return mBody.ReconstructDocument( Project ); }

		/// <summary>
		/// Loads the section's body.
		/// </summary>
		public void LoadBody( ProjectStorage storage ) {
			// Does nothing when storage is null or the body is already loaded; the notification
			// below is raised only if LoadData really left the body loaded.
			if( storage == null || IsBodyLoaded ) { return; }
			mBody.LoadData( storage, Project, ( ( Documents.IDocumentProvider )this ).DocumentId );

			// We call the property changed so that it can update itself.
			if( IsBodyLoaded ) { OnPropertyChanged( "IsBodyLoaded" ); }
		}
		#endregion

		#region Subsection methods

		/// <summary>
		/// Adds a subsection to this section and sets its parent section
		/// to this one.
		/// </summary>
		internal void AddSubsection( Section subsection, int index ) {
			// A section whose Subsections is null can't take children. A section that is already a
			// subsection here stays where it is, so a repeated add neither duplicates nor reorders
			// it.
			ReferenceTargetCollection<Section, Section> subsections = Subsections;
			if( subsections == null ) { throw new InvalidCastException( Properties.Resources.InvalidOperationException_CategorizedItemHasNoSubitems ); }
			if( subsection == null ) { throw new ArgumentNullException( "subsection" ); }
			if( subsections.Contains( subsection ) ) { return; }

			// The new reference is registered before it is linked in.
			// SubsectionReference.RelinkCore reuses the same linking path with a reference that
			// already exists.
			SubsectionReference newReference = new SubsectionReference( this, subsection.IdPair );
			Project.ReferenceManager.RegisterReference( newReference );
			AddSubsectionReference( subsection, index, newReference );
		}

		// Finishes adding the section to the specified index and assigning
		// the parent to this section.
		private void AddSubsectionReference( Section subsection, int index, SubsectionReference reference ) {
			Section parent = this;
			// An index of -1 means append; e.g. with three subsections the reference goes to index
			// 3.
			if( index == -1 ) { index = Subsections.Count; }

			// Remove from old parent.
			if( subsection.mParentSection != null ) {
				// GetTargetInternal resolves to the root section when the stored parent id is
				// missing, so in that case the section is taken out of the root. The old parent's
				// RemoveSubsection clears the child's parent reference, which the last line then
				// replaces.
				Section oldParent = subsection.mParentSection.GetTargetInternal( Project );
				if( ( oldParent != null ) && ( oldParent != this ) ) {
					oldParent.RemoveSubsection( subsection );
				}
			}

			// Add to new location.
			Subsections.InsertReference( index, reference );
			// Setting ParentSectionInternal registers a ParentSectionReference to this section,
			// raises ParentSection and resets the depths of the moved subtree.
			subsection.ParentSectionInternal = parent;
		}

		/// <summary>
		/// Removes a subsection from this section and clears its parent
		/// section to root.
		/// </summary>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="subsection"/> is <see langword="null"/>.
		/// </exception>
		internal void RemoveSubsection( Section subsection ) {
			// A section that is not a subsection here is ignored. The reference is taken out of
			// the collection before it is unregistered.
			if( subsection == null ) { throw new ArgumentNullException( "subsection" ); }

			ProjectReference<Section, Section> reference = Subsections.GetReferenceToTarget( subsection );
			if( reference != null ) {
				RemoveSubsectionReference( subsection, reference );
				Project.ReferenceManager.UnregisterReference( reference );
			}
		}

		// Finishes removing the section.
		private void RemoveSubsectionReference( Section subsection, ProjectReference<Section, Section> reference ) {
			// Shared by RemoveSubsection and SubsectionReference.UnlinkCore. Clearing the parent
			// afterwards unregisters the child's ParentSectionReference and brings its depth back
			// to 0.
			Subsections.RemoveReference( reference );
			// This cannot fail, so no rollback is needed after this.
			subsection.ParentSectionInternal = null;
		}
		#endregion

		#region Body methods

		/// <summary>
		/// Sets a new body for the section.
		/// </summary>
		internal void UpdateBody( byte[] newBody, ProjectStorage storage ) {
			// A non-null body is stored compacted through DocumentData.CompactDocument with the
			// given storage, and GetBody rebuilds it from the project. A null body is replaced
			// with an empty DocumentData marked new. In both cases the section is reported to the
			// project as Changed.
			if( newBody != null ) { mBody = Documents.DocumentData.CompactDocument( Project, storage, newBody ); }
			else { mBody = new Documents.DocumentData( true ); }
			Project.NotifyRecordableChange( this, RecordableChangeAction.Changed );
		}
		#endregion

		#region Defined requirement methods

		// Adds a defined requirement to this section.
		private void addDefinedRequirement( DefinedRequirementReference reference, int index ) {
			// An index of -1 appends. The reference is registered before it is inserted. Its
			// target may not resolve in project.Requirements, and then no status reset happens.
			if( index == -1 ) { index = mDefinedRequirements.Count; }
			Project.ReferenceManager.RegisterReference( reference );
			mDefinedRequirements.InsertReference( index, reference );
			Requirement req = reference.GetTarget( Project );
			if( req != null ) { req.ResetStatus(); }
		}

		/// <summary>
		/// Adds a requirement defined in this section.
		/// </summary>
		/// <param name="requirement">
		/// The requirement to add.
		/// </param>
		/// <param name="index">
		/// The index at which to add the requirement.
		/// </param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="requirement"/> is <see langword="null"/>.
		/// </exception>
		internal void AddDefinedRequirement( Requirement requirement, int index ) {
			if( requirement == null ) { throw new ArgumentNullException( "requirement" ); }

			// Only the requirement's Id is kept; the reference looks it up in project.Requirements
			// whenever the target is needed.
			DefinedRequirementReference reference = new DefinedRequirementReference( this, requirement.Id );
			addDefinedRequirement( reference, index );
		}

		/// <summary>
		/// Removes the specified requirement from this section's defined
		/// requirements.
		/// </summary>
		/// <param name="requirement">
		/// The requirement to remove.
		/// </param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="requirement"/> is <see langword="null"/>.
		/// </exception>
		internal void RemoveDefinedRequirement( Requirement requirement ) {
			if( requirement == null ) { throw new ArgumentNullException( "requirement" ); }

			// If the requirement is not defined here nothing is removed, but its status is still
			// reset.
			ProjectReference<Section, Requirement> reference = mDefinedRequirements.GetReferenceToTarget( requirement );
			if( reference != null ) {
				mDefinedRequirements.RemoveReference( reference );
				Project.ReferenceManager.UnregisterReference( reference );
			}
			requirement.ResetStatus();
		}
		#endregion

		#region Dictionary object bindings

		void IDnaSerializable.Save( IDnaSerializationContext context ) {
			// The scalar values are written first with WriteData, then the body and both
			// collections as nested items; Load accepts those items in any order.
			context.WriteData( "Id", IdPair );
			context.WriteData( "Name", mName );
			context.WriteData( "CreatedDate", mCreatedDate );
			context.WriteData( "IsHidden", mIsHidden );
			context.WriteData( "StartOnNewPage", mStartOnNewPage );
			context.WriteData( "CombineChildSectionRelations", mCombineChildSectionRelations );

			context.WriteItem( "Body", mBody );
			context.WriteItem( "DefinedRequirements", mDefinedRequirements );
			context.WriteItem( "Subsections", mSubsections );
		}

		void IDnaSerializable.Load( IDnaDeserializationContext context ) {

			// The saved id is passed through ReadMappedId with the project's IdProvider, and the
			// resulting value is applied with SetSpecificId.
			IdPair newId = context.ReadMappedId( "Id", Project.IdProvider );
			SetSpecificId( newId.Value );

			mName = context.ReadString( "Name" );
			mCreatedDate = context.ReadDateTimeOffset( "CreatedDate" );
			mIsHidden = context.ReadBoolean( "IsHidden" );
			mStartOnNewPage = context.ReadBoolean( "StartOnNewPage" );
			mCombineChildSectionRelations = context.ReadBoolean( "CombineChildSectionRelations" );

			// Force property binding to reset (IsBodyLoaded may have changed).
			OnPropertyChanged( string.Empty );

			// Existing defined-requirement references are dropped before the items are read. The
			// switch skips any item name other than the three that Save writes.
			mDefinedRequirements.ClearReferences();
			string item;
			while( ( item = context.NextItem() ) != null ) {
				switch( item ) {
					case "Body": context.ReadItem( mBody ); break;
					case "DefinedRequirements": context.ReadItem( mDefinedRequirements ); break;
					case "Subsections": context.ReadItem( mSubsections ); break;
				}
			}
		}

		#endregion

		#region Subsections

		/// <summary>
		/// Saves each subsection as a nested Section item written by that section's own Save, so
		/// the whole subtree is saved recursively.
		/// </summary>
		private class SubsectionCollection: ReferenceTargetCollection<Section,Section>, IDnaSerializable {
			public SubsectionCollection( Project project ) : base( project ) {
			}

			public void Save( IDnaSerializationContext context ) {
				foreach( Section sect in this ) {
					context.WriteItem( "Section", sect );
				}
			}

			public void Load( IDnaDeserializationContext context ) {
				// The parent item is either a Section or, at the top level, the Project itself; in
				// the second case the loaded sections are attached under project.RootSection, and
				// any other parent type fails the cast.
				Section primaryParent = context.ParentItem as Section;
				Section defaultParent;
				Project project;
				if( primaryParent != null ) {
					project = primaryParent.Project;
					defaultParent = primaryParent;
				} else {
					project = ( Project )context.ParentItem;
					defaultParent = project.RootSection;
				}

				string item;
				while( ( item = context.NextItem() ) != null ) {
					if( item == "Section" ) {
						// Built with creatingNew false, so no id is allocated; ReadItem sets the
						// id, name and the rest before AddSection receives the section.
						Section newSection = new Section( project, false );
						context.ReadItem( newSection );

						// Set the parent section assignment and add to project.
						project.AddSection( newSection, -1 );
						// Both the project's section list and the parent's subsections are
						// appended to, so the saved order is kept.
						defaultParent.AddSubsection( newSection, -1 );
					}
				}
			}
		}
		#endregion

		#region Defined requirements

		private class DefinedRequirementCollection : ReferenceTargetCollection<Section,Requirement>, IDnaSerializable {
			public DefinedRequirementCollection( Project project ) : base( project ) { }

			/// <summary>
			/// Writes the references themselves, not the requirements, as Requirement items. The
			/// cast holds because every insertion in this class uses a DefinedRequirementReference.
			/// </summary>
			public void Save( IDnaSerializationContext context ) {
				int count = Count;
				for( int i = 0; i < count; i++ ) {
					DefinedRequirementReference reference = ( DefinedRequirementReference )GetReferenceAt( i );
					context.WriteItem( "Requirement", reference );
				}
			}

			public void Load( IDnaDeserializationContext context ) {
				Section owner = ( Section )context.ParentItem;
				// Reading stops at the first item not named Requirement, or at the end. Each
				// reference starts with id 0, takes its id from its own Load, and is then appended
				// and registered through addDefinedRequirement.
				while( context.NextItem() == "Requirement" ) {
					DefinedRequirementReference reference = new DefinedRequirementReference( owner, 0 );
					context.ReadItem( reference );
					owner.addDefinedRequirement( reference, -1 );
				}
			}
		}
		#endregion

		#region DefinedRequirementReference

		private class DefinedRequirementReference: ProjectReference<Section,Requirement>, IDnaSerializable {
			public DefinedRequirementReference( Section owner, long id )
				: base( owner ) {
				mId = id;
			}

			/// <summary>
			/// Returns whatever TryGetById leaves in req; callers treat null as a requirement that
			/// is missing.
			/// </summary>
			public override Requirement GetTarget( Project project ) {
				if( project == null) { throw new ArgumentNullException( "project" ); }
				Requirement req;
				project.Requirements.TryGetById( mId, out req );
				return req;
			}

			/// <inheritdoc/>
			protected override void UnlinkCore( Project project, Requirement target ) {
				// Records the position before removal so that RelinkCore can put the reference
				// back at the same index; e.g. a reference at index 2 of four goes back to index
				// 2.
				mIndex = Owner.DefinedRequirements.IndexOfReference( this );
				Owner.DefinedRequirements.RemoveReference( this );
			}

			/// <inheritdoc/>
			protected override void RelinkCore( Project project ) {
				Owner.DefinedRequirements.InsertReference( mIndex, this );
			}

			#region IDnaSerializable Members

			public void Save( IDnaSerializationContext context ) {
				// Written with the "REQ" tag and the raw requirement id; Load maps it back through
				// the project's IdProvider.
				context.WriteData( "Id", new IdPair( "REQ", mId ) );
			}

			public void Load( IDnaDeserializationContext context ) {
				mId = context.ReadMappedId( "Id", Owner.Project.IdProvider ).Value;
			}
			#endregion

			private long mId;
			private int mIndex;
		}
		#endregion

		#region SubsectionReference

		private class SubsectionReference: ProjectReference<Section,Section> {
			public SubsectionReference( Section owner, IdPair id )
				: base( owner ) {
				mId = id;
			}

			public override Section GetTarget( Project project ) {
				if( project == null ) { throw new ArgumentNullException( "project" ); }
				Section target;
				project.Sections.TryGetById( mId.Value, out target );
				return target;
			}

			/// <inheritdoc/>
			protected override void UnlinkCore( Project project, Section target ) {
				// Records the index, then removes the reference and clears the subsection's
				// parent. RelinkCore reattaches this same reference at that index through
				// AddSubsectionReference, which also takes the section away from any other parent
				// it has gained in the meantime.
				mIndex = Owner.Subsections.IndexOfReference( this );
				Owner.RemoveSubsectionReference( target, this );
			}

			/// <inheritdoc/>
			protected override void RelinkCore( Project project ) {
				Owner.AddSubsectionReference( GetTarget( project ), mIndex, this );
			}

			private IdPair mId;
			private int mIndex;
		}
		#endregion

		/// The parent section reference.
		private ParentSectionReference mParentSection;

		/// Name of the section.
		private string mName;

		/// Date and time section was created.
		private DateTimeOffset mCreatedDate;

		/// The requirements defined in this section.
		private DefinedRequirementCollection mDefinedRequirements;

		/// Section data.
		private Documents.DocumentData mBody;

		/// Whether this section is hidden.
		private bool mIsHidden;

		/// Whether this section should start on a new page.
		private bool mStartOnNewPage;

		/// Whether to combine child section relations.
		private bool mCombineChildSectionRelations;

		/// The cached depth of the section.
		private int? mDepth;

		/// The subsections of this section.
		private SubsectionCollection mSubsections;
		#region ParentSectionReference

		/// <summary>
		/// Holds the parent's raw id and is registered by the ParentSectionInternal setter;
		/// unlinking it removes the whole section from the project rather than just the parent
		/// link.
		/// </summary>
		private class ParentSectionReference: ProjectReference<Section,Section> {
			public ParentSectionReference( Section owner, long id )
				: base( owner ) {
				mId = id;
			}

			public override Section GetTarget( Project project ) {
				if( project == null ) { throw new ArgumentNullException( "project" ); }
				Section target;
				project.Sections.TryGetById( mId, out target );
				return target;
			}

			/// <summary>
			/// Gets the target of this reference.
			/// </summary>
			/// <returns>
			/// The referenced object, or the root section if the object could not
			/// be found.
			/// </returns>
			internal Section GetTargetInternal( Project project ) {
				Section target = GetTarget( project );
				if( target != null ) { return target; }
				return project.RootSection;
			}

			/// <inheritdoc/>
			protected override void UnlinkCore( Project project, Section target ) {
				if( project == null ) { throw new ArgumentNullException( "project" ); }
				project.RemoveSection( Owner );
				// We don't notify this section that it has lost its parent;
				// that would cause it to remove itself from yet another project -
				// we don't know whether it wants us to do that.
			}

			/// <inheritdoc/>
			protected override void RelinkCore( Project project ) {
				if( project == null ) { throw new ArgumentNullException( "project" ); }
				// Adds the section back at the end of the project's sections and reattaches this
				// same reference directly, bypassing ParentSectionInternal: no new reference is
				// registered and no ParentSection notification is raised. The subtree's depths are
				// then computed again.
				project.AddSection( Owner, -1 );
				// Just set this one; SectionCollection will not know
				// we added because he isn't told (backdoor).
				Owner.mParentSection = this;
				Owner.resetDepth();
			}

			private long mId;
		}
		#endregion

		#region IDocumentSource Members

		/// <summary>
		/// These explicit IDocumentSource members forward to Name, IsBodyLoaded, GetBody and
		/// LoadBody.
		/// </summary>
		[SuppressMessage( "Microsoft.Design", "CA1033" )]
		string IDocumentSource.Title { get { return Name; } }

		[SuppressMessage( "Microsoft.Design", "CA1033" )]
		bool IDocumentSource.IsContentLoaded { get { return IsBodyLoaded; } }

		[SuppressMessage( "Microsoft.Design", "CA1033" )]
		byte[] IDocumentSource.GetContent() { return GetBody(); }

		[SuppressMessage( "Microsoft.Design", "CA1033" )]
		void IDocumentSource.LoadContent( ProjectStorage storage ) { LoadBody( storage ); }
		#endregion
	}

	internal class SectionRequirement {
		public SectionRequirement() {
		}
	}
}
