/*
 * Stores a typed metadata object inside a System.Drawing Image as the value of one property item,
 * and reads it back. SetAttachment turns the object into bytes with GetDataForAttachment and
 * writes them with SetAttachmentData. GetAttachment reads the bytes with GetAttachmentData and
 * rebuilds the object with GetAttachmentForData. Subclasses are found by reflection: each concrete
 * subclass with a public parameterless constructor and an AttachmentTypeAttribute gets a type byte
 * in a static table built on first use. Subclasses persist their fields by overriding SaveCore and
 * LoadCore, which the XML serializer reaches through IDnaSerializable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Ralbevio.LannoRex.Dna.Documents;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna
{
  /// <summary>
  /// Represents a base class for metadata stored on images.
  /// </summary>
  public abstract class ImageAttachment : IDnaSerializable
  {
    #region Fields

    /// <summary>
    /// Property item id under which the attachment bytes are both read and written; both directions
    /// must use the same id.
    /// </summary>
    private const int MetadataIndex = 270;

    /// <summary>
    /// Template property item reused for every write, because System.Drawing's PropertyItem has no
    /// public constructor.
    /// </summary>
    private static PropertyItem mEmptyPropertyItem;
    /// <summary>
    /// Maps each type byte to the parameterless constructor of the matching subclass; stays null
    /// until ensureAttachmentTypeTable first runs.
    /// </summary>
    private static Dictionary<byte, ConstructorInfo> mAttachmentTypeTable;

    #endregion

    #region Static helper methods

    /// <summary>
    /// Returns the attachment stored on an image.
    /// </summary>
    /// <param name="image">Image for which to return the attachment.</param>
    /// <returns>The attachment that has been stored on <paramref name="image"/>
    /// or <b>null</b> if no attachment has been stored on the image.</returns>
    /// <exception cref="ArgumentNullException">image is null</exception>
    /// <exception cref="ArgumentException">The data stored in the image is invalid.</exception>
    public static ImageAttachment GetAttachment(Image image)
    {
      // Returns null in several cases: the image has no attachment item, the bytes lack the
      // expected header, the version or type is unknown, or the data is too short.
      return GetAttachmentForData(GetAttachmentData(image));
    }

    /// <summary>
    /// Specifies an attachment for an image.
    /// </summary>
    /// <param name="image">Image for which to set the attachment.</param>
    /// <param name="attachment">Meta data to be stored with the image. Specify <b>null</b> to reset
    /// any attachment previously stored in <paramref name="image"/>.</param>
    /// <exception cref="ArgumentNullException">image is null</exception>
    public static void SetAttachment(Image image, ImageAttachment attachment)
    {
      // A null attachment writes the one-byte empty marker instead of removing the property item;
      // GetAttachment later reads that marker back as null.
      SetAttachmentData(image, GetDataForAttachment(attachment));
    }

    internal static byte[] GetAttachmentData(Image image)
    {
      if (image == null)
        throw new ArgumentNullException("image");

      // An image without any property items returns null straight away.
      if (image.PropertyIdList != null && image.PropertyIdList.Length > 0)
      {
        PropertyItem metadata = null;

        for (int i = 0; i < image.PropertyItems.Length; i++)
        {
          // Takes the first item with the metadata id and ignores any later ones.
          if (image.PropertyItems[i].Id == MetadataIndex)
          {
            metadata = image.PropertyItems[i];
            break;
          }
        }

        if (metadata != null)
        {
          /* Intentionally return the data without further checks to avoid exceptions */
          byte[] data = metadata.Value;

          // An item with an empty value is treated the same as having no item.
          if (data != null && data.Length > 0)
            return data;
        }
      }

      return null;
    }


    private static readonly byte[] EmptyData = new byte[0];

    internal static void SetAttachmentData(
      Image image, byte[] attachmentData)
    {
      if (image == null)
        throw new ArgumentNullException("image");
      if (attachmentData == null)
        throw new ArgumentNullException("attachmentData");

      // The template is created only once: the embedded image is decoded, and its item with the
      // metadata id is kept for all later writes.
      if (mEmptyPropertyItem == null)
      {
        const string EmptyBitmapData = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAANdEVYdERlc2NyaXB0aW9uAC6soJoRAAAAC0lEQVQYV2NgAAIAAAUAAarVyFEAAAAASUVORK5CYII=";

        using (MemoryStream ms = new MemoryStream(
          Convert.FromBase64String(EmptyBitmapData)))
        {
          using (Image img = Image.FromStream(ms))
            mEmptyPropertyItem = img.GetPropertyItem(MetadataIndex);
        }
      }

      // Len must be updated to the new byte count together with Value before the item is written.
      mEmptyPropertyItem.Value = attachmentData;
      mEmptyPropertyItem.Len = mEmptyPropertyItem.Value.Length;
      // SetPropertyItem adds the item, or replaces an existing item with the same id, so any
      // earlier attachment bytes are overwritten.
      image.SetPropertyItem(mEmptyPropertyItem);

      // Resetting the shared template afterwards keeps the last attachment's bytes from lingering
      // in the static item.
      mEmptyPropertyItem.Value = EmptyData;
      mEmptyPropertyItem.Len = 0;
    }

    [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
    internal static byte[] GetDataForAttachment(ImageAttachment attachment)
    {
      // AttachmentType is 0 for a subclass that has no table entry, so such an attachment is
      // stored as empty, exactly like null.
      byte attachmentType;
      if (attachment != null)
        attachmentType = attachment.AttachmentType;
      else
        attachmentType = 0;

      // This single zero byte fails the first header check when read, so it round-trips to null.
      if (attachmentType == 0)
        return new byte[1]; // 'Empty'

      using (MemoryStream stream = new MemoryStream())
      {
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
          // Dna Image Attachment.
          // V1: Every attachment starts with 'DNAIA',0x05,0x0E,0x01.
          // This identifies the attachment as a typed attachment and ensures that previous
          // attachments are recognized as invalid attachments.
          writer.Write((byte)0x44); // 'D'
          writer.Write((byte)0x4E); // 'N'
          writer.Write((byte)0x41); // 'A'
          writer.Write((byte)0x49); // 'I'
          writer.Write((byte)0x41); // 'A'
          writer.Write((byte)05);
          writer.Write((byte)14);
          // The header is eight bytes long; GetAttachmentForData checks the first seven and then
          // branches on this version byte.
          writer.Write((byte)1);    // version

          byte[] data;
          using (MemoryStream dataStream = new MemoryStream())
          {
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            // CloseOutput false leaves dataStream open when the XmlWriter is disposed. Disposing
            // the writer first flushes all XML into the stream before ToArray is called.
            writerSettings.CloseOutput = false;
            writerSettings.Encoding = Encoding.UTF8;
            writerSettings.Indent = true;
            writerSettings.IndentChars = "\t";
            using (XmlWriter xmlWriter = XmlWriter.Create(dataStream, writerSettings))
            {
              DnaXmlSerializer serializer = new DnaXmlSerializer(xmlWriter, Guid.Empty);
              // The root element is named after the runtime class, and the serializer calls
              // IDnaSerializable.Save, which reaches SaveCore.
              serializer.WriteItem(attachment.GetType().Name, attachment);
            }

            data = dataStream.ToArray();
          } // dataStream

          // After the header come one type byte, the raw UTF-8 XML bytes and one trailing zero.
          // Write(byte[]) adds no length prefix, so the reader works out the XML length from the
          // total size. Example: 200 bytes of XML give 8 + 1 + 200 + 1 = 210 bytes.
          writer.Write(attachmentType);
          writer.Write(data);
          writer.Write((byte)'\0'); // meaning: no more versions stored
        }

        return stream.ToArray();
      } // stream
    }

    [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
    internal static ImageAttachment GetAttachmentForData(byte[] data)
    {
      // Null is handled as the empty marker, so it fails the header check and returns null.
      if (data == null)
        data = new byte[1]; // 'Empty'

      // A truncated header makes ReadByte throw EndOfStreamException, which is an IOException and
      // is caught here, so short data also yields null. Example: the three bytes 0x44 0x4E 0x41
      // pass three checks and then run out.
      try
      {
        using (MemoryStream stream = new MemoryStream(data))
        {
          using (BinaryReader reader = new BinaryReader(stream))
          {
            // Dna Image Attachment (see above)
            if (reader.ReadByte() != '\x44') // 'D'
              return null;
            if (reader.ReadByte() != '\x4E') // 'N'
              return null;
            if (reader.ReadByte() != '\x41') // 'A'
              return null;
            if (reader.ReadByte() != '\x49') // 'I'
              return null;
            if (reader.ReadByte() != '\x41') // 'A'
              return null;
            if (reader.ReadByte() != '\x05')
              return null;
            if (reader.ReadByte() != '\x0E')
              return null;
            byte version = reader.ReadByte();

            if (version == 1)
            {
              byte attachmentType = reader.ReadByte();

              ImageAttachment result = null;
              // Everything between the type byte and the trailing zero is XML. Example: 210 bytes
              // in total, position 9 after reading the type byte, so 210 - 9 - 1 = 200 bytes are
              // read.
              int dataSize = (int)(reader.BaseStream.Length - reader.BaseStream.Position - 1);
              // When there are no XML bytes, or the type byte is unknown, null is returned.
              if (dataSize > 0)
              {
                byte[] attachmentData = new byte[dataSize];
                reader.Read(attachmentData, 0, attachmentData.Length);

                result = CreateAttachment(attachmentType);

                if (result != null)
                {
                  using (MemoryStream dataStream = new MemoryStream(attachmentData))
                  {
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    readerSettings.CloseInput = false;
                    using (XmlReader xmlReader = XmlReader.Create(dataStream, readerSettings))
                    {
                      DnaXmlDeserializer deserializer = new DnaXmlDeserializer(xmlReader);
                      // ReadItem loads into the instance created from the type byte, reaching its
                      // LoadCore through IDnaSerializable.Load.
                      deserializer.ReadItem(result);
                    }
                  }

                  return result;
                }
              }
            }
          }
        }
      }
      catch (IOException)
      {
      }

      return null;
    }

    internal static ImageAttachment CreateAttachment(byte attachmentType)
    {
      ensureAttachmentTypeTable();

      ConstructorInfo constructor;
      // Type 0 is reserved for "no type" and is never looked up.
      if (attachmentType != 0 && mAttachmentTypeTable.TryGetValue(attachmentType,
        out constructor))
        return constructor.Invoke(null) as ImageAttachment;
      return null;
    }

    private static void ensureAttachmentTypeTable()
    {
      // The table is built once and then cached. It is filled in a local dictionary and assigned
      // to the field only when complete.
      if (mAttachmentTypeTable == null)
      {
        Dictionary<byte, ConstructorInfo> lookupTable =
          new Dictionary<byte, ConstructorInfo>();

        foreach (Type current in typeof(ImageAttachment).Assembly.GetTypes())
        {
          // Only concrete subclasses in this same assembly are considered; subclasses defined in
          // other assemblies never get a type byte.
          if (!current.IsAbstract && typeof(ImageAttachment).IsAssignableFrom(current))
          {
            ConstructorInfo constructor = current.GetConstructor(Type.EmptyTypes);
            if (constructor != null)
            {
              // Attributes are not inherited here, so a subclass of an attributed class needs its
              // own attribute to get an entry.
              object[] customAttributes = current.GetCustomAttributes(
                typeof(AttachmentTypeAttribute), false);
              if (customAttributes != null && customAttributes.Length > 0)
              {
                AttachmentTypeAttribute attribute = customAttributes[0] as
                  AttachmentTypeAttribute;
                if (attribute != null)
                  lookupTable[attribute.AttachmentType] = constructor;
              }
            }
          }
        }

        mAttachmentTypeTable = lookupTable;
      }
    }

    #endregion

    #region Protected Constructor

    internal ImageAttachment()
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns the type identifier of the current attachment.
    /// </summary>
    public byte AttachmentType
    {
      get
      {
        ensureAttachmentTypeTable();

        // Linear search that compares each constructor's declaring class with the exact runtime
        // type; returns 0 when the class has no entry.
        foreach (KeyValuePair<byte, ConstructorInfo> current in mAttachmentTypeTable)
        {
          if (current.Value.DeclaringType == GetType())
            return current.Key;
        }

        return 0; // no type
      }
    }

    /// <summary>
    /// Returns <b>true</b> if the current attachment type supports reconstructing the image.
    /// </summary>
    public virtual bool CanReconstructImage
    {
      // Pairs with ReconstructImage, whose base version throws NotSupportedException.
      get { return false; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Reconstructs the image stored in teh current attachment.
    /// </summary>
    /// <param name="width">The desired width of the image.</param>
    /// <param name="height">The desired height of the image.</param>
    /// <param name="dpiX">The horizontal resolution of the image.</param>
    /// <param name="dpiY">The vertical resolution of the image.</param>
    /// <returns>The reconstructed image.</returns>
    /// <exception cref="NotSupportedException"><see cref="CanReconstructImage"/> is <b>false</b>.</exception>
    public virtual Image ReconstructImage(int width, int height, float dpiX, float dpiY)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Returns a deep copy of the current image attachment.
    /// </summary>
    /// <returns>The clone of the current image attachment.</returns>
    [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "CreateClone")]
    [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
    public ImageAttachment Clone()
    {
      // Clone requires a public parameterless constructor on the runtime class.
      ImageAttachment clone = GetType().GetConstructor(Type.EmptyTypes).Invoke(null) as ImageAttachment;
      // Accepts only an instance of exactly the same class.
      if (clone == null || clone.GetType() != GetType())
        throw new InvalidOperationException(
          "CreateClone must return an instance of the same type that implements it.");

      using (MemoryStream stream = new MemoryStream())
      {
        // Serialize this image attachment to memory stream
        XmlWriterSettings writerSettings = new XmlWriterSettings();
        writerSettings.Encoding = Encoding.UTF8;
        // CloseOutput and CloseInput false keep the memory stream open after the XML writer and
        // reader are disposed. Disposing the writer also flushes all XML before the stream is
        // rewound.
        writerSettings.CloseOutput = false;
        writerSettings.Indent = true;
        writerSettings.IndentChars = "\t";
        using (XmlWriter xmlWriter = XmlWriter.Create(stream, writerSettings))
        {
          DnaXmlSerializer serializer = new DnaXmlSerializer(xmlWriter, Guid.Empty);
          serializer.WriteItem(GetType().Name, this);
        }

        // Rewinds so the reader starts at the first byte just written.
        stream.Seek(0, SeekOrigin.Begin);

        // Load into clone
        XmlReaderSettings readerSettings = new XmlReaderSettings();
        readerSettings.CloseInput = false;
        using (XmlReader xmlReader = XmlReader.Create(stream, readerSettings))
        {
          DnaXmlDeserializer deserializer = new DnaXmlDeserializer(xmlReader);
          // The copy is only as deep as SaveCore and LoadCore make it; fields they do not persist
          // keep the values set by the constructor.
          deserializer.ReadItem(clone);
        }
      }

      return clone;
    }
    #endregion

    #region Serialization

    /// <summary>
    /// These hooks are empty here; subclasses override them to persist their own fields, and the
    /// keys written must match the keys read.
    /// </summary>
    internal virtual void SaveCore(IDnaSerializationContext context)
    {
    }

    internal virtual void LoadCore(IDnaDeserializationContext context)
    {
    }

    /// <summary>
    /// Implemented explicitly, so the serializer reaches the virtual hooks while Save and Load stay
    /// off the class's public members.
    /// </summary>
    void IDnaSerializable.Save(IDnaSerializationContext context)
    {
      SaveCore(context);
    }

    void IDnaSerializable.Load(IDnaDeserializationContext context)
    {
      LoadCore(context);
    }
    #endregion
  }
}
