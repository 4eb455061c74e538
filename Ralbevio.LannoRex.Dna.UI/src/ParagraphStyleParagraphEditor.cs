/*
 * Keeps the paragraph panel's combo boxes and up-down fields in step with the bound
 * ParagraphStyleInfo. Setting CurrentStyle maps its LineSpacing and the sign of its FirstLineIndent
 * to list indexes and reruns both handlers. The line-spacing handler writes a normalized
 * LineSpacing back to the style and rebinds udLineSpacing with the range and units for that mode.
 * The special-indent handler likewise forces the sign of FirstLineIndent to match the chosen kind
 * and rebinds udHandingIndent. A focus request made before load is remembered and retried on
 * Loaded, or once the field becomes enabled.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Ralbevio.LannoRex.Dna.UI.Converters;
using Ralbevio.LannoRex.Dna.UI.Controls;

namespace Ralbevio.LannoRex.Dna.UI {
	public sealed partial class ParagraphStyleParagraphEditor : UserControl, IDisposable {

		#region Statics
		public static readonly DependencyProperty CurrentStyleProperty = DependencyProperty.Register("CurrentStyle",
			typeof(ParagraphStyleInfo), typeof(ParagraphStyleParagraphEditor),
			new FrameworkPropertyMetadata(null, OnCurrentStyleChanged));
		/// <summary>
		/// A null new value leaves the controls as they were. The handler is called directly
		/// because assigning the same SelectedIndex raises no SelectionChanged, yet the binding
		/// must be rebuilt for the new style. Running it twice does no harm, since each case gives
		/// the same result again.
		/// </summary>
		private static void OnCurrentStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if(e.NewValue != null) {
				ParagraphStyleInfo style = (ParagraphStyleInfo)e.NewValue;
				ParagraphStyleParagraphEditor editor = (ParagraphStyleParagraphEditor)d;

				editor.cboLineSpacingType.SelectedIndex = getLineSpacingTypeIndex(style.LineSpacing);
				editor.cboLineSpacingType_SelectionChanged(editor.cboLineSpacingType, null);

				// A positive indent is a first-line indent and a negative one hanging; null clears
				// the selection.
				editor.cboSpecialIndentType.SelectedIndex = style.FirstLineIndent == null ? -1
					: style.FirstLineIndent.Value > 0 ? 1 : style.FirstLineIndent.Value < 0 ? 2 : 0;
				editor.cboSpecialIndentType_SelectionChanged(editor.cboSpecialIndentType, null);
			}
		}
		/// <summary>
		/// Maps a LineSpacing to its list position: Exact is 3 and Minimum is 4. Multiple amounts
		/// of exactly 1, 1.5 or 2 give 0, 1 or 2, and any other multiple gives 5, so Multiple 3
		/// gives 5. Null or an unknown mode gives -1, which clears the selection.
		/// </summary>
		private static int getLineSpacingTypeIndex(LineSpacing? amount) {
			if(amount.HasValue == false) {
				return -1;
			} else {
				switch(amount.Value.Mode) {
					case LineSpacingMode.Exact: return 3;
					case LineSpacingMode.AtLeast: return 4;
					case LineSpacingMode.Percentage:
						if(amount.Value.Amount == 1)
							return 0;
						if(amount.Value.Amount == 1.5)
							return 1;
						if(amount.Value.Amount == 2)
							return 2;
						return 5;
					default: return -1;
				}
			}
		}
		#endregion Statics

		#region Fields
		/// <summary>
		/// True while cboLineSpacingType_SelectionChanged runs, so udLineSpacing_ValueUnhidden can
		/// tell that method's own unhides from others.
		/// </summary>
		private bool mIsUpdatingLineSpacing;
		/// <summary>
		/// Set while a focus request for udLineSpacing is pending; cleared once focus succeeds.
		/// </summary>
		private bool mFocusLineSpacing;
		#endregion Fields

		public ParagraphStyleParagraphEditor() {
			this.InitializeComponent();

			// Insert code required on object creation below this point.
			FocusHelper.SetInitialElement(this, cboAlignment);

			this.Loaded += new RoutedEventHandler(this_Loaded);
		}

		#region Properties

		public ParagraphStyleInfo CurrentStyle {
			get { return (ParagraphStyleInfo)base.GetValue(CurrentStyleProperty); }
			set { base.SetValue(CurrentStyleProperty, value); }
		}

		public string PreviewText {
			get { return this.previewer.PreviewText; }
			set { this.previewer.PreviewText = value; }
		}
		#endregion Properties
		#region Methods
		/// <summary>
		/// Focus can fail before the control is loaded or while the field is disabled, so the
		/// request is remembered for this_Loaded to retry.
		/// </summary>
		internal void FocusLineSpacing() {
			udLineSpacing.Focus();
			mFocusLineSpacing = true;
		}
		#endregion Methods

		#region EventHandlers
		private void this_Loaded(object sender, RoutedEventArgs e) {
			// Unsubscribes first, so the retry happens only on the first load. If the field is
			// still disabled, focus waits for its next IsEnabledChanged.
			this.Loaded -= this_Loaded;
			if(mFocusLineSpacing) {
				if(udLineSpacing.Focus()) {
					mFocusLineSpacing = false;
				} else if(udLineSpacing.IsEnabled == false) {
					udLineSpacing.IsEnabledChanged += udLineSpacing_IsEnabledChanged;
				}
			}
		}
		private void udLineSpacing_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
			// One-shot: it removes itself before retrying, then TabInto moves focus to the first
			// focusable element inside udLineSpacing.
			udLineSpacing.IsEnabledChanged -= udLineSpacing_IsEnabledChanged;
			if(mFocusLineSpacing) {
				if(udLineSpacing.Focus()) {
					((System.Windows.Interop.IKeyboardInputSink)udLineSpacing).TabInto(new TraversalRequest(FocusNavigationDirection.First));
					mFocusLineSpacing = false;
				}
			}
		}
		private void cboSpecialIndentType_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// The old binding is cleared before each rebuild, so only one binding with the current
			// converter parameter drives the field.
			BindingOperations.ClearBinding(udHandingIndent, NumericUpDown.CurrentValueProperty);
			Binding binding = new Binding("FirstLineIndent");
			binding.Converter = (FloatToScaledDoubleConverter)this.FindResource("ScaleConverter");
			switch(cboSpecialIndentType.SelectedIndex) {
				case -1:
					udHandingIndent.HideValue();
					break;

				case 0:
					if(this.CurrentStyle != null) {
						this.CurrentStyle.FirstLineIndent = 0;
					}
					binding.ConverterParameter = 1d;
					udHandingIndent.SetBinding(NumericUpDown.CurrentValueProperty, binding);
					udHandingIndent.HideValue();
					break;

				// First line keeps a nonzero indent's size with a positive sign, so -144 becomes
				// 144, and null or 0 becomes 288. Hanging below mirrors this with a negative sign,
				// and each ConverterParameter carries the same sign.
				case 1:
					if(this.CurrentStyle != null) {
						if(this.CurrentStyle.FirstLineIndent != null && this.CurrentStyle.FirstLineIndent.Value != 0) {
							this.CurrentStyle.FirstLineIndent = Math.Abs(this.CurrentStyle.FirstLineIndent.Value);
						} else {
							this.CurrentStyle.FirstLineIndent = 288;
						}
					}
					binding.ConverterParameter = 1d;
					udHandingIndent.SetBinding(NumericUpDown.CurrentValueProperty, binding);
					udHandingIndent.UnhideValue();
					break;

				case 2:
					if(this.CurrentStyle != null) {
						if(this.CurrentStyle.FirstLineIndent != null && this.CurrentStyle.FirstLineIndent.Value != 0) {
							this.CurrentStyle.FirstLineIndent = -Math.Abs(this.CurrentStyle.FirstLineIndent.Value);
						} else {
							this.CurrentStyle.FirstLineIndent = -288;
						}
					}
					binding.ConverterParameter = -1d;
					udHandingIndent.SetBinding(NumericUpDown.CurrentValueProperty, binding);
					udHandingIndent.UnhideValue();
					break;
			}
		}

		private void cboLineSpacingType_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			try {
				// The flag is reset in finally, so an exception cannot leave it set and block
				// udLineSpacing_ValueUnhidden for good.
				mIsUpdatingLineSpacing = true;
				BindingOperations.ClearBinding(udLineSpacing, NumericUpDown.CurrentValueProperty);
				Binding binding = new Binding("LineSpacing");
				binding.Converter = new LineSpacingConverter();
				switch(cboLineSpacingType.SelectedIndex) {
					case -1:
						udLineSpacing.HideValue();
						break;

					// Single, 1.5 lines and Double overwrite the amount with their fixed multiple
					// and hide the field's value.
					case 0:
						if(this.CurrentStyle != null) {
							this.CurrentStyle.LineSpacing = new LineSpacing(LineSpacingMode.Percentage, 1);
						}
						binding.ConverterParameter = LineSpacingMode.Percentage;
						setLineSpacingForPercent();
						udLineSpacing.SetBinding(NumericUpDown.CurrentValueProperty, binding);
						udLineSpacing.HideValue();
						break;

					case 1:
						if(this.CurrentStyle != null) {
							this.CurrentStyle.LineSpacing = new LineSpacing(LineSpacingMode.Percentage, 1.5f);
						}
						binding.ConverterParameter = LineSpacingMode.Percentage;
						setLineSpacingForPercent();
						udLineSpacing.SetBinding(NumericUpDown.CurrentValueProperty, binding);
						udLineSpacing.HideValue();
						break;

					case 2:
						if(this.CurrentStyle != null) {
							this.CurrentStyle.LineSpacing = new LineSpacing(LineSpacingMode.Percentage, 2);
						}
						binding.ConverterParameter = LineSpacingMode.Percentage;
						setLineSpacingForPercent();
						udLineSpacing.SetBinding(NumericUpDown.CurrentValueProperty, binding);
						udLineSpacing.HideValue();
						break;

					// Exactly keeps an Exact or Minimum amount and changes only the mode, so
					// Minimum 300 becomes Exact 300. A null or Multiple value starts at 240, since
					// a multiple is not a distance. At least below follows the same rule.
					case 3:
						if(this.CurrentStyle != null) {
							if(this.CurrentStyle.LineSpacing != null && this.CurrentStyle.LineSpacing.Value.Mode != LineSpacingMode.Percentage) {
								this.CurrentStyle.LineSpacing = new LineSpacing(LineSpacingMode.Exact, this.CurrentStyle.LineSpacing.Value.Amount);
							} else {
								this.CurrentStyle.LineSpacing = new LineSpacing(LineSpacingMode.Exact, 240);
							}
						}
						binding.ConverterParameter = LineSpacingMode.Exact;
						setLineSpacingForDistance();
						udLineSpacing.UnhideValue();
						udLineSpacing.SetBinding(NumericUpDown.CurrentValueProperty, binding);
						break;

					case 4:
						if(this.CurrentStyle != null) {
							if(this.CurrentStyle.LineSpacing != null && this.CurrentStyle.LineSpacing.Value.Mode != LineSpacingMode.Percentage) {
								this.CurrentStyle.LineSpacing = new LineSpacing(LineSpacingMode.AtLeast, this.CurrentStyle.LineSpacing.Value.Amount);
							} else {
								this.CurrentStyle.LineSpacing = new LineSpacing(LineSpacingMode.AtLeast, 240);
							}
						}
						binding.ConverterParameter = LineSpacingMode.AtLeast;
						setLineSpacingForDistance();
						udLineSpacing.UnhideValue();
						udLineSpacing.SetBinding(NumericUpDown.CurrentValueProperty, binding);
						break;

					// Multiple keeps an existing multiple such as 3 and replaces only a null or
					// distance value, with 1.
					case 5:
						if(this.CurrentStyle != null) {
							if(this.CurrentStyle.LineSpacing == null || this.CurrentStyle.LineSpacing.Value.Mode != LineSpacingMode.Percentage) {
								this.CurrentStyle.LineSpacing = new LineSpacing(LineSpacingMode.Percentage, 1);
							}
						}
						binding.ConverterParameter = LineSpacingMode.Percentage;
						setLineSpacingForPercent();
						udLineSpacing.UnhideValue();
						udLineSpacing.SetBinding(NumericUpDown.CurrentValueProperty, binding);
						break;
				}
			} finally {
				mIsUpdatingLineSpacing = false;
			}
		}

		/// <summary>
		/// An unhide raised outside the line-spacing handler switches the list to Multiple. That
		/// case keeps a current multiple and resets a distance to 1.
		/// </summary>
		private void udLineSpacing_ValueUnhidden(object sender, EventArgs e) {
			if(mIsUpdatingLineSpacing == false) {
				cboLineSpacingType.SelectedIndex = 5;
			}
		}
		#endregion EventHandlers
		#region Support Functions
		/// <summary>
		/// 0.05m * 400 is 20, so the field runs from 20 to 1584 * 20 = 31680 in steps of 20, shown
		/// in points.
		/// </summary>
		private void setLineSpacingForDistance() {
			udLineSpacing.Minimum = 0.05m * 400;
			udLineSpacing.Maximum = 1584 * 0.05m * 400;
			udLineSpacing.Increment = 0.05m * 400;
			udLineSpacing.DisplayUnits = Controls.MeasureUnit.Points;
		}
		/// <summary>
		/// Multiple range runs from 0.01 to 100 in steps of 0.5, with no unit shown.
		/// </summary>
		private void setLineSpacingForPercent() {
			udLineSpacing.Minimum = 0.01m;
			udLineSpacing.Maximum = 100m;
			udLineSpacing.Increment = 0.5m;
			udLineSpacing.DisplayUnits = Controls.MeasureUnit.NoUnit;
		}
		#endregion Support Functions

		#region Converters
		/// <summary>
		/// Convert hands Amount over as a decimal for every mode. ConvertBack rebuilds a
		/// LineSpacing from the decimal and the mode in ConverterParameter, so the mode chosen in
		/// the list survives edits. Any other value or parameter type yields Binding.DoNothing,
		/// which leaves the other side untouched.
		/// </summary>
		[ValueConversion(typeof(LineSpacing), typeof(decimal))]
		private class LineSpacingConverter : IValueConverter {
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
				if(value is LineSpacing) {
					LineSpacing ls = (LineSpacing)value;
					if(ls.Mode == LineSpacingMode.Percentage)
						return (decimal)ls.Amount;
					else
						return (decimal)ls.Amount;
				} else
					return Binding.DoNothing;
			}
			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
				if((value is decimal) && (parameter is LineSpacingMode)) {
					decimal amount = (decimal)value;
					LineSpacingMode mode = (LineSpacingMode)parameter;
					if(mode == LineSpacingMode.Percentage)
						return new LineSpacing(mode, (float)amount);
					else
						return new LineSpacing(mode, (float)amount);
				} else
					return Binding.DoNothing;
			}
		}
		#endregion Converters

		#region IDisposable Members

		public void Dispose() {
			Dispose(true);
		}
		/// <summary>
		/// Disposes the six up-down fields of this control; with disposing false it releases
		/// nothing.
		/// </summary>
		private void Dispose(bool disposing) {
			if(disposing) {
				udLineSpacing.Dispose();
				udLeftIndent.Dispose();
				udRightIndent.Dispose();
				udHandingIndent.Dispose();
				udTopDistance.Dispose();
				udBottomDistance.Dispose();
			}
		}

		#endregion
	}
}
