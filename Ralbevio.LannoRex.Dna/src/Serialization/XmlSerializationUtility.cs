/*
 * Holds the constants and text formats shared by DNA XML writing and reading: the header element
 * name and document version, the default values that writers leave out, and the colon- and
 * slash-separated text forms of IdPair and CaptureId with their matching parsers. Clone
 * deep-copies an item by serializing it into memory and deserializing the bytes into a new
 * instance.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Ralbevio.LannoRex.Dna.Snapshots;

namespace Ralbevio.LannoRex.Dna.Serialization {
	/// <summary>
	/// Contains utility methods we need for serializing to/from our older XML formats.
	/// </summary>
	internal static class XmlSerializationUtility {
		#region FIELDS

		public const string HeaderElementName = "LannoRexDnaData";

		public static readonly Version DocumentVersion = new Version(3, 0, 0, 0);
		/// <summary>
		/// Writers compare values against these defaults to decide whether to leave an attribute
		/// out.
		/// </summary>
		public static DateTimeOffset DefaultDateTimeOffset = new DateTimeOffset();
		public static IdPair DefaultIdPair = new IdPair();

		/// <summary>
		/// The separator constants below are compile-time values, so these fields can use them even
		/// though they are declared later.
		/// </summary>
		private static readonly string IdPairSeparator = IdPairSeparatorChar.ToString();
		private static readonly string CaptureIdTypeSeparator = CaptureIdTypeSeparatorChar.ToString();
		private static readonly string CaptureIdIdSeparator = CaptureIdIdSeparatorChar.ToString();

		private const char IdPairSeparatorChar = ':';
		private const char CaptureIdTypeSeparatorChar = ':';
		private const char CaptureIdIdSeparatorChar = '/';
		private const char ImageReferencedIdSeparatorChar = '/';

		#endregion

		#region METHODS

		/// <summary>
		/// Gets the serialized form of an <see cref="IdPair"/>.
		/// </summary>
		/// <param name="value">The <see cref="IdPair"/> to serialize.</param>
		/// <returns>The serialized form.</returns>
		public static string ToString(IdPair value) {
			// A null IdType is written as an empty prefix, so it parses back as an empty string,
			// not null.
			string idType = value.IdType ?? string.Empty;
			string id = XmlConvert.ToString(value.Value);
			return idType + IdPairSeparator + id;
		}

		/// <summary>
		/// Converts a serialized form of an <see cref="IdPair"/> to an instance.
		/// </summary>
		/// <param name="value">The serialized form.</param>
		/// <returns>The parsed <see cref="IdPair"/>.</returns>
		public static IdPair ToIdPair(string value) {
			value = value ?? string.Empty;
			// Splits at the last colon, so the type part may itself contain colons: a:b:7 gives
			// type a:b and id 7. Null input, or text without a colon, throws FormatException; a
			// non-numeric id throws from XmlConvert.
			int sepIndex = value.LastIndexOf(IdPairSeparatorChar);
			if (sepIndex == -1) {
				throw new FormatException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.FormatException_InvalidIdFormat, value));
			}

			string idType = value.Substring(0, sepIndex);

			long id = XmlConvert.ToInt64(value.Substring(sepIndex + 1));

			return new IdPair(idType, id);
		}

		/// <summary>
		/// Gets the serialized form of a <see cref="CaptureId"/>.
		/// </summary>
		/// <param name="value">The <see cref="CaptureId"/> to serialize.</param>
		/// <returns>The serialized form.</returns>
		public static string ToString(CaptureId value) {
			string captureIdType = value.CaptureIdType.ToString();

			// The slash and Id2 part is written only when Id2 is non-zero.
			if (value.Id2 == 0) {
				return captureIdType + CaptureIdTypeSeparator + XmlConvert.ToString(value.Id);
			} else {
				return captureIdType + CaptureIdTypeSeparator + XmlConvert.ToString(value.Id) + CaptureIdIdSeparator + XmlConvert.ToString(value.Id2);
			}
		}

		/// <summary>
		/// Converts a serialized form of a <see cref="CaptureId"/> to an instance.
		/// </summary>
		/// <param name="value">The serialized form.</param>
		/// <returns>The parsed <see cref="CaptureId"/>.</returns>
		public static CaptureId ToCaptureId(string value) {
			value = value ?? string.Empty;

			int sepIndex = value.LastIndexOf(CaptureIdTypeSeparatorChar);
			if (sepIndex == -1) {
				throw new FormatException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.FormatException_InvalidIdFormat, value));
			}

			// A slash before the colon would fall inside the type name and is rejected; with no
			// slash the id runs to the end. Example A:5/7 has its colon at 1 and slash at 3,
			// giving id 5 and Id2 7.
			int sepIndex2 = value.LastIndexOf(CaptureIdIdSeparatorChar);

			if (sepIndex2 == -1) {
				sepIndex2 = value.Length;
			} else if (sepIndex2 < sepIndex) {
				throw new FormatException(string.Format(CultureInfo.CurrentCulture, Properties.Resources.FormatException_InvalidIdFormat, value));
			}

			// Enum.Parse throws ArgumentException for text that is not a CaptureIdType name.
			CaptureIdType captureIdType = (CaptureIdType)Enum.Parse(typeof(CaptureIdType), value.Substring(0, sepIndex));

			long id = XmlConvert.ToInt64(value.Substring(sepIndex + 1, sepIndex2 - sepIndex - 1));

			if (sepIndex2 == value.Length) {
				return new CaptureId(captureIdType, id);
			} else {
				return new CaptureId(captureIdType, id, XmlConvert.ToInt64(value.Substring(sepIndex2 + 1)));
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public static T Clone<T>(T item) where T : class, IDnaSerializable, new() {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			using (MemoryStream stream = new MemoryStream()) {
				XmlWriterSettings writerSettings = new XmlWriterSettings();
				// Keeps the memory stream open when the writer is disposed so it can be rewound
				// and read back; the reader setting does the same on the read side.
				writerSettings.CloseOutput = false;

				using (XmlWriter writer = XmlWriter.Create(stream, writerSettings)) {
					// Guid.Empty means no ProjectId attribute, and Clone is only the root element
					// name; disposing the writer after WriteItem completes the document.
					DnaXmlSerializer serializer = new DnaXmlSerializer(writer, Guid.Empty);
					serializer.WriteItem("Clone", item);
				}

				stream.Seek(0, SeekOrigin.Begin);

				XmlReaderSettings readerSettings = new XmlReaderSettings();
				readerSettings.CloseInput = false;

				using (XmlReader reader = XmlReader.Create(stream, readerSettings)) {
					DnaXmlDeserializer deserializer = new DnaXmlDeserializer(reader);

					// The copy is a new instance filled only from the XML, so any state its Save
					// does not write is not carried over.
					T clonedItem = new T();
					deserializer.ReadItem(clonedItem);

					return clonedItem;
				}
			}
		}
		#endregion
	}
}
