/*
 * Builds undoable actions that change one setting of a custom property definition: its name, a
 * text definition's maximum length, or whether a whole-number or decimal definition has a lower or
 * upper bound and what that bound is. Each public factory checks its argument and returns a
 * private action object that holds only the definition's Id and the new value. When the action
 * runs, one of four abstract bases finds the definition again in
 * ActionContext.Project.CustomPropertyDefinitions by that Id and casts it to the kind the action
 * edits. The concrete class then reads and writes its one property through GetValue and SetValue.
 * Two actions of the same kind on the same property can merge, and the later new value then
 * replaces the earlier one.
 */
using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.Actions
{
    /// <summary>
    /// Holds only factory methods and no state, so calls may come in any order and each call
    /// returns a fresh, independent action.
    /// </summary>
    public static class CustomPropertyDefinitionPropertyActions
    {
        /// <summary>
        /// The typed parameters of the factories in this class stop a caller at compile time from,
        /// for example, building a max-length action for a whole-number definition; the attribute
        /// keeps that parameter type despite the analysis rule that asks for a base type.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction Name(CustomPropertyDefinition property, String value)
        {
            // A null definition fails here, when the action is created, rather than later when it
            // runs.
            if (property == null) throw new ArgumentNullException("property");
            // Only the Id is copied, so the action keeps no reference to this object and later
            // works on whatever definition has that Id in the project. The name is not checked:
            // null or empty text goes into NewValue as given.
            return new NameAction
            {
                TargetItemId = property.Id,
                NewValue = value,
            };
        }

        /// <summary>
        /// No range check on value: zero or a negative length goes into the action unchanged.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction TextMaxLength(TextPropertyDefinition property, Int32 value)
        {
            if (property == null) throw new ArgumentNullException("property");
            return new TextMaxLengthAction
            {
                TargetItemId = property.Id,
                NewValue = value,
            };
        }

        /// <summary>
        /// Passing true turns the lower bound on; the bound's number is set by a separate
        /// WholeNumberMinValue action, so a caller that wants both issues two actions.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction WholeNumberHasMinValue(WholeNumberPropertyDefinition property, Boolean value)
        {
            if (property == null) throw new ArgumentNullException("property");
            return new WholeNumberHasMinValueAction
            {
                TargetItemId = property.Id,
                NewValue = value,
            };
        }

        /// <summary>
        /// Upper-bound counterpart of WholeNumberHasMinValue; it changes only the flag and leaves
        /// MaxValue as it is.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction WholeNumberHasMaxValue(WholeNumberPropertyDefinition property, Boolean value)
        {
            if (property == null) throw new ArgumentNullException("property");
            return new WholeNumberHasMaxValueAction
            {
                TargetItemId = property.Id,
                NewValue = value,
            };
        }

        /// <summary>
        /// The Int64 bound is not compared with the current maximum here, so a minimum above the
        /// maximum is not rejected when the action is created.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction WholeNumberMinValue(WholeNumberPropertyDefinition property, Int64 value)
        {
            if (property == null) throw new ArgumentNullException("property");
            return new WholeNumberMinValueAction
            {
                TargetItemId = property.Id,
                NewValue = value,
            };
        }

        /// <summary>
        /// Like WholeNumberMinValue, no check against MinValue or HasMaxValue is made; the value
        /// goes into the action as given.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction WholeNumberMaxValue(WholeNumberPropertyDefinition property, Int64 value)
        {
            if (property == null) throw new ArgumentNullException("property");
            return new WholeNumberMaxValueAction
            {
                TargetItemId = property.Id,
                NewValue = value,
            };
        }

        /// <summary>
        /// Decimal counterpart of WholeNumberHasMinValue; it targets NumberPropertyDefinition and
        /// only sets the flag.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction NumberHasMinValue(NumberPropertyDefinition property, Boolean value)
        {
            if (property == null) throw new ArgumentNullException("property");
            return new NumberHasMinValueAction
            {
                TargetItemId = property.Id,
                NewValue = value,
            };
        }

        /// <summary>
        /// Decimal counterpart of WholeNumberHasMaxValue; the bound itself comes from a separate
        /// NumberMaxValue action.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction NumberHasMaxValue(NumberPropertyDefinition property, Boolean value)
        {
            if (property == null) throw new ArgumentNullException("property");
            return new NumberHasMaxValueAction
            {
                TargetItemId = property.Id,
                NewValue = value,
            };
        }

        /// <summary>
        /// Any Double is accepted here, including NaN, infinities or a value above the current
        /// maximum.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction NumberMinValue(NumberPropertyDefinition property, Double value)
        {
            if (property == null) throw new ArgumentNullException("property");
            return new NumberMinValueAction
            {
                TargetItemId = property.Id,
                NewValue = value,
            };
        }

        /// <summary>
        /// As with NumberMinValue, the Double is stored without comparison against MinValue.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ISystemAction NumberMaxValue(NumberPropertyDefinition property, Double value)
        {
            if (property == null) throw new ArgumentNullException("property");
            return new NumberMaxValueAction
            {
                TargetItemId = property.Id,
                NewValue = value,
            };
        }

        /// <summary>
        /// Base for actions that work on a definition of any kind; it fixes how the target is
        /// found, so a concrete action only says which property it reads and writes.
        /// </summary>
        private abstract class CustomPropertyDefinitionAction<TValue> : PropertyAction<CustomPropertyDefinition, TValue>
        {
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override CustomPropertyDefinition GetTarget(ActionContext context, Boolean failIfNotFound)
            {
                CustomPropertyDefinition result;
                // The lookup goes by TargetItemId alone, so the target is whatever definition
                // holds that Id when the action runs.
                if (!context.Project.CustomPropertyDefinitions.TryGetById(TargetItemId, out result))
                {
                    // With failIfNotFound false a missing definition is not an error: the method
                    // returns whatever TryGetById left in result, and the caller must cope with a
                    // missing target.
                    if (failIfNotFound) throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionTargetNotFound);
                }

                return result;
            }
        }

        /// <summary>
        /// Same lookup as the general base, narrowed to text definitions by a cast on return.
        /// </summary>
        private abstract class TextPropertyDefinitionAction<TValue> : PropertyAction<TextPropertyDefinition, TValue>
        {
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override TextPropertyDefinition GetTarget(ActionContext context, Boolean failIfNotFound)
            {
                CustomPropertyDefinition result;
                if (!context.Project.CustomPropertyDefinitions.TryGetById(TargetItemId, out result))
                {
                    if (failIfNotFound) throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionTargetNotFound);
                }

                // The cast throws InvalidCastException when the Id belongs to a definition of
                // another kind, even with failIfNotFound false; a null result casts to null
                // without error.
                return (TextPropertyDefinition)result;
            }
        }

        /// <summary>
        /// Same lookup, narrowed to whole-number definitions, for the flag and Int64 bound actions.
        /// </summary>
        private abstract class WholeNumberPropertyDefinitionAction<TValue> : PropertyAction<WholeNumberPropertyDefinition, TValue>
        {
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override WholeNumberPropertyDefinition GetTarget(ActionContext context, Boolean failIfNotFound)
            {
                CustomPropertyDefinition result;
                if (!context.Project.CustomPropertyDefinitions.TryGetById(TargetItemId, out result))
                {
                    if (failIfNotFound) throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionTargetNotFound);
                }

                // A definition of another kind with this Id makes the cast throw
                // InvalidCastException; null passes through as null.
                return (WholeNumberPropertyDefinition)result;
            }
        }

        /// <summary>
        /// Same lookup, narrowed to decimal definitions, for the flag and Double bound actions.
        /// </summary>
        private abstract class NumberPropertyDefinitionAction<TValue> : PropertyAction<NumberPropertyDefinition, TValue>
        {
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override NumberPropertyDefinition GetTarget(ActionContext context, Boolean failIfNotFound)
            {
                CustomPropertyDefinition result;
                if (!context.Project.CustomPropertyDefinitions.TryGetById(TargetItemId, out result))
                {
                    if (failIfNotFound) throw new InvalidOperationException(Properties.Resources.InvalidOperationException_ActionTargetNotFound);
                }

                // Same cast rule as the other bases: a wrong kind throws, null stays null.
                return (NumberPropertyDefinition)result;
            }
        }

        /// <summary>
        /// Renames a definition of any kind, which is why it builds on the untyped base rather than
        /// one of the narrowed ones.
        /// </summary>
        private class NameAction : CustomPropertyDefinitionAction<String>
        {
            public override String Description
            {
                get
                {
                    // The new name is the only argument to the resource format string; the old
                    // name does not appear in the description.
                    return String.Format(CultureInfo.CurrentCulture, Properties.Resources.CustomPropertyDefinition_ChangeNameAction, this.NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override String GetValue(CustomPropertyDefinition target)
            {
                // The one property this action reads; together with SetValue it is the only place
                // the action touches the definition.
                return target.Name;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValue(CustomPropertyDefinition target, String value)
            {
                // Writes the name straight to the definition with no check of its own.
                target.Name = value;
            }

            /// <summary>
            /// Merging is allowed only when IsSamePropertyAction accepts the other action;
            /// MergeCore relies on that and casts without checking.
            /// </summary>
            protected override Boolean CanMergeCore(ISystemAction actionToMerge)
            {
                return this.IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // Example: rename to "Cost", then to "Costs"; after the merge this action's
                // NewValue is "Costs". Called with an action of another type, the cast throws
                // InvalidCastException.
                this.ReplaceNewValue(((NameAction)actionToMerge).NewValue);
            }
        }

        /// <summary>
        /// Changes the maximum length of a text definition; Int32 matches the type of
        /// TextPropertyDefinition.MaxLength.
        /// </summary>
        private class TextMaxLengthAction : TextPropertyDefinitionAction<Int32>
        {
            public override String Description
            {
                get
                {
                    // The new length is formatted under the current culture and placed into the
                    // resource text.
                    return String.Format(CultureInfo.CurrentCulture, Properties.Resources.TextPropertyDefinition_ChangeMaxLengthAction, this.NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override Int32 GetValue(TextPropertyDefinition target)
            {
                // Reads the current limit from the text definition that GetTarget found.
                return target.MaxLength;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValue(TextPropertyDefinition target, Int32 value)
            {
                // Writes the limit as given; any check on the value is left to the MaxLength
                // property.
                target.MaxLength = value;
            }

            /// <summary>
            /// Only another max-length action that IsSamePropertyAction accepts may merge into this
            /// one.
            /// </summary>
            protected override Boolean CanMergeCore(ISystemAction actionToMerge)
            {
                return this.IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // Example: setting 50 and then 80 leaves NewValue at 80 after the merge.
                this.ReplaceNewValue(((TextMaxLengthAction)actionToMerge).NewValue);
            }
        }

        /// <summary>
        /// Toggles only whether a whole-number definition has a lower bound; MinValue is left
        /// untouched and is changed by WholeNumberMinValueAction.
        /// </summary>
        private class WholeNumberHasMinValueAction : WholeNumberPropertyDefinitionAction<Boolean>
        {
            public override String Description
            {
                get
                {
                    // A Boolean formats as True or False, so the description shows one of those
                    // two words.
                    return String.Format(CultureInfo.CurrentCulture, Properties.Resources.WholeNumberPropertyDefinition_ChangeHasMinValue, this.NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override Boolean GetValue(WholeNumberPropertyDefinition target)
            {
                // Reads the flag only, not the bound it enables.
                return target.HasMinValue;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValue(WholeNumberPropertyDefinition target, Boolean value)
            {
                // Setting the flag here leaves MinValue unchanged.
                target.HasMinValue = value;
            }

            protected override Boolean CanMergeCore(ISystemAction actionToMerge)
            {
                // Merging needs the same property action, so a lower-bound flag change never
                // merges with an upper-bound one.
                return this.IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // Example: true then false merge into one action whose NewValue is false.
                this.ReplaceNewValue(((WholeNumberHasMinValueAction)actionToMerge).NewValue);
            }
        }

        /// <summary>
        /// Upper-bound flag counterpart of WholeNumberHasMinValueAction; MaxValue is changed by
        /// WholeNumberMaxValueAction.
        /// </summary>
        private class WholeNumberHasMaxValueAction : WholeNumberPropertyDefinitionAction<Boolean>
        {
            public override String Description
            {
                get
                {
                    return String.Format(CultureInfo.CurrentCulture, Properties.Resources.WholeNumberPropertyDefinition_ChangeHasMaxValue, this.NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override Boolean GetValue(WholeNumberPropertyDefinition target)
            {
                // Reads the upper-bound flag only.
                return target.HasMaxValue;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValue(WholeNumberPropertyDefinition target, Boolean value)
            {
                // Only the flag changes; the stored MaxValue stays as it was.
                target.HasMaxValue = value;
            }

            protected override Boolean CanMergeCore(ISystemAction actionToMerge)
            {
                // Same merge rule as the other actions: IsSamePropertyAction decides.
                return this.IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // The later flag value wins; the cast assumes CanMergeCore has already accepted
                // the action.
                this.ReplaceNewValue(((WholeNumberHasMaxValueAction)actionToMerge).NewValue);
            }
        }

        /// <summary>
        /// Sets the Int64 lower bound whatever HasMinValue is; enabling the bound is a separate
        /// action.
        /// </summary>
        private class WholeNumberMinValueAction : WholeNumberPropertyDefinitionAction<Int64>
        {
            public override String Description
            {
                get
                {
                    return String.Format(CultureInfo.CurrentCulture, Properties.Resources.WholeNumberPropertyDefinition_ChangeHasMinValue, this.NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override Int64 GetValue(WholeNumberPropertyDefinition target)
            {
                // Reads the stored lower bound, which is kept even while HasMinValue is false.
                return target.MinValue;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValue(WholeNumberPropertyDefinition target, Int64 value)
            {
                // Written with no comparison against MaxValue.
                target.MinValue = value;
            }

            protected override Boolean CanMergeCore(ISystemAction actionToMerge)
            {
                // Only another lower-bound value action that IsSamePropertyAction accepts may
                // merge.
                return this.IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // Example: setting 1, then 10, then 100 with each merge leaves NewValue at 100.
                this.ReplaceNewValue(((WholeNumberMinValueAction)actionToMerge).NewValue);
            }
        }

        /// <summary>
        /// Sets the Int64 upper bound whatever HasMaxValue is.
        /// </summary>
        private class WholeNumberMaxValueAction : WholeNumberPropertyDefinitionAction<Int64>
        {
            public override String Description
            {
                get
                {
                    return String.Format(CultureInfo.CurrentCulture, Properties.Resources.WholeNumberPropertyDefinition_ChangeHasMaxValue, this.NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override Int64 GetValue(WholeNumberPropertyDefinition target)
            {
                // Reads the stored upper bound, kept even while HasMaxValue is false.
                return target.MaxValue;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValue(WholeNumberPropertyDefinition target, Int64 value)
            {
                // Written with no comparison against MinValue.
                target.MaxValue = value;
            }

            protected override Boolean CanMergeCore(ISystemAction actionToMerge)
            {
                // IsSamePropertyAction decides whether the other action may merge.
                return this.IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // The later upper bound replaces this action's NewValue.
                this.ReplaceNewValue(((WholeNumberMaxValueAction)actionToMerge).NewValue);
            }
        }

        /// <summary>
        /// Decimal counterpart of the whole-number lower-bound flag; it targets
        /// NumberPropertyDefinition through the decimal base.
        /// </summary>
        private class NumberHasMinValueAction : NumberPropertyDefinitionAction<Boolean>
        {
            public override String Description
            {
                get
                {
                    // The flag appears as True or False in the resource text.
                    return String.Format(CultureInfo.CurrentCulture, Properties.Resources.NumberPropertyDefinition_ChangeHasMinValue, this.NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override Boolean GetValue(NumberPropertyDefinition target)
            {
                // Reads the decimal definition's lower-bound flag only.
                return target.HasMinValue;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValue(NumberPropertyDefinition target, Boolean value)
            {
                // MinValue is left as it is when the flag changes.
                target.HasMinValue = value;
            }

            protected override Boolean CanMergeCore(ISystemAction actionToMerge)
            {
                // Same merge rule: only an action that IsSamePropertyAction accepts.
                return this.IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // The later flag value replaces the earlier one.
                this.ReplaceNewValue(((NumberHasMinValueAction)actionToMerge).NewValue);
            }
        }

        /// <summary>
        /// Decimal counterpart of the whole-number upper-bound flag.
        /// </summary>
        private class NumberHasMaxValueAction : NumberPropertyDefinitionAction<Boolean>
        {
            public override String Description
            {
                get
                {
                    return String.Format(CultureInfo.CurrentCulture, Properties.Resources.NumberPropertyDefinition_ChangeHasMaxValue, this.NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override Boolean GetValue(NumberPropertyDefinition target)
            {
                // Reads the upper-bound flag only.
                return target.HasMaxValue;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValue(NumberPropertyDefinition target, Boolean value)
            {
                // MaxValue is left as it is when the flag changes.
                target.HasMaxValue = value;
            }

            protected override Boolean CanMergeCore(ISystemAction actionToMerge)
            {
                // Merging is limited to the same property action.
                return this.IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // The cast assumes CanMergeCore has already returned true for this action.
                this.ReplaceNewValue(((NumberHasMaxValueAction)actionToMerge).NewValue);
            }
        }

        /// <summary>
        /// Sets the Double lower bound whatever HasMinValue is.
        /// </summary>
        private class NumberMinValueAction : NumberPropertyDefinitionAction<Double>
        {
            public override String Description
            {
                get
                {
                    return String.Format(CultureInfo.CurrentCulture, Properties.Resources.NumberPropertyDefinition_ChangeHasMinValue, this.NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override Double GetValue(NumberPropertyDefinition target)
            {
                // Reads the stored Double bound, kept even while the flag is off.
                return target.MinValue;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValue(NumberPropertyDefinition target, Double value)
            {
                // Written as given; NaN or a value above MaxValue is not rejected here.
                target.MinValue = value;
            }

            protected override Boolean CanMergeCore(ISystemAction actionToMerge)
            {
                // Only another decimal lower-bound action that IsSamePropertyAction accepts may
                // merge.
                return this.IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // Example: 0.5 then 2.25 leaves NewValue at 2.25 after the merge.
                this.ReplaceNewValue(((NumberMinValueAction)actionToMerge).NewValue);
            }
        }

        /// <summary>
        /// Sets the Double upper bound whatever HasMaxValue is.
        /// </summary>
        private class NumberMaxValueAction : NumberPropertyDefinitionAction<Double>
        {
            public override String Description
            {
                get
                {
                    return String.Format(CultureInfo.CurrentCulture, Properties.Resources.NumberPropertyDefinition_ChangeHasMaxValue, this.NewValue);
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override Double GetValue(NumberPropertyDefinition target)
            {
                // Reads the stored Double upper bound.
                return target.MaxValue;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            protected override void SetValue(NumberPropertyDefinition target, Double value)
            {
                // Written as given, with no comparison against MinValue.
                target.MaxValue = value;
            }

            protected override Boolean CanMergeCore(ISystemAction actionToMerge)
            {
                // IsSamePropertyAction decides whether a later action may merge.
                return this.IsSamePropertyAction(actionToMerge);
            }

            protected override void MergeCore(ISystemAction actionToMerge)
            {
                // The later upper bound replaces this action's NewValue.
                this.ReplaceNewValue(((NumberMaxValueAction)actionToMerge).NewValue);
            }
        }
    }
}
