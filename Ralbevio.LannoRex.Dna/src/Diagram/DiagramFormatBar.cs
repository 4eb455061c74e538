/*
 * Models a format bar mock-up element with a border colour and a background colour on top of the
 * shared diagram element base. New elements take the base class default colours, and both colours
 * carry the Styling attribute and change through ChangeProperty. The element offers font family,
 * font style and content colour text settings but no content alignments. Saving writes the base
 * data first and then both colours as hex strings, and loading reads them back through the
 * property setters.
 */
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
  /// <summary>
  /// Represents a 'Format Bar' <see cref="DiagramUIElement"/>.
  /// </summary>
  public class DiagramFormatBar : DiagramUIElement, IBorderColorItem,
    IBackgroundColorItem
  {
    private System.Windows.Media.Color mBorderColor;
    private System.Windows.Media.Color mBackgroundColor;

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagramFormatBar"/> class.
    /// </summary>
    internal DiagramFormatBar()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagramFormatBar"/> class.
    /// </summary>
    /// <param name="diagramInfo">The project object that created this instance.</param>
    internal DiagramFormatBar( DiagramInfo diagramInfo, bool isNew )
      : base( diagramInfo, isNew )
    {
      // Set on the fields directly, so no ChangeProperty call happens here; the parameterless
      // constructor skips this and leaves both colours at the default value of the Color struct.
      mBorderColor = DefaultBorderColor;
      mBackgroundColor = DefaultBackgroundColor;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagramFormatBar"/> class.
    /// </summary>
    /// <param name="diagramInfo">The project object that created this instance.</param>
    public DiagramFormatBar( DiagramInfo diagramInfo )
      : this( diagramInfo, true )
    {
    }

    // Diagram - Selected - Properties
    /// <summary>
    /// Gets or sets the border color of the format bar diagram element.
    /// </summary>
    [Styling( StylingTypes.All )]
    public System.Windows.Media.Color BorderColor
    {
      get { return mBorderColor; }
      // The string passed is the property name, and SaveCore and LoadCore use the same name as the
      // key.
      set { ChangeProperty( "BorderColor", ref mBorderColor, value ); }
    }

    /// <summary>
    /// Gets or sets the background color of the format bar diagram element.
    /// </summary>
    [Styling( StylingTypes.All )]
    public System.Windows.Media.Color BackgroundColor
    {
      get { return mBackgroundColor; }
      set { ChangeProperty( "BackgroundColor", ref mBackgroundColor, value ); }
    }

    /// <summary>
    /// Gets a <see cref="TextSupportModes"/> bitwise flags enum that represents what supporting text settings this
    /// instance supports.
    /// </summary>
    /// <value>
    /// A <see cref="TextSupportModes"/> bitwise flags enum that represents what supporting text settings this 
    /// instance supports.
    /// </value>
    public override TextSupportModes TextSupport
    {
      get
      {
        // Only these three text settings are offered; no other TextSupportModes flags are set.
        return
          TextSupportModes.FontFamily |
          TextSupportModes.FontStyle |
          TextSupportModes.ContentColor;
      }
    }

    /// <summary>
    /// Gets a <see cref="ContentAlignment"/> bitwise flags enum that specifies what content alignments are supported,
    /// such as left, top middle right and bottom. For each corresponding content alignment enumeration supported,
    /// the bit value <c>(1 &lt;&lt; (int)ContentAlignment.BottomLeft)</c> will be set to <see langword="true"/>.
    /// </summary>
    public override System.Drawing.ContentAlignment SupportedContentAlignments
    {
      // Zero sets no flag, so this element offers no content alignment.
      get { return 0; }
    }

    /// <summary>
    /// Stores the element to the specified serialization context.
    /// </summary>
    /// <param name="context">The serialization context.</param>
    internal override void SaveCore( IDnaSerializationContext context )
    {
      // The base data is written before the element's own colours.
      base.SaveCore( context );

      // Each colour becomes a hex string, for example alpha 255, red 0x33, green 0x66 and blue
      // 0x99 give '#FF336699'.
      context.WriteData( "BorderColor", ColorHelper.ToXmlString( mBorderColor ) );
      context.WriteData( "BackgroundColor", ColorHelper.ToXmlString( mBackgroundColor ) );
    }

    /// <summary>
    /// Loads the whole or part of the element from the specified deserialization context.
    /// </summary>
    /// <param name="context">The deserialization context.</param>
    internal override void LoadCore( IDnaDeserializationContext context )
    {
      base.LoadCore( context );

      // Values go through the setters, so loading passes through ChangeProperty just as an edit
      // does; an empty or unprefixed string yields Colors.Transparent.
      BorderColor = ColorHelper.FromXmlString( context.ReadString( "BorderColor" ) );
      BackgroundColor = ColorHelper.FromXmlString( context.ReadString( "BackgroundColor" ) );
    }
  }
}
