/*
 * Reads a delimited text file into column names and rows of string fields. Import opens the file
 * for reading, and readData walks it line by line, taking the column names from the first skipped
 * line, reporting progress and checking for cancellation. processLine splits each line on the
 * separator, handling quotes and leading whitespace. processRecord then cuts out each field,
 * trimming it and dropping doubled quotes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	public class TextFileSource : ImportSource
	{
		private const char Quote = '"';

		private string mFileName;
		private char mSeparator;
		private bool mTrimUnquotedWhiteSpace;
		private int mSkippedRecords;

		public TextFileSource()
		{
			mSeparator = ',';
			mTrimUnquotedWhiteSpace = true;
		}

		[XmlIgnore]
		public override bool CanImport
		{
			get { return !string.IsNullOrEmpty(mFileName); }
		}

		[XmlAttribute]
		public string FileName
		{
			get { return mFileName; }
			set
			{
				if (value != mFileName)
				{
					bool oldCanImport = CanImport;
					mFileName = value;
					OnPropertyChanged("FileName");

					if (oldCanImport != CanImport)
						OnPropertyChanged("CanImport");
				}
			}
		}

		[XmlAttribute]
        public char Separator
        {
			get { return mSeparator; }
			set
            {
				if (value != mSeparator)
                {
					bool oldCanImport = CanImport;
					mSeparator = value;
					OnPropertyChanged("Separator");

					if (oldCanImport != CanImport)
						OnPropertyChanged("CanImport");
                }
            }
        }

		[XmlAttribute]
		public bool TrimUnquotedWhiteSpace
		{
			get { return mTrimUnquotedWhiteSpace; }
			set
			{
				if (value != mTrimUnquotedWhiteSpace)
				{
					mTrimUnquotedWhiteSpace = value;
					OnPropertyChanged("TrimUnquotedWhiteSpace");
				}
			}
		}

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

		internal override ImportSource Clone()
		{
			return new TextFileSource
			{
				mFileName = mFileName,
				mSeparator = mSeparator,
				mTrimUnquotedWhiteSpace = mTrimUnquotedWhiteSpace,
				mSkippedRecords = mSkippedRecords
			};
		}

		/// <summary>
		/// Disposing the StreamReader also closes the stream, so the outer using disposes it a
		/// second time; the attribute silences that analysis warning.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		protected override void Import(out string[] columnNames, out string[][] data)
		{
			if (!CanImport)
				throw new InvalidOperationException();

			using (var stream = File.Open(mFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				using (var reader = new StreamReader(stream))
				{
					readData(stream, reader, out columnNames, out data);
				}
			}
		}

		private void readData(Stream stream, StreamReader reader, out string[] columnNames, out string[][] data)
		{
			var data1 = new List<string[]>();
			double length;

			// Only a seekable stream has a known length, so progress is a percentage there and
			// indeterminate otherwise.
			if (stream.CanSeek)
			{
				length = stream.Length;
				this.HasIndeterminateProgress = false;
				this.Progress = 0;
			}
			else
			{
				length = -1;
				this.HasIndeterminateProgress = true;
			}

			double position = 0;
			columnNames = null;
			int index = 0;
			string line;

			while ((line = reader.ReadLine()) != null)
			{
				if (IsCanceled)
				{
					data = null;
					columnNames = null;
					return;
				}

				// Only the first skipped line supplies column names, and later skipped lines are
				// dropped. With SkippedRecords 2, line one gives the names, line two is ignored
				// and rows start at line three.
				if (index < mSkippedRecords)
				{
					if (index == 0)
						columnNames = processLine(line);

					index++;
				}
				else
				{
					string[] items = processLine(line);
					data1.Add(items);

					// With no header line, the names become an array of nulls sized by the first
					// row's field count. An empty file leaves columnNames null and data empty.
					if (columnNames == null)
						columnNames = new string[items.Length];
				}

				if (length != -1)
				{
					// The reader buffers ahead, so the position, and with it the progress, moves
					// in buffer-sized steps rather than per line.
					position = stream.Position;
					this.Progress = position * 100 / length;
				}
			}

			if (length != -1)
				Progress = 100;

			data = data1.ToArray();
		}

		/// <summary>
		/// recordStartIndex is -1 between fields and otherwise marks the first character of the
		/// open field. For a quoted field it points just past the opening quote.
		/// </summary>
		private string[] processLine(string line)
		{
			var items = new List<string>();
			int recordStartIndex = -1;
			bool isQuoted = false;
			bool gotFinalQuote = false;

			for (int i = 0; i < line.Length; i++)
			{
				char ch = line[i];

				if (recordStartIndex == -1)
				{
					// Leading whitespace is skipped unless it is the separator itself, such as a
					// tab, which must still count as one.
					if (mTrimUnquotedWhiteSpace && char.IsWhiteSpace(ch) && ch != mSeparator)
						continue;

					if (ch == mSeparator)
						items.Add(string.Empty);
					else if (ch == Quote)
					{
						recordStartIndex = i + 1;
						isQuoted = true;
					}
					else
						recordStartIndex = i;
				}
				else
				{
					if (isQuoted)
					{
						if (ch == Quote)
						{
							// Quotes toggle the flag, so a doubled quote clears it again, and only
							// a lone quote followed by another character ends the field.
							if (gotFinalQuote)
								gotFinalQuote = false;
							else
								gotFinalQuote = true;
						}
						else if (gotFinalQuote)
						{
							// i is one past the closing quote, so recordEnd is the closing quote,
							// as at line end, which processRecord leaves out. In "ab",x the comma
							// at 4 gives recordEnd 3 and the field ab. Anything between the
							// closing quote and the separator is discarded.
							int recordEnd = i - 1;

							while (ch != mSeparator)
							{
								i++;

								if (i >= line.Length)
									break;

								ch = line[i];
							}

							items.Add(processRecord(line, recordStartIndex, recordEnd, true));
							gotFinalQuote = false;
							isQuoted = false;
							recordStartIndex = -1;
						}
					}
					else
					{
						if (ch == mSeparator)
						{
							items.Add(processRecord(line, recordStartIndex, i - 1, false));
							recordStartIndex = -1;
						}
					}
				}
			}

			// This closes a field still open at line end. A trailing separator adds no final empty
			// item, and an empty line gives an empty array.
			if (recordStartIndex != -1)
				items.Add(processRecord(line, recordStartIndex, line.Length - 1, isQuoted));

			return items.ToArray();
		}

		private string processRecord(string line, int recordStart, int recordEnd, bool isQuoted)
		{
			if (mTrimUnquotedWhiteSpace)
			{
				for (int i = recordEnd; i >= recordStart; i--)
				{
					if (!char.IsWhiteSpace(line[i]))
					{
						recordEnd = i;
						break;
					}
				}
			}

			// When a quoted field ends on its closing quote, as with "ab" at line end, recordEnd
			// covers that quote, and this path leaves it out of the result.
			if (isQuoted && line.IndexOf(Quote, recordStart, recordEnd - recordStart + 1) != -1)
			{
				var sb = new StringBuilder(recordEnd - recordStart + 1);
				int index1 = recordStart;
				int index2;

				while (index1 < recordEnd)
				{
					index2 = line.IndexOf(Quote, index1, recordEnd - index1);

					if (index2 == -1)
						break;

                    sb.Append(line, index1, index2 - index1 + 1);
					// This copies up to and including a quote, then skips the character after it,
					// dropping the second quote of a doubled pair.
					index1 = index2 + 2; // skip the quote
				}

				sb.Append(line, index1, recordEnd - index1);

				return sb.ToString();
			}

			return line.Substring(recordStart, recordEnd - recordStart + 1);
		}
	}
}
