/*
 * Writes a tree of IDnaSerializable objects as XML. The first item passed to WriteItem becomes the
 * root: it opens a header element that carries the format version, project ID and document data,
 * and that element is closed once the root's Save returns. Each item becomes an element, and the
 * WriteData calls made during its Save become attributes on it; default values are left out, so a
 * missing attribute stands for zero, false, null or empty. WriteItem calls made from inside Save
 * produce child elements, and the current item and its parent are tracked as a stack through local
 * saves. An item must write all its data before its first child item, and no other write may
 * happen while a base64 data stream is open.
 */
using System;
using System.IO;
using System.Xml;

namespace Ralbevio.LannoRex.Dna.Serialization {
	/// <summary>
	/// Class for serializing DNA objects to XML.
	/// </summary>
	internal class DnaXmlSerializer : IDnaSerializationContext {
		#region FIELDS

		/// <summary>
		/// Supplied by the caller and never closed here; WriteItem only flushes it after the root
		/// element ends.
		/// </summary>
		XmlWriter mWriter;
		/// <summary>
		/// Set by the first WriteItem call; once it is set, later calls write nested items rather
		/// than start a document.
		/// </summary>
		IDnaSerializable mRootItem;
		IDnaSerializable mParentItem;
		/// <summary>
		/// The item whose element is currently open; mParentItem is the one enclosing it. Both are
		/// null until the root is written.
		/// </summary>
		IDnaSerializable mCurrentItem;
		
		/// <summary>
		/// Written to the header only when it is not Guid.Empty.
		/// </summary>
		Guid mProjectId;
		/// <summary>
		/// Written to the header only when it is neither null nor empty.
		/// </summary>
		string mDocumentData;

		/// <summary>
		/// True once an item's element has been closed, which blocks further attributes on the
		/// enclosing element because XML attributes must come before child elements; reset to false
		/// when the next item starts.
		/// </summary>
		bool mDataFinished;
		/// <summary>
		/// Set after the root element and the header are closed, so any further WriteItem call
		/// throws.
		/// </summary>
		bool mDocumentFinished;
		/// <summary>
		/// Set by Base64AttributeContentStream for as long as it is alive, because its attribute
		/// may still be open on the writer; every other write throws meanwhile.
		/// </summary>
		bool mIsDataStreamOpen;

		#endregion

		#region CONSTRUCTORS

		/// <summary>
		/// Initializes a new <see cref="DnaXmlSerializer"/>.
		/// </summary>
		/// <param name="writer">The <see cref="XmlWriter"/> to write to.</param>
		/// <param name="projectId">The project ID to write.</param>
		public DnaXmlSerializer(XmlWriter writer, Guid projectId)
			: this(writer, projectId, null) {
		}

		/// <summary>
		/// Initializes a new <see cref="DnaXmlSerializer"/>.
		/// </summary>
		/// <param name="writer">The <see cref="XmlWriter"/> to write to.</param>
		/// <param name="projectId">The project ID to write.</param>
		/// <param name="documentData">The document data to write.</param>
		public DnaXmlSerializer(XmlWriter writer, Guid projectId, string documentData) {
			// Only the writer is checked; an empty project ID and null document data are allowed
			// and just leave those header attributes out.
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}

			this.mWriter = writer;
			this.mProjectId = projectId;
			this.mDocumentData = documentData;
		}

		#endregion

		#region PROPERTIES

		/// <summary>
		/// Gets a value indicating whether data can be written.
		/// </summary>
		public bool CanWriteData {
			// True only inside an item's Save before any child item has finished, the window in
			// which attributes can still be added to its element.
			get { return mRootItem != null && !mDataFinished; }
		}
		
		/// <summary>
		/// Gets the root <see cref="IDnaSerializable"/> to serialize.
		/// </summary>
		public IDnaSerializable RootItem {
			get { return this.mRootItem; }
		}

		/// <summary>
		/// Gets the immediate parent <see cref="IDnaSerializable"/> to serialize.
		/// </summary>
		public IDnaSerializable ParentItem {
			// During a child's Save this is the item that contains it; for the root it is null.
			get { return this.mParentItem; }
		}

		#endregion

		#region METHODS

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, IdPair value) {
			ensureValueWritable();
		
			// Compared with XmlSerializationUtility.DefaultIdPair; any other pair is written in
			// type:id form, so type Process with value 42 gives Process:42.
			if (value != XmlSerializationUtility.DefaultIdPair) {
				mWriter.WriteAttributeString(name, XmlSerializationUtility.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, bool value) {
			ensureValueWritable();
		
			// Only true is written; false is the default and leaves no attribute.
			if (value) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, byte value) {
			ensureValueWritable();

			// Zero is skipped in every numeric overload, so a value of 0 and a value that was
			// never written read the same.
			if (value != 0) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, sbyte value) {
			ensureValueWritable();

			if (value != 0) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, char value) {
			ensureValueWritable();

			// The char overload skips the character with code 0.
			if (value != 0) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, short value) {
			ensureValueWritable();

			if (value != 0) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, int value) {
			ensureValueWritable();

			if (value != 0) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, long value) {
			ensureValueWritable();

			if (value != 0) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, ushort value) {
			ensureValueWritable();

			if (value != 0) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, uint value) {
			ensureValueWritable();

			if (value != 0) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, ulong value) {
			ensureValueWritable();

			if (value != 0) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, float value) {
			ensureValueWritable();

			// Only values equal to zero are skipped: negative zero compares equal to 0 and is
			// dropped as well, while NaN and infinities are written.
			if (value != 0) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, double value) {
			ensureValueWritable();

			if (value != 0) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, decimal value) {
			ensureValueWritable();

			if (value != 0) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, string value) {
			ensureValueWritable();
		
			// Only null is skipped; an empty string still produces an attribute.
			if (value != null) {
				mWriter.WriteAttributeString(name, value);
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, Guid value) {
			ensureValueWritable();

			if (value != Guid.Empty) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, TimeSpan value) {
			ensureValueWritable();

			// TimeSpan.Zero is treated as the default and is omitted.
			if (value != TimeSpan.Zero) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, DateTimeOffset value) {
			ensureValueWritable();
		
			// Compared with XmlSerializationUtility.DefaultDateTimeOffset, which is
			// default(DateTimeOffset).
			if (value != XmlSerializationUtility.DefaultDateTimeOffset) {
				mWriter.WriteAttributeString(name, XmlConvert.ToString(value));
			}
		}

		/// <summary>
		/// Gets a <see cref="Stream"/> that can be used to write base64 data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <returns>The stream.</returns>
		public Stream GetBase64DataStream(string name) {
			// The checks run now, but the stream's first Write opens the attribute; until the
			// stream is disposed, every other write on this serializer throws.
			ensureValueWritable();
			return new Base64AttributeContentStream(this, name);
		}

		/// <summary>
		/// Associates some data.
		/// </summary>
		/// <param name="name">The name under which to store the data.</param>
		/// <param name="value">The data to store.</param>
		public void WriteData(string name, Stream value) {
			ensureValueWritable();

			// A null stream writes nothing, but a non-null stream with no bytes left still writes
			// an empty attribute.
			if (value != null) {
				mWriter.WriteStartAttribute(name);

				byte[] buffer = new byte[4096];
				int bytesRead;

				// Reads from the stream's current position to its end and neither rewinds nor
				// closes it; XmlWriter.WriteBase64 may be called repeatedly within one attribute,
				// so the chunks need not be multiples of three bytes.
				while ((bytesRead = value.Read(buffer, 0, buffer.Length)) > 0) {
					mWriter.WriteBase64(buffer, 0, bytesRead);
				}

				mWriter.WriteEndAttribute();
			}
		}

		/// <summary>
		/// Serializes an item.
		/// </summary>
		/// <param name="name">The name of the item.</param>
		/// <param name="value">The item to serialize.</param>
		[System.Diagnostics.DebuggerNonUserCode]
		public void WriteItem(string name, IDnaSerializable value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			// Once the root has been closed the document is complete, so a second top-level item
			// cannot be added.
			if (mDocumentFinished) {
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotSerializeTwoRoots);
			}
			if (mIsDataStreamOpen) {
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_MustCloseDataStreamBeforeWriting);
			}

			bool isRoot;

			// The first item becomes the root: the header element is opened before the root's own
			// element and stays open until the root finishes below.
			if (mRootItem == null) {
				mRootItem = value;
				writeHeader();
				isRoot = true;
			}
			else {
				isRoot = false;
			}

			// Pushes value as the current item. The old current item becomes its parent, and the
			// old parent is kept in a local so it can be restored. Example: with root R open,
			// writing child C sets parent R and current C; when C finishes, current returns to R
			// and parent to null.
			IDnaSerializable savedParentItem = this.mParentItem;
			this.mParentItem = this.mCurrentItem;
			this.mCurrentItem = value;

			// Cleared so that the item's own Save can write attributes even if a sibling item
			// finished just before it.
			this.mDataFinished = false;
			this.mWriter.WriteStartElement(name);
			value.Save(this);
			this.mWriter.WriteEndElement();
			// Marks this element as closed so the enclosing item cannot add attributes after this
			// child.
			this.mDataFinished = true;

			this.mCurrentItem = this.mParentItem;
			this.mParentItem = savedParentItem;

			// Closes the header element left open by writeHeader and flushes, leaving the writer
			// itself open for the caller.
			if (isRoot) {
				this.mWriter.WriteEndElement();
				this.mWriter.Flush();
				this.mDocumentFinished = true;
			}
		}

		/// <summary>
		/// Guards every attribute write: it fails after a child item has been written for the
		/// current element, or while a base64 stream holds the writer.
		/// </summary>
		void ensureValueWritable() {
			if (mDataFinished) {
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotSerializeDataAfterItem);
			}
			if (mIsDataStreamOpen) {
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_MustCloseDataStreamBeforeWriting);
			}
		}

		/// <summary>
		/// Leaves the header element open; WriteItem closes it after the root item.
		/// </summary>
		void writeHeader() {
			this.mWriter.WriteStartElement(XmlSerializationUtility.HeaderElementName);

			// The two version attributes are always written; the project ID and document data only
			// when present.
			this.mWriter.WriteAttributeString("Version", XmlSerializationUtility.DocumentVersion.ToString());
			this.mWriter.WriteAttributeString("ProjectVersion", "3.0.2.13");
			
			if (mProjectId != Guid.Empty) {
				this.mWriter.WriteAttributeString("ProjectId", XmlConvert.ToString(this.mProjectId));
			}
			if (!string.IsNullOrEmpty(this.mDocumentData)) {
				this.mWriter.WriteAttributeString("DocumentData", this.mDocumentData);
			}
		}

		#endregion

		#region NESTED TYPES

		/// <summary>
		/// Class based on Base64Encoder, but that writes the data to an attribute value on construction
		/// </summary>
		private class Base64AttributeContentStream : Stream {
			/// <summary>
			/// mName holds the attribute name until the first Write opens the attribute, then it is
			/// set to null, which is what IsStarted checks.
			/// </summary>
			DnaXmlSerializer mSerializer;
			string mName;
			bool mIsFinished;
			
			/// <summary>
			/// Counts the raw bytes passed to Write, not the base64 characters produced: writing 3
			/// bytes gives Length 3 and 4 output characters.
			/// </summary>
			long mLength;

			public Base64AttributeContentStream(DnaXmlSerializer serializer, string name) {
				this.mSerializer = serializer;
				this.mName = name;
				// Locks the serializer against other writes until this stream is disposed.
				this.mSerializer.mIsDataStreamOpen = true;
			}

			protected override void Dispose(bool disposing) {
				if (disposing) {
					// Closes the attribute only if one was opened, so disposing without writing
					// leaves no attribute, just as a default value would; repeated disposal does
					// nothing.
					if (!this.mIsFinished) {
						if (IsStarted) {
							this.mSerializer.mWriter.WriteEndAttribute();
						}

						this.mIsFinished = true;
						this.mSerializer.mIsDataStreamOpen = false;
					}
				}

				base.Dispose(disposing);
			}

			private bool IsStarted {
				get { return this.mName == null; }
			}

			public override bool CanRead {
				get { return false; }
			}

			public override bool CanSeek {
				get { return false; }
			}

			public override bool CanWrite {
				get { return true; }
			}

			/// <summary>
			/// Flushes the underlying XmlWriter, and fails once the stream has been disposed.
			/// </summary>
			public override void Flush() {
				if (this.mIsFinished) {
					throw new ObjectDisposedException(this.GetType().Name);
				}

				this.mSerializer.mWriter.Flush();
			}

			public override long Length {
				get { return this.mLength; }
			}

			public override long Position {
				get {
					throw new NotSupportedException();
				}
				set {
					throw new NotSupportedException();
				}
			}

			public override int Read(byte[] buffer, int offset, int count) {
				throw new NotSupportedException();
			}

			public override long Seek(long offset, SeekOrigin origin) {
				throw new NotSupportedException();
			}

			public override void SetLength(long value) {
				throw new NotSupportedException();
			}

			public override void Write(byte[] buffer, int offset, int count) {
				if (this.mIsFinished) {
					throw new ObjectDisposedException(this.GetType().Name);
				}

				// Opens the attribute on the first call only, on whichever element is currently
				// open in the serializer.
				if (!IsStarted) {
					this.mSerializer.mWriter.WriteStartAttribute(mName);
					this.mName = null;
				}

				this.mSerializer.mWriter.WriteBase64(buffer, offset, count);
				this.mLength += count;
			}
		}

		#endregion
	}
}
