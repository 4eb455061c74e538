/*
 * Reads requirement rows from a spreadsheet file for the import pipeline. FileName and Worksheet
 * are persisted as XML attributes, decide CanImport and raise the change notifications the wizard
 * binds to. ReadWorksheetNames and Import each open the file read-only and build a connection
 * whose format comes from the file extension, disposing both when done. Import walks the chosen
 * worksheet row by row and takes the column names from the last skipped row. It reports progress
 * against a row count fetched by reflection, or indeterminate progress when that count is
 * unavailable.
 */
namespace Ralbevio.LannoRex.Dna.UI.Importing
{
   using System;
   using System.Collections.Generic;
   using System.Data;
   using System.Diagnostics.CodeAnalysis;
   using System.Globalization;
   using System.IO;
   using System.Reflection;
   using System.Xml.Serialization;
   using VM.xPort.ExcelClient;

   /// <summary>Source involves reading information from Excel.</summary>
   public class ExcelSource : ImportSource
   {
      /// <summary>Excel file name.</summary>
      private string mFileName;

      /// <summary>Worksheet name.</summary>
      private string mWorksheet;

      /// <summary>Number of skipped records.</summary>
      private int mSkippedRecords;

      /// <summary>Initializes a new instance of the ExcelSource class.</summary>
      public ExcelSource()
      {
      }

      /// <summary>Gets a value indicating whether the file path and worksheet is valid and import operation can be performed.</summary>
      [XmlIgnore]
      public override bool CanImport
      {
         // True only when both a file name and a worksheet are set; whether the file exists or the
         // sheet is present is left to the callers.
         get
         {
            return !string.IsNullOrEmpty(mFileName)
               && !string.IsNullOrEmpty(mWorksheet);
         }
      }

      /// <summary>Gets or sets the Excel file name.</summary>
      [XmlAttribute]
      public string FileName
      {
         get { return mFileName; }

         set
         {
            if (value != mFileName)
            {
               // CanImport is sampled before the change so that its notification is raised only
               // when the value flips. For example, setting a file name while no worksheet is
               // chosen leaves it false and raises nothing for it.
               var oldValue = CanImport;
               mFileName = value;

               OnPropertyChanged("FileName");
               if (oldValue != CanImport)
               {
                  OnPropertyChanged("CanImport");
               }
            }
         }
      }

      /// <summary>Gets or sets the worksheet name.</summary>
      [XmlAttribute]
      public string Worksheet
      {
         get { return mWorksheet; }

         set
         {
            if (value != mWorksheet)
            {
               // Same before-and-after check as in FileName.
               var oldValue = CanImport;
               mWorksheet = value;

               OnPropertyChanged("Worksheet");
               if (oldValue != CanImport)
               {
                  OnPropertyChanged("CanImport");
               }
            }
         }
      }

      /// <summary>Gets or sets the number of skipped records.</summary>
      [XmlAttribute]
      public int SkippedRecords
      {
         get { return mSkippedRecords; }

         set
         {
            if (mSkippedRecords != value)
            {
               mSkippedRecords = value;
               OnPropertyChanged("SkippedRecords");
            }
         }
      }

      /// <summary>Creates a clone of the source.</summary>
      /// <returns>Copy of the source.</returns>
      internal override ImportSource Clone()
      {
         // Fields are copied directly, so the clone raises no change notifications while it is
         // being built.
         return new ExcelSource()
            {
               mFileName = mFileName,
               mWorksheet = mWorksheet,
               mSkippedRecords = mSkippedRecords
            };
      }

      /// <summary>Reads the worksheet names from the Excel file.</summary>
      /// <returns>List of worksheet names.</returns>
      internal string[] ReadWorksheetNames()
      {
         string[] names;
         // The stream, connection and schema table are nested in using blocks, so each is released
         // even when reading throws; the exception still reaches the caller.
         using (var stream = this.openFile())
         {
            using (var connection = this.createConnection(stream))
            {
               connection.Open();

               using (var table = connection.GetExcelSchemaTable(ExcelConnection.ExcelClientSchemaType.Tables))
               {
                  // A schema table with no columns yields an empty array. Otherwise the first
                  // column of each row is taken, and a non-string cell becomes null in the result.
                  if (table.Columns.Count > 0)
                  {
                     names = new string[table.Rows.Count];
                     for (int index = 0; index < table.Rows.Count; index++)
                     {
                        names[index] = table.Rows[index][0] as string;
                     }
                  }
                  else
                  {
                     names = new string[0];
                  }
               }
            }
         }

         return names;
      }

      /// <summary>Imports the source data and assigns it to the outputs.</summary>
      /// <param name="columnNames">Name of each column (row index 0!).</param>
      /// <param name="data">Actual data along with header.  Converts rows to required types later.</param>
      [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
      protected override void Import(out string[] columnNames, out string[][] data)
      {
         using (var stream = this.openFile())
         {
            using (var connection = this.createConnection(stream))
            {
               connection.Open();

               using (var command = new ExcelCommand(mWorksheet, connection))
               {
                  using (var reader = command.ExecuteReader())
                  {
                     // The count is read before any row is consumed; -1 means it couldn't be
                     // obtained and switches the progress display to indeterminate.
                     var rowCount = getRowCount(reader);
                     this.Progress = 0;
                     this.HasIndeterminateProgress = rowCount == -1;
                     var dataList = new List<string[]>();
                     var index = 0;
                     double processed = 0;
                     columnNames = null;
                     while (reader.Read())
                     {
                        // Cancellation returns both outputs as null and discards the rows read so
                        // far.
                        if (this.IsCanceled)
                        {
                           data = null;
                           columnNames = null;
                           return;
                        }

                        var row = new string[reader.FieldCount];
                        for (int fieldIndex = 0; fieldIndex < row.Length; fieldIndex++)
                        {
                           // Every cell becomes text formatted with the current culture, so
                           // numbers and dates follow the user's regional settings.
                           row[fieldIndex] = Convert.ToString(reader.GetValue(fieldIndex), CultureInfo.CurrentCulture);
                        }

                        // The first SkippedRecords rows are left out of the data, and the last of
                        // them becomes the header. With 2, row 0 is dropped, row 1 supplies the
                        // column names and rows from 2 on are data. index counts only skipped
                        // rows, so once they are passed every row lands in the data.
                        if (index < mSkippedRecords)
                        {
                           if (index == mSkippedRecords - 1)
                           {
                              columnNames = row;
                           }

                           index++;
                        }
                        else
                        {
                           dataList.Add(row);
                           // With no skipped rows, the header is an array of nulls sized to the
                           // first data row. If the sheet has no rows at all, columnNames stays
                           // null and data is empty.
                           if (columnNames == null)
                           {
                              columnNames = new string[row.Length];
                           }
                        }

                        // processed counts skipped rows as well; with a count of 200, the 50th row
                        // read sets progress to 25.
                        if (rowCount >= 0)
                        {
                           processed++;
                           this.Progress = processed * 100 / rowCount;
                        }
                     }

                     data = dataList.ToArray();
                  }
               }
            }
         }
      }

      /// <summary>Gets the row count for an Excel data reader.</summary>
      /// <param name="reader">Data reader from which to get row count.</param>
      /// <returns>Count of rows to be imported.</returns>
      private static int getRowCount(ExcelDataReader reader)
      {
         int result;
         // The count is taken from non-public state of the reader. Each member is looked up by
         // name, and every failed lookup, null value or unexpected type ends in -1 instead of a
         // failed cast.
         if (reader != null)
         {
            // Sad... But, this is a non-public API, so we have to use reflection; HACK!!! {This is fragile!}
            const BindingFlags NonPublicInstanceFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField;
            var dataTableHandleField = reader.GetType().GetField("b", NonPublicInstanceFlags);
            var resultIndexField = reader.GetType().GetField("j", NonPublicInstanceFlags);
            var rowOffsetField = reader.GetType().GetField("k", NonPublicInstanceFlags);
            if (dataTableHandleField != null && resultIndexField != null && rowOffsetField != null)
            {
               var dataTableHandle = dataTableHandleField.GetValue(reader);
               var resultIndex = resultIndexField.GetValue(reader);
               var rowOffset = rowOffsetField.GetValue(reader);
               // resultIndex picks an entry from the array returned by the parameterless method
               // invoked next.
               if (dataTableHandle != null && resultIndex is int && rowOffset is int)
               {
                  var getDataTableResultsMethod = dataTableHandle.GetType().GetMethod("b", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                  if (getDataTableResultsMethod != null)
                  {
                     var dataTableResults = getDataTableResultsMethod.Invoke(dataTableHandle, null) as Array;
                     if (dataTableResults != null)
                     {
                        var results = dataTableResults.GetValue((int)resultIndex);
                        if (results != null)
                        {
                           var dataTableBufferParameterInfo = results.GetType().GetField("d", NonPublicInstanceFlags);
                           if (dataTableBufferParameterInfo != null)
                           {
                              var dataTableBuffer = dataTableBufferParameterInfo.GetValue(results);
                              if (dataTableBuffer != null)
                              {
                                 var resultParameter = dataTableBuffer.GetType().GetField("c", NonPublicInstanceFlags);
                                 if (resultParameter != null)
                                 {
                                    var dataCount = resultParameter.GetValue(dataTableBuffer);
                                    if (dataCount is int)
                                    {
                                       // The row count is the value read from the buffer minus the
                                       // reader's offset value; for example, 120 and 1 give 119.
                                       result = (int)dataCount - (int)rowOffset;
                                    }
                                    else
                                    {
                                       result = -1;
                                    }
                                 }
                                 else
                                 {
                                    result = -1;
                                 }
                              }
                              else
                              {
                                 result = -1;
                              }
                           }
                           else
                           {
                              result = -1;
                           }
                        }
                        else
                        {
                           result = -1;
                        }
                     }
                     else
                     {
                        result = -1;
                     }
                  }
                  else
                  {
                     result = -1;
                  }
               }
               else
               {
                  result = -1;
               }
            }
            else
            {
               result = -1;
            }
         }
         else
         {
            result = -1;
         }

         return result;
      }

      /// <summary>Opens the input Excel file.</summary>
      /// <returns>Openend file.</returns>
      private Stream openFile()
      {
         // FileShare.Read lets other readers open the file at the same time, but opening fails if
         // another program already holds the file open for writing.
         return File.Open(mFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
      }

      /// <summary>Creates an Excel connection for accessing the Excel file data.</summary>
      /// <param name="stream">Stream of Excel data.</param>
      /// <returns>Excel connection.</returns>
      private ExcelConnection createConnection(Stream stream)
      {
         // The format is the extension without its dot, upper-cased with the invariant culture, so
         // Book.xlsx gives Format=XLSX;HDR=False;. A name without an extension makes Substring(1)
         // throw, and the page shows that as a read error. HDR=False passes the heading row
         // through as data, so Import can pick the header itself.
         return new ExcelConnection(stream, string.Format(CultureInfo.InvariantCulture, "Format={0};HDR=False;", Path.GetExtension(mFileName).Substring(1).ToUpper(CultureInfo.InvariantCulture)));
      }
   }
}
