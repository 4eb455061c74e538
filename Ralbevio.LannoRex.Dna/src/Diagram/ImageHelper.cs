/*
 * Stores a diagram picture in a named base64 data field and reads it back. WriteImage writes a
 * kind byte, then a version byte of zero, then either the library file name as UTF-8 or PNG data.
 * ReadImage reads the same two-byte header and branches on the kind, so both methods must agree on
 * the layout.
 */
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;
using System.Windows.Media.Imaging;

namespace Ralbevio.LannoRex.Dna.Diagram
{
    static class ImageHelper
    {
        private const byte LibraryImageId = 0x01;

        private const byte CustomImageId = 0x02;

        public static void WriteImage(IDnaSerializationContext context, ImageSource image, string name)
        {
            // A null image writes no field, and ReadImage answers a missing field with null.
            if (image == null) { return; }

            // A non-empty name means the picture is resolved by file name instead of by pixels.
            string libraryFileName = ImageLibrary.GetLibraryFileName(image);

            using (Stream stream = context.GetBase64DataStream(name))
            {
                if (!string.IsNullOrEmpty(libraryFileName))
                {
                    using (BinaryWriter writer = new BinaryWriter(stream))
                    {
                        writer.Write(LibraryImageId);
                        // Version byte, which ReadImage accepts only as zero.
                        writer.Write((byte)0);
                        var libBytes = Encoding.UTF8.GetBytes(libraryFileName);
                        // The raw bytes carry no length prefix, so the name runs to the end of the
                        // stream.
                        writer.Write(libBytes);
                    }
                }
                else
                {
                    // The header is written straight to the stream, because the encoder then saves
                    // into that stream.
                    stream.WriteByte(CustomImageId);
                    stream.WriteByte(0);
                    BitmapSource bitmap = image as BitmapSource;
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bitmap));
                    encoder.Save(stream);
                }
            }
        }

        public static ImageSource ReadImage(IDnaDeserializationContext context, string name)
        {
            if (context.HasData(name))
            {
                using (Stream stream = context.ReadBase64Stream(name))
                {
                    // ReadByte gives -1 at end of stream, so an empty field leaves id at zero and
                    // nothing is returned.
                    int iId = stream.ReadByte();
                    int iVer = stream.ReadByte();

                    int id = 0;
                    // For example, a header of 02 01 has version 1, so id stays 0 and the result
                    // is null.
                    if (iId >= 0 && iVer >= 0 && iVer == 0x00)
                    {
                        //Only version is supported yet
                        id = iId;
                    }

                    if (id == LibraryImageId)
                    {
                        using (MemoryStream buffer = new MemoryStream())
                        {
                            byte[] bytes = new byte[256];

                            int read;
                            // Copies the rest of the stream in 256-byte chunks until Read returns
                            // 0.
                            while ((read = stream.Read(bytes, 0, bytes.Length)) > 0 )
                            {
                                buffer.Write(bytes, 0, read);
                            }

                            string fileName = Encoding.UTF8.GetString(buffer.ToArray());

                            return ImageLibrary.FindImageByFileName(fileName);
                        }
                    }
                    else if(id == CustomImageId)
                    {
                        // OnLoad decodes the pixels now, before the using block closes the stream.
                        PngBitmapDecoder decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                        return decoder.Frames[0];
                    }
                }
            }

            return null;
        }
    }
}
