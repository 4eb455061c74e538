/*
 * Builds undoable actions that each change one property of a section: its name, its hidden flag,
 * whether it starts on a new page, or whether child section relations are combined. Each public
 * factory checks the section, stores only its Id and the wanted value in a private action object,
 * and returns that object as an ISystemAction. The shared SectionPropertyAction base looks the Id
 * up in context.Project.Sections when the action runs, so the action works on whatever Section
 * object the project holds at that moment. Each concrete action supplies the getter, setter,
 * description and merge rules for its one property.
 */
using System;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.Actions {
    public static class SectionPropertyActions {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction Name(Section sectionToChange, string value) {
            if (sectionToChange == null) {
                throw new ArgumentNullException("sectionToChange");
            }
            return new NameAction() { TargetItemId = sectionToChange.Id, NewValue = value };
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction IsHidden(Section sectionToChange, bool value) {
            if (sectionToChange == null) {
                throw new ArgumentNullException("sectionToChange");
            }
            return new IsHiddenAction() { TargetItemId = sectionToChange.Id, NewValue = value };
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction CombineChildSectionRelations(Section sectionToChange, bool value) {
            if (sectionToChange == null) {
                throw new ArgumentNullException("sectionToChange");
            }
            return new CombineChildSectionRelationsAction() { TargetItemId = sectionToChange.Id, NewValue = value };
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction StartOnNewPage(Section sectionToChange, bool value) {
            if (sectionToChange == null) {
                throw new ArgumentNullException("sectionToChange");
            }
            return new StartOnNewPageAction() { TargetItemId = sectionToChange.Id, NewValue = value };
        }


        /// <summary>
        /// Shared base for the four actions. It fixes the target type to Section and supplies only
        /// the target lookup, so each subclass adds value access, description and merging.
        /// </summary>
        private abstract class SectionPropertyAction<TValue> : PropertyAction<Section,TValue> {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
            protected override Section GetTarget(ActionContext context, bool failIfNotFound) {
                Section section;
                if (!context.Project.Sections.TryGetById(TargetItemId, out section)) {
                    if (failIfNotFound) {
                        throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionTargetNotFound);
                    }
                }
                return section;
            }
        }

        private class NameAction : SectionPropertyAction<string> {
            /// <summary>
            /// Formats the resource text with the target value under the current culture. For the
            /// bool actions below, the value appears as the bool's text, such as True.
            /// </summary>
            public override string Description {
                get {
                    return String.Format(CultureInfo.CurrentCulture, Properties.Resources.Section_ChangeNameAction, NewValue);
                }
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
            protected override string GetValue(Section target) {
                return target.Name;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
            protected override void SetValue(Section target, string value) {
                target.Name = value;
            }

            /// <summary>
            /// Merging is allowed only when IsSamePropertyAction accepts the later action, and
            /// MergeCore depends on that check for its cast.
            /// </summary>
            protected override bool CanMergeCore(ISystemAction actionToMerge) {
                return IsSamePropertyAction(actionToMerge);
            }

            /// <summary>
            /// Only the later action's NewValue is taken and passed to ReplaceNewValue. The cast
            /// throws InvalidCastException if it is reached with another action type, so it must
            /// follow a successful CanMergeCore.
            /// </summary>
            protected override void MergeCore(ISystemAction actionToMerge) {
                ReplaceNewValue(((NameAction)actionToMerge).NewValue);
            }
        }

        /// <summary>
        /// Changes Section.IsHidden. Its merge rules and description follow the same pattern as
        /// NameAction.
        /// </summary>
        private class IsHiddenAction : SectionPropertyAction<bool> {
            public override string Description {
                get {
                    return String.Format(CultureInfo.CurrentCulture, Properties.Resources.Section_ChangeIsHiddenAction, NewValue);
                }
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
            protected override bool GetValue(Section target) {
                return target.IsHidden;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
            protected override void SetValue(Section target, bool value) {
                target.IsHidden = value;
            }

            protected override bool CanMergeCore(ISystemAction actionToMerge) {
                return IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge) {
                ReplaceNewValue(((IsHiddenAction)actionToMerge).NewValue);
            }
        }

        /// <summary>
        /// Changes Section.StartOnNewPage. Its merge rules and description follow the same pattern
        /// as NameAction.
        /// </summary>
        private class StartOnNewPageAction : SectionPropertyAction<bool> {
            public override string Description {
                get {
                    return String.Format(CultureInfo.CurrentCulture, Properties.Resources.Section_ChangeStartOnNewPageAction, NewValue);
                }
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
            protected override bool GetValue(Section target) {
                return target.StartOnNewPage;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
            protected override void SetValue(Section target, bool value) {
                target.StartOnNewPage = value;
            }

            protected override bool CanMergeCore(ISystemAction actionToMerge) {
                return IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge) {
                ReplaceNewValue(((StartOnNewPageAction)actionToMerge).NewValue);
            }
        }

        /// <summary>
        /// Changes Section.CombineChildSectionRelations, with its own resource text for the
        /// description and the same merge rules as the other bool actions.
        /// </summary>
        private class CombineChildSectionRelationsAction : SectionPropertyAction<bool> {
            public override string Description {
                get {
                    return String.Format(CultureInfo.CurrentCulture, Properties.Resources.Section_ChangeCombineChildSectionRelationsAction, NewValue);
                }
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
            protected override bool GetValue(Section target) {
                return target.CombineChildSectionRelations;
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId="0")]
            protected override void SetValue(Section target, bool value) {
                target.CombineChildSectionRelations = value;
            }

            protected override bool CanMergeCore(ISystemAction actionToMerge) {
                return IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge) {
                ReplaceNewValue(((CombineChildSectionRelationsAction)actionToMerge).NewValue);
            }
        }
    }
}
