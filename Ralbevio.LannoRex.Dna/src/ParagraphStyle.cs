/*
 * Models a paragraph style that keeps its own locked formatting, combines it with its ancestors'
 * formatting on request, and points at the style for the next paragraph. The next-paragraph style
 * is stored as an id-based reference registered with the project's ReferenceManager, so the
 * reference can later be unlinked or relinked. When no reference is held, the Normal standard
 * style applies. Load restores the id first, then the standard id or name and parent, then the
 * following style, and only then the formatting items. Those items are applied through the direct
 * setters.
 */
#region Using Directives

using System;
using System.Globalization;

using Ralbevio.LannoRex.Dna.Properties;
using Ralbevio.LannoRex.Dna.Serialization;

#endregion

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>
	/// Represents the formatting styles for paragraphs in a project.
	/// </summary>
	[BindingFacadeAttribute(true)]
	public class ParagraphStyle : DocumentStyle, IDnaSerializable
	{
		#region Constructors

		/// <summary>
		/// With creatingNew, the style gets a fresh id from the project's IdProvider; otherwise the
		/// id is set later by Load through SetSpecificId. Formatting always starts as an empty,
		/// locked ParagraphStyleInfo, so the property is never null.
		/// </summary>
		internal ParagraphStyle(Project project, bool creatingNew)
			: base(project)
		{
			if (creatingNew)
				SetNewId(project.IdProvider);
			mParagraphFormatting = new ParagraphStyleInfo();
			mParagraphFormatting.Lock();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the paragraph formatting of this <see cref="ParagraphStyle"/>.
		/// </summary>
		/// <value>The paragraph formatting that is unique to this style.</value>
		[FacadeAccessAttribute(FacadeAccess.Both, typeof(Actions.DocumentStylePropertyActions), "ParagraphFormatting")]
		public ParagraphStyleInfo ParagraphFormatting
		{
			get { return mParagraphFormatting; }
			// The value is cloned before locking, so the caller's instance stays editable and the
			// stored copy cannot be changed behind the style's back. Passing the currently stored
			// instance returns early without a change notification.
			internal set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				if (value == mParagraphFormatting)
					return;

				ParagraphStyleInfo formatting = value.Clone();
				formatting.Lock();
				mParagraphFormatting = formatting;
				OnPropertyChanged("ParagraphFormatting");
			}
		}

		/// <summary>
		/// Gets the style that is applied to paragraphs following this style.
		/// </summary>
		/// <value>The style that is applied to paragraphs following this style.</value>
		/// <remarks>If no following style is set, the built-in Normal style is in effect.</remarks>
		[FacadeAccessAttribute(FacadeAccess.Both, typeof(Actions.DocumentStylePropertyActions), "FollowingStyle")]
		public ParagraphStyle FollowingStyle
		{
			// A null reference means no explicit following style, so Normal is returned. The
			// target is cast with as, so a target that is not a ParagraphStyle yields null.
			get
			{
				if (mFollowingStyle != null)
					return mFollowingStyle.GetTarget(Project);
				else
					return (ParagraphStyle)Project.GetStandardStyle(StandardStyleId.Normal);
			}
			internal set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				if (value.Project != Project)
					throw new ArgumentException(Resources.ArgumentException_DocumentStyleHasDifferentProject, "value");

				// This compares against the effective style, so assigning Normal to a style with
				// no reference is a no-op and raises no notification.
				ParagraphStyle existingStyle = FollowingStyle;
				if (existingStyle != value)
				{
					// remove the old following Style
					if (mFollowingStyle != null)
						Project.ReferenceManager.UnregisterReference(mFollowingStyle);

					// register a new one
					if (value != Project.GetStandardStyle(StandardStyleId.Normal))
					{
						// Normal is never stored as a reference; choosing it clears
						// mFollowingStyle so the getter's fallback supplies it.
						mFollowingStyle = new FollowingStyleReference(this, value.Id);
						Project.ReferenceManager.RegisterReference(mFollowingStyle);
					}
					else
						mFollowingStyle = null;

					OnPropertyChanged("FollowingStyle");
				}
			}
		}

		#endregion

		#region Public Methods

		/// <overloads>Creates a <see cref="ParagraphStyleInfo"/> that represents the combined formatting for the style and its ancestors.</overloads>
		/// <summary>
		/// Creates a <b>ParagraphStyleInfo</b> that represents the combined formatting for
		/// the style and its ancestors.
		/// </summary>
		/// <remarks>
		/// The <b>ParagraphStyleInfo</b> returned is a snapshot of the style and its ancestors at the time of the call.
		/// Changes to the style afterwards (such as adding or removing ancestors, adding or removing formattings)
		/// are not reflected in the combined <b>ParagraphStyleInfo</b>.
		/// </remarks>
		public ParagraphStyleInfo CreateCombinedParagraphFormatting()
		{
			return AddParentChainParagraphFormatting(ParagraphFormatting, (ParagraphStyle)ParentStyle);
		}

		/// <summary>
		/// Creates a <see cref="ParagraphStyleInfo"/> that represents the combination of a formatting
		/// and the formattings of all ancestor styles.
		/// </summary>
		/// <param name="baseFormatting">The formatting to be combined with formattings from ancestor styles.</param>
		/// <param name="parentStyle">The parent style.</param>
		/// <returns>A combined paragraph formatting.</returns>
		public static ParagraphStyleInfo AddParentChainParagraphFormatting(ParagraphStyleInfo baseFormatting, DocumentStyle parentStyle)
		{
			if (baseFormatting == null)
				throw new ArgumentNullException("baseFormatting");

			// The base formatting is cloned first, so its attributes take precedence. Ancestors
			// are then added nearest first, and the walk ends at the root, at a non-paragraph
			// ancestor, or once every attribute is set. For example, a child whose only parent
			// defines no further parent adds the parent's attributes, then Default if any are
			// still missing.
			ParagraphStyleInfo style = baseFormatting.Clone();
			while ((parentStyle != null) && (!style.HasAllAttributes))
			{
				ParagraphStyle paraParentStyle = parentStyle as ParagraphStyle;
				if (paraParentStyle == null)
					break;

				style.AddAttributes(paraParentStyle.ParagraphFormatting);
				parentStyle = (ParagraphStyle)paraParentStyle.ParentStyle;
			}
			if (!style.HasAllAttributes)
				style.AddAttributes(ParagraphStyleInfo.Default);

			// Locking makes the returned combination a fixed snapshot that later edits to the
			// chain cannot alter.
			style.Lock();
			return style;
		}

		#endregion

		#region DocumentStyle members

		/// <summary>
		/// Only another paragraph style counts as a valid parent here.
		/// </summary>
		internal override bool IsValidParentStyleCore(DocumentStyle parentStyle)
		{
			return (parentStyle is ParagraphStyle);
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Sets the style's <see cref="ParagraphFormatting"/> property directly, without notifying
		/// the project that the document has changed.
		/// </summary>
		/// <param name="formatting">The new formatting.</param>
		protected void SetParagraphFormattingDirect(ParagraphStyleInfo formatting)
		{
			// Unlike the property setter, this neither clones nor skips an identical value. The
			// caller's own instance is locked and stored, so it becomes read-only for the caller
			// too.
			if (formatting == null)
				throw new ArgumentNullException("formatting");

			formatting.Lock();
			mParagraphFormatting = formatting;
			OnPropertyChanged("ParagraphFormatting");
		}

		#endregion

		#region Temp/internal code

		internal override void ChangeParentFormatting(DocumentStyle oldParent, DocumentStyle newParent)
		{
			// The base call runs first so that CreateCombinedParagraphFormatting below sees the
			// chain as it stands after the change.
			base.ChangeParentFormatting(oldParent, newParent);

			// The new parent formatting may have changed how the new attributes are combined with the
			// current parent chain. Also the parent chain could have changed.
			ParagraphStyleInfo formatting1 = CreateCombinedParagraphFormatting();
			// formatting2 is what the new parent chain supplies on its own; the style keeps only
			// what GetDifferences finds between its effective formatting and that.
			ParagraphStyleInfo formatting2 = AddParentChainParagraphFormatting(
				((ParagraphStyle)newParent).ParagraphFormatting, (ParagraphStyle)newParent.ParentStyle);
			ParagraphFormatting = formatting1.GetDifferences(formatting2);
		}

		/// <summary>
		/// Sets the following style to the style with the given id. The reference is registered by id
		/// because the following style may not be loaded yet at the time the style is loaded.
		/// </summary>
		/// <param name="id">The id associated with the following style.</param>
		internal void SetFollowingStyleById(long? id)
		{
			// remove the old following Style
			if (mFollowingStyle != null)
				Project.ReferenceManager.UnregisterReference(mFollowingStyle);

			// Null and 0 both mean no explicit following style, so Normal applies through the
			// getter's fallback. The old reference is always unregistered first so the manager
			// never holds two references for one style.
			if (!id.HasValue || (id.Value == 0))
				mFollowingStyle = null;
			else
			{
				// register a new one
				mFollowingStyle = new FollowingStyleReference(this, id.Value);
				Project.ReferenceManager.RegisterReference(mFollowingStyle);
			}

			OnPropertyChanged("FollowingStyle");
		}

		#endregion

		#region IDnaSerializable members

		/// <summary>
		/// Standard styles save only their standard id, while other styles save a name and optional
		/// parent. Because the FollowingStyle getter falls back to Normal, FollowingStyleId is
		/// written even when only the default applies.
		/// </summary>
		void IDnaSerializable.Save(IDnaSerializationContext context)
		{
			context.WriteData("Id", IdPair);
			if (IsStandardStyle)
				context.WriteData("StandardId", StandardId.Value.ToString());
			else
			{
				context.WriteData("Name", Name);
				if (ParentStyle != null)
					context.WriteData("ParentStyleId", ParentStyle.IdPair);
			}
			if (FollowingStyle != null)
				context.WriteData("FollowingStyleId", FollowingStyle.IdPair);

			context.WriteItem("ParagraphFormatting", ParagraphFormatting);
			context.WriteItem("CharacterFormatting", CharacterFormatting);
		}

		void IDnaSerializable.Load(IDnaDeserializationContext context)
		{
			// The saved id is mapped through the IdProvider, and the mapped value becomes this
			// style's id.
			IdPair id = context.ReadMappedId("Id", Project.IdProvider);
			SetSpecificId(id.Value);
			if (context.HasData("StandardId"))
			{
				StandardStyleId standardId = StandardStyleId.Parse(context.ReadString("StandardId"));
				if (!StandardStyleId.IsParagraphStyle(standardId))
					throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
						Resources.InvalidOperationException_MismatchedStandardStyleParagraph, standardId.Name));
				// A standard style never keeps a parent, so its parent is cleared by id 0 before
				// the standard id is set.
				SetParentStyleById(0);
				SetStandardStyleId(standardId);
			}
			else
			{
				Name = context.ReadString("Name");
				if (context.HasData("ParentStyleId"))
				{
					IdPair parentId = context.ReadMappedId("ParentStyleId", Project.IdProvider);
					SetParentStyleById(parentId.Value);
				}
				else
					SetParentStyleById(null);
			}
			if (context.HasData("FollowingStyleId"))
			{
				IdPair followingId = context.ReadMappedId("FollowingStyleId", Project.IdProvider);
				SetFollowingStyleById(followingId.Value);
			}
			else
				SetFollowingStyleById(null);

			// Items are read in whatever order they arrive, and unknown item names are skipped. A
			// missing item leaves its formatting empty.
			ParagraphStyleInfo paraInfo = new ParagraphStyleInfo();
			CharacterStyleInfo charInfo = new CharacterStyleInfo();
			while (true)
			{
				string nextItem = context.NextItem();
				if (nextItem == null)
					break;
				switch (nextItem)
				{
					case "ParagraphFormatting":
						context.ReadItem(paraInfo);
						break;
					case "CharacterFormatting":
						context.ReadItem(charInfo);
						break;
				}
			}
			// The direct setters store these fresh instances without cloning them.
			SetParagraphFormattingDirect(paraInfo);
			SetCharacterFormattingDirect(charInfo);
		}

		#endregion

		#region Local classes

		/// <summary>
		/// Holds only the target id, so the target is looked up each time and may be loaded later
		/// than the owner. UnlinkCore clears the owner's field, so the getter falls back to Normal.
		/// RelinkCore puts this reference back.
		/// </summary>
		class FollowingStyleReference : ProjectReference<ParagraphStyle, ParagraphStyle>
		{
			long mId;

			public FollowingStyleReference(ParagraphStyle owner, long targetId)
				: base(owner)
			{
				mId = targetId;
			}

			public override ParagraphStyle GetTarget(Project project)
			{
				if (project == null)
					throw new ArgumentNullException("project");

				DocumentStyle target;
				// If no style with mId is found, or the style found is not a paragraph style, the
				// method returns null.
				project.DocumentStyles.TryGetById(mId, out target);
				return (target as ParagraphStyle);
			}

			protected override void UnlinkCore(Project project, ParagraphStyle target)
			{
				Owner.mFollowingStyle = null;
				Owner.OnPropertyChanged("FollowingStyle");
			}

			protected override void RelinkCore(Project project)
			{
				Owner.mFollowingStyle = this;
				Owner.OnPropertyChanged("FollowingStyle");
			}
		}

		#endregion

		#region Private/protected Fields

		/// <summary>
		/// Always locked, and replaced as a whole rather than edited in place.
		/// </summary>
		ParagraphStyleInfo mParagraphFormatting;
		/// <summary>
		/// Null means the Normal fallback applies. Otherwise it is the reference currently
		/// registered with the project's ReferenceManager.
		/// </summary>
		ParagraphStyle.FollowingStyleReference mFollowingStyle;

		#endregion
	}
}
