/*
 * Turns a multi-part text into accordion list entries, picking the segments before a split index,
 * the one at it, or those after it. The five bound values are the text, the list item, the owner
 * diagram, a position word and the split index. The converter parameter is passed on to every
 * entry as onlyImageMode. Each segment may begin with an image, which DiagramTextHelper strips off
 * the segment's text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using Ralbevio.LannoRex.Dna.Diagram;
using System.Windows.Media;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.UI.Diagram.Converters
{
  class StringToAccordionListConverter : IMultiValueConverter
  {
    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Anything but exactly five values with an int split index leaves the target unchanged.
      if (values != null && values.Length == 5 && values[4] is int)
      {
        string text = values[0] as string;
        IListItem listItem = values[1] as IListItem;
        DiagramControl ownerDiagram = values[2] as DiagramControl;
        string parameterString = values[3] as string;
        int splitAtIndex = (int)values[4];
        int parameterInt = 0;
        switch (parameterString) {
          case "before":
            parameterInt = 0;
            break;
          case "middle":
            parameterInt = 1;
            break;
          case "after":
            parameterInt = 2;
            break;
          default:
            // An unknown position word also leaves the target unchanged.
            return Binding.DoNothing;
        }

        string onlyImageMode = parameter as string;
        if (text != null && listItem != null && ownerDiagram != null && onlyImageMode != null)
        {
          var result = new List<ListBoxItemInfo>();
          int i = 0;
          bool imageFound = false;
          foreach (string currentText in DiagramTextHelper.SplitMultitext(text))
          {
            // i counts every segment, skipped ones too, so each entry keeps its position in the
            // full text. With split index 2 and segments A, B, C, D, "before" yields A and B,
            // "middle" yields C and "after" yields D.
            if (parameterInt == 0 && i < splitAtIndex || parameterInt == 1 && i == splitAtIndex || parameterInt == 2 && i > splitAtIndex)
            {
              string currentText2 = currentText;
              ImageSource currentImage = DiagramTextHelper.GetPrefixImage(ref currentText2);
              // Only segments in the chosen range are checked for an image. When the first image
              // appears, the entries already added get SetAnyImage, and every later entry is built
              // with imageFound true.
              if (currentImage != null && !imageFound) {
                imageFound = true;
                for (int k = result.Count - 1; k >= 0; k--) {
                  result[k].SetAnyImage();
                }
              }
              var newInfo = new ListBoxItemInfo(listItem, ownerDiagram, currentText2, currentImage, imageFound, i++, onlyImageMode);
              if (parameterInt == 1) {
                // "middle" returns the single entry rather than a list; if no segment has the
                // split index, the empty list below is returned instead.
                return newInfo;
              }
              result.Add(newInfo);
            }
            else {
              i++;
            }
          }
          return result;
        }
      }
      return Binding.DoNothing;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      // The binding is one-way: every source value is left unchanged.
      if (targetTypes != null)
      {
        var result = new object[targetTypes.Length];
        for (int i = 0; i < result.Length; i++)
        {
          result[i] = Binding.DoNothing;
        }
        return result;
      }
      return null;
    }

    #endregion

  }
}
