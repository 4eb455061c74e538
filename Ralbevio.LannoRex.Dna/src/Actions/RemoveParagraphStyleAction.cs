/*
 * Removes one paragraph style, found by its Id, from the project's document styles and puts it
 * back on Undo. The first Execute resolves the style and keeps the object, which also marks the
 * action as executed. Every Execute records the style's current index just before removing it, and
 * Undo reinserts the kept object at that index.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
  /// <summary>
  /// Represents a user action to remove a <see cref="ParagraphStyle"/> from the document.
  /// </summary>
  public class RemoveParagraphStyleAction : ISystemAction
  {
    /// <summary>
    /// Non-null only after a successful first Execute, and its presence serves as the HasExecuted
    /// flag. A failed lookup leaves the action unexecuted and Id still editable.
    /// </summary>
    private ParagraphStyle mSavedStyle;
    private Int32 mSavedIndex;
    private Int64 mId;

    public RemoveParagraphStyleAction() { }

    /// <summary>
    /// Gets or sets the unique identifier of the <see cref="ParagraphStyle"/> object that to remove.
    /// </summary>
    /// <value>
    /// A unique number that identifies the <see cref="ParagraphStyle"/> object to be removed.
    /// </value>
    public Int64 Id
    {
      get { return mId; }
      set
      {
        if (HasExecuted)
          throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
        mId = value;
      }
    }

    #region ISystemAction Members

    /// <summary>
    /// Gets a value indicating whether the action has already been executed once.
    /// </summary>
    public Boolean HasExecuted
    {
      get { return mSavedStyle != null; }
    }
    /// <summary>
    /// Gets a description of the action that has been or is about to be performed on the model.
    /// </summary>
    public String Description
    {
      get { return Resources.ParagraphStyle_RemoveAction; }
    }
    public IEnumerable<ActionEffect> GetEffects(ActionContext context)
    {
      yield return new ActionEffect(ActionEffectType.Remove, new IdPair("STL", mId));
    }
    public void Execute(ActionContext context)
    {
      if (context == null)
        throw new ArgumentNullException("context");

      if (!HasExecuted) {
        // The as cast yields null for an id that names a style which is not a ParagraphStyle, so
        // that case fails with the invalid-id exception.
        mSavedStyle = context.Project.DocumentStyles.GetById(mId) as ParagraphStyle;
        if (mSavedStyle == null)
          throw new InvalidOperationException(Resources.InvalidOperationException_InvalidParagraphStyleId);
      }
      // The index must be read before removal, since afterwards the style is no longer in the
      // list. It is read again on every redo, so Undo reinserts at the position from the latest
      // removal.
      mSavedIndex = context.Project.DocumentStyles.IndexOf(mSavedStyle);
      context.Project.RemoveDocumentStyle(mSavedStyle);
    }
    public void Undo(ActionContext context)
    {
      if (context == null)
        throw new ArgumentNullException("context");

      if (!HasExecuted)
        throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
      context.Project.AddDocumentStyle(mSavedStyle, mSavedIndex);
    }

    #endregion
  }
}
