/*
 * Moves one custom property definition, found by Id, to a new position in the project's list, and
 * moves it back on Undo. Execute records the definition's current index before asking the project
 * to move it. Undo looks the definition up again by id and moves it to that saved index. Id and
 * NewIndex are locked once the action has executed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
  /// <summary>
  /// Represents a user action to move a custom property definition in the display order.
  /// </summary>
  public class MoveCustomPropertyDefinitionAction : ISystemAction
  {
    private Int64 mId;
    private Int32 mNewIndex;
    /// <summary>
    /// Rewritten on every Execute, including a redo, so Undo returns to the position held just
    /// before the latest move. For example, a definition at index 2 moved to 0 saves 2, and Undo
    /// passes 2 back to MoveCustomPropertyDefinition.
    /// </summary>
    private Int32 mOldIndex;
    private Boolean mHasExecuted;

    /// <summary>
    /// Starts at -1, the default target, which means the begin-or-end move described on NewIndex.
    /// </summary>
    public MoveCustomPropertyDefinitionAction() { mNewIndex = -1; }

    /// <summary>
    /// Gets a value indicating whether the action has already been executed once.
    /// </summary>
    public Boolean HasExecuted
    {
      get { return mHasExecuted; }
    }

    /// <summary>
    /// Gets or sets the custom property definition to move.
    /// </summary>
    /// <value>
    /// The (unique) identifier of the custom property definition to be moved.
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
    /// <summary>
    /// Gets or sets the new index of the custom property definition.
    /// </summary>
    /// <value>The new index of the specified custom property definition, if the constant -1,
    /// the custom property definition is moved to the begin or end of the list of custom
    /// property definitions, depending on whether this is a move up or a move down.</value>
    public Int32 NewIndex
    {
      get { return mNewIndex; }
      set
      {
        if (HasExecuted)
          throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
        mNewIndex = value;
      }
    }

    #region ISystemAction Members
    public String Description
    {
      get { return Resources.CustomPropertyDefinition_MoveAction; }
    }
    public IEnumerable<ActionEffect> GetEffects(ActionContext context)
    {
      yield return new ActionEffect(ActionEffectType.Move, new IdPair("PRC", mId));
    }
    public void Execute(ActionContext context)
    {
      if (context == null)
        throw new ArgumentNullException("context");

      // The definition is fetched by id on every run, so the action holds no reference to it
      // between Execute and Undo.
      var definition = context.Project.CustomPropertyDefinitions.GetById(mId);

      // Save the original index for possible undo later.
      mOldIndex = context.Project.CustomPropertyDefinitions.IndexOf(definition);

      // Let the project take care of moving the object.
      context.Project.MoveCustomPropertyDefinition(definition, mNewIndex);

      // Set only after the move returns. If the project throws, the action stays unexecuted, its
      // properties stay editable and Undo refuses to run.
      mHasExecuted = true;
    }
    public void Undo(ActionContext context)
    {
      if (context == null)
        throw new ArgumentNullException("context");

      if (!HasExecuted)
        throw new InvalidOperationException(Resources.InvalidOperationException_UndoBeforeExecute);

      var definition = context.Project.CustomPropertyDefinitions.GetById(mId);

      // Let the project move the definition back to the original index.
      context.Project.MoveCustomPropertyDefinition(definition, mOldIndex);
    }
    #endregion
  }
}
