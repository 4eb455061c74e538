/*
 * Ribbon command that remembers a chosen solid colour and redraws its small icon as the base image
 * with a bar of that colour along the bottom. The constructors pass everything to RibbonCommand
 * and keep the small image location and a required fallback brush. Setting CurrentBrush rebuilds
 * ImageSourceSmall and raises a change notification for CurrentBrush.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using ActiproSoftware.Windows.Controls.Ribbon.Input;

using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Commands
{
  /// <summary>
  /// Represents command information for controls that
  /// select a brush.
  /// </summary>
  public class BrushCommand : RibbonCommand
  {
    public BrushCommand(string name, Type ownerType, string label, string imageSourceLarge,
      string imageSourceSmall, string screenTipDescription, SolidColorBrush defaultBrush)
      : this(name, ownerType, label, imageSourceLarge, imageSourceSmall, screenTipDescription,
        defaultBrush, null)
    {
    }

    /// <summary>
    /// imageSourceSmall is kept for redrawing and must be an absolute URI string, because the
    /// setter builds it with new Uri(string), which rejects relative paths. A null defaultBrush
    /// throws only after the base constructor has run.
    /// </summary>
    public BrushCommand(string name, Type ownerType, string label, string imageSourceLarge,
      string imageSourceSmall, string screenTipDescription, SolidColorBrush defaultBrush,
      InputGestureCollection inputGestures)
      : base(name, ownerType, label, imageSourceLarge, imageSourceSmall, screenTipDescription, inputGestures)
    {
      mImageLocation = imageSourceSmall;
      if (defaultBrush == null)
      {
        throw new ArgumentNullException("defaultBrush");
      }
      mDefaultBrush = defaultBrush;
    }

    /// <summary>
    /// Reading before any assignment returns the default brush and stores it, without redrawing the
    /// icon. Assigning null means the default brush. The check compares references, so assigning
    /// the current instance does nothing, while a different brush object of the same colour still
    /// triggers a redraw.
    /// </summary>
    public SolidColorBrush CurrentBrush
    {
      get
      {
        if (mCurrentBrush == null)
        {
          mCurrentBrush = mDefaultBrush;
        }
        return mCurrentBrush;
      }
      set
      {
        if (value != mCurrentBrush)
        {
          if (value == null)
          {
            value = mDefaultBrush;
          }

          mCurrentBrush = value;

          var drawingImage = new DrawingImage();
          var drawingGroup = new DrawingGroup();
          drawingImage.Drawing = drawingGroup;
          // The icon is a 16 by 16 composite: the bitmap fills it, and a 16 by 4 bar covers rows
          // 12 to 16 at the bottom.
          var originalImage = new ImageDrawing(new BitmapImage(new Uri(mImageLocation)), new Rect(0, 0, 16, 16));
          drawingGroup.Children.Add(originalImage);
          var fillDrawing = new GeometryDrawing();
          // A brush whose colour equals the system window colour is drawn with a fixed fill and a
          // 1-unit outline instead of itself.
          if (value.Color == SystemColors.WindowColor)
          {
            fillDrawing.Brush = new SolidColorBrush(Color.FromRgb(0xe2, 0xe7, 0xeb));
            fillDrawing.Pen = new Pen(new SolidColorBrush(Color.FromRgb(0xac, 0xa8, 0x99)), 1);
          }
          else
          {
            fillDrawing.Brush = value;
          }
          drawingGroup.Children.Add(fillDrawing);
          // this geometry will be replaced as the control resizes
          // it just reflects the initial size of the image
          var geometry = new RectangleGeometry(new Rect(0, 12, 16, 4));
          fillDrawing.Geometry = geometry;
          ImageSourceSmall = drawingImage;

          NotifyPropertyChanged("CurrentBrush");
        }
      }
    }

    private SolidColorBrush mCurrentBrush;
    private SolidColorBrush mDefaultBrush;
    private string mImageLocation;
  }
}
