/*
 * Writes an object tree as an XML document to a seekable stream and reads it back, and creates,
 * copies or opens file-backed ZipProjectStorage. Every operation rewinds to the stream position
 * captured at construction, so the document can start partway into a stream and be rewritten in
 * place. Header values are parsed lazily by a short-lived DnaXmlDeserializer and cached until the
 * next Serialize clears them. Deserialize(Project) chooses the object type from the root element's
 * name, constructs it and loads it through DnaXmlDeserializer.ReadItem.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Serialization
{
    public class DnaSerializer
    {
        private Stream mStream;
        private Version mDocumentVersion;
        private Version mProjectVersion;
        private string mRootItemName;
        private string mDocumentData;
        private Guid mProjectId;
        private long mStartPosition;

        public static ProjectStorage CreateFileStorage(string path, bool overwriteExisting)
        {
            // With overwriting, an existing file is opened and truncated by SetLength(0); without
            // it, CreateNew fails if the file already exists. FileShare.None holds the file
            // exclusively while the storage is open.
            FileMode mode = overwriteExisting ? FileMode.OpenOrCreate : FileMode.CreateNew;
            FileStream stream = null;
            try
            {
                stream = File.Open(path, mode, FileAccess.ReadWrite, FileShare.None);
                stream.SetLength(0);
                // On success the open stream goes to the returned storage and is not disposed
                // here; on any failure it is disposed before the exception is rethrown.
                return ZipProjectStorage.OpenNew(stream);
            }
            catch (Exception)
            {
                if (stream != null) { stream.Dispose(); }
                throw;
            }
        }

        public static ProjectStorage CopyFileStorage(ProjectStorage original, string destinationPath)
        {
            if (original == null) { throw new ArgumentNullException("original"); }

            FileStream stream = null;
            try
            {
                // The destination is always created or truncated. The cast throws if original is
                // not a ZipProjectStorage, which the catch below also covers.
                stream = File.Open(destinationPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                stream.SetLength(0);
                return ZipProjectStorage.OpenFrom(stream, (ZipProjectStorage)original);
            }
            catch (Exception)
            {
                if (stream != null) { stream.Dispose(); }
                throw;
            }
        }

        public static ProjectStorage OpenFileStorage(string path)
        {
            return OpenFileStorage(path, false);
        }

        /// <summary>
        /// A read-only open allows other readers; a read-write open takes the file exclusively.
        /// </summary>
        public static ProjectStorage OpenFileStorage(string path, bool readOnly)
        {
            FileAccess access;
            FileShare share;
            if (readOnly)
            {
                access = FileAccess.Read;
                share = FileShare.Read;
            }
            else
            {
                access = FileAccess.ReadWrite;
                share = FileShare.None;
            }

            // Opened outside the try block, because if the open fails there is no stream to
            // dispose.
            FileStream stream = File.Open(path, FileMode.Open, access, share);
            try
            {
                return ZipProjectStorage.OpenExisting(stream);
            }
            catch (Exception)
            {
                stream.Dispose();
                throw;
            }
        }

        public DnaSerializer(Stream stream)
        {
            if (stream == null) { throw new ArgumentNullException("stream"); }
            // Seeking is required because header reads, deserialization and serialization all
            // rewind to the start position.
            if (!stream.CanSeek) { throw new ArgumentException(Resources.ArgumentException_StreamMustSeek, "stream"); }

            mStream = stream;
            // The document starts here and not at offset 0, so data before it in the stream is
            // never read or overwritten.
            mStartPosition = mStream.Position;
        }

        /// <summary>
        /// The first access of any header property parses the header, and the values stay cached
        /// until Serialize writes a new document.
        /// </summary>
        public Version DocumentVersion 
        {
            get
            {
                ensureHeaderRead();
                return mDocumentVersion;
            }
        }

        public Version ProjectVersion
        {
            get
            {
                ensureHeaderRead();
                return mProjectVersion;
            }
        }

        public Guid ProjectId 
        {
            get
            {
                ensureHeaderRead();
                return mProjectId;
            }
        }

        public string RootItemName
        {
            get 
            {
                ensureHeaderRead();
                return mRootItemName; 
            }
        }

        public string DocumentData
        {
            get
            {
                ensureHeaderRead();
                return mDocumentData;
            }
        }

        public object Deserialize(Project project)
        {
            if (project == null) { throw new ArgumentNullException("project"); }

            // The type is looked up by prefixing the root element's name, e.g. element "Foo"
            // selects Ralbevio.LannoRex.Dna.Foo. A name without an assembly is searched only in the
            // calling assembly and mscorlib.
            Type itemType = Type.GetType("Ralbevio.LannoRex.Dna." + RootItemName, false);
            if (itemType == null) { throw new InvalidOperationException(Resources.InvalidOperationException_CannotInferSerializedObjectType); }

            object deserializedObj = null;
            try
            {
                // Tries a parameterless constructor first and falls back to one taking a Project.
                // Reflection failures are swallowed and reported below as a construction failure.
                System.Reflection.ConstructorInfo constructorInfo = itemType.GetConstructor(System.Type.EmptyTypes);
                if (constructorInfo != null)
                {
                    deserializedObj = constructorInfo.Invoke(null);
                }
                else
                {
                    constructorInfo = itemType.GetConstructor(new Type[] {typeof(Project)});
                    if (constructorInfo != null)
                    {
                        deserializedObj = constructorInfo.Invoke(new object[] { project });
                    }
                }
            }
            catch (ArgumentException) {}
            catch (NotSupportedException) {}
            catch (System.Reflection.TargetInvocationException) {}
            catch (MethodAccessException) {}
            catch (MemberAccessException) {}

            if (deserializedObj == null)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, 
                    Resources.InvalidOperationException_CannotConstructSerializedObject, itemType.FullName));
            }

            // Any ArgumentException, including the not-serializable check, is reported as the type
            // not being deserializable.
            try
            {
                Deserialize(deserializedObj, project);
            }
            catch (ArgumentException) 
            {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, 
                    Resources.InvalidOperationException_TypeIsNotDeserializable, itemType.FullName));
            }
            return deserializedObj;
        }

        public void Deserialize(object item, Project project)
        {
            if (project == null) { throw new ArgumentNullException("project"); }
            if (item == null) { throw new ArgumentNullException("item"); }

            IDnaSerializable serializableItem = item as IDnaSerializable;
            if (serializableItem == null) { throw new ArgumentException(Resources.ArgumentException_ItemIsNotSerializable, "item"); }

            // Parsing starts again from the document start with a fresh deserializer, which
            // re-checks the header before reading the root item. The reader's default settings
            // leave mStream open when it is disposed.
            mStream.Seek(mStartPosition, SeekOrigin.Begin);
            using (XmlReader reader = XmlReader.Create(mStream))
            {
                DnaXmlDeserializer deserializer = createDeserializer(reader);
                deserializer.ReadItem(serializableItem);
            }
        }

        public void Serialize(object item, Project project)
        {
            Serialize(item, project, null);
        }

        public void Serialize(object item, Project project, string documentData)
        {            
            Serialize(item, project, documentData, null);
        }
            
        public void Serialize(object item, Project project, string documentData, string itemName)
        {
            if (project == null) { throw new ArgumentNullException("project"); }
            if (item == null) { throw new ArgumentNullException("item"); }

            IDnaSerializable serializableItem = item as IDnaSerializable;
            if (serializableItem == null) { throw new ArgumentException(Resources.ArgumentException_ItemIsNotSerializable, "item"); }
            if (string.IsNullOrEmpty(itemName))
            {
                // The default name is the runtime type's short name, so a type declared directly
                // in Ralbevio.LannoRex.Dna round-trips through Deserialize(Project).
                itemName = item.GetType().Name;
            }

            mStream.Seek(mStartPosition, SeekOrigin.Begin);
            var settings = new XmlWriterSettings() { Encoding = System.Text.Encoding.UTF8, Indent = true, IndentChars = "\t" };
            // Disposing the writer flushes it without closing mStream, so Position below marks the
            // end of the new document.
            using( XmlWriter writer = XmlWriter.Create(mStream, settings) )
            {
                DnaXmlSerializer serializer = new DnaXmlSerializer(writer, project.Id, documentData);
                serializer.WriteItem(itemName, serializableItem);
            }

            // Trim the serialized object from old document.
            mStream.SetLength(mStream.Position);
            // Only mDocumentVersion is tested by ensureHeaderRead, so clearing it makes every
            // header property re-read, including ProjectId and RootItemName.
            mDocumentVersion = null; // Read again from new document.
            mProjectVersion = null;
        }

        /// <summary>
        /// Parses just the header and the root item's name; the reader is disposed before any item
        /// is loaded.
        /// </summary>
        private void ensureHeaderRead()
        {
            if (mDocumentVersion == null)
            {
                // Read document header.
                mStream.Seek(mStartPosition, SeekOrigin.Begin);
                using (XmlReader reader = XmlReader.Create(mStream))
                {
                    DnaXmlDeserializer deserializer = createDeserializer(reader);
                    mDocumentVersion = deserializer.DocumentVersion;
                    mProjectVersion = deserializer.ProjectVersion;
                    mProjectId = deserializer.ProjectId;
                    mRootItemName = deserializer.RootItemName;
                    mDocumentData = deserializer.DocumentData;
                }
            }
        }

        /// <summary>
        /// A rejected root element or header, both raised as ArgumentException, becomes
        /// InvalidOperationException; other exceptions, such as XmlException for malformed XML,
        /// pass through unchanged.
        /// </summary>
        private static DnaXmlDeserializer createDeserializer(XmlReader reader)
        {
            try
            {
                return new DnaXmlDeserializer(reader);
            }
            catch (ArgumentException exc)
            {
                throw new InvalidOperationException(Resources.InvalidOperationException_CannotCreateDeserializer, exc);
            }
        }
    }
}
