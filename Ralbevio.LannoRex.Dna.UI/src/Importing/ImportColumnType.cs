/*
 * Converts raw spreadsheet cell text into typed column values and supplies the WPF templates that
 * edit and show those values, leaving the per-type parsing, matching, serialization and
 * requirement updates to subclasses. ParseValue tries the user's value mappings in list order,
 * then the subclass parser, and otherwise hands back the fallback value. FindMatchingRequirements
 * applies the subclass match test to every requirement in a project. Each instance builds its two
 * templates once, on first access, and caches them. The static ToString and Parse methods turn an
 * instance into the name of the public static ImportColumnTypes field that holds it, and back
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.UI.Converters;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Importing {
	/// <summary>
	/// Describes the differences in behavior when importing different types of columns.
	/// </summary>
	public abstract class ImportColumnType {
		/// <summary>
		/// The flags record that a factory has already run, so a null template from the factory is
		/// cached too and the factory is never called a second time.
		/// </summary>
		private bool mCreatedTemplate;
		private bool mCreatedGridCellContentTemplate;
		private DataTemplate mValueTemplate;
		private DataTemplate mGridCellContentTemplate;
		/// <summary>
		/// One converter is shared by every column type; each grid cell template passes it the
		/// column type itself together with the cell's value.
		/// </summary>
		private static ImportColumnDisplayValueConverter mImportColumnDisplayValueConverter = new ImportColumnDisplayValueConverter();

		/// <summary>
		/// Get the description of this column type, which is the label for the column type in the
		/// import editor.
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// Gets whether the user can provide a default value to use in situations where a column
		/// provided no value in the Excel file.
		/// </summary>
		public abstract bool UsesFallbackValue { get; }

		/// <summary>
		/// Gets whether we should prompt the user for a mapping of various data codes (e.g.
		/// TRUE/FALSE to true/false) to a value in this column's type.
		/// </summary>
		public abstract bool UsesValueMappings { get; }

		/// <summary>
		/// Gets the type of custom property associated with this column, or null if none exists.
		/// </summary>
		public abstract CustomPropertyType? CustomPropertyType { get; }

		/// <summary>
		/// Gets the value that should be applied by default if a user chooses not to correct an
		/// invalid column value.
		/// </summary>
		public abstract object DefaultValue { get; }

		/// <summary>
		/// Determines whether the given value is acceptable as a valid fallback value or a mapping
		/// value for this column's type.  Returns false if <see cref="UsesFallbackValue"/> is false.
		/// </summary>
		/// <param name="value">The value to check, which is of the appropriate type.</param>
		public abstract bool IsValidFallbackOrMapping(object value);

		/// <summary>
		/// Serializes a parsed fallback value or mapping value, compatibly with
		/// <see cref="DeserializeFallbackOrMapping"/>.
		/// </summary>
		public abstract string SerializeFallbackOrMapping(object value);

		/// <summary>
		/// Deserializes a parsed fallback value or mapping value, compatibly with
		/// <see cref="SerializeFallbackOrMapping"/>.
		/// </summary>
		public abstract object DeserializeFallbackOrMapping(string value);

		/// <summary>
		/// Applies this value to an action that will create a new requirement.
		/// </summary>
		/// <param name="project">The project into which the requirement is being inserted.</param>
		/// <param name="transaction">The transaction containing this action.</param>
		/// <param name="addAction">The add action.</param>
		/// <param name="customPropertyId">The ID of the custom property.</param>
		/// <param name="value">The value to apply.</param>
		public abstract void UpdateNewRequirement(Project project, TransactionAction transaction, AddRequirementWithCustomPropertiesAction addAction, long customPropertyId, object value);

		/// <summary>
		/// Applies this value to an action that will update a requirement.
		/// </summary>
		/// <param name="project">The project into which the requirement is being inserted.</param>
		/// <param name="transaction">The transaction containing this action.</param>
		/// <param name="requirement">The requirement to update.</param>
		/// <param name="customPropertyId">The ID of the custom property.</param>
		/// <param name="value">The value to apply.</param>
		public abstract void UpdateExistingRequirement(Project project, TransactionAction transaction, Requirement requirement, long customPropertyId, object value);

		/// <summary>
		/// Parses a value into a type appropriate for this import column type during import,
		/// indicating whether the parse was successful.  Currently assumes that columns will be
		/// keyed on strings, which will need to be refactored later if bool columns are encountered,
		/// as those should be mapped instead.
		/// </summary>
		/// <param name="rawValue">The value to parse.</param>
		/// <param name="value">On success, the parsed value.</param>
		/// <returns>True if the value was converted successfully.</returns>
		[SuppressMessage("Microsoft.Design", "CA1007:UseGenericsWhereAppropriate")]
		protected abstract bool TryParseValueCore(string rawValue, out object value);

		/// <summary>
		/// Determines whether a requirement already satisfies what this value would update it with.
		/// </summary>
		protected abstract bool RequirementMatchesValue(Requirement requirement, long customPropertyId, object value);

		/// <summary>
		/// Gets the string that should be displayed for a parsed value.  Value may be null, in
		/// which case an empty string should be returned.
		/// </summary>
		public abstract string GetDisplayValue(object value);
		
		/// <summary>
		/// Creates the template to use to edit this value type (suitable for the user to change
		/// the fallback or the user to change the mapping).
		/// </summary>
		protected abstract DataTemplate CreateValueEditorTemplateCore();

		/// <summary>
		/// Converts an import column behavior to a string.
		/// </summary>
		public static string ToString(ImportColumnType behavior) {
			// Matching uses reference equality on the boxed field value, so only the exact
			// instance stored in an ImportColumnTypes field is found; if a field named X holds
			// this instance, the result is "X".
			foreach (System.Reflection.FieldInfo field in typeof(ImportColumnTypes).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetField)) {
				if (field.GetValue(null) == behavior) {
					return field.Name;
				}
			}
			// An instance that no public static field of ImportColumnTypes holds has no name.
			throw new ArgumentException(Resources.ArgumentException_InvalidColumn);
		}
		
		/// <summary>
		/// Converts a string into the corresponding import column behavior.
		/// </summary>
		public static ImportColumnType Parse(string value) {
			// The match is ordinal and case-sensitive, so "x" does not find a field named "X"; a
			// null value matches no field and ends in the FormatException.
			foreach (System.Reflection.FieldInfo field in typeof(ImportColumnTypes).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetField)) {
				if (string.Compare(value, field.Name, StringComparison.Ordinal) == 0) {
					return (ImportColumnType) field.GetValue(null);
				}
			}
			throw new FormatException(Resources.ArgumentException_InvalidColumn);
		}

		/// <summary>
		/// Creates an instance of <see cref="ImportColumnType" />.
		/// </summary>
		protected ImportColumnType() {
		}

		/// <summary>
		/// Gets the template used to create the value editor.
		/// </summary>
		public DataTemplate ValueEditorTemplate {
			get {
				// Created on the first read; every later read returns the same instance, so all
				// users of this column type share one template.
				if (!mCreatedTemplate) {
					mValueTemplate = CreateValueEditorTemplateCore();
					mCreatedTemplate = true;
				}
				return mValueTemplate;
			}
		}

		/// <summary>
		/// Gets the template used to show the display version of this value when in a grid cell.
		/// </summary>
		public DataTemplate GridCellContentTemplate {
			get {
				// Same lazy, once-only creation as ValueEditorTemplate, but through the virtual
				// factory, so subclasses may replace the default TextBlock.
				if (!mCreatedGridCellContentTemplate) {
					mGridCellContentTemplate = CreateGridCellContentTemplateCore();
					mCreatedGridCellContentTemplate = true;
				}
				return mGridCellContentTemplate;
			}
		}

		/// <summary>
		/// Parses a raw Excel value and returns the parsed or mapped value and whether the fallback
		/// value should be used.  If <see cref="UsesFallbackValue" /> is false, the second return
		/// value will always be false.
		/// </summary>
		/// <param name="rawValue">The raw value from Excel.</param>
		/// <param name="mappings">The possible value mappings to search for a valid mapped value for this column, when <see cref="UsesValueMappings" /> is true.</param>
		/// <param name="fallbackValue">The fallback value to use, assuming <see cref="UsesFallbackValue" /> is true and <paramref name="rawValue" /> couldn't be parsed.</param>
		/// <returns>The result of parsing, containing flags on what happens and a suitable value for the cell.</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		public ColumnResult ParseValue(string rawValue, IList<ValueMapping> mappings, object fallbackValue) {
			// Mappings are tried in list order and the first match wins, so for a case-insensitive
			// "TRUE" mapped to true at index 0 and "true" mapped to false at index 1, the raw
			// value "True" yields index 0 and true. mappings is only read here, so it may be null
			// when UsesValueMappings is false.
			if (UsesValueMappings) {
				for (int i = 0; i < mappings.Count; i++) {
					if (checkMapping(mappings[i], rawValue)) {
						// The second argument records which mapping supplied the value; the first,
						// false, marks that the fallback is not needed.
						return new ColumnResult(false, i, mappings[i].MappedValue);
					}
				}
			}
			object result;
			// Reached only when no mapping applies, so a mapping overrides a raw value that would
			// also parse.
			if (TryParseValueCore(rawValue, out result)) {
				return new ColumnResult(false, null, result);
			}
			// Neither a mapping nor the parser produced a value, so the result is flagged for
			// fallback and carries fallbackValue unchanged.
			return new ColumnResult(true, null, fallbackValue);
		}

		/// <summary>
		/// Gets all requirements in the given project that would be updated by a column of this
		/// type with the given value.
		/// </summary>
		/// <param name="project">The project to search.</param>
		/// <param name="value">The value to search for.</param>
		/// <param name="customPropertyId">The custom property to match.</param>
		public IEnumerable<Requirement> FindMatchingRequirements(Project project, long customPropertyId, object value) {
			// As an iterator, this runs only when enumerated and reads project.Requirements again
			// on each enumeration; results keep the project's order.
			foreach (Requirement requirement in project.Requirements) {
				if (RequirementMatchesValue(requirement, customPropertyId, value)) {
					yield return requirement;
				}
			}
		}

		/// <summary>
		/// Attempts to parse the string value into a value in the Enum of type TEnum.  The Enum
		/// must be a fully-qualified type.
		/// </summary>
		/// <typeparam name="TEnum">The type of enum into which the value should be parsed.</typeparam>
		/// <param name="value">The value to parse.</param>
		/// <param name="parsed">The output param, which receives the parsed value if applicable.</param>
		protected static bool TryParseEnum<TEnum>(string value, out TEnum parsed) {
			// Enum.Parse here is case-sensitive and also accepts numeric strings, so the loop
			// below is what rejects numbers without a defined member: "99" parses to (TEnum)99,
			// but no value from GetValues equals it, so the method returns false.
			object parsedValue;
			try {
				// An unknown name, an empty or blank string, a null value (ArgumentNullException
				// derives from ArgumentException) or a TEnum that is not an enum all throw an
				// ArgumentException that the catch turns into false.
				parsedValue = Enum.Parse(typeof(TEnum), value);
				if (parsedValue is TEnum) {
					foreach (TEnum possibility in Enum.GetValues(typeof(TEnum))) {
						if (object.Equals(parsedValue, possibility)) {
							parsed = (TEnum) parsedValue;
							return true;
						}
					}
				}
			}
			catch (ArgumentException) {
				// Didn't have a type that was a match.
			}
			// Every failure leaves parsed at the zero value of TEnum.
			parsed = default(TEnum);
			return false;
		}

		/// <summary>
		/// Determines whether a given value mapping is relevant to this type.
		/// </summary>
		/// <param name="mapping">The mapping to check.</param>
		/// <param name="value">The value to check against the mapping.</param>
		private bool checkMapping(ValueMapping mapping, string value) {
			// A mapping whose target value is invalid for this column type is ignored, so mappings
			// aimed at other column types never match here.
			if (IsValidFallbackOrMapping(mapping.MappedValue)) {
				if (mapping.IsCaseSensitive) {
					return string.Compare(mapping.OriginalData, value, StringComparison.Ordinal) == 0;
				}
				// Without case sensitivity the comparison is OrdinalIgnoreCase, so "yes" matches
				// "YES", with no culture rules applied.
				return string.Compare(mapping.OriginalData, value, StringComparison.OrdinalIgnoreCase) == 0;
			}
			return false;
		}

		/// <summary>
		/// Gets a string representation of this object.
		/// </summary>
		public override string ToString() {
			// Returns the label, unlike the static ToString(ImportColumnType), which returns the
			// ImportColumnTypes field name.
			return Name;
		}

		/// <summary>
		/// Makes a default implementation that just renders a TextBlock that displays the value in
		/// the ValueEditor control.
		/// </summary>
		protected virtual DataTemplate CreateGridCellContentTemplateCore() {
			// Built in code rather than XAML: a TextBlock whose Text comes from the shared
			// converter fed with two values.
			DataTemplate result = new DataTemplate();
			FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
			MultiBinding displayValueBinding = new MultiBinding();
			displayValueBinding.Converter = mImportColumnDisplayValueConverter;

			// With Source set to this and BindsDirectlyToSource, the first value passed to the
			// converter is this column type object itself.
			System.Windows.Data.Binding thisBinding = new System.Windows.Data.Binding();
			thisBinding.Source = this;
			thisBinding.BindsDirectlyToSource = true;
			displayValueBinding.Bindings.Add(thisBinding);

			// The value to convert is the Content property of the containing ContentControl, which
			// will be ValueEditor row-declared object in the ImportEditorWindow.
			displayValueBinding.Bindings.Add(new System.Windows.Data.Binding());
			
			// The second binding has no path, so it supplies the cell's DataContext as the value
			// to display.
			factory.SetBinding(TextBlock.TextProperty, displayValueBinding);
			result.VisualTree = factory;

			// Sealing makes the template read-only, which matters because the cached instance is
			// handed to every cell.
			result.Seal();
			return result;
		}

		/// <summary>
		/// Simplifies the creation of <see cref="Binding" />s that point at the ValueEditor's
		/// Content property.
		/// </summary>
		protected class ValueEditorBinding : Binding {
			/// <summary>
			/// Binds to the Content of the nearest enclosing ContentControl (AncestorLevel 1) in
			/// both directions and writes back on every property change, so an edit reaches that
			/// Content at once rather than when focus leaves.
			/// </summary>
			public ValueEditorBinding() {
				this.Path = new PropertyPath(ContentControl.ContentProperty);
				this.RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.FindAncestor, typeof(System.Windows.Controls.ContentControl), 1);
				this.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
				this.Mode = BindingMode.TwoWay;
			}
		}
	}
}
