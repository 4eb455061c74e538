/*
 * Shows either a plain string (Text) or richer content (FormattedText) in the inner TextBlock,
 * never both at once. Each change callback throws if the other property is already set or bound.
 * mIsFormatted records which mode is active and also steers how Text is coerced. FormattedText
 * accepts an Inline, a string, a collection of inlines, a Uri or any other object, and turns each
 * into TextBlock content.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Controls {

	/// <summary>
	/// A formatted text block control, a bit like TextBlock, but for Inlines.
	/// </summary>
	public partial class FormattedTextBlock : UserControl {

		#region Property Definitions

		/// <summary>
		/// Identifies the <see cref="Text"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TextProperty;

		/// <summary>
		/// Identifies the <see cref="FormattedText"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FormattedTextProperty;

		/// <summary>
		/// Identifies the <see cref="TextAlignment"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TextAlignmentProperty;

		/// <summary>
		/// Identifies the <see cref="TextTrimming"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TextTrimmingProperty;

		/// <summary>
		/// Identifies the <see cref="TextWrapping"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TextWrappingProperty;

		#endregion // Property Definitions

		/// <summary>
		/// True while FormattedText holds a value or is bound; Text must then stay empty.
		/// </summary>
		bool mIsFormatted;

		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static FormattedTextBlock() {

			TextProperty = DependencyProperty.Register(
				"Text",
				typeof(string),
				typeof(FormattedTextBlock),
				new FrameworkPropertyMetadata(
					null,
					FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
					OnTextChanged,
					OnCoerceText));

			FormattedTextProperty = DependencyProperty.Register(
				"FormattedText",
				typeof(object),
				typeof(FormattedTextBlock),
				new FrameworkPropertyMetadata(
					null,
					FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
					OnFormattedTextChanged));

			TextAlignmentProperty = Block.TextAlignmentProperty.AddOwner(typeof(FormattedTextBlock));

			TextTrimmingProperty = DependencyProperty.Register(
				"TextTrimming",
				typeof(TextTrimming),
				typeof(FormattedTextBlock),
				new FrameworkPropertyMetadata(
					TextTrimming.None,
					FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender),
				OnValidateTextTrimming);

			TextWrappingProperty = DependencyProperty.Register(
				"TextWrapping",
				typeof(TextWrapping),
				typeof(FormattedTextBlock),
				new FrameworkPropertyMetadata(
					TextWrapping.NoWrap,
					FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender),
				OnValidateTextWrapping);

			Control.BackgroundProperty.OverrideMetadata(typeof(FormattedTextBlock), new FrameworkPropertyMetadata(null));
			Control.ForegroundProperty.OverrideMetadata(typeof(FormattedTextBlock), new FrameworkPropertyMetadata(null));

		}

		/// <summary>
		/// Accepts only defined values from None through WordEllipsis; a failed validation makes
		/// SetValue throw.
		/// </summary>
		private static bool OnValidateTextTrimming(object value) {
			TextTrimming tt = (TextTrimming)value;
			return (tt >= TextTrimming.None) && (tt <= TextTrimming.WordEllipsis);
		}

		/// <summary>
		/// Accepts only defined values from WrapWithOverflow through Wrap.
		/// </summary>
		private static bool OnValidateTextWrapping(object value) {
			TextWrapping tw = (TextWrapping)value;
			return (tw >= TextWrapping.WrapWithOverflow) && (tw <= TextWrapping.Wrap);
		}

		private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			FormattedTextBlock o = (FormattedTextBlock)d;
			String value = (String)e.NewValue;
			// A null Text that is not bound counts as unset, so the null that
			// OnFormattedTextChanged writes does not trip this check.
			Boolean isSet = value != null || BindingOperations.IsDataBound(o, TextProperty);
			if (isSet && o.mIsFormatted) {
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotSetTextAndFormattedText);
			}
			o.textBlock.Inlines.Clear();
			o.textBlock.Text = value;
		}

		private static Object OnCoerceText(DependencyObject d, Object originalValue) {
			FormattedTextBlock o = (FormattedTextBlock)d;
			// In plain mode a null Text is coerced to an empty string; in formatted mode null is
			// kept, which lets OnFormattedTextChanged clear Text to null.
			return o.mIsFormatted ? originalValue : (originalValue ?? String.Empty);
		}

		private static void OnFormattedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			FormattedTextBlock o = (FormattedTextBlock)d;
			Object value = e.NewValue;
			Boolean isSet = value != null || BindingOperations.IsDataBound(o, FormattedTextProperty);

			// Because an unset Text reads as an empty string, IsNullOrEmpty treats null and empty
			// alike as not set.
			if (isSet && (!String.IsNullOrEmpty(o.Text) || BindingOperations.IsDataBound(o, TextProperty))) {
				throw new InvalidOperationException(Properties.Resources.InvalidOperationException_CannotSetTextAndFormattedText);
			}

			// This must be set before Text is cleared below, so OnCoerceText keeps that null
			// instead of turning it into an empty string.
			o.mIsFormatted = isSet;

			if (isSet) {

				o.Text = null;
				o.textBlock.Inlines.Clear();

				// The order of the type checks matters: a string is also an IEnumerable of
				// characters, so it is tested before the collection case. A Uri shows its
				// OriginalString, and any other object shows its ToString result.
				Inline inline = value as Inline;
				if (inline != null) {
					o.textBlock.Inlines.Add(inline);
					return;
				}

				String s = value as String;
				if (s != null) {
					o.textBlock.Text = s;
					return;
				}

				IEnumerable ie = value as IEnumerable;
				if (ie != null) {
					o.textBlock.Inlines.AddRange(ie);
					return;
				}

				Uri uri = value as Uri;
				if (uri != null) {
					o.textBlock.Inlines.Add(new Run(uri.OriginalString));
					return;
				}

				// The value can still be null here when FormattedText is bound to a null source
				// value; an empty Run is shown then.
				if (value != null) {
					o.textBlock.Inlines.Add(new Run(value.ToString()));
					return;
				}

				o.textBlock.Inlines.Add(new Run(String.Empty));

			}
			else {
				// Clearing an unbound FormattedText returns the control to plain mode and blanks
				// the display.
				o.textBlock.Inlines.Clear();
				o.textBlock.Text = String.Empty;
			}

		}

		public FormattedTextBlock() {
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets a simple string.  This is a dependency property.
		/// </summary>
		public String Text {
			get { return (String)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// Gets or sets an Inline, IEnumerable or some other object (on which ToString  will be called to produce an inline).
		/// This is a dependency property.
		/// </summary>
		public object FormattedText {
			get { return GetValue(FormattedTextProperty); }
			set { SetValue(FormattedTextProperty, value); }
		}

		/// <summary>
		/// Gets or sets the alignment of text.
		/// </summary>
		public TextAlignment TextAlignment {
			get { return (TextAlignment)GetValue(TextAlignmentProperty); }
			set { SetValue(TextAlignmentProperty, value); }
		}

		/// <summary>
		/// Gets or sets how text is to be trimmed if there is no room available to display it.
		/// This is a dependency property.
		/// </summary>
		public TextTrimming TextTrimming {
			get { return (TextTrimming)GetValue(TextTrimmingProperty); }
			set { SetValue(TextTrimmingProperty, value); }
		}

		/// <summary>
		/// Gets or set how the text is to be wrapped.
		/// </summary>
		public TextWrapping TextWrapping {
			get { return (TextWrapping)GetValue(TextWrappingProperty); }
			set { SetValue(TextWrappingProperty, value); }
		}

	}
}
