/*
 * Button item that adds an optional image, an image size and an image alignment to the base
 * button. The constructor taking diagram info sets a default image size of 16 and a Gainsboro
 * background; the parameterless one sets neither. SaveCore and LoadCore extend the base
 * persistence: they let the base class handle its data first, then write or read the same three
 * keys.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Colors = System.Windows.Media.Colors;
using System.Windows;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
  /// <summary>
  /// Repräsentiert eine Schaltknopf.
  /// </summary>
  /// <threadsafety instance="true"/>
  public class DiagramButton : DiagramButtonBase, IImageItem, IImageSizeItem, IImageAlignmentItem
  {
    #region Geschützter Konstruktor

    /// <summary>
    /// Sets no defaults, so ImageSize stays 0 and ImageAlignment stays at the enum's zero value
    /// until they are assigned or loaded.
    /// </summary>
    internal DiagramButton()
    {
    }

    #endregion



    #region Konstruktoren

    internal DiagramButton(DiagramInfo diagramInfo, bool isNew)
      : base(diagramInfo, isNew)
    {
      mImageSize = 16;
      BackgroundColor = Colors.Gainsboro;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Ralbevio.LannoRex.Dna.Diagram.DiagramButton"/> class.
    /// </summary>
    public DiagramButton(DiagramInfo diagramInfo)
      : this(diagramInfo, true)
    {
    }

    #endregion



    #region  IImageItem Members

    /// <summary>
    /// Ruft das Bild ab, das in diesem Element angezeigt werden soll.
    /// </summary>
    /// <value>Bild, das in diesem Element angezeigt wird.
    /// Wird <b>null</b> angegeben, wird kein Bild in diesem
    /// Element angezeigt.</value>
    public System.Windows.Media.ImageSource Image
    {
      get { return mImage; }
      // Each setter goes through ChangeProperty with the property's name instead of assigning the
      // field, so the base class handles every change in one place.
      set { this.ChangeProperty<ImageSource>("Image", ref mImage, value); }
    }

    #endregion



    #region  IImageSizeItem Members

    /// <summary>
    /// Ruft die Größe ab, in der das Bild angezeigt werden soll.
    /// </summary>
    /// <value>Größe des Bildes.</value>
    [Styling(StylingTypes.All)]
    public int ImageSize
    {
      get
      {
        return mImageSize;
      }
      set
      {
        this.ChangeProperty<int>("ImageSize", ref mImageSize, value);
      }
    }

    #endregion



    #region IImageAlignmentItem Members

    [Styling(StylingTypes.All)]
    public ImageAlignment ImageAlignment
    {
      get
      {
        return mImageAlignment;
      }
      set
      {
        this.ChangeProperty<ImageAlignment>("ImageAlignment", ref mImageAlignment, value);
      }
    }

    /// <summary>
    /// Both directions are reported as supported, so any ImageAlignment value applies to this item.
    /// </summary>
    public bool SupportsHorizontalImageAlignments
    {
      get { return true; }
    }

    public bool SupportsVerticalImageAlignments
    {
      get { return true; }
    }

    #endregion



    #region Overrides

    internal override void SaveCore(IDnaSerializationContext context)
    {
      base.SaveCore(context);

      // The keys written here must match those read in LoadCore, and base data comes first in
      // both.
      ImageHelper.WriteImage(context, mImage, "Image");

      context.WriteData("ImageSize", mImageSize);
      // The alignment is stored by its enum member name, not its number, so renaming an
      // ImageAlignment member makes earlier saved data unreadable.
      context.WriteData("ImageAlignment", mImageAlignment.ToString());
    }

    internal override void LoadCore(IDnaDeserializationContext context)
    {
      base.LoadCore(context);

      // Values are restored through the public setters, so each one passes through ChangeProperty.
      Image = ImageHelper.ReadImage(context, "Image");
      ImageSize = context.ReadInt32("ImageSize");
      // Enum.Parse is case-sensitive and throws ArgumentException when the stored name is not a
      // current ImageAlignment member.
      ImageAlignment = (ImageAlignment)Enum.Parse(typeof(ImageAlignment), context.ReadString("ImageAlignment"));
    }
    #endregion



    #region Member

    private ImageSource mImage;
    private int mImageSize;
    private ImageAlignment mImageAlignment;

    #endregion
  }
}
