/*
 * Builds undoable actions that change one property of a document style: its name, parent style,
 * character formatting, paragraph formatting or following style. Each factory records the target
 * style's Id rather than the object, and the GetTarget overrides resolve it through GetStyleById,
 * where id 0 always means the Normal standard style. Style-valued properties are also stored as
 * ids and turned back into styles inside SetValue. The name action and the two formatting actions
 * override CanMergeCore to merge with a later action of the exact same type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
  public static class DocumentStylePropertyActions
  {
    #region Public Methods
    [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
    public static ISystemAction Name(DocumentStyle style, String value)
    {
      if (style == null)
        throw new ArgumentNullException("style");

      // Only the style is checked, so a null name is accepted. The target is kept as style.Id, so
      // the action works against whatever style carries that id when it runs.
      return new NameAction() { TargetItemId = style.Id, NewValue = value };
    }
    [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
    public static ISystemAction ParentStyle(DocumentStyle style, DocumentStyle value)
    {
      if (style == null)
        throw new ArgumentNullException("style");
      if (value == null)
        throw new ArgumentNullException("value");

      // Only the parent's Id is stored, so no null parent can be requested here. SetValue can
      // still clear the parent when it is handed a null old value.
      return new ParentStyleAction() { TargetItemId = style.Id, NewValue = value.Id };
    }
    [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
    public static ISystemAction CharacterFormatting(DocumentStyle style, CharacterStyleInfo value)
    {
      if (style == null)
        throw new ArgumentNullException("style");
      if (value == null)
        throw new ArgumentNullException("value");

      return new CharacterFormattingAction() { TargetItemId = style.Id, NewValue = value };
    }
    [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
    public static ISystemAction ParagraphFormatting(ParagraphStyle style, ParagraphStyleInfo value)
    {
      if (style == null)
        throw new ArgumentNullException("style");
      if (value == null)
        throw new ArgumentNullException("value");

      return new ParagraphFormattingAction() { TargetItemId = style.Id, NewValue = value };
    }
    [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
    public static ISystemAction FollowingStyle(ParagraphStyle style, ParagraphStyle value)
    {
      if (style == null)
        throw new ArgumentNullException("style");
      if (value == null)
        throw new ArgumentNullException("value");

      // Stores value.Id. At execution, SetValue looks the id up again with failIfNotFound true, so
      // a following style removed in the meantime makes the action throw.
      return new FollowingStyleAction() { TargetItemId = style.Id, NewValue = value.Id };
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Resolves a style id against project.DocumentStyles. When failIfNotFound is false, a missed
    /// lookup does not throw and the method returns whatever TryGetById left in result.
    /// </summary>
    private static DocumentStyle GetStyleById(Project project, Int64 id, Boolean failIfNotFound)
    {
      // ID 0 is a reserved value meaning the Normal paragraph style.
      if (id == 0)
        return project.GetStandardStyle(StandardStyleId.Normal);

      DocumentStyle result;
      if (!project.DocumentStyles.TryGetById(id, out result)) {
        if (failIfNotFound)
          throw new InvalidOperationException(Resources.InvalidOperationException_ActionTargetNotFound);
      }

      return result;
    }
    #endregion

    #region DocumentStylePropertyAction Implementations

    private abstract class DocumentStylePropertyAction<TValue> : PropertyAction<DocumentStyle, TValue>
    {
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override DocumentStyle GetTarget(ActionContext context, Boolean failIfNotFound)
      {
        return GetStyleById(context.Project, TargetItemId, failIfNotFound);
      }
    }
    private abstract class ParagraphStylePropertyAction<TValue> : PropertyAction<ParagraphStyle, TValue>
    {
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override ParagraphStyle GetTarget(ActionContext context, Boolean failIfNotFound)
      {
        // A direct cast: a null from GetStyleById passes through, but an id naming a style that is
        // not a ParagraphStyle throws InvalidCastException.
        return (ParagraphStyle)GetStyleById(context.Project, TargetItemId, failIfNotFound);
      }
    }
    private class NameAction : DocumentStylePropertyAction<String>, IMergableSystemAction
    {
      public override String Description
      {
        // The description embeds the new name using the current culture, so it reflects NewValue
        // at the moment it is read.
        get { return String.Format(CultureInfo.CurrentCulture, Resources.DocumentStyle_ChangeNameAction, NewValue); }
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override String GetValue(DocumentStyle target)
      {
        return target.Name;
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override void SetValue(DocumentStyle target, String value)
      {
        target.Name = value;
      }
      protected override Boolean CanMergeCore(ISystemAction actionToMerge)
      {
        return IsSamePropertyAction(actionToMerge);
      }
      protected override void MergeCore(ISystemAction actionToMerge)
      {
        ReplaceNewValue(((NameAction)actionToMerge).NewValue);
      }
    }
    private class ParentStyleAction : DocumentStylePropertyAction<Int64?>
    {
      public override String Description
      {
        // NewValue here is a nullable id, so the description shows the parent's number, not its
        // name.
        get { return String.Format(CultureInfo.CurrentCulture, Resources.DocumentStyle_ChangeParentStyleAction, NewValue); }
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override Int64? GetValue(DocumentStyle target)
      {
        // A style with no parent yields null, which SetValue maps back to no parent.
        if (target.ParentStyle != null)
          return target.ParentStyle.Id;
        return null;
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override void SetValue(DocumentStyle target, Int64? value)
      {
        // The id is resolved with failIfNotFound true. A parent removed after the action was built
        // therefore throws InvalidOperationException instead of leaving a null parent.
        if (value.HasValue)
          target.ParentStyle = GetStyleById(target.Project, value.Value, true);
        else
          target.ParentStyle = null;
      }
    }
    private class CharacterFormattingAction : DocumentStylePropertyAction<CharacterStyleInfo>
    {
      public override String Description
      {
        get { return String.Format(CultureInfo.CurrentCulture, Resources.DocumentStyle_ChangeCharacterFormattingAction, NewValue); }
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override CharacterStyleInfo GetValue(DocumentStyle target)
      {
        return target.CharacterFormatting;
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override void SetValue(DocumentStyle target, CharacterStyleInfo value)
      {
        target.CharacterFormatting = value;
      }
      protected override Boolean CanMergeCore(ISystemAction actionToMerge)
      {
        return IsSamePropertyAction(actionToMerge);
      }
      protected override void MergeCore(ISystemAction actionToMerge)
      {
        ReplaceNewValue(((CharacterFormattingAction)actionToMerge).NewValue);
      }
    }
    private class ParagraphFormattingAction : ParagraphStylePropertyAction<ParagraphStyleInfo>
    {
      public override String Description
      {
        get { return String.Format(CultureInfo.CurrentCulture, Resources.ParagraphStyle_ChangeParagraphFormattingAction, NewValue); }
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override ParagraphStyleInfo GetValue(ParagraphStyle target)
      {
        return target.ParagraphFormatting;
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override void SetValue(ParagraphStyle target, ParagraphStyleInfo value)
      {
        target.ParagraphFormatting = value;
      }
      protected override Boolean CanMergeCore(ISystemAction actionToMerge)
      {
        return IsSamePropertyAction(actionToMerge);
      }
      protected override void MergeCore(ISystemAction actionToMerge)
      {
        ReplaceNewValue(((ParagraphFormattingAction)actionToMerge).NewValue);
      }
    }
    private class FollowingStyleAction : ParagraphStylePropertyAction<Int64>
    {
      public override String Description
      {
        get { return String.Format(CultureInfo.CurrentCulture, Resources.ParagraphStyle_ChangeFollowingStyleAction, NewValue); }
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override Int64 GetValue(ParagraphStyle target)
      {
        // The value kept here is an id, not an object, so restoring it resolves the style afresh
        // through GetStyleById, with id 0 giving the Normal style.
        return target.FollowingStyle.Id;
      }
      [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
      protected override void SetValue(ParagraphStyle target, Int64 value)
      {
        // The looked-up style is cast directly, so an id naming a style that is not a
        // ParagraphStyle throws InvalidCastException.
        target.FollowingStyle = (ParagraphStyle)GetStyleById(target.Project, value, true);
      }
    }

    #endregion
  }
}
