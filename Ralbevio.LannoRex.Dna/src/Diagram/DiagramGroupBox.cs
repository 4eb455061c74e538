/*
 * Group box item: a grouping element with a border colour, which defaults to DimGray, and content
 * placed top-left by default. SaveCore and LoadCore add the border colour after the base class
 * data. The colour is converted to a string and back through ColorHelper.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using System.Windows;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
  /// <summary>
  /// Represents a groupbox.
  /// </summary>
  /// <threadsafety instance="true"/>
  public class DiagramGroupBox : DiagramGroupingElement, IBorderColorItem
  {
    #region Geschützter Konstruktor

    internal DiagramGroupBox()
    {
    }

    #endregion



    #region Konstruktoren

    internal DiagramGroupBox(DiagramInfo diagramInfo, bool isNew)
      : base(diagramInfo, isNew)
    {
      // The alignment is set through the ContentAlignment property, while the colour is written
      // straight to the field.
      ContentAlignment = ContentAlignment.TopLeft;
      mBorderColor = Colors.DimGray;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Ralbevio.LannoRex.Dna.Diagram.DiagramGroupBox"/> class.
    /// </summary>
    public DiagramGroupBox(DiagramInfo diagramInfo)
      : this(diagramInfo, true)
    {
    }

    #endregion



    #region Eigenschaften

    #region IBorderColorItem Members

    /// <summary>
    /// Ruft die Farbe ab, in der Rahmen der Element angezeigt werden sollen.
    /// </summary>
    /// <value>Farbe der Rahmen.</value>
    [Styling(StylingTypes.All)]
    public Color BorderColor
    {
      get
      {
        return mBorderColor;
      }
      set
      {
        this.ChangeProperty<Color>("BorderColor", ref mBorderColor, value);
      }
    }

    #endregion

    /// <inheritdoc/>
    public override ContentAlignment SupportedContentAlignments
    {
      // Combines the base class's top and bottom alignment sets with MiddleLeft and MiddleRight
      // into one flag value; from the middle row only those two are added here.
      get { return TopContentAlignments | BottomContentAlignments | ContentAlignment.MiddleLeft | ContentAlignment.MiddleRight; }
    }

    #endregion



    #region Overrides

    /// <inheritdoc/>
    internal override void SaveCore(IDnaSerializationContext context)
    {
      base.SaveCore(context);

      // Stored as a string so that LoadCore can rebuild it with ColorHelper.FromXmlString under
      // the same key.
      context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
    }

    /// <inheritdoc/>
    internal override void LoadCore(IDnaDeserializationContext context)
    {
      base.LoadCore(context);

      BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
    }

    #endregion



    #region Member

    /// <summary>
    /// Backing field for BorderColor; only the constructor writes it directly.
    /// </summary>
    private Color mBorderColor;

    #endregion
  }
}
