/*
 * Removes one character style, found by its Id, from the project's document styles and restores it
 * on Undo. The first Execute looks the style up and keeps the object, and keeping it is what marks
 * the action as executed. Each Execute records where the style sits right before removing it, and
 * Undo adds the same object back at that index.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
  /// <summary>
  /// Represents a user action to remove a <see cref="CharacterStyle"/> from the document.
  /// </summary>
  public class RemoveCharacterStyleAction : ISystemAction
  {
    /// <summary>
    /// Stays null until a first Execute succeeds, and HasExecuted is derived from it. A lookup that
    /// throws leaves Id open to change.
    /// </summary>
    private CharacterStyle mSavedStyle;
    private Int32 mSavedIndex;
    private Int64 mId;

    public RemoveCharacterStyleAction() { }

    /// <summary>
    /// Gets or sets the unique identifier of the <see cref="CharacterStyle"/> object that to remove.
    /// </summary>
    /// <value>
    /// A unique number that identifies the <see cref="CharacterStyle"/> object to be removed.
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
      get { return Resources.CharacterStyle_RemoveAction; }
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
        // Because of the as cast, an id that resolves to a paragraph style rather than a
        // CharacterStyle leaves null and throws the invalid-character-style exception.
        mSavedStyle = context.Project.DocumentStyles.GetById(mId) as CharacterStyle;
        if (mSavedStyle == null)
          throw new InvalidOperationException(Resources.InvalidOperationException_InvalidCharacterStyleId);
      }
      // Reading the index has to precede RemoveDocumentStyle. Repeating it on each redo keeps Undo
      // tied to the position the style had at its most recent removal.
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
