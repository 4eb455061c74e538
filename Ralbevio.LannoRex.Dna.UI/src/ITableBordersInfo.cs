/*
 * The borders and background of a table, or of a selection in one, as the borders editor and the
 * borders preview read and write them: a width, line style and colour for each outer edge and for
 * the inner lines, each null when the cells disagree. Changes are announced by property name.
 */
using System.ComponentModel;

using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Border and background settings of a table or of cells of a table.
	/// </summary>
	internal interface ITableBordersInfo : INotifyPropertyChanged
	{
		/// <summary>
		/// Gets whether more than one row takes part, so inner horizontal lines exist.
		/// </summary>
		bool IsMultirow { get; }

		/// <summary>
		/// Gets whether more than one column takes part, so inner vertical lines exist.
		/// </summary>
		bool IsMulticolumn { get; }

		ColorInfo? BackgroundColor { get; set; }

		float? TopBorderSize { get; set; }
		float? BottomBorderSize { get; set; }
		float? LeftBorderSize { get; set; }
		float? RightBorderSize { get; set; }
		float? InnerHorizontalBorderSize { get; set; }
		float? InnerVerticalBorderSize { get; set; }

		TableBorderLineStyle? TopBorderStyle { get; set; }
		TableBorderLineStyle? BottomBorderStyle { get; set; }
		TableBorderLineStyle? LeftBorderStyle { get; set; }
		TableBorderLineStyle? RightBorderStyle { get; set; }
		TableBorderLineStyle? InnerHorizontalBorderStyle { get; set; }
		TableBorderLineStyle? InnerVerticalBorderStyle { get; set; }

		ColorInfo? TopBorderColor { get; set; }
		ColorInfo? BottomBorderColor { get; set; }
		ColorInfo? LeftBorderColor { get; set; }
		ColorInfo? RightBorderColor { get; set; }
		ColorInfo? InnerHorizontalBorderColor { get; set; }
		ColorInfo? InnerVerticalBorderColor { get; set; }
	}
}
