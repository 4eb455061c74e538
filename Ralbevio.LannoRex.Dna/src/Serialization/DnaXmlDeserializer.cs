/*
 * Reads one versioned XML document into a tree of IDnaSerializable objects, with one element per
 * item and one attribute per data value. The constructor checks the header and moves to the root
 * item's element. ReadItem then pushes each item on a depth stack and calls its Load, which reads
 * its own attributes before descending through NextItem and ReadItem. Once NextItem moves on, the
 * current item's attributes can no longer be read, and an open Base64 stream blocks every other
 * read. Identifiers read through ReadMappedId or MapId are translated once per original value and
 * then reused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Ralbevio.LannoRex.Dna.Properties;
using System.Diagnostics;

namespace Ralbevio.LannoRex.Dna.Serialization
{
    internal class DnaXmlDeserializer : IDnaDeserializationContext
    {
        /// <summary>
        /// Replaced by a subtree reader when the document element is nested, so depths are always
        /// counted from the document element at 0.
        /// </summary>
        private XmlReader mReader;
        private Version mDocumentVersion;
        private Version mProjectVersion;
        private Guid mProjectId;
        private string mDocumentData;
        private string mRootItemName;
        private IDnaSerializable mRootItem;
        /// <summary>
        /// Items being loaded, innermost last; null until the root is read and again after it
        /// completes. The first entry is an empty placeholder at depth 0 for the document element,
        /// so CurrentDepth is 0 and ParentItem is null while the root loads.
        /// </summary>
        private List<ItemInfo> mItemsStack;
        /// <summary>
        /// Depth of an element the reader already sits on that NextItem has not yet returned, or
        /// -1. After a child is drained, ReadItem records where the reader stopped, so NextItem can
        /// hand back that sibling without reading past it.
        /// </summary>
        private int mNextReadItemDepth;
        /// <summary>
        /// True once the current item's attributes can no longer be read: set whenever NextItem
        /// moves the reader and after a child item finishes.
        /// </summary>
        private bool mDataFinished;
        private bool mItemsFinished;
        private bool mDocumentFinished;
        /// <summary>
        /// Set while a Base64 stream is open over the reader; until that stream is disposed, every
        /// data read, NextItem and ReadItem throws.
        /// </summary>
        private bool mIsDataStreamOpen;
        /// <summary>
        /// Maps original identifier pairs to new identifiers, so each original value gets the same
        /// new one throughout the document.
        /// </summary>
        private IdentifiedObjectDictionary<long> mIdMap;

        public DnaXmlDeserializer(XmlReader reader)
        {
            if (reader == null) { throw new ArgumentNullException("reader"); }

            mReader = reader;
            mIdMap = new IdentifiedObjectDictionary<long>();
            mNextReadItemDepth = -1;

            // Skips the XML declaration, whitespace and comments; at end of input LocalName is
            // empty and the document is rejected below.
            moveToStartElement();
            if (mReader.LocalName == "LannoRexDnaData")
            {
                if (mReader.Depth > 0) // See XmlReader.ReadSubtree.
                {
                    // The subtree reader reports the document element at depth 0, which the depth
                    // rules in NextItem and ReadItem rely on.
                    mReader = mReader.ReadSubtree();
                    moveToStartElement();
                }
                readHeader();
                // Moves to the first element at depth 1 and keeps its name; the reader stays on
                // that element so the first ReadItem can load the root from it.
                mRootItemName = NextItem();
            }
            else
            {
                throw new ArgumentException(Resources.ArgumentException_InvalidSerializedXml);
            }
        }

        public event EventHandler<MappingIdEventArgs> MappingId;

        public Version DocumentVersion
        {
            get { return mDocumentVersion; }
        }

        public Version ProjectVersion
        {
            get { return mProjectVersion; }
        }

        public Guid ProjectId
        {
            get { return mProjectId; }
        }

        public string RootItemName
        {
            get { return mRootItemName; }
        }

        public string DocumentData
        {
            get { return mDocumentData; }
        }

        public bool CanReadData
        {
            get { return !mDataFinished; }
        }

        public IDnaSerializable RootItem 
        { 
            get { return mRootItem; }
        }

        /// <summary>
        /// Returns the entry below the innermost one; for the root that is the placeholder, whose
        /// Item is null.
        /// </summary>
        public IDnaSerializable ParentItem
        {
            get
            {
                if (mItemsStack != null)
                {
                    return mItemsStack[mItemsStack.Count - 2].Item;
                }
                else
                {
                    return null;
                }
            }
        }

        public string CurrentItemName
        {
            get
            {
                if (mItemsStack != null)
                {
                    return mItemsStack.Last().Name;
                }
                return null;
            }
        }

        private int CurrentDepth
        {
            get
            {
                if (mItemsStack != null)
                {                    
                    return mItemsStack.Last().NodeDepth;
                }
                return 0;
            }
        }

        /// <summary>
        /// Parses the attribute into an original pair and returns a pair with the same IdType and a
        /// mapped identifier. The first time an original pair appears, the MappingId event or
        /// idProvider chooses the value, and later reads get the cached one. A missing attribute
        /// yields DefaultIdPair and leaves the map untouched.
        /// </summary>
        public IdPair ReadMappedId(string name, IIdentifierProvider idProvider)
        {
            if (idProvider == null) { throw new ArgumentNullException("idProvider"); }

            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            if (value != null)
            {
                IdPair oldIdPair = XmlSerializationUtility.ToIdPair(value);
                long newId;
                if (!mIdMap.TryGetValue(oldIdPair, out newId))
                {
                    newId = getMappedId(oldIdPair, idProvider);
                    mIdMap.Add(oldIdPair, newId);
                }
                return new IdPair(oldIdPair.IdType, newId);
            }
            else
            {
                return XmlSerializationUtility.DefaultIdPair;
            }
        }

        /// <summary>
        /// Returns the stored pair as written, bypassing the identifier map.
        /// </summary>
        public IdPair ReadRawId(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            if (value != null)
            {
                return XmlSerializationUtility.ToIdPair(value);
            }
            else
            {
                return XmlSerializationUtility.DefaultIdPair;
            }
        }

        /// <summary>
        /// A missing attribute gives the type's default instead of an error, as in the typed reads
        /// below. A present value goes through XmlConvert, so it must be in XML Schema form
        /// ("true", "false", "1" or "0" here, not "True"); a malformed or out-of-range value
        /// throws.
        /// </summary>
        public bool ReadBoolean(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? false : XmlConvert.ToBoolean(value);
        }

        public byte ReadByte(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? (byte)0 : XmlConvert.ToByte(value);
        }

        public sbyte ReadSByte(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? (sbyte)0 : XmlConvert.ToSByte(value);
        }

        public char ReadChar(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? '\0' : XmlConvert.ToChar(value);
        }

        public short ReadInt16(string name)
        {
            string value = mReader.GetAttribute(name);
            return value == null ? (short)0 : XmlConvert.ToInt16(value);
        }

        public int ReadInt32(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? 0 : XmlConvert.ToInt32(value);
        }

        public long ReadInt64(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? (long)0 : XmlConvert.ToInt64(value);
        }

        public ushort ReadUInt16(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? (ushort)0 : XmlConvert.ToUInt16(value);
        }

        public uint ReadUInt32(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? (uint)0 : XmlConvert.ToUInt32(value);
        }

        public ulong ReadUInt64(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? (ulong)0 : XmlConvert.ToUInt64(value);
        }

        public float ReadSingle(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? 0 : XmlConvert.ToSingle(value);
        }

        public double ReadDouble(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? 0 : XmlConvert.ToDouble(value);
        }

        public decimal ReadDecimal(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? 0m : XmlConvert.ToDecimal(value);
        }

        /// <summary>
        /// Unlike the typed reads, a missing attribute gives null here, not a default.
        /// </summary>
        public string ReadString(string name)
        {
            ensureDataReadable();
            return mReader.GetAttribute(name);
        }

        public Guid ReadGuid(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? Guid.Empty : XmlConvert.ToGuid(value);
        }

        public TimeSpan ReadTimeSpan(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? TimeSpan.Zero: XmlConvert.ToTimeSpan(value);
        }

        public DateTimeOffset ReadDateTimeOffset(string name)
        {
            ensureDataReadable();
            string value = mReader.GetAttribute(name);
            return value == null ? XmlSerializationUtility.DefaultDateTimeOffset : XmlConvert.ToDateTimeOffset(value);
        }

        /// <summary>
        /// Returns null when the attribute is absent. Otherwise the reader returns to the element
        /// so ReadSubtree starts there, and the stream decodes the attribute's Base64 text. It must
        /// be disposed before any other read, NextItem or ReadItem on this deserializer.
        /// </summary>
        public Stream ReadBase64Stream(string name)
        {
            ensureDataReadable();
            if (mReader.MoveToAttribute(name))
            {
                mReader.MoveToElement();
                return new Base64AttributeContentStream(this, mReader.ReadSubtree(), name);
            }
            else
            {
                return null;
            }
        }

        public bool HasData(string name)
        {
            ensureDataReadable();
            // Moving back to the element leaves the reader where NextItem and later attribute
            // reads expect it.
            if (mReader.HasAttributes && mReader.MoveToAttribute(name))
            {
                mReader.MoveToElement();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns attribute local names in document order, or an empty array, never null, when the
        /// element has none.
        /// </summary>
        public string[] GetDataNames()
        {
            ensureDataReadable();
            if (mReader.HasAttributes)
            {
                string[] names = new string[mReader.AttributeCount];
                for (int i = 0; i < names.Length; i++)
                {
                    mReader.MoveToAttribute(i);
                    names[i] = mReader.LocalName;
                }
                mReader.MoveToElement();
                return names;
            }
            return new string[0];
        }

        /// <summary>
        /// Returns the name of the current item's next child element, or null when there is none;
        /// the caller then gives an object to ReadItem to load that element. It skips deeper nodes
        /// and stops at the first element at most one level below the current item. Example: with
        /// the current item at depth 1, an element at depth 2 is returned, while one at depth 1
        /// means the item has ended, so null is returned.
        /// </summary>
        public string NextItem()
        {
            if (mIsDataStreamOpen)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_CannotDeserializeWithOpenDataStream);
            }

            if (mReader.EOF)
            {
                mItemsFinished = true;
            }     

            if (mItemsFinished)
            {
                return null;
            }

            // Moving to child items ends attribute access for the current item, even when null is
            // returned below.
            mDataFinished = true;

            int depth = CurrentDepth;
            // A sibling already reached by the previous ReadItem is returned as is, because the
            // reader already sits on it.
            if (mNextReadItemDepth == depth + 1)
            {
                mNextReadItemDepth = -1;
                return mReader.LocalName;
            }

            do
            {
                if (!mReader.Read())
                {
                    break;
                }
            }
            while (mReader.NodeType != XmlNodeType.Element || mReader.Depth > depth + 1);
            
            if (mReader.NodeType == XmlNodeType.Element && mReader.Depth == depth + 1)
            {
                return mReader.LocalName;
            }
            else
            {
                mItemsFinished = true;
                return null;
            }
        }

        [DebuggerNonUserCode]
        public void ReadItem(IDnaSerializable item)
        {
            if (mIsDataStreamOpen)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_CannotDeserializeWithOpenDataStream);
            }

            if (item == null) { throw new ArgumentNullException("item"); }

            bool isRoot = checkRoot(item);

            if (mReader.Depth != CurrentDepth + 1 || mNextReadItemDepth != -1)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_ReadBeforeNextItem);
            }
            mItemsFinished = false;
            mDataFinished = false;
            mItemsStack.Add(new ItemInfo() { Item = item, NodeDepth = mReader.Depth, Name = mReader.LocalName });

            item.Load(this);

            // Read items remaining in a case of invalid saved data.
            while (!mItemsFinished)
            {
                NextItem();
            }

            mItemsStack.RemoveAt(mItemsStack.Count - 1);
            mDataFinished = true;
            // After draining, the reader sits on the first element outside this item, or at end of
            // input. Example: with the parent at depth 1, an element at depth 2 is a sibling kept
            // for NextItem; an element at depth 1 or less lies above the parent, so the parent's
            // items are finished too.
            mNextReadItemDepth = mReader.Depth;
            if (mNextReadItemDepth >= 0 && mNextReadItemDepth <= CurrentDepth)
            {
                mItemsFinished = true;
            }
            else
            {
                mItemsFinished = false;
            }

            // Completing the root ends the document, and any further ReadItem throws in checkRoot.
            if (isRoot)
            {
                mDocumentFinished = true;
                mItemsStack = null;
            }
        }

        /// <summary>
        /// Returns true for the first item read, which becomes the root and starts the stack with
        /// the placeholder entry. Throws if the root was already completed or if the constructor
        /// found no root element.
        /// </summary>
        private bool checkRoot(IDnaSerializable item)
        {
            if (mDocumentFinished)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_CannotDeserializeTwoRoots);
            }
            if (mRootItem == null)
            {
                if (string.IsNullOrEmpty(mRootItemName))
                {
                    throw new InvalidOperationException(Resources.InvalidOperationException_RootMissing);
                }
                mRootItem = item;
                mItemsStack = new List<ItemInfo>();
                mItemsStack.Add(new ItemInfo());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Translates an identifier obtained elsewhere through the same map as ReadMappedId, so the
        /// same original value always gets the same new identifier. DefaultIdPair is returned
        /// unchanged and never enters the map.
        /// </summary>
        public IdPair MapId(IdPair oldId, IIdentifierProvider idProvider)
        {
            if (idProvider == null) { throw new ArgumentNullException("idProvider"); }

            if (oldId == XmlSerializationUtility.DefaultIdPair)
            {
                return oldId;
            }

            long newId;
            if (!mIdMap.TryGetValue(oldId, out newId))
            {
                newId = getMappedId(oldId, idProvider);
                mIdMap.Add(oldId, newId);
            }

            return new IdPair(oldId.IdType, newId);
        }

        /// <summary>
        /// A handler that sets Handled supplies the new value; otherwise idProvider issues a fresh
        /// one for the pair's IdType.
        /// </summary>
        private long getMappedId(IdPair oldId, IIdentifierProvider idProvider)
        {
            MappingIdEventArgs args = new MappingIdEventArgs(oldId);
            OnMappingId(args);
            if (args.Handled)
            {
                return args.NewId;
            }
            return idProvider.NewId(oldId.IdType);
        }

        private void moveToStartElement()
        {
            while (!mReader.IsStartElement())
            {
                if (!mReader.Read())
                {
                    break; // EOF.
                }
            }
        }

        private void readHeader()
        {
            string value = mReader.GetAttribute("Version");
            try
            {
                mDocumentVersion = new Version(value);
                if (mDocumentVersion > XmlSerializationUtility.DocumentVersion)
                {
                    throw new ArgumentException(Resources.ArgumentException_IncompatibleXmlVersion);
                }
                if( mDocumentVersion < new Version(3,0,0,0))
                {
                    throw new ArgumentException( Resources.InvalidPreviousXmlDocVersion);
                }
            }
            catch (ArgumentException exc)
            {
                throw new ArgumentException(Resources.ArgumentException_InvalidSerializedXml, exc);
            }
            catch (FormatException exc)
            {
                throw new ArgumentException(Resources.ArgumentException_InvalidSerializedXml, exc);
            }
            catch (OverflowException exc)
            {
                throw new ArgumentException(Resources.ArgumentException_InvalidSerializedXml, exc);
            }

            value = mReader.GetAttribute("ProjectVersion");
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    mProjectVersion = new Version(value);
                }
                catch (ArgumentException exc)
                {
                    throw new ArgumentException(Resources.ArgumentException_InvalidSerializedXml, exc);
                }
                catch (FormatException exc)
                {
                    throw new ArgumentException(Resources.ArgumentException_InvalidSerializedXml, exc);
                }
                catch (OverflowException exc)
                {
                    throw new ArgumentException(Resources.ArgumentException_InvalidSerializedXml, exc);
                }
            }

            value = mReader.GetAttribute("ProjectId");
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    mProjectId = XmlConvert.ToGuid(value);
                }
                catch (ArgumentException exc)
                {
                    throw new ArgumentException(Resources.ArgumentException_InvalidSerializedXml, exc);
                }
                catch (FormatException exc)
                {
                    throw new ArgumentException(Resources.ArgumentException_InvalidSerializedXml, exc);
                }
                catch (OverflowException exc)
                {
                    throw new ArgumentException(Resources.ArgumentException_InvalidSerializedXml, exc);
                }
            }

            // An absent DocumentData becomes an empty string, never null.
            mDocumentData = mReader.GetAttribute("DocumentData") ?? string.Empty;
        }

        private void ensureDataReadable()
        {
            if (!CanReadData)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_CannotDeserializeDataAfterItem);
            }
            if (mIsDataStreamOpen)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_CannotDeserializeWithOpenDataStream);
            }
        }

        private void OnMappingId(MappingIdEventArgs e)
        {
            // Copying to a local keeps the null check and the call on the same handler list, even
            // if a handler is detached in between.
            EventHandler<MappingIdEventArgs> handlers = MappingId;
            if (handlers != null)
            {
                handlers(this, e);
            }
        }

        /// <summary>
        /// One entry per item being loaded; NodeDepth is the depth of its element, which sets where
        /// its children must lie.
        /// </summary>
        private struct ItemInfo
        {
            public IDnaSerializable Item;
            public string Name;
            public int NodeDepth;
        }

        /// <summary>
        /// A forward-only, read-only view of one attribute's decoded Base64 content, read through a
        /// subtree reader positioned on that attribute.
        /// </summary>
        private class Base64AttributeContentStream : Stream
        {
            private DnaXmlDeserializer mDeserializer;
            private XmlReader mReader;
            private bool mIsDisposed;

            public Base64AttributeContentStream(DnaXmlDeserializer deserializer, XmlReader reader, string name)
            {
                mDeserializer = deserializer;
                mReader = reader;
                // The subtree reader starts before its first node; Read puts it on the element so
                // the attribute can be selected.
                mReader.Read();
                mReader.MoveToAttribute(name);
                mDeserializer.mIsDataStreamOpen = true;
            }

            protected override void Dispose(bool disposing)
            {
                // Clears the open-stream flag only once, which allows the deserializer's other
                // reads again.
                if (disposing && !mIsDisposed)
                {
                    mReader.MoveToElement();
                    mReader.Close();
                    mIsDisposed = true;
                    mDeserializer.mIsDataStreamOpen = false;
                }
                base.Dispose(disposing);
            }

            public override bool CanRead
            {
                get { return true; }
            }

            public override bool CanSeek
            {
                get { return false; }
            }

            public override bool CanWrite
            {
                get { return false; }
            }

            public override void Flush()
            {
            }

            public override long Length
            {
                get { throw new NotSupportedException(); }
            }

            public override long Position
            {
                get
                {
                    throw new NotSupportedException();
                }
                set
                {
                    throw new NotSupportedException();
                }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (mIsDisposed) { throw new ObjectDisposedException(GetType().Name); }
                // Returns 0 once the attribute's content is used up, which ends the stream for
                // callers.
                return mReader.ReadContentAsBase64(buffer, offset, count);
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotSupportedException();
            }

            public override void SetLength(long value)
            {
                throw new NotSupportedException();
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
            }
        }
    }
}
