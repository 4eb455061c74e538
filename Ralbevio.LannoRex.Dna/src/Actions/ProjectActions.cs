/*
 * Builds undoable actions that each change one project-wide setting: a name, a weight, a page
 * setup or the default tab size. Each public factory creates a private subclass of a generic base
 * and sets only its new value, and the base does the rest. On the first Execute the base reads and
 * keeps the current value through the subclass's GetValue, then writes the new one through
 * SetValue. Undo writes the kept value back. Most subclasses let a later action of the exact same
 * type fold its new value into an earlier one, until Seal is called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
  /// <summary>
  /// The factories return only ISystemAction and the concrete types are private. Callers therefore
  /// reach merging and sealing only through the IMergableSystemAction interface that the base
  /// implements.
  /// </summary>
  public static class ProjectActions
  {
    #region Public Methods

    /// <summary>
    /// Creates an <see cref="ISystemAction"/> that can be executed to set the value of
    /// the <see cref="Project.Name"/> property.
    /// </summary>
    /// <param name="value">The value to assign to the <see cref="Project.Name"/> property.</param>
    /// <returns>An <see cref="ISystemAction"/> instance that represents the specified set name action.</returns>
    public static ISystemAction Name(string value)
    {
      return new NameAction() { NewValue = value };
    }

    /// <summary>
    /// Creates an <see cref="ISystemAction"/> that can be executed to set the value of
    /// the <see cref="Project.CompanyName"/> property.
    /// </summary>
    /// <param name="value">The value to assign to the <see cref="Project.CompanyName"/> property.</param>
    /// <returns>An <see cref="ISystemAction"/> instance that represents the specified set name action.</returns>
    public static ISystemAction CompanyName(string value)
    {
      return new CompanyNameAction() { NewValue = value };
    }

    /// <summary>
    /// Creates an <see cref="ISystemAction"/> that can be executed to set the value of
    /// the <see cref="Project.AuthorName"/> property.
    /// </summary>
    /// <param name="value">The value to assign to the <see cref="Project.AuthorName"/> property.</param>
    /// <returns>An <see cref="ISystemAction"/> instance that represents the specified set name action.</returns>
    public static ISystemAction AuthorName(string value)
    {
      return new AuthorNameAction() { NewValue = value };
    }

    /// <summary>
    /// Creates an <see cref="ISystemAction"/> that can be executed to set the value of
    /// the <see cref="Project.PriorityWeight"/> property.
    /// </summary>
    /// <param name="value">The value to assign to the <see cref="Project.PriorityWeight"/> property.</param>
    /// <returns>An <see cref="ISystemAction"/> instance that represents the specified set name action.</returns>
    public static ISystemAction PriorityWeight(int value)
    {
      // No range check is made here. The weight reaches Project.PriorityWeight only when the
      // action executes, so a value the project rejects fails at Execute, not at creation.
      return new PriorityWeightAction() { NewValue = value };
    }

    /// <summary>
    /// Creates an <see cref="ISystemAction"/> that can be executed to set the value of
    /// the <see cref="Project.EffortWeight"/> property.
    /// </summary>
    /// <param name="value">The value to assign to the <see cref="Project.EffortWeight"/> property.</param>
    /// <returns>An <see cref="ISystemAction"/> instance that represents the specified set value action.</returns>
    public static ISystemAction EffortWeight(int value)
    {
      return new EffortWeightAction() { NewValue = value };
    }

    /// <summary>
    /// Creates an <see cref="ISystemAction"/> that can be executed to set the value of
    /// the <see cref="Project.RiskWeight"/> property.
    /// </summary>
    /// <param name="value">The value to assign to the <see cref="Project.RiskWeight"/> property.</param>
    /// <returns>An <see cref="ISystemAction"/> instance that represents the specified set value action.</returns>
    public static ISystemAction RiskWeight(int value)
    {
      return new RiskWeightAction() { NewValue = value };
    }

    /// <summary>
    /// Creates an <see cref="ISystemAction"/> that can be executed to set the value of
    /// the <see cref="Project.PageSetup"/> property.
    /// </summary>
    /// <param name="value">The value to assign to the <see cref="Project.PageSetup"/> property.</param>
    /// <returns>An <see cref="ISystemAction"/> instance that represents the specified set value action.</returns>
    public static ISystemAction PageSetup(PageSetupInfo value)
    {
      // The action created here never merges, because PageSetupAction keeps the base CanMergeCore,
      // which returns false. Each page setup change therefore stays a separate undo step.
      return new PageSetupAction() { NewValue = value };
    }

    /// <summary>
    /// Creates an <see cref="ISystemAction"/> that can be executed to set the value of
    /// the <see cref="Project.ReportPageSetup"/> property.
    /// </summary>
    /// <param name="value">The value to assign to the <see cref="Project.ReportPageSetup"/> property.</param>
    /// <returns>An <see cref="ISystemAction"/> instance that represents the specified set value action.</returns>
    public static ISystemAction ReportPageSetup(PageSetupInfo value)
    {
      // Like PageSetup, this action keeps the base CanMergeCore, so report page setup changes are
      // never combined with each other.
      return new ReportPageSetupAction() { NewValue = value };
    }

    /// <summary>
    /// Creates an <see cref="ISystemAction"/> that can be executed to set the value of
    /// the <see cref="Project.DefaultTabSize"/> property.
    /// </summary>
    /// <param name="value">The value to assign to the <see cref="Project.DefaultTabSize"/> property.</param>
    /// <returns>An <see cref="ISystemAction"/> instance that represents the specified set value action.</returns>
    public static ISystemAction DefaultTabSize(float value)
    {
      return new DefaultTabSizeAction() { NewValue = value };
    }
    #endregion

    #region Inner Project Types
    /// <summary>
    /// Template for every project setting action. Subclasses supply Description, GetValue and
    /// SetValue, and may override CanMergeCore and MergeCore. The old value is captured from
    /// context.Project at the first Execute rather than at construction, so an action can be built
    /// before the project state it will restore is known.
    /// </summary>
    private abstract class ProjectAction<TValue> : IMergableSystemAction
    {
      /// <summary>
      /// Both flags pack into one byte, and they are independent: an executed and sealed action
      /// holds 0x03, and an action can be sealed before it ever runs.
      /// </summary>
      [Flags]
      private enum States : byte
      {
        None,
        HasExecuted = 0x01,
        IsSealed = 0x02,
      }

      private TValue mNewValue;
      /// <summary>
      /// Holds the project's value as read on the first Execute. Later executions never overwrite
      /// it, because HasExecuted is never cleared in this code. Undo therefore always returns to
      /// the state before the very first run.
      /// </summary>
      private TValue mOldValue;
      private States mState;

      public abstract String Description { get; }
      protected abstract TValue GetValue(Project target);
      protected abstract void SetValue(Project target, TValue value);

      protected ProjectAction() { }

      public TValue NewValue
      {
        get { return mNewValue; }
        set
        {
          // Once the action has executed, the new value is locked against outside edits, because a
          // redo replays mNewValue. Merging goes through ReplaceNewValue instead, which skips this
          // check.
          if (HasExecuted)
            throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
          mNewValue = value;
        }
      }
      public Boolean HasExecuted
      {
        // Masking with the flag before comparing keeps other bits from affecting the result. For
        // example, state 0x03 & 0x01 gives 0x01, so the result is true.
        get { return (mState & States.HasExecuted) == States.HasExecuted; }
        private set
        {
          if (value)
            mState |= States.HasExecuted;
          else
            mState &= ~States.HasExecuted;
        }
      }
      protected Boolean IsSealed
      {
        get { return (mState & States.IsSealed) == States.IsSealed; }
        private set
        {
          if (value)
            mState |= States.IsSealed;
          else
            mState &= ~States.IsSealed;
        }
      }

      /// <summary>
      /// Reports a single ChangeProperties effect whose IdPair is the default value rather than a
      /// specific item's id, since these actions change the project itself.
      /// </summary>
      public virtual IEnumerable<ActionEffect> GetEffects(ActionContext context)
      {
        yield return new ActionEffect(ActionEffectType.ChangeProperties, default(IdPair));
      }
      /// <summary>
      /// Unlike the NewValue setter, this does not check HasExecuted. MergeCore can therefore fold
      /// a later edit into an action that has already executed, and the next Execute applies the
      /// merged value.
      /// </summary>
      protected void ReplaceNewValue(TValue value)
      {
        mNewValue = value;
      }

      public void Execute(ActionContext context)
      {
        if (context == null)
          throw new ArgumentNullException("context");

        var target = context.Project;
        // The read has to come before the write. Otherwise the saved value would already equal the
        // new one, and Undo would change nothing.
        if (!HasExecuted) {
          // Save the current value so we can undo without passing it in later.
          mOldValue = GetValue(target);
          SetValue(target, mNewValue);
          // HasExecuted is set only after SetValue returns. If the Project setter throws, the
          // action stays unexecuted, NewValue stays editable and Undo refuses to run.
          HasExecuted = true;
        }
        else
          SetValue(target, mNewValue);
      }
      public void Undo(ActionContext context)
      {
        if (context == null)
          throw new ArgumentNullException("context");
        if (!HasExecuted)
          throw new InvalidOperationException(Resources.InvalidOperationException_UndoBeforeExecute);
        // Undo writes the saved value back through the same SetValue path and does not change any
        // state. Calling it twice just writes the same old value twice.
        SetValue(context.Project, mOldValue);
      }
      /// <summary>
      /// The default rejects every merge. A subclass that does not override it always gets false
      /// from CanMerge and an ArgumentException from Merge.
      /// </summary>
      protected virtual Boolean CanMergeCore(ISystemAction actionToMerge)
      {
        return false;
      }
      protected virtual void MergeCore(ISystemAction actionToMerge) { }

      /// <summary>
      /// Sealing is one-way: nothing in this code clears IsSealed, so a sealed action rejects every
      /// later merge.
      /// </summary>
      public void Seal()
      {
        IsSealed = true;
      }
      public Boolean CanMerge(ISystemAction actionToMerge)
      {
        // If a null action or the associated IsSealed flag is set, then we can't merge.
        // Specific actions will test for more advanced criteria in their overridden version
        // of this method.
        return !IsSealed && actionToMerge != null && CanMergeCore(actionToMerge);
      }
      /// <summary>
      /// The checks run in a fixed order: null, then sealed, then compatibility. A sealed action
      /// throws InvalidOperationException even for an incompatible argument, and MergeCore runs
      /// only when all three checks pass.
      /// </summary>
      public void Merge(ISystemAction actionToMerge)
      {
        if (actionToMerge == null)
          throw new ArgumentNullException("actionToMerge");

        if (IsSealed)
          throw new InvalidOperationException(Resources.InvalidOperationException_ActionIsSealed);

        if (!CanMergeCore(actionToMerge))
          throw new ArgumentException(Resources.ArgumentException_ActionCannotBeMerged);
        MergeCore(actionToMerge);
      }

      /// <summary>
      /// Compares exact runtime types. Two actions with the same TValue, such as NameAction and
      /// CompanyNameAction, never count as the same property.
      /// </summary>
      protected Boolean IsSamePropertyAction(ISystemAction actionToTest)
      {
        return actionToTest != null && actionToTest.GetType() == GetType();
      }
    }
    /// <summary>
    /// The subclasses differ only in which Project property they read and write and in their
    /// description resource. Each one that merges keeps the later action's new value and the
    /// earlier action's saved old value.
    /// </summary>
    private class NameAction : ProjectAction<String>
    {
      public override String Description
      {
        get { return Resources.Project_SetNameAction; }
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override String GetValue(Project target)
      {
        return target.Name;
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override void SetValue(Project target, String value)
      {
        target.Name = value;
      }
      protected override Boolean CanMergeCore(ISystemAction actionToMerge)
      {
        return IsSamePropertyAction(actionToMerge);
      }
      /// <summary>
      /// The cast relies on Merge having already passed CanMergeCore, which ensures the exact type.
      /// Example: Name set from "A" to "B" and executed keeps the old value "A". Merging a later
      /// action with "C" leaves NewValue "C", so Undo of the merged action goes straight back to
      /// "A".
      /// </summary>
      protected override void MergeCore(ISystemAction actionToMerge)
      {
        ReplaceNewValue(((NameAction)actionToMerge).NewValue);
      }
    }
    private class CompanyNameAction : ProjectAction<String>
    {
      public override String Description
      {
        get { return Resources.Project_SetCompanyNameAction; }
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override String GetValue(Project target)
      {
        return target.CompanyName;
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override void SetValue(Project target, String value)
      {
        target.CompanyName = value;
      }
      protected override Boolean CanMergeCore(ISystemAction actionToMerge)
      {
        return IsSamePropertyAction(actionToMerge);
      }
      protected override void MergeCore(ISystemAction actionToMerge)
      {
        ReplaceNewValue(((CompanyNameAction)actionToMerge).NewValue);
      }
    }
    private class AuthorNameAction : ProjectAction<String>
    {
      public override String Description
      {
        get { return Resources.Project_SetAuthorNameAction; }
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override String GetValue(Project target)
      {
        return target.AuthorName;
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override void SetValue(Project target, String value)
      {
        target.AuthorName = value;
      }
      protected override Boolean CanMergeCore(ISystemAction actionToMerge)
      {
        return IsSamePropertyAction(actionToMerge);
      }
      protected override void MergeCore(ISystemAction actionToMerge)
      {
        ReplaceNewValue(((AuthorNameAction)actionToMerge).NewValue);
      }
    }
    /// <summary>
    /// Merging keeps only the last weight. For example, actions setting 3, then 5, then 7 merge
    /// into one action that sets 7 and undoes to the first action's saved value.
    /// </summary>
    private class PriorityWeightAction : ProjectAction<Int32>
    {
      public override String Description
      {
        get { return Resources.Project_SetPriorityWeightAction; }
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override Int32 GetValue(Project target)
      {
        return target.PriorityWeight;
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override void SetValue(Project target, Int32 value)
      {
        target.PriorityWeight = value;
      }
      protected override Boolean CanMergeCore(ISystemAction actionToMerge)
      {
        return IsSamePropertyAction(actionToMerge);
      }
      protected override void MergeCore(ISystemAction actionToMerge)
      {
        ReplaceNewValue(((PriorityWeightAction)actionToMerge).NewValue);
      }
    }
    private class EffortWeightAction : ProjectAction<Int32>
    {
      public override String Description
      {
        get { return Resources.Project_SetEffortWeightAction; }
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override Int32 GetValue(Project target)
      {
        return target.EffortWeight;
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override void SetValue(Project target, Int32 value)
      {
        target.EffortWeight = value;
      }
      protected override Boolean CanMergeCore(ISystemAction actionToMerge)
      {
        return IsSamePropertyAction(actionToMerge);
      }
      protected override void MergeCore(ISystemAction actionToMerge)
      {
        ReplaceNewValue(((EffortWeightAction)actionToMerge).NewValue);
      }
    }
    private class RiskWeightAction : ProjectAction<Int32>
    {
      public override String Description
      {
        get { return Resources.Project_SetRiskWeightAction; }
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override Int32 GetValue(Project target)
      {
        return target.RiskWeight;
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override void SetValue(Project target, Int32 value)
      {
        target.RiskWeight = value;
      }
      protected override Boolean CanMergeCore(ISystemAction actionToMerge)
      {
        return IsSamePropertyAction(actionToMerge);
      }
      protected override void MergeCore(ISystemAction actionToMerge)
      {
        ReplaceNewValue(((RiskWeightAction)actionToMerge).NewValue);
      }
    }
    private class PageSetupAction : ProjectAction<PageSetupInfo>
    {
      public override String Description
      {
        get { return Resources.Project_SetPageSetupAction; }
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override PageSetupInfo GetValue(Project target)
      {
        return target.PageSetup;
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override void SetValue(Project target, PageSetupInfo value)
      {
        target.PageSetup = value;
      }
    }
    private class ReportPageSetupAction : ProjectAction<PageSetupInfo>
    {
      public override String Description
      {
        get { return Resources.Project_SetReportPageSetupAction; }
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override PageSetupInfo GetValue(Project target)
      {
        return target.ReportPageSetup;
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override void SetValue(Project target, PageSetupInfo value)
      {
        target.ReportPageSetup = value;
      }
    }
    /// <summary>
    /// Merging replaces the float outright, with no tolerance or accumulation, so 0.5 followed by
    /// 0.75 yields one action that sets 0.75.
    /// </summary>
    private class DefaultTabSizeAction : ProjectAction<Single>
    {
      public override String Description
      {
        get { return Resources.Project_DefaultTabSizeAction; }
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override Single GetValue(Project target)
      {
        return target.DefaultTabSize;
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override void SetValue(Project target, Single value)
      {
        target.DefaultTabSize = value;
      }
      protected override Boolean CanMergeCore(ISystemAction actionToMerge)
      {
        return IsSamePropertyAction(actionToMerge);
      }
      protected override void MergeCore(ISystemAction actionToMerge)
      {
        ReplaceNewValue(((DefaultTabSizeAction)actionToMerge).NewValue);
      }
    }
    #endregion
  }
}
