/*
 * Stand-in for the Xceed DataGrid export and print: ExportToExcel writes the visible columns of the
 * grid's items, in view order, as an Excel XML spreadsheet (SpreadsheetML, which Excel opens);
 * Print lays the same table out as a WPF document and sends it to a printer, or shows it in a
 * preview window from which it can be printed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Xml;

namespace Xceed.Wpf.DataGrid
{
	public partial class DataGridControl
	{
		/// <summary>Reads a column's value off an item through the column's binding.</summary>
		private class ValueReader : FrameworkElement
		{
			public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
				"Value", typeof(object), typeof(ValueReader));

			public object Read(ColumnBase column, object item)
			{
				BindingBase binding = column.CreateCellBinding(item);
				Binding single = binding as Binding;
				if (single != null)
					single.Mode = BindingMode.OneTime;
				BindingOperations.SetBinding(this, ValueProperty, binding);
				object value = GetValue(ValueProperty);
				BindingOperations.ClearBinding(this, ValueProperty);
				return value;
			}
		}

		/// <summary>The leaf items in view order with their values for the visible columns.</summary>
		private List<object[]> exportRows(out ColumnBase[] columns)
		{
			columns = mVisibleColumns.ToArray();
			ValueReader reader = new ValueReader();
			List<object[]> rows = new List<object[]>();
			foreach (object item in Items)
			{
				if (item is CollectionViewGroup)
					continue;
				object[] values = new object[columns.Length];
				for (int i = 0; i < columns.Length; i++)
					values[i] = reader.Read(columns[i], item);
				rows.Add(values);
			}
			return rows;
		}

		private static string titleText(ColumnBase column)
		{
			return Convert.ToString(column.Title ?? column.FieldName, CultureInfo.CurrentCulture);
		}

		/// <summary>Writes the grid's items as an Excel XML spreadsheet to <paramref name="fileName"/>.</summary>
		public void ExportToExcel(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				throw new ArgumentNullException("fileName");
			ColumnBase[] columns;
			List<object[]> rows = exportRows(out columns);
			const string ns = "urn:schemas-microsoft-com:office:spreadsheet";
			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
			using (XmlWriter xml = XmlWriter.Create(fileName, settings))
			{
				xml.WriteStartDocument();
				xml.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
				xml.WriteStartElement("Workbook", ns);
				xml.WriteAttributeString("xmlns", "ss", null, ns);
				xml.WriteStartElement("Styles", ns);
				xml.WriteStartElement("Style", ns);
				xml.WriteAttributeString("ss", "ID", ns, "Header");
				xml.WriteStartElement("Font", ns);
				xml.WriteAttributeString("ss", "Bold", ns, "1");
				xml.WriteEndElement();
				xml.WriteEndElement();
				xml.WriteStartElement("Style", ns);
				xml.WriteAttributeString("ss", "ID", ns, "Date");
				xml.WriteStartElement("NumberFormat", ns);
				xml.WriteAttributeString("ss", "Format", ns, "General Date");
				xml.WriteEndElement();
				xml.WriteEndElement();
				xml.WriteEndElement();

				xml.WriteStartElement("Worksheet", ns);
				xml.WriteAttributeString("ss", "Name", ns, "Sheet1");
				xml.WriteStartElement("Table", ns);
				foreach (ColumnBase column in columns)
				{
					xml.WriteStartElement("Column", ns);
					xml.WriteAttributeString("ss", "Width", ns, Math.Round(column.ActualWidth * 0.75).ToString(CultureInfo.InvariantCulture));
					xml.WriteEndElement();
				}
				xml.WriteStartElement("Row", ns);
				foreach (ColumnBase column in columns)
					writeCell(xml, ns, titleText(column), "Header");
				xml.WriteEndElement();
				foreach (object[] values in rows)
				{
					xml.WriteStartElement("Row", ns);
					foreach (object value in values)
						writeCell(xml, ns, value, value is DateTime ? "Date" : null);
					xml.WriteEndElement();
				}
				xml.WriteEndElement();
				xml.WriteEndElement();
				xml.WriteEndElement();
				xml.WriteEndDocument();
			}
		}

		private static void writeCell(XmlWriter xml, string ns, object value, string style)
		{
			xml.WriteStartElement("Cell", ns);
			if (style != null)
				xml.WriteAttributeString("ss", "StyleID", ns, style);
			if (value != null)
			{
				string type, text;
				if (value is DateTime)
				{
					type = "DateTime";
					text = ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
				}
				else if (value is bool)
				{
					type = "Boolean";
					text = (bool)value ? "1" : "0";
				}
				else if (value is byte || value is short || value is int || value is long || value is float || value is double || value is decimal
					|| value is sbyte || value is ushort || value is uint || value is ulong)
				{
					type = "Number";
					text = Convert.ToString(value, CultureInfo.InvariantCulture);
				}
				else
				{
					type = "String";
					text = Convert.ToString(value, CultureInfo.CurrentCulture);
				}
				xml.WriteStartElement("Data", ns);
				xml.WriteAttributeString("ss", "Type", ns, type);
				xml.WriteString(text ?? string.Empty);
				xml.WriteEndElement();
			}
			xml.WriteEndElement();
		}

		/// <summary>
		/// Prints the grid's items as a table titled <paramref name="documentTitle"/>. With
		/// <paramref name="showPrintPreview"/> the pages are shown in a preview window to print from;
		/// otherwise they go to the printer picked in the print dialog (shown when
		/// <paramref name="showPrintDialog"/> is set, else the default printer).
		/// </summary>
		public void Print(string documentTitle, bool showPrintDialog, bool showPrintPreview)
		{
			PrintDialog dialog = new PrintDialog();
			if (showPrintDialog && dialog.ShowDialog() != true)
				return;
			FlowDocument document = createPrintDocument(documentTitle, dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
			DocumentPaginator paginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
			if (!showPrintPreview)
			{
				dialog.PrintDocument(paginator, documentTitle ?? string.Empty);
				return;
			}

			MemoryStream buffer = new MemoryStream();
			System.IO.Packaging.Package package = System.IO.Packaging.Package.Open(buffer, FileMode.Create, FileAccess.ReadWrite);
			Uri uri = new Uri("pack://gridprint-" + Guid.NewGuid().ToString("N") + ".xps");
			System.IO.Packaging.PackageStore.AddPackage(uri, package);
			System.Windows.Xps.Packaging.XpsDocument xps = new System.Windows.Xps.Packaging.XpsDocument(package, System.IO.Packaging.CompressionOption.Normal, uri.AbsoluteUri);
			System.Windows.Xps.Packaging.XpsDocument.CreateXpsDocumentWriter(xps).Write(paginator);
			Window preview = new Window
			{
				Title = documentTitle,
				Owner = Window.GetWindow(this),
				Width = 800,
				Height = 900,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
				Content = new DocumentViewer { Document = xps.GetFixedDocumentSequence() }
			};
			preview.Closed += delegate
			{
				xps.Close();
				System.IO.Packaging.PackageStore.RemovePackage(uri);
				package.Close();
			};
			preview.ShowDialog();
		}

		private FlowDocument createPrintDocument(string title, double pageWidth, double pageHeight)
		{
			ColumnBase[] columns;
			List<object[]> rows = exportRows(out columns);
			FlowDocument document = new FlowDocument();
			document.PageWidth = pageWidth;
			document.PageHeight = pageHeight;
			document.PagePadding = new Thickness(48);
			document.ColumnWidth = double.PositiveInfinity;
			document.FontFamily = FontFamily;
			document.FontSize = 11;
			if (!string.IsNullOrEmpty(title))
				document.Blocks.Add(new Paragraph(new Run(title)) { FontSize = 16, FontWeight = FontWeights.Bold });

			Table table = new Table { CellSpacing = 0 };
			double total = Math.Max(1, columns.Sum(c => c.ActualWidth));
			foreach (ColumnBase column in columns)
				table.Columns.Add(new TableColumn { Width = new GridLength(column.ActualWidth / total, GridUnitType.Star) });
			TableRowGroup group = new TableRowGroup();
			table.RowGroups.Add(group);
			TableRow header = new TableRow { FontWeight = FontWeights.Bold, Background = SystemColors.ControlBrush };
			foreach (ColumnBase column in columns)
				header.Cells.Add(printCell(titleText(column)));
			group.Rows.Add(header);
			foreach (object[] values in rows)
			{
				TableRow row = new TableRow();
				foreach (object value in values)
					row.Cells.Add(printCell(Convert.ToString(value, CultureInfo.CurrentCulture)));
				group.Rows.Add(row);
			}
			document.Blocks.Add(table);
			return document;
		}

		private static TableCell printCell(string text)
		{
			return new TableCell(new Paragraph(new Run(text ?? string.Empty)))
			{
				BorderBrush = SystemColors.ControlDarkBrush,
				BorderThickness = new Thickness(0.5),
				Padding = new Thickness(2)
			};
		}
	}
}
