/*
 * Maps spreadsheet columns onto requirement fields during an import, with one stateless behavior
 * for each kind of column, each exposed as a shared static instance of ImportColumnType. Every
 * behavior answers the same questions. Does the column take a fallback value or value mappings?
 * How does raw cell text parse into a typed value, and how is that value shown and stored as text?
 * Does an existing requirement already hold it, and how is it written? A new requirement gets the
 * value on the pending add action or its facade, while an existing one gets an action queued into
 * the caller's transaction. Each kind also builds a sealed WPF template for editing the value, and
 * the yes/no kind also builds one for showing it in a grid cell.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.UI.Converters;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	/// <summary>
	/// A class containing all possible <see cref="ImportColumnType"/> classes. The classes
	/// themselves are private and are only exposed through the static fields of this class.
	/// </summary>
	internal class ImportColumnTypes
	{
		/// <summary>
		/// These instances are created once and shared by every column of their kind. Sharing works
		/// because no behavior keeps per-column state: the only fields in the nested classes are
		/// static converters.
		/// </summary>
		public static readonly ImportColumnType None = new NoneBehavior();
		public static readonly ImportColumnType Name = new NameBehavior();
		public static readonly ImportColumnType Description = new DescriptionBehavior();
		public static readonly ImportColumnType RequirementType = new RequirementTypeBehavior();
		public static readonly ImportColumnType Priority = new PriorityBehavior();
		public static readonly ImportColumnType Effort = new EffortBehavior();
		public static readonly ImportColumnType Risk = new RiskBehavior();
		public static readonly ImportColumnType IsDefined = new IsDefinedBehavior();
		public static readonly ImportColumnType CustomText = new CustomTextBehavior();
		public static readonly ImportColumnType CustomNumber = new CustomNumberBehavior();
		public static readonly ImportColumnType CustomWholeNumber = new CustomWholeNumberBehavior();
		public static readonly ImportColumnType CustomBoolean = new CustomBooleanBehavior();

		#region NoneBehavior
		/// <summary>
		/// Ignored column: parsing always succeeds with a null value, no requirement ever matches
		/// it, both update methods do nothing, and no editor template is offered.
		/// </summary>
		private class NoneBehavior : ImportColumnType
		{
            public override string Name
            {
                get { return Resources.ImportColumn_None_Name; }
            }

            public override bool UsesFallbackValue
            {
                get { return false; }
            }

            public override bool UsesValueMappings
            {
                get { return false; }
            }

            public override CustomPropertyType? CustomPropertyType
            {
                get { return null; }
            }

            public override object DefaultValue
            {
                get { return null; }
            }

            public override bool IsValidFallbackOrMapping(object value)
            {
                return false;
            }

            public override string SerializeFallbackOrMapping(object value)
            {
                return null;
            }

            public override object DeserializeFallbackOrMapping(string value)
            {
                return null;
            }

            /// <summary>
            /// Returning true for every input, null included, means this column never reports a
            /// parse failure.
            /// </summary>
            protected override bool TryParseValueCore(string rawValue, out object value)
            {
                value = null;
                return true;
            }

            public override string GetDisplayValue(object value)
            {
                return String.Empty;
            }

			protected override bool RequirementMatchesValue(Requirement requirement, long customPropertyId, object value)
			{
				return false;
			}

            /// <summary>
            /// Both update methods leave everything untouched, so an ignored column changes nothing
            /// whether the row creates a requirement or updates one.
            /// </summary>
            public override void UpdateNewRequirement(Project project, TransactionAction transaction, AddRequirementWithCustomPropertiesAction addAction, long customPropertyId, object value)
            {
            }

            public override void UpdateExistingRequirement(Project project, TransactionAction transaction, Requirement requirement, long customPropertyId, object value)
            {
            }

            /// <summary>
            /// A null template leaves nothing to edit, which fits a column with neither a fallback
            /// value nor mappings.
            /// </summary>
            protected override DataTemplate CreateValueEditorTemplateCore()
            {
                return null;
            }
		}
		#endregion //NoneBehavior

		#region NameBehavior
		/// <summary>
		/// Name column: cell text is used unchanged as the requirement name, with no fallback value
		/// or mappings, so the fallback and mapping members only return false or null.
		/// </summary>
		private class NameBehavior : ImportColumnType
		{
            public override string Name
            {
                get { return Resources.ImportColumn_Name_Name; }
            }

            public override bool UsesFallbackValue
            {
                get { return false; }
            }

            public override bool UsesValueMappings
            {
                get { return false; }
            }

            public override CustomPropertyType? CustomPropertyType
            {
                get { return null; }
            }

            public override object DefaultValue
            {
                get { return null; }
            }

            public override bool IsValidFallbackOrMapping(object value)
            {
                return false;
            }

            public override string SerializeFallbackOrMapping(object value)
            {
                return null;
            }

            public override object DeserializeFallbackOrMapping(string value)
            {
                return null;
            }

            protected override bool TryParseValueCore(string rawValue, out object value)
            {
                value = rawValue;
                return true;
            }

            public override string GetDisplayValue(object value)
            {
                // The cast accepts null or any string and throws InvalidCastException for any
                // other type, so the value must be one produced by TryParseValueCore.
                return (string) (value);
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
			protected override bool RequirementMatchesValue(Requirement requirement, long customPropertyId, object value)
			{
				// String equality here is ordinal and case-sensitive, so a parsed "Login" does not
				// match an existing "login"; two null names compare equal.
				return requirement.Name == (string) value;
			}

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateNewRequirement(Project project, TransactionAction transaction, AddRequirementWithCustomPropertiesAction addAction, long customPropertyId, object value)
            {
                // For a new requirement the name is written straight onto the facade held by the
                // pending add action, rather than through a separate action as for existing
                // requirements below.
                addAction.Facade.RealFacade().Name = (string)value;
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
            public override void UpdateExistingRequirement(Project project, TransactionAction transaction, Requirement requirement, long customPropertyId, object value)
            {
                // An existing requirement is not assigned here; a name action for it is added to
                // the caller's transaction instead.
                transaction.AddAction(RequirementPropertyActions.Name(requirement, (string)value));
            }

            protected override DataTemplate CreateValueEditorTemplateCore()
            {
                // A plain TextBox whose Text is bound through ValueEditorBinding edits the value
                // as free text, and no converter is needed because the value is already a string.
                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBox));
                factory.SetBinding(TextBox.TextProperty, new ValueEditorBinding());

                DataTemplate template = new DataTemplate();
                template.VisualTree = factory;
                // Sealing freezes the template so no later code can change the visual tree it
                // hands out.
                template.Seal();

                return template;
            }
		}
		#endregion //NameBehavior

		#region DescriptionBehavior
		/// <summary>
		/// Description column: the same pass-through handling as the name column, applied to the
		/// requirement's description.
		/// </summary>
		private class DescriptionBehavior : ImportColumnType
		{
            public override string Name
            {
                get { return Resources.ImportColumn_Description_Name; }
            }

            public override bool UsesFallbackValue
            {
                get { return false; }
            }

            public override bool UsesValueMappings
            {
                get { return false; }
            }

            public override CustomPropertyType? CustomPropertyType
            {
                get { return null; }
            }

            public override object DefaultValue
            {
                get { return null; }
            }

            public override bool IsValidFallbackOrMapping(object value)
            {
                return false;
            }

            public override string SerializeFallbackOrMapping(object value)
            {
                return null;
            }

            public override object DeserializeFallbackOrMapping(string value)
            {
                return null;
            }

            protected override bool TryParseValueCore(string rawValue, out object value)
            {
                value = rawValue;
                return true;
            }

            public override string GetDisplayValue(object value)
            {
                return (string)(value);
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
			protected override bool RequirementMatchesValue(Requirement requirement, long customPropertyId, object value)
			{
				// Ordinal, case-sensitive comparison, so a description that differs only in case
				// or trailing whitespace does not match.
				return requirement.Description == (string) value;
			}

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateNewRequirement(Project project, TransactionAction transaction, AddRequirementWithCustomPropertiesAction addAction, long customPropertyId, object value)
            {
                addAction.Facade.RealFacade().Description = (string)value;
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
            public override void UpdateExistingRequirement(Project project, TransactionAction transaction, Requirement requirement, long customPropertyId, object value)
            {
                transaction.AddAction(RequirementPropertyActions.Description(requirement, (string)value));
            }

            protected override DataTemplate CreateValueEditorTemplateCore()
            {
                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBox));
                factory.SetBinding(TextBox.TextProperty, new ValueEditorBinding());

                DataTemplate template = new DataTemplate();
                template.VisualTree = factory;
                template.Seal();

                return template;
            }
		}
		#endregion //DescriptionBehavior

		#region RequirementTypeBehavior
		/// <summary>
		/// Requirement-type column: cell text is parsed into the RequirementType enum. It accepts
		/// both a fallback value and value mappings, whose values must be RequirementType members
		/// and are stored by name.
		/// </summary>
		private class RequirementTypeBehavior : ImportColumnType
		{
            public override string Name
            {
                get { return Resources.ImportColumn_RequirementType_Name; }
            }

            public override bool UsesFallbackValue
            {
                get { return true; }
            }

            public override bool UsesValueMappings
            {
                get { return true; }
            }

            public override CustomPropertyType? CustomPropertyType
            {
                get { return null; }
            }

            public override object DefaultValue
            {
                // The enum is named in full because, inside ImportColumnTypes, the simple name
                // RequirementType in an expression binds to the static field of that name rather
                // than to the enum type. In type positions, such as the is test below, the simple
                // name still resolves to the enum.
                get { return Ralbevio.LannoRex.Dna.RequirementType.Capability; }
            }

            public override bool IsValidFallbackOrMapping(object value)
            {
                return value is RequirementType;
            }

            public override string SerializeFallbackOrMapping(object value)
            {
                // ToString gives the member name, so Capability is stored as "Capability", which
                // DeserializeFallbackOrMapping turns back into the same value.
                return ((RequirementType)value).ToString();
            }

            public override object DeserializeFallbackOrMapping(string value)
            {
                // Enum.Parse is case-sensitive here and throws ArgumentException for a name that
                // is not a member, so stored text should come from SerializeFallbackOrMapping.
                return Enum.Parse(typeof(RequirementType), value);
            }

            protected override bool TryParseValueCore(string rawValue, out object value)
            {
                RequirementType type;
                // A rejected cell yields null and false, never DefaultValue, so choosing a
                // replacement is left to the caller.
                if (TryParseEnum(rawValue, out type))
                {
                    value = type;
                    return true;
                }
                else
                {
                    value = null;
                    return false;
                }
            }

            public override string GetDisplayValue(object value)
            {
                // The shared converter turns the enum value into its display name for the current
                // culture, so the text shown can differ from the stored member name.
                return (string)(mConverter.Convert(value, typeof (string), null, CultureInfo.CurrentCulture));
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
			protected override bool RequirementMatchesValue(Requirement requirement, long customPropertyId, object value)
			{
				// The value must be a boxed RequirementType; unboxing null throws
				// NullReferenceException and unboxing another type throws InvalidCastException.
				return requirement.RequirementType == (RequirementType) value;
			}

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateNewRequirement(Project project, TransactionAction transaction, AddRequirementWithCustomPropertiesAction addAction, long customPropertyId, object value)
            {
                addAction.Facade.RealFacade().RequirementType = (RequirementType)value;
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
            public override void UpdateExistingRequirement(Project project, TransactionAction transaction, Requirement requirement, long customPropertyId, object value)
            {
                transaction.AddAction(RequirementPropertyActions.Type(requirement, (RequirementType)value));
            }

            protected override DataTemplate CreateValueEditorTemplateCore()
            {
                // Build the template.
                FrameworkElementFactory comboFactory = new FrameworkElementFactory(typeof(ComboBox));
                // SelectedItem is bound to the edited value and the items are the boxed members
                // from Enum.GetValues. Boxed enums compare equal by value, so the current type
                // shows as selected.
                comboFactory.SetBinding(ComboBox.SelectedItemProperty, new ValueEditorBinding());
                comboFactory.SetValue(ComboBox.ItemsSourceProperty, Enum.GetValues(typeof(RequirementType)));

                // Whenever the base class's DDT generation template renders a combobox, it uses the
                // value directly. This is fine for string properties, but for things that are custom
                // objects, we need to explicitly say which object we're talking about.
                FrameworkElementFactory comboItemText = new FrameworkElementFactory(typeof(TextBlock));
                // A Binding with no path binds to the item itself, here one RequirementType
                // member, and the converter replaces its ToString name with the display name.
                Binding comboItemTextBinding = new Binding();
                comboItemTextBinding.Converter = mConverter;
                comboItemText.SetBinding(TextBlock.TextProperty, comboItemTextBinding);

                DataTemplate comboItemTemplate = new DataTemplate(typeof(RequirementType));
                comboItemTemplate.VisualTree = comboItemText;
                comboItemTemplate.Seal();

                // Assigning ItemTemplate directly makes each combo item render through the
                // converter-backed TextBlock instead of the enum's ToString text.
                comboFactory.SetValue(ComboBox.ItemTemplateProperty, comboItemTemplate);

                DataTemplate dataTemplate = new DataTemplate();
                dataTemplate.VisualTree = comboFactory;
                dataTemplate.Seal();

                return dataTemplate;
            }

			/// <summary>
			/// One converter instance is shared by GetDisplayValue and by every item template this
			/// class builds, so the list and the display text use the same names.
			/// </summary>
			private static EnumDisplayNameConverter mConverter = new EnumDisplayNameConverter();
		}
		#endregion //RequirementTypeBehavior

		#region RankBehavior
		/// <summary>
		/// Base for the priority, effort and risk columns, which all hold a RequirementRank.
		/// Parsing, storage, display and the combo editor live here; each subclass adds only its
		/// name, its default and the requirement property it reads and writes.
		/// </summary>
		private abstract class RankBehavior : ImportColumnType
		{
            public override bool UsesFallbackValue
            {
                get { return true; }
            }

            public override bool UsesValueMappings
            {
                get { return true; }
            }

            public override CustomPropertyType? CustomPropertyType
            {
                get { return null; }
            }

            public override bool IsValidFallbackOrMapping(object value)
            {
                return value is RequirementRank;
            }

            public override string SerializeFallbackOrMapping(object value)
            {
                // Stored by member name, so Medium becomes "Medium", and the same text parses back
                // in DeserializeFallbackOrMapping.
                return ((RequirementRank)value).ToString();
            }

            public override object DeserializeFallbackOrMapping(string value)
            {
                return Enum.Parse(typeof(RequirementRank), value);
            }

            /// <summary>
            /// Same shape as the requirement-type parser: TryParseEnum decides, and a rejected cell
            /// gives null and false.
            /// </summary>
            protected override bool TryParseValueCore(string rawValue, out object value)
            {
                RequirementRank rank;
                if (TryParseEnum(rawValue, out rank))
                {
                    value = rank;
                    return true;
                }
                else
                {
                    value = null;
                    return false;
                }
            }

            public override string GetDisplayValue(object value)
            {
                return (string)(mConverter.Convert(value, typeof (string), null, CultureInfo.CurrentCulture));
            }

            protected override DataTemplate CreateValueEditorTemplateCore()
            {
                // Build the template.
                FrameworkElementFactory comboFactory = new FrameworkElementFactory(typeof(ComboBox));
                comboFactory.SetBinding(ComboBox.SelectedItemProperty, new ValueEditorBinding());
                // The list offers every RequirementRank member, Undefined included, so the value
                // that Effort and Risk use as their default can also be picked here.
                comboFactory.SetValue(ComboBox.ItemsSourceProperty, Enum.GetValues(typeof(RequirementRank)));

                // Whenever the base class's DDT generation template renders a combobox, it uses the
                // value directly. This is fine for string properties, but for things that are custom
                // objects, we need to explicitly say which object we're talking about.
                FrameworkElementFactory comboItemText = new FrameworkElementFactory(typeof(TextBlock));
                Binding comboItemTextBinding = new Binding();
                comboItemTextBinding.Converter = mConverter;
                comboItemText.SetBinding(TextBlock.TextProperty, comboItemTextBinding);

                DataTemplate comboItemTemplate = new DataTemplate(typeof(RequirementRank));
                comboItemTemplate.VisualTree = comboItemText;
                comboItemTemplate.Seal();

                comboFactory.SetValue(ComboBox.ItemTemplateProperty, comboItemTemplate);

                DataTemplate dataTemplate = new DataTemplate();
                dataTemplate.VisualTree = comboFactory;
                dataTemplate.Seal();

                return dataTemplate;
            }

			/// <summary>
			/// This converter is separate from the one in RequirementTypeBehavior. Because it is a
			/// static field of the abstract base, it exists once and is shared by all three rank
			/// columns.
			/// </summary>
			private static EnumDisplayNameConverter mConverter = new EnumDisplayNameConverter();
		}
		#endregion //RankBehavior

		#region PriorityBehavior
		/// <summary>
		/// Priority column; unlike effort and risk, its default is Medium rather than Undefined.
		/// </summary>
		private class PriorityBehavior : RankBehavior
		{
            public override string Name
            {
                get { return Resources.ImportColumn_Priority_Name; }
            }

            public override object DefaultValue
            {
                get { return RequirementRank.Medium; }
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
			protected override bool RequirementMatchesValue(Requirement requirement, long customPropertyId, object value)
			{
				// Compares only against the requirement's Priority; Effort and Risk are handled by
				// their own columns.
				return requirement.Priority == (RequirementRank) value;
			}

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateNewRequirement(Project project, TransactionAction transaction, AddRequirementWithCustomPropertiesAction addAction, long customPropertyId, object value)
            {
                addAction.Facade.RealFacade().Priority = (RequirementRank)value;
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
            public override void UpdateExistingRequirement(Project project, TransactionAction transaction, Requirement requirement, long customPropertyId, object value)
            {
                transaction.AddAction(RequirementPropertyActions.Priority(requirement, (RequirementRank)value));
            }
		}
		#endregion //PriorityBehavior

		#region EffortBehavior
		/// <summary>
		/// Effort column; its default is Undefined.
		/// </summary>
		private class EffortBehavior : RankBehavior
		{
            public override string Name
            {
                get { return Resources.ImportColumn_Effort_Name; }
            }

            public override object DefaultValue
            {
                get { return RequirementRank.Undefined; }
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
			protected override bool RequirementMatchesValue(Requirement requirement, long customPropertyId, object value)
			{
				return requirement.Effort == (RequirementRank) value;
			}

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateNewRequirement(Project project, TransactionAction transaction, AddRequirementWithCustomPropertiesAction addAction, long customPropertyId, object value)
            {
                // As with the other built-in fields, a new requirement gets the rank on the add
                // action's facade, while an existing one gets an effort action in the transaction.
                addAction.Facade.RealFacade().Effort = (RequirementRank)value;
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
            public override void UpdateExistingRequirement(Project project, TransactionAction transaction, Requirement requirement, long customPropertyId, object value)
            {
                transaction.AddAction(RequirementPropertyActions.Effort(requirement, (RequirementRank)value));
            }
		}
		#endregion //EffortBehavior

		#region RiskBehavior
		/// <summary>
		/// Risk column: the same RequirementRank handling as effort, with Undefined as its default,
		/// reading and writing the requirement's Risk property.
		/// </summary>
		private class RiskBehavior : RankBehavior
		{
            public override string Name
            {
                get { return Resources.ImportColumn_Risk_Name; }
            }

            public override object DefaultValue
            {
                get { return RequirementRank.Undefined; }
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
			protected override bool RequirementMatchesValue(Requirement requirement, long customPropertyId, object value)
			{
				return requirement.Risk == (RequirementRank) value;
			}

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateNewRequirement(Project project, TransactionAction transaction, AddRequirementWithCustomPropertiesAction addAction, long customPropertyId, object value)
            {
                addAction.Facade.RealFacade().Risk = (RequirementRank)value;
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
            public override void UpdateExistingRequirement(Project project, TransactionAction transaction, Requirement requirement, long customPropertyId, object value)
            {
                transaction.AddAction(RequirementPropertyActions.Risk(requirement, (RequirementRank)value));
            }
		}
		#endregion //RiskBehavior

		#region IsDefinedBehavior
		/// <summary>
		/// Defined-state column: a yes/no flag parsed from the words true and false, defaulting to
		/// false and accepting a fallback value and mappings of type bool.
		/// </summary>
		private class IsDefinedBehavior : ImportColumnType
		{
            public override string Name
            {
                get { return Resources.ImportColumn_IsDefined_Name; }
            }

            public override bool UsesFallbackValue
            {
                get { return true; }
            }

            public override bool UsesValueMappings
            {
                get { return true; }
            }

            public override CustomPropertyType? CustomPropertyType
            {
                get { return null; }
            }

            public override object DefaultValue
            {
                // The boxed value must be a bool, not an int such as 0, because
                // IsValidFallbackOrMapping tests with is bool and the update methods unbox with
                // (bool).
                get { return false; }
            }

            public override bool IsValidFallbackOrMapping(object value)
            {
                return value is bool;
            }

            public override string SerializeFallbackOrMapping(object value)
            {
                // Stored as "True" or "False", which bool.Parse reads back regardless of case.
                return ((bool)value).ToString();
            }

            public override object DeserializeFallbackOrMapping(string value)
            {
                return bool.Parse(value);
            }

            protected override bool TryParseValueCore(string rawValue, out object value)
            {
                bool boolValue;
                // bool.Parse trims surrounding whitespace and ignores case, so " TRUE " parses to
                // true. The text "yes", "1" or an empty cell throws FormatException, and null
                // throws ArgumentNullException; both are caught and turned into a failed parse.
                try
                {
                    boolValue = bool.Parse(rawValue);
                    value = boolValue;
                    return true;
                }
                catch (ArgumentNullException)
                {
                }
                catch (FormatException)
                {
                }

                value = null;
                return false;
            }

            public override string GetDisplayValue(object value)
            {
                // bool.ToString always yields "True" or "False" regardless of culture, unlike the
                // converter-based text of the custom yes/no column.
                return ((bool)value).ToString();
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
			protected override bool RequirementMatchesValue(Requirement requirement, long customPropertyId, object value)
			{
				return requirement.IsDefined == (bool) value;
			}

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateNewRequirement(Project project, TransactionAction transaction, AddRequirementWithCustomPropertiesAction addAction, long customPropertyId, object value)
            {
                addAction.Facade.RealFacade().IsDefined = (bool)value;
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
            public override void UpdateExistingRequirement(Project project, TransactionAction transaction, Requirement requirement, long customPropertyId, object value)
            {
                transaction.AddAction(RequirementPropertyActions.IsDefined(requirement, (bool)value));
            }

            protected override DataTemplate CreateValueEditorTemplateCore()
            {
                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(CheckBox));
                // CheckBox.IsChecked is a nullable bool, so the boxed flag travels through the
                // binding in both directions without a converter.
                factory.SetBinding(CheckBox.IsCheckedProperty, new ValueEditorBinding());

                DataTemplate template = new DataTemplate();
                template.VisualTree = factory;
                template.Seal();

                return template;
            }
		}
		#endregion //IsDefinedBehavior

        /// <summary>
        /// Custom text column: raw cell text goes into the custom property whose definition id is
        /// passed in, with value mappings allowed but no fallback value.
        /// </summary>
        private class CustomTextBehavior : ImportColumnType
        {
            public override string Name
            {
                get { return Resources.ImportColumn_CustomText_Name; }
            }

            public override bool UsesFallbackValue
            {
                get { return false; }
            }

            public override bool UsesValueMappings
            {
                get { return true; }
            }

            public override CustomPropertyType? CustomPropertyType
            {
                get { return Ralbevio.LannoRex.Dna.CustomPropertyType.Text; }
            }

            public override object DefaultValue
            {
                get { return null; }
            }

            public override bool IsValidFallbackOrMapping(object value)
            {
                // Null passes as well as any string, so a mapping whose target is null is valid;
                // every other type is rejected.
                return value is string || value == null;
            }

            public override string SerializeFallbackOrMapping(object value)
            {
                // Text is stored as it is, with no culture step, and null stays null, so
                // DeserializeFallbackOrMapping returns exactly what was serialized.
                return value == null ? null : (string)value;
            }

            public override object DeserializeFallbackOrMapping(string value)
            {
                return value;
            }

            protected override bool TryParseValueCore(string rawValue, out object value)
            {
                value = rawValue;
                return true;
            }

            public override string GetDisplayValue(object value)
            {
                return (string)value;
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
			protected override bool RequirementMatchesValue(Requirement requirement, long customPropertyId, object value)
			{
				// The definition is looked up by id in the requirement's own project, and the
				// stored value is compared with ordinal string equality, so "A" and "a" differ.
				CustomPropertyDefinition propDef = requirement.Project.CustomPropertyDefinitions.GetById(customPropertyId);
				return (string) requirement.GetCustomProperty(propDef) == (string) value;
			}

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateNewRequirement(Project project, TransactionAction transaction, AddRequirementWithCustomPropertiesAction addAction, long customPropertyId, object value)
            {
                // For a new requirement the value is recorded on the add action as a setter keyed
                // by the definition id, rather than through the facade used by the built-in
                // fields.
                addAction.AddCustomPropertySetter(customPropertyId, (string)value);
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateExistingRequirement(Project project, TransactionAction transaction, Requirement requirement, long customPropertyId, object value)
            {
                // Existing requirements are addressed by id. The action carries the requirement
                // id, the definition id and the new value, and it is queued in the transaction
                // instead of changing the requirement here.
                SetCustomPropertyValueAction action = new SetCustomPropertyValueAction();
                action.RequirementId = requirement.Id;
                action.PropertyDefinitionId = customPropertyId;
                action.NewValue = (string)value;
                transaction.AddAction(action);
            }

            protected override DataTemplate CreateValueEditorTemplateCore()
            {
                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBox));
                factory.SetBinding(TextBox.TextProperty, new ValueEditorBinding());

                DataTemplate template = new DataTemplate();
                template.VisualTree = factory;
                template.Seal();

                return template;
            }
        }

        /// <summary>
        /// Custom number column: a double parsed with the user's culture, stored as invariant text
        /// for fallbacks and mappings, and defaulting to zero.
        /// </summary>
        private class CustomNumberBehavior : ImportColumnType
        {
            public override string Name
            {
                get { return Resources.ImportColumn_CustomNumber_Name; }
            }

            public override bool UsesFallbackValue
            {
                get { return true; }
            }

            public override bool UsesValueMappings
            {
                get { return true; }
            }

            public override CustomPropertyType? CustomPropertyType
            {
                get { return Ralbevio.LannoRex.Dna.CustomPropertyType.Number; }
            }

            public override object DefaultValue
            {
                // The d suffix boxes a double; a boxed int 0 would fail the is double test and
                // throw on the (double) unboxing casts below.
                get { return 0d; }
            }

            public override bool IsValidFallbackOrMapping(object value)
            {
                return value is double;
            }

            public override string SerializeFallbackOrMapping(object value)
            {
                // Invariant text keeps stored values independent of the user's culture, so 1234.5
                // is always saved as "1234.5", never "1234,5".
                return ((double)value).ToString(CultureInfo.InvariantCulture);
            }

            public override object DeserializeFallbackOrMapping(string value)
            {
                // Read back with the invariant culture and NumberStyles.Number plus an exponent.
                // That allows a sign, a decimal point, thousands separators, surrounding whitespace
                // and the exponent form that invariant text uses for very small or large values.
                return double.Parse(value, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);
            }

            protected override bool TryParseValueCore(string rawValue, out object value)
            {
                double realValue;
                // Cell text is read in the current culture. Under a culture with comma decimals
                // and dot grouping, "1.234,5" gives 1234.5. Null, empty text, currency symbols and
                // exponents fail.
                if (double.TryParse(rawValue, NumberStyles.Number, CultureInfo.CurrentCulture, out realValue))
                {
                    value = realValue;
                    return true;
                }
                
                value = null;
                return false;
            }

            public override string GetDisplayValue(object value)
            {
                // The as cast gives null instead of throwing if the converter returns anything
                // other than a string.
                return mConverter.Convert(value, typeof(string), null, CultureInfo.CurrentCulture) as string;
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
			protected override bool RequirementMatchesValue(Requirement requirement, long customPropertyId, object value)
			{
				CustomPropertyDefinition propDef = requirement.Project.CustomPropertyDefinitions.GetById(customPropertyId);
				// Both sides must be boxed doubles and are compared exactly, so a stored 0.1 + 0.2
				// does not match a parsed 0.3.
				return (double) requirement.GetCustomProperty(propDef) == (double) value;
			}

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateNewRequirement(Project project, TransactionAction transaction, AddRequirementWithCustomPropertiesAction addAction, long customPropertyId, object value)
            {
                addAction.AddCustomPropertySetter(customPropertyId, (double)value);
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateExistingRequirement(Project project, TransactionAction transaction, Requirement requirement, long customPropertyId, object value)
            {
                SetCustomPropertyValueAction action = new SetCustomPropertyValueAction();
                action.RequirementId = requirement.Id;
                action.PropertyDefinitionId = customPropertyId;
                action.NewValue = (double)value;
                transaction.AddAction(action);
            }

            protected override DataTemplate CreateValueEditorTemplateCore()
            {
                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBox));
                // The binding routes the double through DoubleToStringConverter, since
                // TextBox.Text holds a string while the edited value is a double.
                ValueEditorBinding binding = new ValueEditorBinding();
                binding.Converter = mConverter;
                // Without ConverterCulture, a WPF binding hands the converter the target element's
                // Language culture, which is en-US unless set. This line pins the culture to the
                // current culture so the editor matches how cells are parsed.
                binding.ConverterCulture = CultureInfo.CurrentCulture;
                factory.SetBinding(TextBox.TextProperty, binding);

                DataTemplate template = new DataTemplate();
                template.VisualTree = factory;
                template.Seal();

                return template;
            }

			/// <summary>
			/// Shared by GetDisplayValue and every editor binding built here, so displayed and
			/// edited numbers are formatted alike.
			/// </summary>
			private static DoubleToStringConverter mConverter = new DoubleToStringConverter();
        }

        /// <summary>
        /// Custom whole-number column: a long parsed in the user's culture, stored as invariant
        /// text, and defaulting to zero.
        /// </summary>
        private class CustomWholeNumberBehavior : ImportColumnType
        {
            public override string Name
            {
                get { return Resources.ImportColumn_CustomWholeNumber_Name; }
            }

            public override bool UsesFallbackValue
            {
                get { return true; }
            }

            public override bool UsesValueMappings
            {
                get { return true; }
            }

            public override CustomPropertyType? CustomPropertyType
            {
                get { return Ralbevio.LannoRex.Dna.CustomPropertyType.WholeNumber; }
            }

            public override object DefaultValue
            {
                // The L suffix boxes a long, which the is long test and the (long) unboxing casts
                // require; a boxed int 0 would fail both.
                get { return 0L; }
            }

            public override bool IsValidFallbackOrMapping(object value)
            {
                return value is long;
            }

            public override string SerializeFallbackOrMapping(object value)
            {
                // Invariant text has no grouping, so -42000 becomes "-42000", which
                // NumberStyles.Integer can read back.
                return ((long)value).ToString(CultureInfo.InvariantCulture);
            }

            public override object DeserializeFallbackOrMapping(string value)
            {
                // NumberStyles.Integer allows only surrounding whitespace and a leading sign, so
                // stored text with separators or a decimal point throws FormatException.
                return long.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
            }

            protected override bool TryParseValueCore(string rawValue, out object value)
            {
                long longValue;
                // NumberStyles.Number lets cells carry thousands separators and a decimal point
                // whose fraction is zero. In en-US, "1,000" and "1,000.00" both give 1000, while
                // "1.5" fails, as does any value outside the range of long.
                if (long.TryParse(rawValue, NumberStyles.Number, CultureInfo.CurrentCulture, out longValue))
                {
                    value = longValue;
                    return true;
                }

                value = null;
                return false;
            }

            public override string GetDisplayValue(object value)
            {
                return mConverter.Convert(value, typeof(string), null, CultureInfo.CurrentCulture) as string;
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
			protected override bool RequirementMatchesValue(Requirement requirement, long customPropertyId, object value)
			{
				CustomPropertyDefinition propDef = requirement.Project.CustomPropertyDefinitions.GetById(customPropertyId);
				// Unboxing requires the stored property to be a boxed long; a value stored as an
				// int or a double would throw InvalidCastException.
				return (long) requirement.GetCustomProperty(propDef) == (long) value;
			}

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateNewRequirement(Project project, TransactionAction transaction, AddRequirementWithCustomPropertiesAction addAction, long customPropertyId, object value)
            {
                addAction.AddCustomPropertySetter(customPropertyId, (long)value);
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateExistingRequirement(Project project, TransactionAction transaction, Requirement requirement, long customPropertyId, object value)
            {
                SetCustomPropertyValueAction action = new SetCustomPropertyValueAction();
                action.RequirementId = requirement.Id;
                action.PropertyDefinitionId = customPropertyId;
                action.NewValue = (long)value;
                transaction.AddAction(action);
            }

            protected override DataTemplate CreateValueEditorTemplateCore()
            {
                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBox));
                ValueEditorBinding binding = new ValueEditorBinding();
                binding.Converter = mConverter;
                // As in the number column, the current culture is passed to the converter so
                // edited text follows the same culture as parsed cells.
                binding.ConverterCulture = CultureInfo.CurrentCulture;
                factory.SetBinding(TextBox.TextProperty, binding);

                DataTemplate template = new DataTemplate();
                template.VisualTree = factory;
                template.Seal();

                return template;
            }

			private static LongToStringConverter mConverter = new LongToStringConverter();
        }

        /// <summary>
        /// Custom yes/no column: a bool parsed from the words true and false, defaulting to false,
        /// edited with a checkbox and shown in the grid as a read-only checkbox.
        /// </summary>
        private class CustomBooleanBehavior : ImportColumnType
        {
            public override string Name
            {
                get { return Resources.ImportColumn_CustomBoolean_Name; }
            }

            public override bool UsesFallbackValue
            {
                get { return true; }
            }

            public override bool UsesValueMappings
            {
                get { return true; }
            }

            public override CustomPropertyType? CustomPropertyType
            {
                get { return Ralbevio.LannoRex.Dna.CustomPropertyType.Boolean; }
            }

            public override object DefaultValue
            {
                get { return false; }
            }

            public override bool IsValidFallbackOrMapping(object value)
            {
                return value is bool;
            }

            public override string SerializeFallbackOrMapping(object value)
            {
                // The format provider has no effect on bool, so this still stores "True" or
                // "False", like the defined-state column.
                return ((bool)value).ToString(CultureInfo.InvariantCulture);
            }

            public override object DeserializeFallbackOrMapping(string value)
            {
                return bool.Parse(value);
            }

            protected override bool TryParseValueCore(string rawValue, out object value)
            {
                bool boolValue;
                // bool.TryParse accepts the same text as bool.Parse in the defined-state column,
                // ignoring case and surrounding whitespace. It reports failure for null or "yes"
                // without throwing.
                if (bool.TryParse(rawValue, out boolValue))
                {
                    value = boolValue;
                    return true;
                }

                value = null;
                return false;
            }

            public override string GetDisplayValue(object value)
            {
                // Display text comes from the shared converter rather than bool.ToString, so it
                // can differ from the stored "True" or "False".
                return mConverter.Convert(value, typeof(string), null, CultureInfo.CurrentCulture) as string;
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
			protected override bool RequirementMatchesValue(Requirement requirement, long customPropertyId, object value)
			{
				CustomPropertyDefinition propDef = requirement.Project.CustomPropertyDefinitions.GetById(customPropertyId);
				// The stored property must be a boxed bool; a null on either side throws on
				// unboxing rather than counting as a mismatch.
				return (bool) requirement.GetCustomProperty(propDef) == (bool) value;
			}

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateNewRequirement(Project project, TransactionAction transaction, AddRequirementWithCustomPropertiesAction addAction, long customPropertyId, object value)
            {
                addAction.AddCustomPropertySetter(customPropertyId, (bool)value);
            }

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
            public override void UpdateExistingRequirement(Project project, TransactionAction transaction, Requirement requirement, long customPropertyId, object value)
            {
                SetCustomPropertyValueAction action = new SetCustomPropertyValueAction();
                action.RequirementId = requirement.Id;
                action.PropertyDefinitionId = customPropertyId;
                action.NewValue = (bool)value;
                transaction.AddAction(action);
            }

            protected override DataTemplate CreateValueEditorTemplateCore()
            {
                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(CheckBox));
                ValueEditorBinding binding = new ValueEditorBinding();
                factory.SetBinding(CheckBox.IsCheckedProperty, binding);
                // The two-pixel top and bottom margin matches the read-only cell checkbox below,
                // so the editor and cell checkboxes sit at the same height.
                factory.SetValue(CheckBox.MarginProperty, new Thickness(0, 2, 0, 2));

                DataTemplate template = new DataTemplate();
                template.VisualTree = factory;
                template.Seal();

                return template;
            }

            /// <summary>
            /// This is the only kind here that overrides the grid cell template, replacing text
            /// with a checkbox that shows the value.
            /// </summary>
            protected override DataTemplate CreateGridCellContentTemplateCore()
            {
                DataTemplate cellTemplate = new DataTemplate();

                // In this case, since this is a checkbox, just use a readonly checkbox.
                FrameworkElementFactory myCheckboxFactory = new FrameworkElementFactory(typeof(CheckBox));
                // The checked state comes from Content of the nearest enclosing ContentControl,
                // AncestorLevel 1 meaning the first one found walking up the visual tree.
                myCheckboxFactory.SetBinding(CheckBox.IsCheckedProperty, new Binding("Content") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ContentControl), 1) });
                // Turning off hit testing lets clicks pass through, and turning off focus keeps
                // the keyboard from toggling it, so the box only displays the value.
                myCheckboxFactory.SetValue(CheckBox.IsHitTestVisibleProperty, false);
                myCheckboxFactory.SetValue(CheckBox.FocusableProperty, false);
                myCheckboxFactory.SetValue(CheckBox.MarginProperty, new Thickness(0, 2, 0, 2));
                
                cellTemplate.VisualTree = myCheckboxFactory;

                cellTemplate.Seal();

                return cellTemplate;
            }

			/// <summary>
			/// One converter shared by GetDisplayValue across every custom yes/no column.
			/// </summary>
			private static BooleanPropertyToStringConverter mConverter = new BooleanPropertyToStringConverter();
        }
    }
}
