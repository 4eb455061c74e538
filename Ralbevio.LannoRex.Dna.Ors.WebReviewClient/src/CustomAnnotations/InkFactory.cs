/*
 * Writes an ink annotation as XML and reads it back: an Ink element holding the strokes as
 * Base64 Ink Serialized Format (StrokeCollection.Save), with the authors as Author elements. The
 * page number is kept next to it by AnnotationHelper.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Ink;
using System.Xml.Linq;
using FirstFloor.Documents.Annotations;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations
{
    /// <summary>
    /// Serializes an Ink annotation by saving its strokes into a memory stream, encoding the bytes
    /// as Base64 and placing them in a Strokes element after one Author element per author. Reading
    /// reverses this: it checks the element name, restores the authors, then decodes the Strokes
    /// text into a new StrokeCollection.
    /// </summary>
    public class InkFactory
    {
        private static readonly XName StrokesName = XName.Get("Strokes", Ink.TypeInk.NamespaceName);
        private static readonly XName AuthorName = XName.Get("Author", Ink.TypeInk.NamespaceName);

        public XElement WriteAnnotation(Annotation annotation)
        {
            Ink ink = annotation as Ink;
            if (ink == null)
            {
                throw new ArgumentException("Not an ink annotation.", "annotation");
            }
            using (MemoryStream stream = new MemoryStream())
            {
                // Save writes the strokes as Ink Serialized Format; ToArray then takes every byte
                // written, whatever the stream's position.
                ink.Strokes.Save(stream);
                XElement element = new XElement(Ink.TypeInk,
                    ink.Authors.Select(author => new XElement(AuthorName, author)),
                    new XElement(StrokesName, Convert.ToBase64String(stream.ToArray())));
                return element;
            }
        }

        public Annotation ReadAnnotation(XElement element)
        {
            // The root name must equal Ink.TypeInk, which WriteAnnotation uses, so only elements
            // written in this format are accepted.
            if (element == null || element.Name != Ink.TypeInk)
            {
                throw new ArgumentException("Not an ink annotation.", "element");
            }
            Ink ink = new Ink();
            foreach (XElement author in element.Elements(AuthorName))
            {
                ink.Authors.Add(author.Value);
            }
            XElement strokes = element.Element(StrokesName);
            // A missing or empty Strokes element leaves the new Ink with its default empty
            // collection.
            if (strokes != null && strokes.Value.Length > 0)
            {
                // Text that is not valid Base64 makes FromBase64String throw a FormatException,
                // which is not caught here.
                using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(strokes.Value)))
                {
                    ink.Strokes = new StrokeCollection(stream);
                }
            }
            return ink;
        }
    }
}
