/*
 * Renders a sample paragraph showing how a style looks once its paragraph and character formatting
 * are combined. The source is either PreviewStyleFacade or PreviewEditableStyle, never both.
 * Whichever is set becomes the instance of two ObjectDataProviders, which call its
 * CreateCombinedCharacterFormatting and CreateCombinedParagraphFormatting methods. Their results
 * flow one-way into PreviewCharacterStyle and PreviewParagraphStyle, whose change callbacks
 * rebuild the preview inlines from PreviewText. Weak PropertyChanged listeners on the source
 * refresh the providers when its formatting or parent changes, so edits appear without the control
 * keeping the style objects alive.
 */
namespace Ralbevio.LannoRex.Dna.UI
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;

    using Ralbevio.LannoRex.Dna.UI.Converters;
    
    using Ralbevio.LannoRex.Dna.UI.Properties;

    public sealed partial class CombinedStylePreviewControl : UserControl, IWeakEventListener
    {
        /// <summary>
        /// Source style for the preview. Any object may be set, but only character and paragraph
        /// style facades get change listeners. Setting it to non-null while PreviewEditableStyle is
        /// non-null throws InvalidOperationException.
        /// </summary>
        public static readonly DependencyProperty PreviewStyleFacadeProperty =
            DependencyProperty.Register("PreviewStyleFacade", typeof(object), typeof(CombinedStylePreviewControl),
                new FrameworkPropertyMetadata(null, OnPreviewStyleChanged));

        /// <summary>
        /// Alternative source to PreviewStyleFacade. The two exclude each other, so clear one
        /// before setting the other.
        /// </summary>
        public static readonly DependencyProperty PreviewEditableStyleProperty =
            DependencyProperty.Register("PreviewEditableStyle", typeof(EditableStyle), typeof(CombinedStylePreviewControl),
                new FrameworkPropertyMetadata(null, OnPreviewEditableStyleChanged));
				
		/// <summary>
		/// Filled by a one-way binding from the paragraph provider set up in the constructor; a
		/// change only rebuilds the preview inlines.
		/// </summary>
		public static readonly DependencyProperty PreviewParagraphStyleProperty =
            DependencyProperty.Register("PreviewParagraphStyle", typeof(ParagraphStyleInfo), typeof(CombinedStylePreviewControl),
                new FrameworkPropertyMetadata(null, OnPreviewParagraphStyleChanged));

        /// <summary>
        /// Filled by a one-way binding from the character provider; every inline's decoration
        /// binding reads its underline, strikethrough and colour values.
        /// </summary>
        public static readonly DependencyProperty PreviewCharacterStyleProperty =
            DependencyProperty.Register("PreviewCharacterStyle", typeof(CharacterStyleInfo), typeof(CombinedStylePreviewControl),
                new FrameworkPropertyMetadata(null, OnPreviewCharacterStyleChanged));
				
		static void OnPreviewCharacterStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CombinedStylePreviewControl control = (CombinedStylePreviewControl)d;
			
			// Points the XAML resource CharFormat at the new style. FindResource throws if the
			// resource is absent, so the binding that triggers this callback must be set only
			// after InitializeComponent.
			ObjectDataProvider characterProvider = (ObjectDataProvider)control.FindResource("CharFormat");
			characterProvider.ObjectInstance = e.NewValue;

			// The old style's listener is dropped before the new one is added, so a replaced
			// style's BulletCharacter changes stop rebuilding the preview. Those notifications
			// land in the default branch of ReceiveWeakEvent.
			CharacterStyleInfo oldCharacterStyle = (CharacterStyleInfo)e.OldValue;
			if (oldCharacterStyle != null)
				PropertyChangedEventManager.RemoveListener(oldCharacterStyle, control, "BulletCharacter");
            
			CharacterStyleInfo newCharactertyle = (CharacterStyleInfo)e.NewValue;
			if (newCharactertyle != null)
				PropertyChangedEventManager.AddListener(newCharactertyle, control, "BulletCharacter");			
			control.updatePreviewText();
		}
		
		static void OnPreviewStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CombinedStylePreviewControl control = (CombinedStylePreviewControl)d;

			// Both sources feed the same two providers, so a second non-null source is rejected;
			// setting either one back to null is always allowed.
			if (control.PreviewEditableStyle != null && e.NewValue != null)
				throw new InvalidOperationException();
			
			// Changing ObjectInstance makes each provider re-run its method on the new source. The
			// results reach PreviewCharacterStyle and PreviewParagraphStyle through the
			// constructor's bindings.
			control.mCharacterFormattingProvider.ObjectInstance = e.NewValue;
			control.mParagraphFormattingProvider.ObjectInstance = e.NewValue;
			
			// A character facade is checked first and listens only for CharacterFormatting and
			// ParentStyle; a paragraph facade also listens for ParagraphFormatting. Any other
			// object type gets no listeners, so later changes in it never refresh the preview.
			CharacterStyleFacade oldCharacterStyle = e.OldValue as CharacterStyleFacade;
			if (oldCharacterStyle != null)
			{
				PropertyChangedEventManager.RemoveListener(oldCharacterStyle, control, "CharacterFormatting");
				PropertyChangedEventManager.RemoveListener(oldCharacterStyle, control, "ParentStyle");				
			}
			else
			{
				ParagraphStyleFacade oldParagraphStyle = e.OldValue as ParagraphStyleFacade;
				if (oldParagraphStyle != null)
				{
					PropertyChangedEventManager.RemoveListener(oldParagraphStyle, control, "CharacterFormatting");
					PropertyChangedEventManager.RemoveListener(oldParagraphStyle, control, "ParagraphFormatting");
					PropertyChangedEventManager.RemoveListener(oldParagraphStyle, control, "ParentStyle");
				}
			}

			CharacterStyleFacade newCharacterStyle = e.NewValue as CharacterStyleFacade;
			if (newCharacterStyle != null)
			{
				PropertyChangedEventManager.AddListener(newCharacterStyle, control, "CharacterFormatting");
				PropertyChangedEventManager.AddListener(newCharacterStyle, control, "ParentStyle");
			}
			else
			{
				ParagraphStyleFacade newParagraphStyle = e.NewValue as ParagraphStyleFacade;
				if (newParagraphStyle != null)
				{
					PropertyChangedEventManager.AddListener(newParagraphStyle, control, "CharacterFormatting");
					PropertyChangedEventManager.AddListener(newParagraphStyle, control, "ParagraphFormatting");
					PropertyChangedEventManager.AddListener(newParagraphStyle, control, "ParentStyle");
				}
			}
		}
		
        static void OnPreviewEditableStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CombinedStylePreviewControl control = (CombinedStylePreviewControl)d;

            if (control.PreviewStyleFacade != null && e.NewValue != null)
                throw new InvalidOperationException();

            control.mCharacterFormattingProvider.ObjectInstance = e.NewValue;
            control.mParagraphFormattingProvider.ObjectInstance = e.NewValue;

            EditableStyle oldStyle = e.OldValue as EditableStyle;
            if (oldStyle != null)
            {
                PropertyChangedEventManager.RemoveListener(oldStyle, control, "CharacterFormatting");
                PropertyChangedEventManager.RemoveListener(oldStyle, control, "ParagraphFormatting");
                PropertyChangedEventManager.RemoveListener(oldStyle, control, "ParentStyle");
            }

            // Unlike a facade, an EditableStyle always gets all three listeners.
            EditableStyle newStyle = e.NewValue as EditableStyle;
            if (newStyle != null)
            {
                PropertyChangedEventManager.AddListener(newStyle, control, "CharacterFormatting");
                PropertyChangedEventManager.AddListener(newStyle, control, "ParagraphFormatting");
                PropertyChangedEventManager.AddListener(newStyle, control, "ParentStyle");
            }
        }
				
        public object PreviewStyleFacade
        {
            get { return GetValue(PreviewStyleFacadeProperty); }
            set { SetValue(PreviewStyleFacadeProperty, value); }
        }

        internal EditableStyle PreviewEditableStyle
        {
            get { return (EditableStyle)GetValue(PreviewEditableStyleProperty); }
            set { SetValue(PreviewEditableStyleProperty, value); }
        }
		
		public ParagraphStyleInfo PreviewParagraphStyle
        {
            get { return (ParagraphStyleInfo)GetValue(PreviewParagraphStyleProperty); }
            set { SetValue(PreviewParagraphStyleProperty, value); }
        }

        public CharacterStyleInfo PreviewCharacterStyle
        {
            get { return (CharacterStyleInfo)GetValue(PreviewCharacterStyleProperty); }
            set { SetValue(PreviewCharacterStyleProperty, value); }
        }
		
        public static readonly DependencyProperty PreviewTextProperty =
            DependencyProperty.Register("PreviewText", typeof(string), typeof(CombinedStylePreviewControl),
                new FrameworkPropertyMetadata(Properties.Resources.ParagraphStyle_ParagraphPreviewText, OnPreviewTextChanged, OnCoercePreviewText));

        static void OnPreviewTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CombinedStylePreviewControl)d).updatePreviewText();
        }

        /// <summary>
        /// Caps the text at 255 characters: a 300-character value is stored as its first 255. Null
        /// passes through and later leaves the preview empty.
        /// </summary>
        static object OnCoercePreviewText(DependencyObject d, object baseValue)
        {
            string previewText = (string)baseValue;
            if (previewText != null && previewText.Length > 255)
                return previewText.Substring(0, 255);
            else
                return previewText;
        }
        public string PreviewText
        {
            get { return (string)GetValue(PreviewTextProperty); }
            set { SetValue(PreviewTextProperty, value); }
        }

		/// <summary>
		/// Shared by every instance. Each inline's MultiBinding hands it four values in the order
		/// they are added in formatInlineDecorations.
		/// </summary>
		static StyleToGlobalDecorationsConverter mStyleToGlobalDecorationsConverter = new StyleToGlobalDecorationsConverter();
		
		/// <summary>
		/// Both providers are created in code, not XAML, and take their ObjectInstance from
		/// whichever source property is set.
		/// </summary>
		ObjectDataProvider mCharacterFormattingProvider;
        ObjectDataProvider mParagraphFormattingProvider;
			
		/// <summary>
		/// Divides an integer size by 20 before PointsToPixels, so 240 becomes 12 points and is
		/// then converted to pixels. Any non-int value leaves the target unchanged through
		/// Binding.DoNothing; conversion is one-way only.
		/// </summary>
		private class BulletCharacterFontSizeConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				if (value is int)
					return DocumentUtility.PointsToPixels(((int)value / 20.0));
				else
					return Binding.DoNothing;
			}

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}
		
        static void OnPreviewParagraphStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CombinedStylePreviewControl)d).updatePreviewText();
        }
		
        public CombinedStylePreviewControl()
        {
            // Must run first, because previewParagraph and the CharFormat resource used by the
            // callbacks come from XAML.
            InitializeComponent();

			mCharacterFormattingProvider = new ObjectDataProvider();
			mCharacterFormattingProvider.MethodName = "CreateCombinedCharacterFormatting";

            mParagraphFormattingProvider = new ObjectDataProvider();
			mParagraphFormattingProvider.MethodName = "CreateCombinedParagraphFormatting";
			
			// These bindings are the only path from a source style to PreviewCharacterStyle and
			// PreviewParagraphStyle. Setting either property directly would replace its binding.
			Binding binding = new Binding();
            binding.Mode = BindingMode.OneWay;
			binding.Source = mCharacterFormattingProvider;
			SetBinding(PreviewCharacterStyleProperty, binding);
			
            binding = new Binding();
            binding.Mode = BindingMode.OneWay;			
			binding.Source = mParagraphFormattingProvider;
			SetBinding(PreviewParagraphStyleProperty, binding);

            updatePreviewText();
		}

		void updatePreviewText()
        {
            setPreviewText(PreviewText);
        }

        /// <summary>
        /// Rebuilds the paragraph from scratch, splitting text into alternating ranges of
        /// whitespace and non-whitespace. For "Ab  cd" it emits "Ab" when the space at index 2
        /// appears, then "  " at index 4, and the final "cd" after the loop. Null or empty text
        /// leaves the paragraph empty.
        /// </summary>
        void setPreviewText(string text)
        {
            previewParagraph.Inlines.Clear();

            if (text == null)
                return;

            int rangeStart = 0;
            // Stays null until the first character is read, so no range is emitted before then.
            bool? isWhiteSpace = null;

            for (int i = 0; i < text.Length; i++)
            {
                bool whiteSpaceCharacter = Char.IsWhiteSpace(text[i]);

                if (isWhiteSpace.HasValue && isWhiteSpace.Value != whiteSpaceCharacter)
                {
                    previewParagraph.Inlines.Add(processRange(text, rangeStart, i - rangeStart, isWhiteSpace.Value));

                    rangeStart = i;
                }

                isWhiteSpace = whiteSpaceCharacter;
            }

            // The last range never meets a change of kind inside the loop, so it is flushed here;
            // HasValue is false only for empty text.
            if (isWhiteSpace.HasValue)
                previewParagraph.Inlines.Add(processRange(text, rangeStart, text.Length - rangeStart, isWhiteSpace.Value));
        }

        /// <summary>
        /// Treats both null and the zero character as no character and returns an empty string.
        /// </summary>
        static string getFormatCharacterString(char? character)
        {
            if (character == null || character.Value == (char)0)
                return String.Empty;
            else
                return character.ToString();
        }

		/// <summary>
		/// Wraps the run in a Span followed by a tab Run, so whatever follows starts at the next
		/// tab stop.
		/// </summary>
		static Inline formatListRun(Run run)
		{
			Span span = new Span();
			span.Inlines.Add(run);

			Run tab = new Run("\t");
			span.Inlines.Add(tab);

			return span;
		}

        /// <summary>
        /// Whitespace becomes a bare Run while words are wrapped in a Span; both get the same
        /// decoration binding.
        /// </summary>
        Inline processRange(string text, int startIndex, int length, bool isWhitespace)
        {
            Inline returnValue;
			
			if (isWhitespace)
				returnValue = new Run(text.Substring(startIndex, length));
			else
				returnValue = new Span(new Run(text.Substring(startIndex, length)));
			
			formatInlineDecorations(returnValue, isWhitespace);
			
			return returnValue;
        }

        void formatInlineDecorations(Inline inline, bool isWhitespace)
        {
			// Each inline gets its own MultiBinding over paths through this control's
			// PreviewCharacterStyle. Replacing that style therefore re-evaluates decorations on
			// every existing inline without rebuilding them.
			MultiBinding binding = new MultiBinding();
			binding.Converter = mStyleToGlobalDecorationsConverter;

			// Order matters: the shared converter receives underline style, strikethrough style,
			// underline colour and text colour in this sequence.
			Binding sourceBinding = new Binding("PreviewCharacterStyle.UnderlineStyle");
			sourceBinding.Source = this;
			
			binding.Bindings.Add(sourceBinding);

            sourceBinding = new Binding("PreviewCharacterStyle.StrikethroughStyle");
            sourceBinding.Source = this;
            
            binding.Bindings.Add(sourceBinding);

			sourceBinding = new Binding("PreviewCharacterStyle.UnderlineColor");
			sourceBinding.Source = this;

			binding.Bindings.Add(sourceBinding);
			
			sourceBinding = new Binding("PreviewCharacterStyle.TextColor");
			sourceBinding.Source = this;
			
			binding.Bindings.Add(sourceBinding);
			
			inline.SetBinding(Inline.TextDecorationsProperty, binding);
		}

		#region IWeakEventListener Members

        /// <summary>
        /// Returns true for every PropertyChangedEventManager event, even when the arguments are
        /// not PropertyChangedEventArgs, and false for any other manager.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                PropertyChangedEventArgs propArgs = e as PropertyChangedEventArgs;
                if (propArgs != null)
                {
                    switch (propArgs.PropertyName)
                    {
                        // A refresh re-runs the provider method. The new result reaches the
                        // matching Info property through its binding, whose callback redraws the
                        // preview.
                        case "CharacterFormatting":
                            mCharacterFormattingProvider.Refresh();
                            break;
                        case "ParagraphFormatting":
                            mParagraphFormattingProvider.Refresh();
                            break;
                        // A parent change can alter both combined formats, so both providers
                        // re-run.
                        case "ParentStyle":
                            mCharacterFormattingProvider.Refresh();
                            mParagraphFormattingProvider.Refresh();
                            break;
                        // Reached by BulletCharacter notifications from PreviewCharacterStyle; the
                        // text is only laid out again.
                        default:
                            updatePreviewText();
                            break;
                    }
                }

                return true;
            }

            return false;
        }

		#endregion
	}
}
