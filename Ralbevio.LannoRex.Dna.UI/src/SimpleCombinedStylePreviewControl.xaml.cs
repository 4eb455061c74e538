/*
 * Renders sample text in a TextBlock using the combined formatting of a document style, and
 * renders it again whenever that style or any style above it changes. A style arrives either as
 * PreviewStyle or as PreviewStyleFacade, never both. The change handlers hand it to two
 * ObjectDataProviders, whose method results flow through one-way bindings into
 * PreviewCharacterStyle and PreviewParagraphStyle. A StyleFullWatcher listens for formatting and
 * parent changes along the style's ancestor chain and calls Refresh on those providers, which runs
 * the methods again and pushes the new results through the bindings. Changes to the text, detail
 * mode, all-caps flag, character style or its BulletCharacter all end in updatePreviewText, which
 * picks the text and rebuilds the inlines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace Ralbevio.LannoRex.Dna.UI
{
  /// <summary>
  /// Interaction logic for SimpleCombinedStylePreviewControl.xaml
  /// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public sealed partial class SimpleCombinedStylePreviewControl : UserControl, IWeakEventListener
  {
    /// <summary>
    /// The providers must exist before the bindings use them as Source. The first updatePreviewText
    /// runs before any style or text is assigned, so the block starts with the default resource
    /// text.
    /// </summary>
    public SimpleCombinedStylePreviewControl()
    {
      InitializeComponent();

      // Each provider calls its MethodName on whatever ObjectInstance the style change handlers
      // assign, and the binding below delivers that call's result.
      mCharacterFormattingProvider = new ObjectDataProvider();
      mCharacterFormattingProvider.MethodName = "CreateCombinedCharacterFormatting";
      mParagraphFormattingProvider = new ObjectDataProvider();
      mParagraphFormattingProvider.MethodName = "CreateCombinedParagraphFormatting";

      var characterBinding = new Binding();
      characterBinding.Mode = BindingMode.OneWay;
      characterBinding.Source = mCharacterFormattingProvider;
      SetBinding(PreviewCharacterStyleProperty, characterBinding);

      var paragraphBinding = new Binding();
      paragraphBinding.Mode = BindingMode.OneWay;
      paragraphBinding.Source = mParagraphFormattingProvider;
      SetBinding(PreviewParagraphStyleProperty, paragraphBinding);

      updatePreviewText();

      // Binds through this control's own PreviewCharacterStyle, so the flag follows whichever
      // character style object is current. The property is private and only decides the casing of
      // the text.
      var allCapsBinding = new Binding("PreviewCharacterStyle.IsAllCaps")
      {
        Mode = BindingMode.OneWay,
        Source = this
      };
      SetBinding(IsAllCapsProperty, allCapsBinding);
    }

    [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline"),
    SuppressMessage("Microsoft.Performance", "CA1502:AvoidExcessiveComplexity")]
    static SimpleCombinedStylePreviewControl()
    {
      PreviewStyleProperty = DependencyProperty.Register("PreviewStyle",
          typeof(DocumentStyle), typeof(SimpleCombinedStylePreviewControl),
          new FrameworkPropertyMetadata(null, OnPreviewStyleChanged));
      PreviewStyleFacadeProperty = DependencyProperty.Register("PreviewStyleFacade",
        typeof(object), typeof(SimpleCombinedStylePreviewControl),
        new FrameworkPropertyMetadata(null, OnPreviewStyleFacadeChanged));
      PreviewCharacterStyleProperty = DependencyProperty.Register("PreviewCharacterStyle",
        typeof(CharacterStyleInfo), typeof(SimpleCombinedStylePreviewControl),
        new FrameworkPropertyMetadata(null, OnPreviewCharacterStyleChanged));
      PreviewParagraphStyleProperty = DependencyProperty.Register("PreviewParagraphStyle",
        typeof(ParagraphStyleInfo), typeof(SimpleCombinedStylePreviewControl),
        new FrameworkPropertyMetadata(null, OnPreviewParagraphStyleChanged));
      IsDetailedProperty = DependencyProperty.Register("IsDetailed",
        typeof(bool), typeof(SimpleCombinedStylePreviewControl),
        new FrameworkPropertyMetadata(false, OnIsDetailedChanged));
      PreviewTextProperty = DependencyProperty.Register("PreviewText",
        typeof(string), typeof(SimpleCombinedStylePreviewControl),
        new FrameworkPropertyMetadata(null, OnPreviewTextChanged));
      IsAllCapsProperty = DependencyProperty.Register("IsAllCaps",
        typeof(bool), typeof(SimpleCombinedStylePreviewControl),
        new FrameworkPropertyMetadata(false, OnIsAllCapsChanged));

      FrameworkElement.DataContextProperty.AddOwner(typeof(SimpleCombinedStylePreviewControl),
        new FrameworkPropertyMetadata(null, OnCoerceDataContext));
    }
    /// <summary>
    /// Always returns PreviewCharacterStyle and ignores baseValue, so a DataContext set on the
    /// control or inherited from a parent is replaced by the current character style.
    /// OnPreviewCharacterStyleChanged runs this coercion again so the DataContext stays current.
    /// </summary>
    private static object OnCoerceDataContext(DependencyObject d, object baseValue)
    {
      return ((SimpleCombinedStylePreviewControl)d).PreviewCharacterStyle;
    }

    public static readonly DependencyProperty PreviewStyleProperty;

    public static readonly DependencyProperty PreviewStyleFacadeProperty;

    public static readonly DependencyProperty PreviewCharacterStyleProperty;

    public static readonly DependencyProperty PreviewParagraphStyleProperty;

    public static readonly DependencyProperty IsDetailedProperty;

    public static readonly DependencyProperty PreviewTextProperty;

    private static DependencyProperty IsAllCapsProperty;

    public DocumentStyle PreviewStyle
    {
      get
      {
        return (DocumentStyle)GetValue(PreviewStyleProperty);
      }
      set
      {
        SetValue(PreviewStyleProperty, value);
      }
    }

    public object PreviewStyleFacade
    {
      get
      {
        return GetValue(PreviewStyleFacadeProperty);
      }
      set
      {
        SetValue(PreviewStyleFacadeProperty, value);
      }
    }

    public CharacterStyleInfo PreviewCharacterStyle
    {
      get
      {
        return (CharacterStyleInfo)GetValue(PreviewCharacterStyleProperty);
      }
      set
      {
        SetValue(PreviewCharacterStyleProperty, value);
      }
    }

    public ParagraphStyleInfo PreviewParagraphStyle
    {
      get
      {
        return (ParagraphStyleInfo)GetValue(PreviewParagraphStyleProperty);
      }
      set
      {
        SetValue(PreviewParagraphStyleProperty, value);
      }
    }

    public bool IsDetailed
    {
      get
      {
        return (bool)GetValue(IsDetailedProperty);
      }
      set
      {
        SetValue(IsDetailedProperty, value);
      }
    }

    public string PreviewText
    {
      get
      {
        return (string)GetValue(PreviewTextProperty);
      }
      set
      {
        SetValue(PreviewTextProperty, value);
      }
    }

    private bool IsAllCaps
    {
      get
      {
        return (bool)GetValue(IsAllCapsProperty);
      }
      set
      {
        SetValue(IsAllCapsProperty, value);
      }
    }

    private static void OnIsAllCapsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (SimpleCombinedStylePreviewControl)d;
      owner.updatePreviewText();
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    private static void OnPreviewStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (SimpleCombinedStylePreviewControl)d;
      // The two inputs are exclusive. Assigning a non-null style while a facade is set throws, so
      // clear the facade first. Setting null never throws.
      if (owner.PreviewStyleFacade != null && e.NewValue != null)
      {
        throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotSetBothStyleAndFacade);
      }

      // The old watcher is disposed before anything else, so it removes every listener from the
      // previous style chain and stops refreshing the providers for that chain.
      if (owner.mWatcher != null)
      {
        owner.mWatcher.Dispose();
        owner.mWatcher = null;
      }

      var newStyle = e.NewValue as DocumentStyle;
      if (newStyle != null)
      {
        owner.mWatcher = new StyleFullWatcher(owner, newStyle);

        // Every DocumentStyle feeds the character provider, but only a ParagraphStyle feeds the
        // paragraph provider. For any other style the paragraph provider is cleared rather than
        // left on the previous style.
        var paragraphStyle = newStyle as ParagraphStyle;
        owner.mCharacterFormattingProvider.ObjectInstance = e.NewValue;
        if (paragraphStyle != null)
        {
          owner.mParagraphFormattingProvider.ObjectInstance = e.NewValue;
        }
        else
        {
          owner.mParagraphFormattingProvider.ObjectInstance = null;
        }
      }
      else
      {
        owner.mCharacterFormattingProvider.ObjectInstance = null;
        owner.mParagraphFormattingProvider.ObjectInstance = null;
      }
    }

    private static void OnPreviewStyleFacadeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (SimpleCombinedStylePreviewControl)d;
      // This mirrors the exclusivity rule in OnPreviewStyleChanged: a non-null facade throws while
      // PreviewStyle is set.
      if (owner.PreviewStyle != null && e.NewValue != null)
      {
        throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotSetBothStyleAndFacade);
      }

      if (owner.mWatcher != null)
      {
        owner.mWatcher.Dispose();
        owner.mWatcher = null;
      }

      // A CharacterStyleFacade drives only the character provider, and a ParagraphStyleFacade
      // drives both. Because the property is typed object, any other non-null value is accepted,
      // but it clears both providers and gets no watcher.
      var newCharacterStyle = e.NewValue as CharacterStyleFacade;
      if (newCharacterStyle != null)
      {
        owner.mWatcher = new StyleFullWatcher(owner, newCharacterStyle);
        owner.mCharacterFormattingProvider.ObjectInstance = e.NewValue;
        owner.mParagraphFormattingProvider.ObjectInstance = null;
      }
      else
      {
        var newParagraphStyle = e.NewValue as ParagraphStyleFacade;
        if (newParagraphStyle != null)
        {
          owner.mWatcher = new StyleFullWatcher(owner, newParagraphStyle);
          owner.mCharacterFormattingProvider.ObjectInstance = e.NewValue;
          owner.mParagraphFormattingProvider.ObjectInstance = e.NewValue;
        }
        else
        {
          owner.mCharacterFormattingProvider.ObjectInstance = null;
          owner.mParagraphFormattingProvider.ObjectInstance = null;
        }
      }
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    private static void OnIsDetailedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (SimpleCombinedStylePreviewControl)d;
      owner.updatePreviewText();
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    private static void OnPreviewParagraphStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (SimpleCombinedStylePreviewControl)d;
      owner.updatePreviewText();
    }

    private static void OnPreviewCharacterStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // DataContext is coerced again first so that it follows the new character style.
      d.CoerceValue(FrameworkElement.DataContextProperty);

      var owner = (SimpleCombinedStylePreviewControl)d;

      // The listener moves from the old style to the new one, so only the current style's
      // BulletCharacter changes reach ReceiveWeakEvent. PropertyChangedEventManager holds the
      // listener weakly, so the style does not keep this control alive.
      var oldCharacterStyle = (CharacterStyleInfo)e.OldValue;
      if (oldCharacterStyle != null)
      {
        PropertyChangedEventManager.RemoveListener(oldCharacterStyle, owner, "BulletCharacter");
      }
      var newCharacterStyle = (CharacterStyleInfo)e.NewValue;
      if (newCharacterStyle != null)
      {
        PropertyChangedEventManager.AddListener(newCharacterStyle, owner, "BulletCharacter");
      }

      owner.updatePreviewText();
    }

    private static void OnPreviewTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var owner = (SimpleCombinedStylePreviewControl)d;
      owner.updatePreviewText();
    }

    /// <summary>
    /// Text is chosen in this order: a non-empty PreviewText; otherwise, in detailed mode with a
    /// character style, its non-empty FontFamily; otherwise the CharacterStyle_PreviewText
    /// resource. For example, with PreviewText empty, IsDetailed true and a FontFamily of "Body",
    /// the block shows "Body", or "BODY" when IsAllCaps is true.
    /// </summary>
    private void updatePreviewText()
    {
      var previewText = PreviewText;
      if (string.IsNullOrEmpty(previewText))
      {
        string fontName;
        if (IsDetailed && PreviewCharacterStyle != null)
        {
          fontName = PreviewCharacterStyle.FontFamily;
        }
        else
        {
          fontName = null;
        }
        if (string.IsNullOrEmpty(fontName))
        {
          previewText = Properties.Resources.CharacterStyle_PreviewText;
        }
        else
        {
          previewText = fontName;
        }
      }

      if (IsAllCaps)
      {
        // Upper-casing uses the current culture, so the same text can come out differently under
        // different locales.
        previewText = previewText.ToUpper(CultureInfo.CurrentCulture);
      }

      setPreviewText(previewText);
    }

    /// <summary>
    /// Splits the text into alternating runs of whitespace and non-whitespace characters and adds
    /// each run as one inline, in order. For example, "Ab  cd" yields Span("Ab"), Run("  "),
    /// Span("cd"). An empty text adds nothing because the flag never gets a value, so the block
    /// stays empty after Clear.
    /// </summary>
    private void setPreviewText(string text)
    {
      previewBlock.Inlines.Clear();

      var paragraphStyle = PreviewParagraphStyle;

      int currentRunStart = 0;
      bool? currentIsWhitespace = null;
      // A run is flushed when the character class switches. The last run has no switch after it,
      // so it is flushed after the loop.
      for (int charIndex = 0; charIndex < text.Length; charIndex++)
      {
        bool isWhitespace = Char.IsWhiteSpace(text[charIndex]);
        if (currentIsWhitespace.HasValue && currentIsWhitespace.Value != isWhitespace)
        {
          previewBlock.Inlines.Add(processRange(text, currentRunStart, charIndex - currentRunStart, currentIsWhitespace.Value));
          currentRunStart = charIndex;
        }
        currentIsWhitespace = isWhitespace;
      }
      if (currentIsWhitespace.HasValue)
      {
        previewBlock.Inlines.Add(processRange(text, currentRunStart, text.Length - currentRunStart, currentIsWhitespace.Value));
      }
    }

    /// <summary>
    /// Non-whitespace is wrapped in a Span around its Run, while whitespace stays a bare Run, so
    /// words and spaces end up as different inline types.
    /// </summary>
    private static Inline processRange(string text, int startIndex, int length, bool isWhitespace)
    {
      Inline result;
      if (isWhitespace)
      {
        result = new Run(text.Substring(startIndex, length));
      }
      else
      {
        result = new Span(new Run(text.Substring(startIndex, length)));
      }

      return result;
    }

    #region IWeakEventListener Members

    /// <summary>
    /// Within this class, this control is registered only for BulletCharacter in
    /// OnPreviewCharacterStyleChanged, so any PropertyChangedEventManager delivery renders the text
    /// again. Returning true reports the event as handled, and returning false reports an event
    /// from any other manager as unhandled.
    /// </summary>
    bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      if (managerType == typeof(PropertyChangedEventManager))
      {
        updatePreviewText();
        return true;
      }
      return false;
    }

    #endregion

    /// <summary>
    /// Both providers are created once in the constructor and never replaced; only their
    /// ObjectInstance changes.
    /// </summary>
    private ObjectDataProvider mCharacterFormattingProvider;
    private ObjectDataProvider mParagraphFormattingProvider;
    /// <summary>
    /// There is at most one watcher at a time. It is null when no style, or no facade of a known
    /// type, is set.
    /// </summary>
    private StyleFullWatcher mWatcher;

    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    private class BulletCharacterFontSizeConverter : IValueConverter
    {
      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
        if (value is int)
        {
          return DocumentUtility.PointsToPixels(((int)value) / 20d);
        }
        else
        {
          return Binding.DoNothing;
        }
      }

      public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
      {
        throw new NotSupportedException();
      }
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    private class StyleFullWatcher : System.Windows.IWeakEventListener, IDisposable
    {
      /// <summary>
      /// Every style gets CharacterFormatting and ParentStyle listeners, plus ParagraphFormatting
      /// only when it is a ParagraphStyle. The ancestor list must exist before addAncestors walks
      /// the chain.
      /// </summary>
      [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
      public StyleFullWatcher(SimpleCombinedStylePreviewControl owner, DocumentStyle style)
      {
        mOwner = owner;
        mLeaf = style;
        PropertyChangedEventManager.AddListener(mLeaf, this, "CharacterFormatting");
        var paragraphStyle = mLeaf as ParagraphStyle;
        if (paragraphStyle != null)
        {
          PropertyChangedEventManager.AddListener(paragraphStyle, this, "ParagraphFormatting");
        }
        PropertyChangedEventManager.AddListener(mLeaf, this, "ParentStyle");

        mAncestors = new List<DocumentStyle>();
        addAncestors(mLeaf.ParentStyle);
      }

      /// <summary>
      /// A character facade gets no ParagraphFormatting listener, matching the single provider it
      /// drives.
      /// </summary>
      public StyleFullWatcher(SimpleCombinedStylePreviewControl owner, CharacterStyleFacade style)
      {
        mOwner = owner;
        mCharacterLeaf = style;
        PropertyChangedEventManager.AddListener(mCharacterLeaf, this, "CharacterFormatting");
        PropertyChangedEventManager.AddListener(mCharacterLeaf, this, "ParentStyle");

        mAncestors = new List<DocumentStyle>();
        addAncestors(mCharacterLeaf.ParentStyle);
      }

      public StyleFullWatcher(SimpleCombinedStylePreviewControl owner, ParagraphStyleFacade style)
      {
        mOwner = owner;
        mParagraphLeaf = style;
        PropertyChangedEventManager.AddListener(mParagraphLeaf, this, "CharacterFormatting");
        PropertyChangedEventManager.AddListener(mParagraphLeaf, this, "ParagraphFormatting");
        PropertyChangedEventManager.AddListener(mParagraphLeaf, this, "ParentStyle");

        mAncestors = new List<DocumentStyle>();
        addAncestors(mParagraphLeaf.ParentStyle);
      }

      /// <summary>
      /// Ancestors are unhooked first and then the leaf. The leaf listeners removed here must match
      /// exactly those added by the constructor that ran.
      /// </summary>
      public void Dispose()
      {
        removeAncestors(0);
        if (mLeaf != null)
        {
          PropertyChangedEventManager.RemoveListener(mLeaf, this, "CharacterFormatting");
          var paragraphStyle = mLeaf as ParagraphStyle;
          if (paragraphStyle != null)
          {
            PropertyChangedEventManager.RemoveListener(paragraphStyle, this, "ParagraphFormatting");
          }
          PropertyChangedEventManager.RemoveListener(mLeaf, this, "ParentStyle");
        }
        else if (mCharacterLeaf != null)
        {
          PropertyChangedEventManager.RemoveListener(mCharacterLeaf, this, "CharacterFormatting");
          PropertyChangedEventManager.RemoveListener(mCharacterLeaf, this, "ParentStyle");
        }
        else if (mParagraphLeaf != null)
        {
          PropertyChangedEventManager.RemoveListener(mParagraphLeaf, this, "CharacterFormatting");
          PropertyChangedEventManager.RemoveListener(mParagraphLeaf, this, "ParagraphFormatting");
          PropertyChangedEventManager.RemoveListener(mParagraphLeaf, this, "ParentStyle");
        }
      }

      /// <summary>
      /// Follows ParentStyle links from firstParent until null, appending each style to mAncestors
      /// and subscribing to it. A null firstParent adds nothing.
      /// </summary>
      private void addAncestors(DocumentStyle firstParent)
      {
        for (var next = firstParent; next != null; next = next.ParentStyle)
        {
          mAncestors.Add(next);
          PropertyChangedEventManager.AddListener(next, this, "CharacterFormatting");
          var paragraphAncestor = next as ParagraphStyle;
          if (paragraphAncestor != null)
          {
            PropertyChangedEventManager.AddListener(paragraphAncestor, this, "ParagraphFormatting");
          }
          PropertyChangedEventManager.AddListener(next, this, "ParentStyle");
        }
      }

      [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
      public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
      {
        if (managerType == typeof(PropertyChangedEventManager))
        {
          // PropertyChanged uses a null or empty property name for "all properties changed", so
          // that case is handled like a parent change: the chain is rebuilt and both providers are
          // refreshed.
          var eventArgs = e as PropertyChangedEventArgs ?? new PropertyChangedEventArgs(string.Empty);
          if (string.IsNullOrEmpty(eventArgs.PropertyName) || eventArgs.PropertyName == "ParentStyle")
          {
            int changedIndex;
            // changedIndex marks the first entry of mAncestors that may now be stale. It is 0 when
            // the leaf's own parent changed and otherwise one past the ancestor that changed. An
            // unknown sender gives -1, which skips the rebuild but still refreshes both providers.
            if (sender == mLeaf || sender == mCharacterLeaf || sender == mParagraphLeaf)
            {
              changedIndex = 0;
            }
            else
            {
              changedIndex = mAncestors.IndexOf(sender as DocumentStyle);
              if (changedIndex != -1)
              {
                // +1 because if an ancestor changed its parent, that change is triggered by
                // the parent ancestor, so the ancestor that changed must be included in the list
                // of things that can be removed
                changedIndex++;
              }
            }
            // Take a chain leaf→A→B→C with mAncestors [A,B,C]. If B switches its parent to D,
            // changedIndex is 2: C is removed and the walk resumes from mAncestors[1].ParentStyle,
            // giving [A,B,D,…]. A change on the leaf gives 0, and the whole list is rebuilt.
            if (changedIndex >= 0)
            {
              removeAncestors(changedIndex);
              if (changedIndex == 0)
              {
                if (mLeaf != null)
                {
                  addAncestors(mLeaf.ParentStyle);
                }
                else if (mCharacterLeaf != null)
                {
                  addAncestors(mCharacterLeaf.ParentStyle);
                }
                else if (mParagraphLeaf != null)
                {
                  addAncestors(mParagraphLeaf.ParentStyle);
                }
              }
              else
              {
                addAncestors(mAncestors[changedIndex - 1].ParentStyle);
              }
            }
            refreshCharacter();
            refreshParagraph();
          }
          else if (eventArgs.PropertyName == "CharacterFormatting")
          {
            refreshCharacter();
          }
          else if (eventArgs.PropertyName == "ParagraphFormatting")
          {
            refreshParagraph();
          }

          return true;
        }

        return false;
      }

      private void refreshCharacter()
      {
        if (mOwner.mCharacterFormattingProvider != null)
        {
          mOwner.mCharacterFormattingProvider.Refresh();
        }
      }

      private void refreshParagraph()
      {
        if (mOwner.mParagraphFormattingProvider != null)
        {
          mOwner.mParagraphFormattingProvider.Refresh();
        }
      }

      private void removeAncestors(int firstIndex)
      {
        // The loop runs from the end so that RemoveAt never shifts an entry still to be visited. A
        // firstIndex of 0 empties the list, and a firstIndex at or past Count removes nothing.
        for (int index = mAncestors.Count - 1;  index >= firstIndex; index--)
        {
          var ancestor = mAncestors[index];
          PropertyChangedEventManager.RemoveListener(ancestor, this, "CharacterFormatting");
          var paragraphAncestor = ancestor as ParagraphStyle;
          if (paragraphAncestor != null)
          {
            PropertyChangedEventManager.RemoveListener(paragraphAncestor, this, "ParagraphFormatting");
          }
          PropertyChangedEventManager.RemoveListener(ancestor, this, "ParentStyle");
          mAncestors.RemoveAt(index);
        }
      }

      private SimpleCombinedStylePreviewControl mOwner;
      private DocumentStyle mLeaf;
      private CharacterStyleFacade mCharacterLeaf;
      private ParagraphStyleFacade mParagraphLeaf;
      private List<DocumentStyle> mAncestors;
    }
  }
}
