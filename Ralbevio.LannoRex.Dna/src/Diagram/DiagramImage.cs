/*
 * Bordered item that shows one image over a background colour and reports support for routing. The
 * constructor taking diagram info starts with the first image of ImageLibrary and a transparent
 * background; the parameterless one sets neither. The image and the background colour are saved
 * after the base data and read back in the same order under the same keys.
 */
using System.Drawing;
using System.Windows;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
  /// <summary>
  /// Repräsentiert ein einzelnes Image
  /// </summary>
  /// <threadsafety instance="true"/>
  public class DiagramImage : DiagramBorderedItem, IImageItem, IBackgroundColorItem
  {
    #region Geschützter Konstruktor

    internal DiagramImage()
    {
    }

    #endregion



    #region Konstruktoren

    internal DiagramImage(DiagramInfo diagramInfo, bool isNew)
      : base(diagramInfo, isNew)
    {
      // Takes whichever image the library lists first, so reordering ImageLibrary.Images changes
      // the default image of every new image item.
      mImage = ImageLibrary.Images[0];
      mBackgroundColor = Colors.Transparent;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Ralbevio.LannoRex.Dna.Diagram.DiagramImage"/> class.
    /// </summary>
    public DiagramImage(DiagramInfo diagramInfo)
      : this(diagramInfo, true)
    {
    }

    #endregion



    #region Eigenschaften

    #region IImageItem Members

    /// <summary>
    /// Ruft das Bild ab, das in diesem Element angezeigt werden soll.
    /// </summary>
    /// <value>Bild, das in diesem Element angezeigt wird.
    /// Wird <b>null</b> angegeben, wird kein Bild in diesem
    /// Element angezeigt.</value>
    public System.Windows.Media.ImageSource Image
    {
      get { return mImage; }
      set { this.ChangeProperty<ImageSource>("Image", ref mImage, value); }
    }

    #endregion



    #region IBackgroundColorItem Members

    /// <summary>
    /// Ruft die Farbe ab, die im Hintergrund des Element angezeigt werden soll.
    /// </summary>
    /// <value>Hintergrundfarbe.</value>
    [Styling(StylingTypes.All)]
    public Color BackgroundColor
    {
      get
      {
        return mBackgroundColor;
      }
      set
      {
        // Changes pass through ChangeProperty under the name "BackgroundColor".
        this.ChangeProperty<Color>("BackgroundColor", ref mBackgroundColor, value);
      }
    }

    #endregion

    #endregion

    #region Overrides

    /// <inheritdoc/>
    public override bool SupportsRouting
    {
      get { return true; }
    }

    /// <inheritdoc/>
    internal override void SaveCore(IDnaSerializationContext context)
    {
      base.SaveCore(context);

      // ImageHelper writes the image under the key "Image", which LoadCore reads back with the
      // same key.
      ImageHelper.WriteImage(context, mImage, "Image");
      context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
    }

    /// <inheritdoc/>
    internal override void LoadCore(IDnaDeserializationContext context)
    {
      base.LoadCore(context);

      // The image goes straight into the field, so during loading it does not pass through
      // ChangeProperty, unlike BackgroundColor below.
      mImage = ImageHelper.ReadImage(context, "Image");
      BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
    }

    #endregion



    #region Member

    private ImageSource mImage;
    private Color mBackgroundColor;

    #endregion
  }
}
