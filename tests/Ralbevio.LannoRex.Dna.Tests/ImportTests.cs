/*
 * The parts of the program's import that run under Mono: reading a delimited text file or an
 * Excel worksheet (through the spreadsheet reader stand-in) into column names and rows, a FogBugz
 * case reply and SharePoint field values, and the column filters that decide which rows are
 * imported, saved with the import settings as XML. The column types, the data manager and the
 * Importer itself build WPF templates and views (PresentationFramework), which Mono lacks, so they
 * are not reached here. The rows a source has read are internal to the program; they are fetched
 * as the Importer fetches them, through ImportSource.GetColumnNames and GetData (by reflection).
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Ralbevio.LannoRex.Dna.UI.Importing;
using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	public class ImportTests : IDisposable
	{
		readonly string mFile = Path.GetTempFileName();

		public void Dispose()
		{
			File.Delete(mFile);
		}

		TextFileSource Read(string text, int skippedRecords = 1, char separator = ',')
		{
			File.WriteAllText(mFile, text);
			var source = new TextFileSource { FileName = mFile, SkippedRecords = skippedRecords, Separator = separator };
			source.Start(true);
			Assert.True(source.IsFinished);
			return source;
		}

		static T Call<T>(object source, string method)
		{
			return (T)source.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(source, null);
		}

		/// <summary>Writes a workbook with one worksheet of the given rows of text and numbers.</summary>
		static void WriteWorkbook(string path, string sheet, params object[][] rows)
		{
			const string Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
			const string Package = "http://schemas.openxmlformats.org/package/2006/";
			const string Office = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
			var cells = new StringBuilder();
			foreach (object[] row in rows)
			{
				cells.Append("<row>");
				foreach (object cell in row)
					cells.Append(cell is string ? "<c t='inlineStr'><is><t>" + cell + "</t></is></c>" : "<c><v>" + cell + "</v></c>");
				cells.Append("</row>");
			}
			using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
			{
				foreach (var part in new[] {
					new[] { "[Content_Types].xml", "<Types xmlns='" + Package + "content-types'><Default Extension='rels' ContentType='application/vnd.openxmlformats-package.relationships+xml'/><Default Extension='xml' ContentType='application/xml'/>"
						+ "<Override PartName='/xl/workbook.xml' ContentType='application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml'/><Override PartName='/xl/worksheets/sheet1.xml' ContentType='application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml'/></Types>" },
					new[] { "_rels/.rels", "<Relationships xmlns='" + Package + "relationships'><Relationship Id='rId1' Type='" + Office + "/officeDocument' Target='xl/workbook.xml'/></Relationships>" },
					new[] { "xl/workbook.xml", "<workbook xmlns='" + Main + "' xmlns:r='" + Office + "'><sheets><sheet name='" + sheet + "' sheetId='1' r:id='rId1'/></sheets></workbook>" },
					new[] { "xl/_rels/workbook.xml.rels", "<Relationships xmlns='" + Package + "relationships'><Relationship Id='rId1' Type='" + Office + "/worksheet' Target='worksheets/sheet1.xml'/></Relationships>" },
					new[] { "xl/worksheets/sheet1.xml", "<worksheet xmlns='" + Main + "'><sheetData>" + cells + "</sheetData></worksheet>" } })
				{
					using (var writer = new StreamWriter(zip.CreateEntry(part[0]).Open()))
						writer.Write(part[1]);
				}
			}
		}

		[Fact]
		public void TextFileIsReadIntoColumnNamesAndRows()
		{
			TextFileSource source = Read("Name,Priority\nLogin,High\nLogout,Low\n");

			Assert.Null(source.Error);
			Assert.Equal(100, source.Progress);
			Assert.Equal(new[] { "Name", "Priority" }, Call<string[]>(source, "GetColumnNames"));
			string[][] rows = Call<string[][]>(source, "GetData");
			Assert.Equal(2, rows.Length);
			Assert.Equal(new[] { "Logout", "Low" }, rows[1]);
		}

		[Fact]
		public void FieldsAreSplitOnTheSeparatorHonouringQuotesAndTrimming()
		{
			string[][] rows = Call<string[][]>(Read("h\nskipped\n  a  ,\"b, c\" , \"say \"\"hi\"\"\",,\"x\"\n", 2), "GetData");
			Assert.Equal(new[] { "a", "b, c", "say \"hi\"", "", "x" }, rows[0]);
			Assert.Single(rows);

			// A tab separator is not skipped as leading white space: it still ends an empty field.
			rows = Call<string[][]>(Read("\tb\n", 0, '\t'), "GetData");
			Assert.Equal(new[] { "", "b" }, rows[0]);
		}

		[Fact]
		public void AMissingFileEndsTheReadWithAnError()
		{
			var source = new TextFileSource { FileName = mFile + ".missing" };
			source.Start(true);

			Assert.True(source.IsFinished);
			Assert.IsType<FileNotFoundException>(source.Error);
			Assert.Null(Call<string[][]>(source, "GetData"));
		}

		[Fact]
		public void ExcelWorksheetIsReadWithTheLastSkippedRowAsHeader()
		{
			string path = mFile + ".xlsx";
			try
			{
				WriteWorkbook(path, "Reqs", new object[] { "Requirements export" }, new object[] { "Name", "Effort" }, new object[] { "Login", 3 });
				var source = new ExcelSource { FileName = path, Worksheet = "Reqs", SkippedRecords = 2 };
				Assert.Equal(new[] { "Reqs" }, Call<string[]>(source, "ReadWorksheetNames"));

				source.Start(true);
				Assert.Null(source.Error);
				Assert.Equal(new[] { "Name", "Effort" }, Call<string[]>(source, "GetColumnNames"));
				Assert.Equal(new[] { "Login", "3" }, Call<string[][]>(source, "GetData")[0]);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void FogBugzCasesAreReadPastFieldsThatWereNotRequested()
		{
			var source = new FogBugzSource();
			string reply = "<response><cases count='2'><case><ixBug>7</ixBug><sTags>ui</sTags><sTitle>Login</sTitle></case><case><ixBug>8</ixBug></case></cases></response>";
			var args = new object[] { XmlReader.Create(new StringReader(reply)), 0.0, 100.0, null, null };
			MethodInfo readCases = typeof(FogBugzSource).GetMethod("readCases", BindingFlags.Instance | BindingFlags.NonPublic);

			// The column titles then come from the program's resources, which Mono can't load (their
			// assembly's ThemeInfo needs PresentationFramework), so Progress shows both cases were read.
			Task read = Task.Run(() => readCases.Invoke(source, args));
			Assert.True(((IAsyncResult)read).AsyncWaitHandle.WaitOne(10000));
			Assert.Equal(100.0, source.Progress);
		}

		[Fact]
		public void SharepointDateOnlyFieldsGiveMidnightOfTheLocalDay()
		{
			var field = new XmlDocument();
			field.LoadXml("<Field Type='DateTime' Format='DateOnly' Name='Due' DisplayName='Due'/>");
			Type column = typeof(SharepointSource).GetNestedType("Column", BindingFlags.NonPublic);
			object due = column.GetMethod("CreateColumn").Invoke(null, new object[] { field.DocumentElement });
			// A site ahead of UTC sends 1 May as 30 April 15:00 UTC (Mono reads the zone from TZ).
			string zone = Environment.GetEnvironmentVariable("TZ");
			Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
			TimeZoneInfo.ClearCachedData();
			try
			{
				string text = (string)column.GetMethod("ParseAttribute").Invoke(due, new object[] { "2020-04-30T15:00:00Z" });
				DateTime day = new DateTime(2020, 4, 30, 15, 0, 0, DateTimeKind.Utc).ToLocalTime().Date;
				Assert.StartsWith(day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "T00:00:00", text);
			}
			finally
			{
				Environment.SetEnvironmentVariable("TZ", zone);
				TimeZoneInfo.ClearCachedData();
			}
		}

		[Fact]
		public void TextFiltersCompareOrdinallyWithTheChosenOperator()
		{
			var filter = new ImportColumnFilter { DataType = ImportColumnFilterType.Text };
			filter.Operator = ImportColumnFilterOperator.StartsWith;
			filter.Value1 = "REQ-";

			Assert.True(filter.Matches("REQ-12"));
			Assert.False(filter.Matches("req-12"));
			Assert.True(new ImportColumnFilter().Matches("anything"));
		}

		[Fact]
		public void NumberFiltersIncludeBothEndsAndPassTextThatIsNoNumber()
		{
			var filter = new ImportColumnFilter { DataType = ImportColumnFilterType.Text, Value1 = "10" };
			filter.Operator = ImportColumnFilterOperator.Contains;
			// Switching the type converts the value already entered, and an operator the new type
			// does not offer becomes the first one it does.
			filter.DataType = ImportColumnFilterType.Decimal;
			Assert.Equal(10m, filter.Value1);
			Assert.Equal(ImportColumnFilterOperator.Equals, filter.Operator);
			filter.Operator = ImportColumnFilterOperator.Between;
			filter.Value2 = 20m;

			Assert.True(filter.Matches("10"));
			Assert.True(filter.Matches("20"));
			Assert.False(filter.Matches("20.5"));
			Assert.True(filter.Matches("n/a"));
		}

		[Fact]
		public void DateFiltersCompareTheDayOnly()
		{
			var filter = new ImportColumnFilter { DataType = ImportColumnFilterType.DateTime };
			filter.Operator = ImportColumnFilterOperator.AtMost;
			filter.Value1 = new DateTime(2020, 5, 1, 8, 0, 0);

			Assert.True(filter.Matches(new DateTime(2020, 5, 1, 23, 0, 0).ToString()));
			Assert.False(filter.Matches(new DateTime(2020, 5, 2).ToString()));
		}

		[Fact]
		public void AFilterIsSavedAndRestoredWithTheImportSettings()
		{
			var filter = new ImportColumnFilter { DataType = ImportColumnFilterType.Decimal };
			filter.Operator = ImportColumnFilterOperator.Between;
			filter.Value1 = 1.5m;
			filter.Value2 = 3m;

			var serializer = new XmlSerializer(typeof(ImportColumnFilter));
			var writer = new StringWriter();
			serializer.Serialize(writer, filter);
			var copy = (ImportColumnFilter)serializer.Deserialize(new StringReader(writer.ToString()));

			Assert.Equal(ImportColumnFilterType.Decimal, copy.DataType);
			Assert.Equal(ImportColumnFilterOperator.Between, copy.Operator);
			Assert.Equal(1.5m, copy.Value1);
			Assert.Equal(3m, copy.Value2);
		}
	}
}
