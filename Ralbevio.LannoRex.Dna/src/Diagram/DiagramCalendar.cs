/*
 * Models a calendar mock-up element with border, background and secondary colours on top of the
 * shared diagram element base. The isNew constructor copies the base class defaults into all three
 * colours, and each colour carries the Styling attribute and changes through ChangeProperty. Text
 * settings are limited to font family, font style and content colour, and no content alignment is
 * offered. SaveCore adds the three colours as hex strings after the base data, and LoadCore reads
 * them back under the same keys through the setters.
 */
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
  /// <summary>
  /// Represents a 'Calendar' <see cref="DiagramUIElement"/>.
  /// </summary>
  public class DiagramCalendar : DiagramUIElement, IBorderColorItem,
    IBackgroundColorItem, ISecondaryColorItem
  {
    private System.Windows.Media.Color mBorderColor;
    private System.Windows.Media.Color mBackgroundColor;
    private System.Windows.Media.Color mSecondaryColor;

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagramCalendar"/> class.
    /// </summary>
    internal DiagramCalendar()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagramCalendar"/> class.
    /// </summary>
    /// <param name="diagramInfo">The project object that created this instance.</param>
    internal DiagramCalendar( DiagramInfo diagramInfo, bool isNew )
      : base( diagramInfo, isNew )
    {
      // Assigned to the fields directly, bypassing ChangeProperty; the parameterless constructor
      // leaves all three at the default value of the Color struct.
      mBorderColor = DefaultBorderColor;
      mBackgroundColor = DefaultBackgroundColor;
      mSecondaryColor = DefaultSecondaryColor;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagramCalendar"/> class.
    /// </summary>
    /// <param name="diagramInfo">The project object that created this instance.</param>
    public DiagramCalendar( DiagramInfo diagramInfo )
      : this( diagramInfo, true )
    {
    }

    /// <summary>
    /// Gets or sets the border color of the calendar diagram element.
    /// </summary>
    [Styling( StylingTypes.All )]
    public System.Windows.Media.Color BorderColor
    {
      get { return mBorderColor; }
      // Each setter passes its own property name to ChangeProperty, and that name is also the save
      // key.
      set { ChangeProperty( "BorderColor", ref mBorderColor, value ); }
    }

    /// <summary>
    /// Gets or sets the background color of the calendar diagram element.
    /// </summary>
    [Styling( StylingTypes.All )]
    public System.Windows.Media.Color BackgroundColor
    {
      get { return mBackgroundColor; }
      set { ChangeProperty( "BackgroundColor", ref mBackgroundColor, value ); }
    }

    /// <summary>
    /// Gets or sets the secondary of the calendar diagram element.
    /// </summary>
    [Styling( StylingTypes.All )]
    public System.Windows.Media.Color SecondaryColor
    {
      get { return mSecondaryColor; }
      // The secondary colour follows the same pattern as the other two and has its own base class
      // default.
      set { ChangeProperty( "SecondaryColor", ref mSecondaryColor, value ); }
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
        // Font family, font style and content colour are the only text settings this element
        // takes.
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
      // Returning zero sets no alignment flag at all.
      get { return 0; }
    }

    /// <summary>
    /// Stores the element to the specified serialization context.
    /// </summary>
    /// <param name="context">The serialization context.</param>
    internal override void SaveCore( IDnaSerializationContext context )
    {
      // Base data is saved first, then the element's colours.
      base.SaveCore( context );

      // Colours are stored as '#AARRGGBB' text produced by ColorHelper.
      context.WriteData( "BorderColor", ColorHelper.ToXmlString( mBorderColor ) );
      context.WriteData( "BackgroundColor", ColorHelper.ToXmlString( mBackgroundColor ) );
      context.WriteData( "SecondaryColor", ColorHelper.ToXmlString( mSecondaryColor ) );
    }

    /// <summary>
    /// Loads the whole or part of the element from the specified deserialization context.
    /// </summary>
    /// <param name="context">The deserialization context.</param>
    internal override void LoadCore( IDnaDeserializationContext context )
    {
      base.LoadCore( context );

      // Read through the setters, so each loaded colour goes through ChangeProperty; text without
      // the '#' prefix comes back as Colors.Transparent.
      BorderColor = ColorHelper.FromXmlString( context.ReadString( "BorderColor" ) );
      BackgroundColor = ColorHelper.FromXmlString( context.ReadString( "BackgroundColor" ) );
      SecondaryColor = ColorHelper.FromXmlString( context.ReadString( "SecondaryColor" ) );
    }
  }
}
