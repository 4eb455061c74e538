/*
 * Builds undoable edits of one property of a requirement, each holding the requirement's id rather
 * than a reference, so the requirement is looked up in the action context's project when the
 * action runs. Every edit value is wrapped in RequirementValue, which pairs the value with an
 * optional last-modified date. A value built from a plain value has no date, so SetValue applies
 * it only when it differs from the current value and then stamps the current time. A value read
 * through GetValue carries the requirement's date, and SetValue restores that date
 * unconditionally. Each concrete action supplies only the property getter, setter, description
 * text and merge rule.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Provides methods to create actions for requirement properties.
    /// </summary>
    public static class RequirementPropertyActions
    {
        /// <summary>
        /// Stores only the requirement's id. The string converts implicitly into a RequirementValue
        /// with no date, so applying it stamps the current time only if the name actually changes.
        /// A null requirement throws ArgumentNullException, while a null value is kept as the new
        /// name.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction Name(Requirement requirement, string value)
        {
            if (requirement == null)
                throw new ArgumentNullException("requirement");
            return new NameAction() { TargetItemId = requirement.Id, NewValue = value };
        }

        /// <summary>
        /// Same pattern as Name: the description string becomes a dateless RequirementValue aimed
        /// at the requirement's id.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction Description(Requirement requirement, string value)
        {
            if (requirement == null)
                throw new ArgumentNullException("requirement");
            return new DescriptionAction() { TargetItemId = requirement.Id, NewValue = value };
        }

        /// <summary>
        /// The rank converts implicitly to a dateless RequirementValue. SetValue compares it with
        /// Object.Equals, so choosing the current priority leaves both the requirement and its date
        /// untouched.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction Priority(Requirement requirement, RequirementRank value)
        {
            if (requirement == null)
                throw new ArgumentNullException("requirement");
            return new PriorityAction() { TargetItemId = requirement.Id, NewValue = value };
        }

        /// <summary>
        /// Same pattern as Priority, aimed at the effort rank.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction Effort(Requirement requirement, RequirementRank value)
        {
            if (requirement == null)
                throw new ArgumentNullException("requirement");
            return new EffortAction() { TargetItemId = requirement.Id, NewValue = value };
        }

        /// <summary>
        /// Same pattern as Priority, aimed at the risk rank.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction Risk(Requirement requirement, RequirementRank value)
        {
            if (requirement == null)
                throw new ArgumentNullException("requirement");
            return new RiskAction() { TargetItemId = requirement.Id, NewValue = value };
        }

        /// <summary>
        /// For example, passing true for a requirement that is already defined gives an action
        /// whose application changes nothing, not even DateLastModified.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction IsDefined(Requirement requirement, bool value)
        {
            if (requirement == null)
                throw new ArgumentNullException("requirement");
            return new IsDefinedAction() { TargetItemId = requirement.Id, NewValue = value };
        }

        /// <summary>
        /// The category is recorded by id, not by reference. A null category becomes a null id,
        /// which the action later applies as clearing the requirement's category.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction Category(Requirement requirement, Category value)
        {
            if (requirement == null)
                throw new ArgumentNullException("requirement");
            // value.Id converts through long? into the dateless RequirementValue. The else branch
            // builds the same action with a null id.
            if (value != null)
                return new CategoryAction() { TargetItemId = requirement.Id, NewValue = value.Id };
            else
                return new CategoryAction() { TargetItemId = requirement.Id, NewValue = null };
        }

        /// <summary>
        /// Same pattern as Name, aimed at the requirement's type.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction Type(Requirement requirement, RequirementType value)
        {
            if (requirement == null)
                throw new ArgumentNullException("requirement");
            return new TypeAction() { TargetItemId = requirement.Id, NewValue = value };
        }

        /// <summary>
        /// Pairs a property value with an optional last-modified date. A null date means "apply
        /// only if changed, and stamp now". A present date means "apply, and restore exactly this
        /// date". The public constructor always sets a date, so a null date comes only from the
        /// implicit conversion below or from the struct's default value.
        /// </summary>
        private struct RequirementValue<T>
        {
            private T mValue;
            private DateTimeOffset? mOriginalModifiedDate;

            public RequirementValue(T value, DateTimeOffset originalModifiedDate)
            {
                mValue = value;
                mOriginalModifiedDate = originalModifiedDate;
            }

            public T Value { get { return mValue; } }

            public DateTimeOffset? OriginalModifiedDate { get { return mOriginalModifiedDate; } }

            /// <summary>
            /// The value as the descriptions show it, formatted as String.Format would format it.
            /// </summary>
            public override string ToString()
            {
                return Convert.ToString(mValue, CultureInfo.CurrentCulture);
            }

            /// <summary>
            /// Lets the factory methods assign a bare value to NewValue. The result always carries
            /// a null date.
            /// </summary>
            public static implicit operator RequirementValue<T>(T value)
            {
                return new RequirementValue<T>(value);
            }

            // Private constructor to make this implicit only.
            private RequirementValue(T value)
            {
                mValue = value;
                mOriginalModifiedDate = null;
            }
        }

        /// <summary>
        /// Maps the generic property-action protocol onto one requirement property. Subclasses
        /// supply GetValueCore and SetValueCore, and this class handles the target lookup and the
        /// last-modified date.
        /// </summary>
        private abstract class RequirementPropertyAction<TValue> :
            PropertyAction<Requirement, RequirementValue<TValue>>
        {
            public RequirementPropertyAction()
            {
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected sealed override RequirementValue<TValue> GetValue(Requirement target)
            {
                // Captures the current value together with the requirement's DateLastModified. A
                // value read here and later passed to SetValue therefore puts back both the value
                // and the date it had.
                return new RequirementValue<TValue>(GetValueCore(target), target.DateLastModified);
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected sealed override void SetValue(Requirement target, RequirementValue<TValue> value)
            {

                // Example: the name is "Alpha" and the dateless new value is "Alpha", so
                // Object.Equals is true and neither the name nor the date changes. If the new
                // value is "Beta", the name is set and the date becomes now. The static
                // Object.Equals also treats two nulls as equal, so null replacing null changes
                // nothing.
                if (value.OriginalModifiedDate == null)
                {
                    TValue currentValue = GetValueCore(target);
                    if (!Object.Equals(currentValue, value.Value))
                    {
                        // If no 'old' date was specified as part of the NewValue, then the value
                        // is only applied when it changes, and the date becomes the current time.
                        SetValueCore(target, value.Value);
                        target.DateLastModified = DateTimeOffset.Now;
                    }
                }
                else
                {
                    // If an 'old' date was specified as part of the NewValue, then we apply
                    // that date unconditionally.
                    SetValueCore(target, value.Value);
                    // The date is written after the property, so the given date is what remains in
                    // DateLastModified whatever the property setter does.
                    target.DateLastModified = value.OriginalModifiedDate.Value;
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override Requirement GetTarget(ActionContext context, bool failIfNotFound)
            {
                Requirement target;
                // If the id is not found, target keeps the value TryGetById gave it. When
                // failIfNotFound is false, that value is returned instead of throwing.
                if (!context.Project.Requirements.TryGetById(TargetItemId, out target) && failIfNotFound)
                    throw new InvalidOperationException(Resources.InvalidOperationException_ActionTargetNotFound);
                return target;
            }

            /// <summary>
            /// Reads the single property this action edits. The result is compared with
            /// Object.Equals against dateless new values.
            /// </summary>
            protected abstract TValue GetValueCore(Requirement target);

            /// <summary>
            /// Writes the property only; SetValue takes care of the date.
            /// </summary>
            protected abstract void SetValueCore(Requirement target, TValue value);
        }

        /// <summary>
        /// Edits Requirement.Name. It can absorb another action that IsSamePropertyAction accepts.
        /// </summary>
        private class NameAction : RequirementPropertyAction<string>, IMergableSystemAction
        {
            public NameAction()
            {
            }

            public override string Description
            {
                get
                {
                    // The format argument is the RequirementValue wrapper, whose ToString gives
                    // the value.
                    return String.Format(CultureInfo.CurrentCulture,
                        Resources.Requirement_ChangeNameAction,
                        NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override string GetValueCore(Requirement target)
            {
                return target.Name;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValueCore(Requirement target, string value)
            {
                target.Name = value;
            }

            protected override bool CanMergeCore(ISystemAction actionToMerge)
            {
                return IsSamePropertyAction(actionToMerge);
            }

            /// <summary>
            /// ReplaceNewValue receives the other action's wrapper as it is, so that action's date,
            /// or lack of one, carries over together with its value.
            /// </summary>
            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // WARNING: The CanMerge method above will only allow us to be here if
                // the actionToMerge is a property action for the same target and of
                // the same type. Therefore the cast to NameAction
                // is valid and should not throw.

                NameAction nameActionToMerge = (NameAction)actionToMerge;

                // The new value is the new value of the action being merged.
                ReplaceNewValue(nameActionToMerge.NewValue);
            }
        }

        /// <summary>
        /// Edits Requirement.Description. It is built the same way as NameAction apart from the
        /// property and the resource string.
        /// </summary>
        private class DescriptionAction : RequirementPropertyAction<string>, IMergableSystemAction
        {
            public DescriptionAction()
            {
            }

            public override string Description
            {
                get
                {
                    return String.Format(CultureInfo.CurrentCulture,
                        Resources.Requirement_ChangeDescriptionAction,
                        NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override string GetValueCore(Requirement target)
            {
                return target.Description;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValueCore(Requirement target, string value)
            {
                target.Description = value;
            }

            protected override bool CanMergeCore(ISystemAction actionToMerge)
            {
                return IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // WARNING: The CanMerge method above will only allow us to be here if
                // the actionToMerge is a property action for the same target and of
                // the same type. Therefore the cast to DescriptionAction
                // is valid and should not throw.

                DescriptionAction descriptionActionToMerge = (DescriptionAction)actionToMerge;

                // The new value is the new value of the action being merged.
                ReplaceNewValue(descriptionActionToMerge.NewValue);
            }
        }

        /// <summary>
        /// Edits Requirement.RequirementType. The merge rules are the same as for NameAction.
        /// </summary>
        private class TypeAction : RequirementPropertyAction<RequirementType>, IMergableSystemAction
        {
            public TypeAction()
            {
            }

            public override string Description
            {
                get
                {
                    return String.Format(CultureInfo.CurrentCulture,
                        Resources.Requirement_ChangeTypeAction,
                        NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override RequirementType GetValueCore(Requirement target)
            {
                return target.RequirementType;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValueCore(Requirement target, RequirementType value)
            {
                target.RequirementType = value;
            }

            protected override bool CanMergeCore(ISystemAction actionToMerge)
            {
                return IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // WARNING: The CanMerge method above will only allow us to be here if
                // the actionToMerge is a property action for the same target and of
                // the same type. Therefore the cast to TypeAction
                // is valid and should not throw.

                TypeAction typeActionToMerge = (TypeAction)actionToMerge;

                // The new value is the new value of the action being merged.
                ReplaceNewValue(typeActionToMerge.NewValue);
            }
        }

        /// <summary>
        /// Edits Requirement.Priority. It does not declare IMergableSystemAction, although it
        /// overrides the same merge hooks as the name, description and type actions.
        /// </summary>
        private class PriorityAction : RequirementPropertyAction<RequirementRank>
        {
            public PriorityAction()
            {
            }

            public override string Description
            {
                get
                {
                    return String.Format(CultureInfo.CurrentCulture,
                        Resources.Requirement_ChangePriorityAction,
                        NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override RequirementRank GetValueCore(Requirement target)
            {
                return target.Priority;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValueCore(Requirement target, RequirementRank value)
            {
                target.Priority = value;
            }

            protected override bool CanMergeCore(ISystemAction actionToMerge)
            {
                return IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // WARNING: The CanMerge method above will only allow us to be here if
                // the actionToMerge is a property action for the same target and of
                // the same type. Therefore the cast to PriorityAction
                // is valid and should not throw.

                PriorityAction priorityActionToMerge = (PriorityAction)actionToMerge;

                // The new value is the new value of the action being merged.
                ReplaceNewValue(priorityActionToMerge.NewValue);
            }
        }

        /// <summary>
        /// Edits Requirement.Effort, with the same structure as PriorityAction.
        /// </summary>
        private class EffortAction : RequirementPropertyAction<RequirementRank>
        {
            public EffortAction()
            {
            }

            public override string Description
            {
                get
                {
                    return String.Format(CultureInfo.CurrentCulture,
                        Resources.Requirement_ChangeEffortAction,
                        NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override RequirementRank GetValueCore(Requirement target)
            {
                return target.Effort;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValueCore(Requirement target, RequirementRank value)
            {
                target.Effort = value;
            }

            protected override bool CanMergeCore(ISystemAction actionToMerge)
            {
                return IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // WARNING: The CanMerge method above will only allow us to be here if
                // the actionToMerge is a property action for the same target and of
                // the same type. Therefore the cast to EffortAction
                // is valid and should not throw.

                EffortAction costActionToMerge = (EffortAction)actionToMerge;

                // The new value is the new value of the action being merged.
                ReplaceNewValue(costActionToMerge.NewValue);
            }
        }

        /// <summary>
        /// Edits Requirement.Risk, with the same structure as PriorityAction.
        /// </summary>
        private class RiskAction : RequirementPropertyAction<RequirementRank>
        {
            public RiskAction()
            {
            }

            public override string Description
            {
                get
                {
                    return String.Format(CultureInfo.CurrentCulture,
                        Resources.Requirement_ChangeRiskAction,
                        NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override RequirementRank GetValueCore(Requirement target)
            {
                return target.Risk;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValueCore(Requirement target, RequirementRank value)
            {
                target.Risk = value;
            }

            protected override bool CanMergeCore(ISystemAction actionToMerge)
            {
                return IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // WARNING: The CanMerge method above will only allow us to be here if
                // the actionToMerge is a property action for the same target and of
                // the same type. Therefore the cast to RiskAction
                // is valid and should not throw.

                RiskAction riskActionToMerge = (RiskAction)actionToMerge;

                // The new value is the new value of the action being merged.
                ReplaceNewValue(riskActionToMerge.NewValue);
            }
        }

        /// <summary>
        /// Edits Requirement.IsDefined. Because bool values compare by value, re-applying the
        /// current flag is a no-op.
        /// </summary>
        private class IsDefinedAction : RequirementPropertyAction<bool>
        {
            public IsDefinedAction()
            {
            }

            public override string Description
            {
                get
                {
                    return String.Format(CultureInfo.CurrentCulture,
                        Resources.Requirement_ChangeIsDefinedAction,
                        NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override bool GetValueCore(Requirement target)
            {
                return target.IsDefined;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValueCore(Requirement target, bool value)
            {
                target.IsDefined = value;
            }

            protected override bool CanMergeCore(ISystemAction actionToMerge)
            {
                return IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // WARNING: The CanMerge method above will only allow us to be here if
                // the actionToMerge is a property action for the same target and of
                // the same type. Therefore the cast to IsDefinedAction
                // is valid and should not throw.

                IsDefinedAction isDefinedActionToMerge = (IsDefinedAction)actionToMerge;

                // The new value is the new value of the action being merged.
                ReplaceNewValue(isDefinedActionToMerge.NewValue);
            }
        }

        /// <summary>
        /// Edits Requirement.Category by holding a nullable category id, where null stands for no
        /// category.
        /// </summary>
        private class CategoryAction : RequirementPropertyAction<long?>
        {
            public CategoryAction()
            {
            }

            public override string Description
            {
                get
                {
                    // The resource string gets no argument, so the description does not name the
                    // chosen category.
                    return String.Format(
                       CultureInfo.CurrentCulture,
                       Resources.Requirement_ChangeCategoryAction);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override long? GetValueCore(Requirement target)
            {
                // A requirement with no category reports a null id. A null new value on such a
                // requirement is therefore equal to the current value and changes nothing.
                if (target.Category != null)
                    return target.Category.Id;
                else
                    return null;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValueCore(Requirement target, long? value)
            {
                // The id is resolved through the requirement's own project at the time the action
                // is applied, so the stored id must belong to a category of that project.
                if (value != null)
                    target.Category = target.Project.Categories.GetById(value.Value);
                else
                    target.Category = null;
            }

            protected override bool CanMergeCore(ISystemAction actionToMerge)
            {
                return IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // WARNING: The CanMerge method above will only allow us to be here if
                // the actionToMerge is a property action for the same target and of
                // the same type. Therefore the cast to CategoryAction
                // is valid and should not throw.

                CategoryAction categoryActionToMerge = (CategoryAction)actionToMerge;

                // The new value is the new value of the action being merged.
                ReplaceNewValue(categoryActionToMerge.NewValue);
            }
        }
    }
}
