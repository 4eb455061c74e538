/*
 * Parses diagram label text in two ways. GetPrefixImage strips a leading "(name)" tag and returns
 * the matching library image. The Multitext methods break text into lines. All three Multitext
 * methods use the private splitText scanner, which reports each line as a start and a length
 * through a callback, so counting, indexing and listing always agree on where lines begin and end.
 * Null or empty text counts as one empty line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.Diagram
{
  /// <summary>
  /// Contains helper functions for text moified for diagrams.
  /// </summary>
  public static class DiagramTextHelper
  {
    private const char ImagePrefix = '(';
    private const char ImageSuffix = ')';



    #region PrefixImage

    /// <summary>
    /// Returns a prefix image or null.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "0#")]
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
    public static ImageSource GetPrefixImage(
      ref string text)
    {
      // Only text whose first character is '(' is examined; anything else, including null, returns
      // null and leaves text untouched.
      if ((text != null) &&
          (text.Length > 0) && (text[0] == ImagePrefix))
      {
        int index = text.IndexOf(ImageSuffix);

        // Position 0 holds '(', so a found ')' is always at 1 or later; the only case skipped here
        // is -1, meaning there is no closing bracket.
        if (index > 0)
        {
          string libName = text.Substring(1, index - 1);

          foreach (ImageSource image in ImageLibrary.Images)
          {
            // The match ignores case. Example: "(warning)Check" selects the image whose library
            // name is "Warning", and text becomes "Check". When no name matches, text is left as
            // it was and null is returned.
            if (String.Compare(libName,
              ImageLibrary.GetLibraryName(image),
              StringComparison.CurrentCultureIgnoreCase) == 0)
            {
              text = text.Substring(index + 1);
              return image;
            }
          }
        }
      }

      return null;
    }

    #endregion



    #region Multitext

    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Multitext")]
    public static string GetMultitextPart(string text, int index)
    {
      if (String.IsNullOrEmpty(text))
        return String.Empty;

      // Stays null when index is negative or past the last line, so callers get null rather than
      // an empty string in that case.
      string retval = null;
      int count = 0;

      splitText(text,
        delegate(int start, int length)
        {
          if (count == index)
            retval = text.Substring(start, length);

          count++;
        });

      return retval;
    }

    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Multitext")]
    public static int CountMultitextParts(string text)
    {
      // Returns 1 so the count matches SplitMultitext, which yields one empty string for null or
      // empty text.
      if (string.IsNullOrEmpty(text))
        return 1;

      int count = 0;

      splitText(text,
        delegate(int start, int length)
        {
          count++;
        });

      return count;
    }

    /// <summary>
    /// Scans the text once and treats CR, LF and CR LF each as one line break. Example "a\r\nb":
    /// the CR reports (0,1) and moves start to 2. The following LF sees start == i, so it only
    /// moves start to 3. The end of the text then reports (3,1), giving "a" and "b". A break at
    /// position 0 has end -1 and reports an empty line (0,0). Text after the last break is reported
    /// only when it is non-empty, so "a\n" gives just "a".
    /// </summary>
    private static void splitText(string text,
      Action<int, int> splitCallback)
    {
      const char CR = '\r';
      const char LF = '\n';

      char prevChar = '\0';
      int start = 0;

      for (int i = 0; i < text.Length; i++)
      {
        char ch = text[i];

        int end = -1;
        bool split = false;

        switch (ch)
        {
          case LF:

            split = true;
            if (prevChar == CR)
            {
              end = i - 2;

              if (start == i)
              {
                start = i + 1;
                split = false;
              }
            }
            else
            {
              end = i - 1;
            }
            break;

          case CR:

            end = i - 1;
            split = true;
            break;
        }

        if (split)
        {
          if (end > -1)
          {
            if (end >= start)
              splitCallback(start, end - start + 1);
          }
          else
          {
            splitCallback(0, 0);
          }

          start = i + 1;
        }

        prevChar = ch;
      }

      if (text.Length > start)
        splitCallback(start, text.Length - start);
    }

    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Multitext")]
    public static IEnumerable<string> SplitMultitext(string text)
    {
      if (String.IsNullOrEmpty(text))
        yield return String.Empty;
      else
      {
        // Lines are collected into a list first, so the whole text is split on the first MoveNext
        // of the returned sequence.
        List<string> list = new List<string>();

        splitText(text,
          delegate(int start, int length)
          {
            list.Add(text.Substring(start, length));
          });

        foreach (string s in list)
        {
          yield return s;
        }
      }
    }

    #endregion
  }
}
