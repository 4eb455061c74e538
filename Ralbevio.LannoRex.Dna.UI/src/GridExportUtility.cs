/*
 * Turns a list of requirements into tab-separated text, with one line per requirement and one
 * field per grid column, in the order the columns are given. Each column is first resolved to a
 * report column: a custom property column comes from the project's property definitions, and any
 * other column comes from the column table by its field name. Each requirement is then wrapped in
 * a facade, and each cell is written as the column helper's display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Xceed.Wpf.DataGrid;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.UI {
	internal static class GridExportUtility {
		public static string GetText(Project project, System.Collections.Generic.IList<Requirement> items, IEnumerable<ColumnBase> columns) {
			List<RequirementReportColumn> reportColumns = new List<RequirementReportColumn>();
			foreach (ColumnBase column in columns) {
				if (ColumnHelper.IsCustomPropertyColumn(column))
					reportColumns.Add(new RequirementReportColumn((ICustomPropertyInfo)project.CustomPropertyDefinitions.GetById(ColumnHelper.GetCustomPropertyId(column))));
				else
					reportColumns.Add(new RequirementReportColumn(ColumnHelper.ColumnTable[column.FieldName]));
			}

			StringBuilder builder = new StringBuilder();
			bool firstRow = true;
			foreach (Requirement item in items) {
				// The line break goes before every row except the first, so the text has no
				// trailing newline. An empty item list yields an empty string.
				if (!firstRow)
					builder.AppendLine();
				firstRow = false;
				bool firstColumn = true;
				GridRequirementFacade facade = new GridRequirementFacade(item);
				foreach (RequirementReportColumn reportColumn in reportColumns) {
					// A tab goes between cells, so the values a, b and c give "a", tab, "b", tab,
					// "c".
					if (!firstColumn)
						builder.Append('\t');
					else
						firstColumn = false;
					appendColumn(builder, facade, reportColumn);
				}
			}
			return builder.ToString();
		}

		static void appendColumn(StringBuilder builder, GridRequirementFacade facade, RequirementReportColumn column) {
			string text;
			// When a report column has a prototype, the prototype is used, and the custom property
			// is ignored.
			if (column.Prototype != null)
				text = ColumnHelper.GetColumnDisplayText((IRequirementInfo)facade, column.Prototype);
			else
				text = ColumnHelper.GetColumnDisplayText((IRequirementInfo)facade, column.CustomProperty);
			builder.Append(text);
		}
		static string getValueText(object value) {
			if (value is DateTime)
				return ((DateTime)value).ToString("o", CultureInfo.CurrentCulture);
			else {
				IFormattable formattable = value as IFormattable;
				if (formattable != null)
					return formattable.ToString(null, CultureInfo.CurrentCulture);
				else {
					string stringValue = value as string;
					if (stringValue != null)
						return stringValue;
					else if (value != null)
						return value.ToString();
					else
						return String.Empty;
				}
			}
		}
	}
}
