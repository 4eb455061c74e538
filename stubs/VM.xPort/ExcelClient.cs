/*
 * Stand-in for the VM.xPort ExcelClient data provider (ExcelConnection, ExcelCommand,
 * ExcelDataReader) behind the program's Excel import source. The reading itself is handed on to the
 * ExcelDataReader package: the connection reads the workbook from its stream into a DataSet, the
 * schema table lists the worksheets, and a command's reader walks the rows of one worksheet.
 * Connection string keys used: Format (XLS/XLSX/CSV) and HDR (whether the first row is a header).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using Reader = global::ExcelDataReader;

namespace VM.xPort.ExcelClient
{
	/// <summary>An open workbook, read from a stream.</summary>
	public class ExcelConnection : IDisposable
	{
		/// <summary>What GetExcelSchemaTable lists.</summary>
		public enum ExcelClientSchemaType
		{
			Tables,
			Columns
		}

		private Stream mStream;
		private string mFormat;
		private bool mHeader;
		private DataSet mData;

		public ExcelConnection(Stream stream, string connectionString)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			mStream = stream;
			mFormat = "XLSX";
			foreach (string part in (connectionString ?? string.Empty).Split(';'))
			{
				int equals = part.IndexOf('=');
				if (equals <= 0)
					continue;
				string key = part.Substring(0, equals).Trim();
				string value = part.Substring(equals + 1).Trim();
				if (string.Equals(key, "Format", StringComparison.OrdinalIgnoreCase))
					mFormat = value.ToUpperInvariant();
				else if (string.Equals(key, "HDR", StringComparison.OrdinalIgnoreCase))
					mHeader = string.Equals(value, "True", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "Yes", StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <summary>Reads the whole workbook. Throws NotSupportedException for an unknown format.</summary>
		public void Open()
		{
			Reader.IExcelDataReader reader;
			switch (mFormat)
			{
				case "XLS":
					reader = Reader.ExcelReaderFactory.CreateBinaryReader(mStream);
					break;
				case "XLSX":
				case "XLSM":
					reader = Reader.ExcelReaderFactory.CreateOpenXmlReader(mStream);
					break;
				case "CSV":
					reader = Reader.ExcelReaderFactory.CreateCsvReader(mStream);
					break;
				default:
					throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Unsupported Excel format '{0}'.", mFormat));
			}

			using (reader)
			{
				DataSet data = new DataSet();
				do
				{
					DataTable table = new DataTable(reader.Name);
					List<object[]> rows = new List<object[]>();
					int width = 0;
					while (reader.Read())
					{
						object[] values = new object[reader.FieldCount];
						for (int i = 0; i < values.Length; i++)
							values[i] = reader.GetValue(i);
						width = Math.Max(width, values.Length);
						rows.Add(values);
					}

					int first = 0;
					for (int i = 0; i < width; i++)
					{
						string name = null;
						if (mHeader && rows.Count > 0 && i < rows[0].Length && rows[0][i] != null)
							name = Convert.ToString(rows[0][i], CultureInfo.InvariantCulture);
						if (string.IsNullOrEmpty(name) || table.Columns.Contains(name))
							name = "F" + (i + 1).ToString(CultureInfo.InvariantCulture);
						table.Columns.Add(name, typeof(object));
					}
					if (mHeader)
						first = 1;
					for (int r = first; r < rows.Count; r++)
					{
						DataRow row = table.NewRow();
						for (int i = 0; i < rows[r].Length; i++)
							row[i] = rows[r][i] ?? DBNull.Value;
						table.Rows.Add(row);
					}
					data.Tables.Add(table);
				}
				while (reader.NextResult());
				mData = data;
			}
		}

		public void Close()
		{
			mData = null;
		}

		/// <summary>
		/// Tables: one row per worksheet with its name in column 0 (TABLE_NAME). Columns: one row per
		/// worksheet column, TABLE_NAME and COLUMN_NAME.
		/// </summary>
		public DataTable GetExcelSchemaTable(ExcelClientSchemaType schemaType)
		{
			ensureOpen();
			DataTable schema = new DataTable(schemaType.ToString());
			schema.Columns.Add("TABLE_NAME", typeof(string));
			if (schemaType == ExcelClientSchemaType.Columns)
				schema.Columns.Add("COLUMN_NAME", typeof(string));
			foreach (DataTable table in mData.Tables)
			{
				if (schemaType == ExcelClientSchemaType.Tables)
				{
					schema.Rows.Add(table.TableName);
				}
				else
				{
					foreach (DataColumn column in table.Columns)
						schema.Rows.Add(table.TableName, column.ColumnName);
				}
			}
			return schema;
		}

		internal DataTable GetWorksheet(string name)
		{
			ensureOpen();
			string sheet = (name ?? string.Empty).Trim();
			if (sheet.StartsWith("[", StringComparison.Ordinal) && sheet.EndsWith("]", StringComparison.Ordinal))
				sheet = sheet.Substring(1, sheet.Length - 2);
			sheet = sheet.TrimEnd('$');
			foreach (DataTable table in mData.Tables)
			{
				if (string.Equals(table.TableName, sheet, StringComparison.OrdinalIgnoreCase))
					return table;
			}
			throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "The workbook has no worksheet named '{0}'.", name), "name");
		}

		private void ensureOpen()
		{
			if (mData == null)
				throw new InvalidOperationException("The connection is not open.");
		}

		public void Dispose()
		{
			Close();
		}
	}

	/// <summary>A command whose text names the worksheet to read.</summary>
	public class ExcelCommand : IDisposable
	{
		public ExcelCommand(string commandText, ExcelConnection connection)
		{
			CommandText = commandText;
			Connection = connection;
		}

		public string CommandText { get; set; }
		public ExcelConnection Connection { get; set; }

		public ExcelDataReader ExecuteReader()
		{
			if (Connection == null)
				throw new InvalidOperationException("The command has no connection.");
			return new ExcelDataReader(Connection.GetWorksheet(CommandText));
		}

		public void Dispose()
		{
		}
	}

	/// <summary>Forward-only reader over the rows of one worksheet.</summary>
	public class ExcelDataReader : IDisposable
	{
		private DataTableReader mReader;

		internal ExcelDataReader(DataTable table)
		{
			mReader = table.CreateDataReader();
		}

		public int FieldCount
		{
			get { return mReader.FieldCount; }
		}

		public bool Read()
		{
			return mReader.Read();
		}

		/// <summary>The cell value, or null for an empty cell.</summary>
		public object GetValue(int index)
		{
			object value = mReader.GetValue(index);
			return value == DBNull.Value ? null : value;
		}

		public void Dispose()
		{
			mReader.Dispose();
		}
	}
}
