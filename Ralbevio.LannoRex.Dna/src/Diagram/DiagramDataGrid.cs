/*
 * Models a data grid mock-up element and parses the row text notation its cells use. The static
 * helpers split a row on single semicolons, with ';;' as an escaped semicolon, detect '(+)' and
 * '(-)' check box cells and strip a trailing '(v)' drop down marker; the column regex is built
 * once and shared. Each instance holds the selected index, three colours and six display flags.
 * Only the public constructor gives them defaults, and each value is saved and loaded under its
 * property name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Ralbevio.LannoRex.Dna.Serialization;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.Diagram
{
  /// <summary>
  /// Represents a 'Data Grid' <see cref="DiagramUIElement"/>.
  /// </summary>
  public class DiagramDataGrid : DiagramUIElement, IBackgroundColorItem, IBorderColorItem,
    ICanEnableItem, IListItem, INotifyPropertyChanged, ISecondaryColorItem
  {
    /// <summary>
    /// Matching ignores case; the check box markers must be the whole cell text, while the drop
    /// down marker only has to end it.
    /// </summary>
    private const string DropDownMarker = "(v)";
    private const string CheckBoxCheckedMarker = "(+)";
    private const string CheckBoxUncheckedMarker = "(-)";

    /// <summary>
    /// Enumerates through the list of columns for a given row.
    /// </summary>
    /// <param name="rowText">The row text being split into columns.</param>
    /// <returns>An enumeration of the individual columns of a row.</returns>
    public static IEnumerable<string> SplitColumns( string rowText )
    {
      // Null or empty text still yields one empty column, so a blank row has one cell.
      if( string.IsNullOrEmpty( rowText ) )
      {
        yield return string.Empty;
        yield break;
      }

      ensureColumnSplitterRegex();

      // The regex never matches an empty column, so a leading empty column is added by hand.
      // Example: ';b' yields '' and 'b', and ';' alone yields two empty columns; ';;b' starts with
      // an escaped semicolon, so no empty column is added and the regex yields ';b'.
      if( rowText.StartsWith( ";" ) )
      {
        if( rowText.Length == 1 )
        {
          yield return string.Empty;
          yield return string.Empty;
          yield break;
        }
        if( rowText[1] != ';' )
        {
          yield return string.Empty;
        }
      }

      // Each match is a run of non-semicolon characters or ';;' pairs, so a single semicolon
      // separates columns. Example: 'a;b;;c' yields 'a' and 'b;c'. No empty column is yielded
      // after a separator: 'a;;;b' yields 'a;' and 'b', and 'a;' yields only 'a'.
      var match = mColumnSplitterRegex.Match( rowText );
      while( match != null && match.Success )
      {
        // Unescapes each ';;' pair into one semicolon.
        yield return match.Value.Replace( ";;", ";" );

        match = match.NextMatch();
      }
    }

    /// <summary>
    /// Gets if the item has a check box state, and might have its value changed.
    /// </summary>
    /// <param name="itemText">Item caption text.</param>
    /// <returns>Whether or not the item can be checked.</returns>
    public static bool? GetItemCheckBoxState( string itemText )
    {
      // Compares the whole text, ignoring case: '(+)' gives true, '(-)' gives false, and anything
      // else, including null or '(+) Done', gives null.
      if( string.Compare( itemText, CheckBoxCheckedMarker, StringComparison.OrdinalIgnoreCase ) == 0 )
      {
        return true;
      }

      if( string.Compare( itemText, CheckBoxUncheckedMarker, StringComparison.OrdinalIgnoreCase ) == 0 )
      {
        return false;
      }

      return null;
    }

    /// <summary>
    /// Returns if an item has a drop down and strips the marker for it if it exists.
    /// </summary>
    /// <param name="itemText">Current item caption text that will become the new item caption.</param>
    [SuppressMessage( "Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "0#" )]
    public static bool GetShowDropDown( ref string itemText )
    {
      // Null gives false and leaves itemText null.
      if( itemText == null )
        return false;

      // Example: 'Country(v)' or 'Country(V)' becomes 'Country' and returns true, while 'Country'
      // is left as is and returns false. Only one trailing marker is removed.
      if( itemText.EndsWith( DropDownMarker, StringComparison.OrdinalIgnoreCase ) )
      {
        itemText = itemText.Substring( 0, itemText.Length - DropDownMarker.Length );
        return true;
      }

      return false;
    }

    private static void ensureColumnSplitterRegex()
    {
      if( mColumnSplitterRegex == null )
      {
        // Built on first use and then reused by every SplitColumns call; RegexOptions.Compiled
        // makes construction slower in return for faster matching.
        mColumnSplitterRegex = new Regex( @"([^;]|;;)+", RegexOptions.IgnoreCase | RegexOptions.Compiled );
      }
    }

    /// <summary>
    /// Static and shared by all instances, and null until ensureColumnSplitterRegex first runs.
    /// </summary>
    private static Regex mColumnSplitterRegex;

    /// <summary>
    /// These fields keep their type defaults, such as 0, the default colour and false, unless the
    /// public constructor, a setter or LoadCore sets them.
    /// </summary>
    private int mSelectedItemIndex;
    private System.Windows.Media.Color mBackgroundColor;
    private System.Windows.Media.Color mBorderColor;
    private System.Windows.Media.Color mSecondaryColor;
    private bool mShowScrollBar;
    private bool mShowHorizontalGridLines;
    private bool mShowVerticalGridLines;
    private bool mShowRowHeaders;
    private bool mShowColumnHeaders;
    private bool mAlternateRowColors;

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagramDataGrid"/> class.
    /// </summary>
    internal DiagramDataGrid()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagramDataGrid"/> class.
    /// </summary>
    /// <param name="diagramInfo">The project object that created this instance.</param>
    internal DiagramDataGrid( DiagramInfo diagramInfo, bool isNew )
      : base( diagramInfo, isNew )
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DiagramDataGrid"/> class.
    /// </summary>
    /// <param name="diagramInfo">The project object that created this instance.</param>
    public DiagramDataGrid( DiagramInfo diagramInfo )
      : this( diagramInfo, true )
    {
      // Defaults are set only here, after the chained constructors have run, and directly on the
      // fields, so no ChangeProperty calls happen. The index starts at -1, which is not a
      // zero-based position, and all six display flags start true.
      mSelectedItemIndex = -1;
      mBackgroundColor = DefaultBackgroundColor;
      mBorderColor = DefaultBorderColor;
      mSecondaryColor = DefaultSecondaryColor;
      mShowScrollBar = true;
      mShowHorizontalGridLines = true;
      mShowVerticalGridLines = true;
      mShowRowHeaders = true;
      mShowColumnHeaders = true;
      mAlternateRowColors = true;
    }

    /// <summary>
    /// Gets or sets the index of the selected item.
    /// </summary>
    public int SelectedItemIndex
    {
      get { return mSelectedItemIndex; }
      // Unlike the colours and flags below, this property has no Styling attribute, and the value
      // is stored as given, without a range check.
      set { ChangeProperty( "SelectedItemIndex", ref mSelectedItemIndex, value ); }
    }

    /// <summary>
    /// Gets or sets the background color of the diagram element.
    /// </summary>
    [Styling( StylingTypes.All )]
    public System.Windows.Media.Color BackgroundColor
    {
      get { return mBackgroundColor; }
      set { ChangeProperty( "BackgroundColor", ref mBackgroundColor, value ); }
    }

    /// <summary>
    /// Gets or sets the border color of the diagram element.
    /// </summary>
    [Styling( StylingTypes.All )]
    public System.Windows.Media.Color BorderColor
    {
      get { return mBorderColor; }
      set { ChangeProperty( "BorderColor", ref mBorderColor, value ); }
    }

    /// <summary>
    /// Gets or sets the secondary color of the diagram element.
    /// </summary>
    [Styling( StylingTypes.All )]
    public System.Windows.Media.Color SecondaryColor
    {
      get { return mSecondaryColor; }
      set { ChangeProperty( "SecondaryColor", ref mSecondaryColor, value ); }
    }

    /// <summary>
    /// Gets or sets whether or not the diagram element shows its scroll bar.
    /// </summary>
    [Styling( StylingTypes.All )]
    public bool ShowScrollBar
    {
      get { return mShowScrollBar; }
      set { ChangeProperty( "ShowScrollBar", ref mShowScrollBar, value ); }
    }

    /// <summary>
    /// Gets or sets whether or not the diagram element shows its horizontal grid lines.
    /// </summary>
    [Styling( StylingTypes.All )]
    public bool ShowHorizontalGridLines
    {
      get { return mShowHorizontalGridLines; }
      set { ChangeProperty( "ShowHorizontalGridLines", ref mShowHorizontalGridLines, value ); }
    }

    /// <summary>
    /// Gets or sets whether or not the diagram element shows its vertical grid lines.
    /// </summary>
    [Styling( StylingTypes.All )]
    public bool ShowVerticalGridLines
    {
      get { return mShowVerticalGridLines; }
      set { ChangeProperty( "ShowVerticalGridLines", ref mShowVerticalGridLines, value ); }
    }

    /// <summary>
    /// Gets or sets whether or not the diagram element shows its row headers.
    /// </summary>
    [Styling( StylingTypes.All )]
    public bool ShowRowHeaders
    {
      get { return mShowRowHeaders; }
      set { ChangeProperty( "ShowRowHeaders", ref mShowRowHeaders, value ); }
    }

    /// <summary>
    /// Gets or sets whether or not the diagram element shows its column headers.
    /// </summary>
    [Styling( StylingTypes.All )]
    public bool ShowColumnHeaders
    {
      get { return mShowColumnHeaders; }
      set { ChangeProperty( "ShowColumnHeaders", ref mShowColumnHeaders, value ); }
    }

    /// <summary>
    /// Gets or sets whether or not the diagram element alternates its row colors.
    /// </summary>
    [Styling( StylingTypes.All )]
    public bool AlternateRowColors
    {
      get { return mAlternateRowColors; }
      set { ChangeProperty( "AlternateRowColors", ref mAlternateRowColors, value ); }
    }

    /// <summary>
    /// Gets a <see cref="ContentAlignment"/> bitwise flags enum that specifies what content alignments are supported,
    /// such as left, top middle right and bottom. For each corresponding content alignment enumeration supported,
    /// the bit value <c>(1 &lt;&lt; (int)ContentAlignment.BottomLeft)</c> will be set to <see langword="true"/>.
    /// </summary>
    public override System.Drawing.ContentAlignment SupportedContentAlignments
    {
      // Zero offers no content alignment; TextSupport is not overridden, so the base class value
      // applies.
      get { return 0; }
    }

    /// <summary>
    /// Stores the element to the specified serialization context.
    /// </summary>
    /// <param name="context">The serialization context.</param>
    internal override void SaveCore( IDnaSerializationContext context )
    {
      base.SaveCore( context );

      // The index is saved as an integer, the colours as '#AARRGGBB' strings and the flags as
      // booleans.
      context.WriteData( "SelectedItemIndex", mSelectedItemIndex );
      context.WriteData( "BackgroundColor", ColorHelper.ToXmlString( mBackgroundColor ) );
      context.WriteData( "BorderColor", ColorHelper.ToXmlString( mBorderColor ) );
      context.WriteData( "SecondaryColor", ColorHelper.ToXmlString( mSecondaryColor ) );
      context.WriteData( "ShowScrollBar", mShowScrollBar );
      context.WriteData( "ShowHorizontalGridLines", mShowHorizontalGridLines );
      context.WriteData( "ShowVerticalGridLines", mShowVerticalGridLines );
      context.WriteData( "ShowRowHeaders", mShowRowHeaders );
      context.WriteData( "ShowColumnHeaders", mShowColumnHeaders );
      context.WriteData( "AlternateRowColors", mAlternateRowColors );
    }

    /// <summary>
    /// Loads the whole or part of the element from the specified deserialization context.
    /// </summary>
    /// <param name="context">The deserialization context.</param>
    internal override void LoadCore( IDnaDeserializationContext context )
    {
      base.LoadCore( context );

      // Reads every key that SaveCore writes and passes each value through its setter; ReadInt32
      // and ReadBoolean mirror the typed WriteData calls.
      SelectedItemIndex = context.ReadInt32( "SelectedItemIndex" );
      BackgroundColor = ColorHelper.FromXmlString( context.ReadString( "BackgroundColor" ) );
      BorderColor = ColorHelper.FromXmlString( context.ReadString( "BorderColor" ) );
      SecondaryColor = ColorHelper.FromXmlString( context.ReadString( "SecondaryColor" ) );
      ShowScrollBar = context.ReadBoolean( "ShowScrollBar" );
      ShowHorizontalGridLines = context.ReadBoolean( "ShowHorizontalGridLines" );
      ShowVerticalGridLines = context.ReadBoolean( "ShowVerticalGridLines" );
      ShowRowHeaders = context.ReadBoolean( "ShowRowHeaders" );
      ShowColumnHeaders = context.ReadBoolean( "ShowColumnHeaders" );
      AlternateRowColors = context.ReadBoolean( "AlternateRowColors" );
    }
  }
}
