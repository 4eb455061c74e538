/*
 * Base for project styles, holding a name, an optional parent reference and locked character
 * formatting. The Name setter keeps names unique case-insensitively and rejects standard names.
 * The ParentStyle setter rejects self, foreign-project, wrong-type and circular parents. A Normal
 * parent is stored as no reference, and the getter falls back to Normal. Parent links are
 * ParentStyleReference objects registered with the project's reference manager, whose Unlink and
 * Relink rebase this style's own formatting when the parent goes away or returns. Combined
 * formatting walks from this style up the parent chain, then adds the defaults.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Ralbevio.LannoRex.Dna.Actions;

namespace Ralbevio.LannoRex.Dna
{
  /// <summary>
  /// Represents a named style that can be associated with content such as characters or paragraphs.
  /// </summary>
  [DebuggerDisplay("{IdPair} ({StandardId.Value}): {Name}")]
  public abstract class DocumentStyle : ProjectItem
  {
    /// <summary>
    /// The suffix added to the file name for a document named with a value that is invalid for a style name.
    /// </summary>
    /// <remarks>
    /// This is currently used by the build component; it's defined here so the constant can also be used
    /// by document and project validation rules while we figure out how to integrate those into metadata.
    /// </remarks>
    public const string InvalidNameSuffix = "Ā";

    /// <summary>
    /// For a standard style this holds the standard name, which is what IsStandardStyle and
    /// StandardId test.
    /// </summary>
    private string mName;
    /// <summary>
    /// Null means the parent is implicitly the Normal standard style.
    /// </summary>
    private ParentStyleReference mParentStyle;
    /// <summary>
    /// Always holds a locked instance; changes replace the instance rather than edit it.
    /// </summary>
    private CharacterStyleInfo mCharacterFormatting;

    #region Initialization
    internal DocumentStyle(Project project)
      : base(project)
    {
      // Start with some common defaults to apply to all styles.
      mCharacterFormatting = new CharacterStyleInfo();
      mCharacterFormatting.Lock();

      // Find an unused name for the style as a starting point.
      if (Project.DocumentStyles != null)
      {
        // The set ignores case, matching the check in the Name setter, so a name differing only in
        // case counts as taken.
        var knownNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (DocumentStyle item in Project.DocumentStyles) knownNames.Add(item.Name);
        // Numbers 1, 2, 3 and so on are formatted into the resource pattern, and the first unused
        // result is kept; if the names for 1 and 2 exist, the loop stops at 3. The field is
        // assigned directly, bypassing the setter's checks.
        for (ulong number = 1; number <= ulong.MaxValue; number++)
        {
          mName = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.DocumentStyle_NewNameFormat, number);
          if (!knownNames.Contains(mName)) break;
        }
      }
    }
    #endregion

    #region Public methods and properties
    /// <inheritdoc />
    /// <summary>The string "STL".</summary>
    public override string IdType { get { return "STL"; } }

    /// <summary>
    /// Gets a value indicating whether this is a standard document style defined by the Dna Framework.
    /// </summary>
    public bool IsStandardStyle { get { return StandardStyleId.IsStandardName(Name); } }

    /// <summary>
    /// Gets a value indicating whether or not this style is part of the project; it could be
    /// newly created or may have been removed.
    /// </summary>
    public bool IsInProject { get { return Project.DocumentStyles.ContainsId(Id); } }

    /// <summary>
    /// Gets a value indicating this is a standard style, and gets the ID if so.
    /// </summary>
    public StandardStyleId? StandardId { get { return StandardStyleId.MapNameToId(Name); } }

    /// <summary>
    /// Gets or sets the name of the style.
    /// </summary>
    /// <exception cref="InvalidOperationException">On set, this is a standard style (as per <see cref="IsStandardStyle"/>).</exception>
    /// <exception cref="ArgumentException">On set, the value is the name for a standard style (as per <see cref="StandardStyleId"/> or another style.</exception>
    [FacadeAccess(FacadeAccess.Both, typeof(DocumentStylePropertyActions), "Name")]
    public virtual string Name
    {
      get { return mName; }
      internal set
      {
        // Standard styles are renamed only through SetStandardStyleId, never through this setter.
        if (IsStandardStyle) throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotChangeStandardStyleNames);
        if (StandardStyleId.IsStandardName(value)) throw new ArgumentException(Properties.Resources.ArgumentException_DuplicateDocumentStyleName, "value");
        foreach (DocumentStyle item in Project.DocumentStyles)
        {
          // This style is skipped, so it may be renamed to its own name with different casing.
          if (item != this && string.Compare(item.Name, value, StringComparison.OrdinalIgnoreCase) == 0) throw new ArgumentException(Properties.Resources.ArgumentException_DuplicateDocumentStyleName, "value");
        }
        // Names ending in InvalidNameSuffix are rejected. A null value skips this check.
        if (value != null && value.EndsWith(InvalidNameSuffix, StringComparison.Ordinal)) throw new ArgumentException(Properties.Resources.ArgumentException_InvalidStyleName, "value");
        // Setting the same name raises no change notification.
        if (value != mName)
        {
          mName = value;
          OnPropertyChanged("Name");
        }
      }
    }

    /// <summary>
    /// Gets or sets the parent style within the project that this style inherits from.
    /// </summary>
    /// <exception cref="ArgumentNullException">On set, <paramref name="value"/> was null.</exception>
    /// <exception cref="ArgumentException">
    /// On set, any of the following apply:
    /// <list type="numbered">
    /// <item> <paramref name="value"/> equals this style or is invalid for the concrete type (against
    /// <see cref="IsValidParentStyleCore"/>, <see cref="IsValidParentStyle"/>);
    /// <item> This and <paramref name="value"/> are associated with different projects; or
    /// <item> The requested parent style is the same as or would become a descendant of this style.
    /// </list>
    /// </exception>
    /// <exception cref="InvalidOperationException">On set, this is a standard style (as per <see cref="IsStandardStyle"/>).</exception>
    [FacadeAccess(FacadeAccess.Both, typeof(DocumentStylePropertyActions), "ParentStyle")]
    public virtual DocumentStyle ParentStyle
    {
      get
      {
        // The reference holds only an ID, so the target is looked up on each read and may come
        // back null if no style has that ID.
        if (mParentStyle != null) return mParentStyle.GetTarget(Project);
        return Project.GetStandardStyle(StandardStyleId.Normal);
      }
      internal set
      {
        if (IsStandardStyle) throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotChangeStandardStyleParents);
        if (value == null) throw new ArgumentNullException("value");
        if (value == this) throw new ArgumentException(Properties.Resources.ArgumentException_CannotParentDocumentStyleToItself, "value");
        if (value.Project != Project) throw new ArgumentException(Properties.Resources.ArgumentException_DocumentStyleHasDifferentProject, "value");
        if (!IsValidParentStyleCore(value)) throw new ArgumentException(Properties.Resources.ArgumentException_InvalidParentStyle, "value");
        if (isCircularParentStyle(value)) throw new ArgumentException(Properties.Resources.ArgumentException_CircularParentStyle, "value");
        // The comparison is with the effective parent, so assigning Normal to a style that already
        // falls back to it changes nothing.
        DocumentStyle oldValue = ParentStyle;
        if (oldValue != value)
        {
          // The old reference is unregistered first so the manager stops tracking a link that is
          // about to be replaced.
          if (mParentStyle != null) Project.ReferenceManager.UnregisterReference(mParentStyle);
          // Normal is kept implicit (null reference) instead of as a registered reference.
          if (value != Project.GetStandardStyle(StandardStyleId.Normal))
          {
            mParentStyle = new ParentStyleReference(this, value.Id);
            Project.ReferenceManager.RegisterReference(mParentStyle);
          }
          else
          {
            mParentStyle = null;
          }
          OnPropertyChanged("ParentStyle");
        }
      }
    }

    /// <summary>
    /// Gets or sets the character formatting specifically applied to this character style.
    /// </summary>
    /// <exception cref="ArgumentNullException">On set, <paramref name="value"/> was null.</exception>
    [FacadeAccess(FacadeAccess.Both, typeof(DocumentStylePropertyActions), "CharacterFormatting")]
    public CharacterStyleInfo CharacterFormatting
    {
      get { return mCharacterFormatting; }
      internal set
      {
        if (value == null) throw new ArgumentNullException("value");
        // Only reference equality is tested, so passing the current instance is a no-op.
        if (value != mCharacterFormatting)
        {
          // The value is cloned before locking, so later edits to the caller's object do not reach
          // this style and the caller's object is not locked.
          CharacterStyleInfo clonedValue = value.Clone();
          clonedValue.Lock();
          mCharacterFormatting = clonedValue;
          OnPropertyChanged("CharacterFormatting");
        }
      }
    }

    /// <summary>
    /// Creates a combined character formatting based on this character style's formatting
    /// and character formatting of this style's ancestors.
    /// </summary>
    /// <returns>The complete character formatting.</returns>
    public CharacterStyleInfo CreateCombinedCharacterFormatting()
    {
      // The chain starts from this style's own formatting and its effective parent, which is
      // Normal when none is set.
      return AddParentChainCharacterFormatting(CharacterFormatting, ParentStyle);
    }

    /// <summary>
    /// Combines the specified character formatting with additional character formatting specified
    /// in the parent chain starting with the specified parent.
    /// </summary>
    /// <param name="baseFormatting">The base formatting.</param>
    /// <param name="parentStyle">The parent style in whose <see cref="ParentStyle"/> property to begin.</param>
    /// <returns>The complete character formatting.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="baseFormatting"/> was null.</exception>
    public static CharacterStyleInfo AddParentChainCharacterFormatting(CharacterStyleInfo baseFormatting, DocumentStyle parentStyle)
    {
      if (baseFormatting == null) throw new ArgumentNullException("baseFormatting");
      // The base is cloned so the caller's formatting is not changed or locked.
      CharacterStyleInfo resultFormatting = baseFormatting.Clone();
      // Ancestors are added nearest first, and the walk stops early once every attribute is set.
      for (; parentStyle != null && !resultFormatting.HasAllAttributes; parentStyle = parentStyle.ParentStyle)
      {
        resultFormatting.AddAttributes(parentStyle.CharacterFormatting);
      }
      // CharacterStyleInfo.Default supplies whatever the chain left unset.
      if (!resultFormatting.HasAllAttributes) resultFormatting.AddAttributes(CharacterStyleInfo.Default);
      resultFormatting.Lock();
      return resultFormatting;
    }

    /// <summary>
    /// Gets a value indicating if <paramref name="parentStyle"/> is a valid parent style.
    /// </summary>
    /// <param name="parentStyle">The potential parent style.</param>
    /// <returns>True if the specified value is a valid parent style; false otherwise.</returns>
    public bool IsValidParentStyle(DocumentStyle parentStyle)
    {
      // These are the same tests as the ParentStyle setter, but the method returns false instead
      // of throwing; it does not check IsStandardStyle.
      if (parentStyle == null) return false;
      if (!IsValidParentStyleCore(parentStyle)) return false;
      if (parentStyle == this) return false;
      if (parentStyle.Project != Project) return false;
      if (isCircularParentStyle(parentStyle)) return false;
      return true;
    }

    /// <summary>
    /// Walks up from the candidate's parent and reports a cycle if this style is found. For
    /// example, if B's parent is A, giving A the parent B finds A at B.ParentStyle and returns
    /// true. The candidate being this style itself is checked separately.
    /// </summary>
    private bool isCircularParentStyle(DocumentStyle parentStyle)
    {
      for (DocumentStyle findAncestor = parentStyle.ParentStyle;
           findAncestor != null;
           findAncestor = findAncestor.ParentStyle)
      {
        if (findAncestor == this) return true;
      }
      return false;
    }

    internal abstract bool IsValidParentStyleCore(DocumentStyle parentStyle);

    /// <summary>
    /// Rebases this style's own formatting when its parent changes. It takes the full effective
    /// formatting under the current parent and the full formatting of the new parent's chain, then
    /// keeps only their differences. The new own formatting over the new chain then gives the same
    /// result as before. It must run before the parent reference is switched, because
    /// CreateCombinedCharacterFormatting reads the current parent.
    /// </summary>
    internal virtual void ChangeParentFormatting(DocumentStyle oldParent, DocumentStyle newParent)
    {
      CharacterStyleInfo combinedCharacter = CreateCombinedCharacterFormatting();
      CharacterStyleInfo differenceCharacter = AddParentChainCharacterFormatting(newParent.CharacterFormatting, newParent.ParentStyle);
      // This goes through the cloning setter, which raises the change notification.
      CharacterFormatting = combinedCharacter.GetDifferences(differenceCharacter);
    }

    #endregion

    #region Low-level methods

    /// <summary>
    /// Provides a low-level setter for the value of the character style, bypassing cloning.
    /// This is used by the serialization methods and actions.
    /// </summary>
    /// <param name="formatting">The character formatting to store.</param>
    protected void SetCharacterFormattingDirect(CharacterStyleInfo formatting)
    {
      // Unlike the property setter, the given instance is stored and locked as-is, without
      // cloning.
      if (formatting == null) throw new ArgumentNullException("formatting");
      formatting.Lock();
      mCharacterFormatting = formatting;
      OnPropertyChanged("CharacterFormatting");
    }

    /// <summary>
    /// Sets the parent style using the specified ID without checking that it is valid within the project.
    /// Setting the ID to 0 or null selects no parent reference, using the standard. 
    /// </summary>
    /// <param name="id">The ID to set.</param>
    internal void SetParentStyleById(long? id)
    {
      // Any current reference is unregistered before being replaced or cleared.
      if (mParentStyle != null) Project.ReferenceManager.UnregisterReference(mParentStyle);

      // Both null and 0 give the implicit Normal parent.
      if (!id.HasValue || id.Value == 0L)
      {
        mParentStyle = null;
      }
      else
      {
        // The ID is not checked against the project; GetTarget returns null for it if no style has
        // that ID.
        mParentStyle = new ParentStyleReference(this, id.Value);
        Project.ReferenceManager.RegisterReference(mParentStyle);
      }
      // The notification is raised even when the ID is unchanged.
      OnPropertyChanged("ParentStyle");
    }

    /// <summary>
    /// Sets the document style's name from the specified standard style ID.
    /// </summary>
    /// <param name="id">The standard ID to set.</param>
    internal void SetStandardStyleId(StandardStyleId id)
    {
      // Writing the field directly bypasses the Name setter, which rejects standard names;
      // afterwards IsStandardStyle is true. No change notification is raised.
      mName = id.Name;
    }
    #endregion

    /// <summary>
    /// A registered link from a style to its parent by ID, through which the reference manager
    /// unlinks and relinks the parent.
    /// </summary>
    private class ParentStyleReference : ProjectReference<DocumentStyle, DocumentStyle>
    {
      /// <summary>
      /// Only the ID is kept, so the target is resolved again on each GetTarget call.
      /// </summary>
      private long mId;

      public ParentStyleReference(DocumentStyle owner, long targetId)
        : base(owner)
      {
        mId = targetId;
      }

      public override DocumentStyle GetTarget(Project project)
      {
        if (project == null) throw new ArgumentNullException("project");
        DocumentStyle retVal;
        // If no style has the ID, retVal is left at its default and null is returned.
        project.DocumentStyles.TryGetById(mId, out retVal);
        return retVal;
      }

      /// <summary>
      /// Before the owner drops the link, its formatting is rebased onto Normal so its combined
      /// appearance is kept; the owner then falls back to Normal.
      /// </summary>
      protected override void UnlinkCore(Project project, DocumentStyle target)
      {
        if (project == null) throw new ArgumentNullException("project");
        Owner.ChangeParentFormatting(target, project.GetStandardStyle(StandardStyleId.Normal));
        Owner.mParentStyle = null;
        Owner.OnPropertyChanged("ParentStyle");
      }

      /// <summary>
      /// ChangeParentFormatting reads the owner's current fallback parent, so it must run before
      /// the reference is reinstalled. It rebases from that parent onto this reference's target.
      /// </summary>
      protected override void RelinkCore(Project project)
      {
        Owner.ChangeParentFormatting(Owner.ParentStyle, GetTarget(project));
        Owner.mParentStyle = this;
        Owner.OnPropertyChanged("ParentStyle");
      }
    }
  }
}
