/*
 * Models a multi-line text area mock-up element with background and border colours and separate
 * flags for its vertical and horizontal scroll bars. New elements take the base class default
 * colours and a TopLeft content alignment, while both scroll bar flags keep their false default.
 * It does not override the text support or alignment members, so the base class values apply.
 * SaveCore and LoadCore add the colours as hex strings and the flags as booleans, and loading uses
 * the property setters.
 */
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
  /// <summary>
  /// Represents a 'Text Area' <see cref="DiagramUIElement"/>.
  /// </summary>
  public class DiagramTextArea : DiagramUIElement, IBackgroundColorItem,
    IBorderColorItem, ICanEnableItem
  {
    private System.Windows.Media.Color mBackgroundColor;
    private System.Windows.Media.Color mBorderColor;
    /// <summary>
    /// No constructor sets the scroll bar flags, so every text area starts with both of them false.
    /// </summary>
    private bool mShowVerticalScrollBar;
    private bool mShowHorizontalScrollBar;

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagramTextArea"/> class.
    /// </summary>
    internal DiagramTextArea()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagramTextArea"/> class.
    /// </summary>
    /// <param name="diagramInfo">The project object that created this instance.</param>
    internal DiagramTextArea( DiagramInfo diagramInfo, bool isNew )
      : base( diagramInfo, isNew )
    {
      // The colours are assigned to the fields directly, while ContentAlignment goes through the
      // inherited property.
      mBorderColor = DefaultBorderColor;
      mBackgroundColor = DefaultBackgroundColor;
      // New text areas get TopLeft in place of the base class alignment; the parameterless
      // constructor does not set it.
      ContentAlignment = System.Drawing.ContentAlignment.TopLeft;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagramTextArea"/> class.
    /// </summary>
    /// <param name="diagramInfo">The project object that created this instance.</param>
    public DiagramTextArea( DiagramInfo diagramInfo )
      : this( diagramInfo, true )
    {
    }

    // Diagram - Selected - Properties
    /// <summary>
    /// Gets or sets the background color of the text area diagram element.
    /// </summary>
    [Styling( StylingTypes.All )]
    public System.Windows.Media.Color BackgroundColor
    {
      get { return mBackgroundColor; }
      set { ChangeProperty( "BackgroundColor", ref mBackgroundColor, value ); }
    }

    /// <summary>
    /// Gets or sets the border color of the text area diagram element.
    /// </summary>
    [Styling( StylingTypes.All )]
    public System.Windows.Media.Color BorderColor
    {
      get { return mBorderColor; }
      set { ChangeProperty( "BorderColor", ref mBorderColor, value ); }
    }

    /// <summary>
    /// Gets or sets a value indicating if the vertical scroll bar is to be visible
    /// </summary>
    [Styling( StylingTypes.All )]
    public bool ShowVerticalScrollBar
    {
      get { return mShowVerticalScrollBar; }
      // The flag goes through ChangeProperty under its property name, which SaveCore and LoadCore
      // also use as the key.
      set { ChangeProperty( "ShowVerticalScrollBar", ref mShowVerticalScrollBar, value ); }
    }

    /// <summary>
    /// Gets or sets a value indicating if the horizontal scroll bar is to be visible
    /// </summary>
    [Styling( StylingTypes.All )]
    public bool ShowHorizontalScrollBar
    {
      get { return mShowHorizontalScrollBar; }
      set { ChangeProperty( "ShowHorizontalScrollBar", ref mShowHorizontalScrollBar, value ); }
    }

    /// <summary>
    /// Stores the element to the specified serialization context.
    /// </summary>
    /// <param name="context">The serialization context.</param>
    internal override void SaveCore( IDnaSerializationContext context )
    {
      // Base data is written first, then this element's colours and flags.
      base.SaveCore( context );

      context.WriteData( "BackgroundColor", ColorHelper.ToXmlString( mBackgroundColor ) );
      context.WriteData( "BorderColor", ColorHelper.ToXmlString( mBorderColor ) );
      // Booleans go to a WriteData overload directly, without string conversion.
      context.WriteData( "ShowVerticalScrollBar", mShowVerticalScrollBar );
      context.WriteData( "ShowHorizontalScrollBar", mShowHorizontalScrollBar );
    }

    /// <summary>
    /// Loads the whole or part of the element from the specified deserialization context.
    /// </summary>
    /// <param name="context">The deserialization context.</param>
    internal override void LoadCore( IDnaDeserializationContext context )
    {
      base.LoadCore( context );

      BackgroundColor = ColorHelper.FromXmlString( context.ReadString( "BackgroundColor" ) );
      BorderColor = ColorHelper.FromXmlString( context.ReadString( "BorderColor" ) );
      // ReadBoolean mirrors the boolean WriteData calls in SaveCore.
      ShowVerticalScrollBar = context.ReadBoolean( "ShowVerticalScrollBar" );
      ShowHorizontalScrollBar = context.ReadBoolean( "ShowHorizontalScrollBar" );
    }
  }
}
