/*
 * Converts highlight, strikethrough and ink annotations to and from a string of nested
 * DataContract XML. The inner payload holds either a text range or an ink stroke element with its
 * page. That payload is stored as a string inside an AnnotationData envelope, next to an integer
 * type code. GetAnnotationData writes the codes 0, 2 and 4, and GetAnnotation must read the same
 * codes back. Only the first text range of a text annotation is kept.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations;

using FirstFloor.Documents;
using FirstFloor.Documents.Annotations;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    public sealed class AnnotationHelper
    {
        /// <summary>
        /// The private constructor blocks instances, since all members are static.
        /// </summary>
        private AnnotationHelper() { }

        /// <summary>
        /// Gets the annotation data.
        /// </summary>
        /// <param name="annotation">The annotation.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        public static String GetAnnotationData(Annotation annotation)
        {
            // Two passes: the type-specific payload is serialized and read back as a string into
            // data.Data, then the envelope is serialized. Each StreamReader disposes its
            // MemoryStream before the using block disposes it again, which the CA2202 suppression
            // above allows.
            AnnotationData data = new AnnotationData();
            DataContractSerializer ser;
            using (MemoryStream ms = new MemoryStream())
            {
                if (annotation is CustomAnnotations.HighlightEx)
                {
                    CustomAnnotations.HighlightEx highlightEx = (annotation as CustomAnnotations.HighlightEx);
                    data.AnnotationType = 0;
                    TextAnnotationData tmp = new TextAnnotationData();
                    // Reads TextRanges[0] only, so an annotation needs at least one range, and any
                    // extra ranges are dropped. A highlight from page 2 index 10 to page 2 index
                    // 45 is stored as 2, 10, 2, 45 with code 0.
                    tmp.StartPageNumber = highlightEx.TextRanges[0].Start.PageNumber;
                    tmp.StartTextIndex = highlightEx.TextRanges[0].Start.TextIndex;
                    tmp.EndPageNumber = highlightEx.TextRanges[0].End.PageNumber;
                    tmp.EndTextIndex = highlightEx.TextRanges[0].End.TextIndex;
                    ser = new DataContractSerializer(typeof(TextAnnotationData));
                    ser.WriteObject(ms, tmp);
                }
                else if (annotation is CustomAnnotations.Strikethrough)
                {
                    CustomAnnotations.Strikethrough strikethroughEx = (annotation as CustomAnnotations.Strikethrough);
                    data.AnnotationType = 2;
                    TextAnnotationData tmp = new TextAnnotationData();
                    tmp.StartPageNumber = strikethroughEx.TextRanges[0].Start.PageNumber;
                    tmp.StartTextIndex = strikethroughEx.TextRanges[0].Start.TextIndex;
                    tmp.EndPageNumber = strikethroughEx.TextRanges[0].End.PageNumber;
                    tmp.EndTextIndex = strikethroughEx.TextRanges[0].End.TextIndex;
                    ser = new DataContractSerializer(typeof(TextAnnotationData));
                    ser.WriteObject(ms, tmp);
                }
                else if (annotation is CustomAnnotations.Ink)
                {
                    CustomAnnotations.Ink ink = (annotation as CustomAnnotations.Ink);
                    InkFactory factory = new InkFactory();
                    // InkFactory turns the ink into an XElement of strokes; the page number is
                    // stored beside it and reapplied after reading.
                    XElement stroke = factory.WriteAnnotation(annotation);
                    data.AnnotationType = 4;
                    InkAnnotationData tmp = new InkAnnotationData();
                    tmp.PageNumber = ink.PageNumber;
                    tmp.StrokeCollection = stroke;
                    ser = new DataContractSerializer(typeof(InkAnnotationData));
                    ser.WriteObject(ms, tmp);
                }
                else
                {
                    // Any other annotation kind throws before anything is written.
                    throw new InvalidOperationException("Unsupported annotation type.");
                }
                // WriteObject leaves the position at the end; without rewinding, ReadToEnd would
                // return an empty string.
                ms.Seek(0, SeekOrigin.Begin);
                using (StreamReader reader = new StreamReader(ms))
                {
                    data.Data = reader.ReadToEnd();
                }
            }

            using (MemoryStream ms = new MemoryStream())
            {
                // The inner XML is a string property here, so it ends up as escaped text inside
                // the outer document rather than as nested elements.
                ser = new DataContractSerializer(typeof(AnnotationData));
                ser.WriteObject(ms, data);
                ms.Seek(0, SeekOrigin.Begin);
                using (StreamReader reader = new StreamReader(ms))
                {
                    return (reader.ReadToEnd());
                }
            }
        }
        /// <summary>
        /// Gets the annotation.
        /// </summary>
        /// <param name="data">The data.</param>
        public static Annotation GetAnnotation(string data)
        {
            Annotation ann = null;
            // Null or empty input returns null instead of throwing, so absent annotation data
            // simply yields no annotation.
            if (!String.IsNullOrEmpty(data))
            {
                // The string is re-encoded as UTF-8 bytes so the serializer can read it from a
                // stream.
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(data)))
                {
                    DataContractSerializer ser = new DataContractSerializer(typeof(AnnotationData));
                    AnnotationData annotationData = (AnnotationData)ser.ReadObject(ms);
                    // Codes must mirror GetAnnotationData: 0 rebuilds a HighlightEx, 2 a
                    // Strikethrough and 4 an Ink.
                    if (annotationData.AnnotationType == 0)
                    {
                        ann = new CustomAnnotations.HighlightEx();
                        using (MemoryStream ms2 = new MemoryStream(Encoding.UTF8.GetBytes(annotationData.Data)))
                        {
                            ser = new DataContractSerializer(typeof(TextAnnotationData));
                            TextAnnotationData tdata = (TextAnnotationData)ser.ReadObject(ms2);
                            (ann as CustomAnnotations.HighlightEx).TextRanges.Add(new TextRange(new TextPointer(tdata.StartPageNumber, tdata.StartTextIndex), new TextPointer(tdata.EndPageNumber, tdata.EndTextIndex)));
                        }
                    }
                    else if (annotationData.AnnotationType == 2)
                    {
                        ann = new CustomAnnotations.Strikethrough();
                        using (MemoryStream ms2 = new MemoryStream(Encoding.UTF8.GetBytes(annotationData.Data)))
                        {
                            ser = new DataContractSerializer(typeof(TextAnnotationData));
                            TextAnnotationData tdata = (TextAnnotationData)ser.ReadObject(ms2);
                            (ann as CustomAnnotations.Strikethrough).TextRanges.Add(new TextRange(new TextPointer(tdata.StartPageNumber, tdata.StartTextIndex), new TextPointer(tdata.EndPageNumber, tdata.EndTextIndex)));
                        }
                    }
                    else if (annotationData.AnnotationType == 4)
                    {
                        // Ink is not created up front; InkFactory builds the annotation from the
                        // stored stroke element.
                        using (MemoryStream ms2 = new MemoryStream(Encoding.UTF8.GetBytes(annotationData.Data)))
                        {
                            ser = new DataContractSerializer(typeof(InkAnnotationData));
                            InkAnnotationData idata = (InkAnnotationData)ser.ReadObject(ms2);
                            InkFactory f = new InkFactory();
                            // The page number comes from the stored payload and is set on the
                            // result as Ink after the factory returns.
                            ann = f.ReadAnnotation(idata.StrokeCollection);
                            (ann as CustomAnnotations.Ink).PageNumber = idata.PageNumber;
                        }
                    }
                    else
                    {
                        // An unknown code throws instead of returning a half-built annotation.
                        throw new InvalidOperationException("Unsupported annotation type");
                    }
                }
            }
            return ann;
        }
    }

    /// <summary>
    /// Envelope: the type code plus the inner payload's XML as a string.
    /// </summary>
    public class AnnotationData
    {
        public int AnnotationType { get; set; }
        public String Data { get; set; }
    }

    /// <summary>
    /// Page and text index of the range's start and end pointers, enough to rebuild one TextRange.
    /// </summary>
    public class TextAnnotationData
    {
        public int StartPageNumber { get; set; }
        public int StartTextIndex { get; set; }
        public int EndPageNumber { get; set; }
        public int EndTextIndex { get; set; }
    }

    /// <summary>
    /// Ink payload: the page the ink belongs to and its strokes as written by InkFactory.
    /// </summary>
    public class InkAnnotationData
    {
        public int PageNumber { get; set; }

        public XElement StrokeCollection { get; set; }
    }
}
