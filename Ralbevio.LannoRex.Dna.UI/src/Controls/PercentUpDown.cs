/*
 * Extends the numeric spinner with a Windows Forms spinner that shows its value as a percentage
 * and can blank its text. The value is held as a fraction, so 0.125 displays as 12.5 percent, and
 * typed numbers are divided by 100. Setting NullableValue to null hides the text, and any other
 * value shows it. A step by the user while hidden shows the value again and raises ValueUnhidden,
 * which the outer control forwards as its own event.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using Ralbevio.LannoRex.Dna.UI.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
#pragma warning disable 1591

	public class PercentUpDown : NumericUpDown
	{
		/// <summary>
		/// The default is true rather than null, so the value starts visible; the callback runs
		/// only on a change.
		/// </summary>
		public static DependencyProperty NullableValueProperty =
			DependencyProperty.Register("NullableValue", typeof (object), typeof (PercentUpDown),
			                            new FrameworkPropertyMetadata(true, OnNullableValueChanged));

		private static void OnNullableValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PercentUpDown ctrl = (PercentUpDown) d;

			if (e.NewValue != null)
				ctrl.UnhideValue();
			else
				ctrl.HideValue();
		}

		#region PercentFormatUpDown class

		private class PercentFormatUpDown : System.Windows.Forms.NumericUpDown
		{
			private bool mSuppressValueChanged;
			private bool mHideValue;
			private bool mUserEdit;

			[SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
			public PercentFormatUpDown()
			{
				mUserEdit = false;
			}

			public void HideValue()
			{
				if (!mHideValue)
				{
					mHideValue = true;
					UpdateEditText();
				}
			}

			public void UnhideValue()
			{
				if (mHideValue)
				{
					mHideValue = false;
					UpdateEditText();
				}
			}

			public override void UpButton()
			{
				ensureParsed();

				// An off-grid value is first snapped down to the previous multiple, so the step
				// lands on a multiple. With Increment 0.05 and Value 0.12, Floor(2.4) gives 0.10
				// and the step gives 0.15. The snap runs with notification suppressed, so only the
				// final step is reported.
				if (Value % Increment != 0)
				{
					try
					{
						mSuppressValueChanged = true;
						Value = Math.Max(Math.Min(Increment * Math.Floor(Value / Increment), Maximum), Minimum);
					}
					finally
					{
						mSuppressValueChanged = false;
					}
				}

				mUserEdit = true;
				base.UpButton();
				mUserEdit = false;
			}

			public override void DownButton()
			{
				ensureParsed();

				// This mirrors UpButton but uses Ceiling: 0.12 snaps up to 0.15 and then steps
				// down to 0.10.
				if (Value % Increment != 0)
				{
					try
					{
						mSuppressValueChanged = true;
						Value = Math.Max(Math.Min(Increment * Math.Ceiling(Value / Increment), Maximum), Minimum);
					}
					finally
					{
						mSuppressValueChanged = false;
					}
				}

				mUserEdit = true;
				base.DownButton();
				mUserEdit = false;
			}

			/// <summary>
			/// Leaving this empty bypasses the base key filtering, so characters such as the
			/// percent symbol can be typed.
			/// </summary>
			protected override void OnTextBoxKeyPress(object source, System.Windows.Forms.KeyPressEventArgs e)
			{
				// ignore key presses, let ensureParsed take care of Text parsing
			}

			protected override void ValidateEditText()
			{
				UpdateEditText();
			}

			protected override void UpdateEditText()
			{
				// Any pending edit is parsed first and the text is then reformatted from Value, so
				// unparsable input is replaced by the previous valid value.
				ensureParsed();
				{
					// ChangingText marks this Text change as internal rather than a user edit. The
					// format string is built in invariant culture, so DecimalPlaces 1 gives
					// {0:P1}, which shows 0.125 as 12.5 with the current culture's percent
					// pattern.
					ChangingText = true;

					// Format the text field as long as the user is not editing.
					if (mHideValue)
						Text = String.Empty;
					else
						Text = String.Format(
							CultureInfo.CurrentCulture,
							String.Format(CultureInfo.InvariantCulture, "{{0:P{0}}}", DecimalPlaces), Value);
				}
			}

			protected override void OnValueChanged(EventArgs e)
			{
				// While suppressed, nothing is reported, not even to base handlers. A user change
				// while hidden clears the hidden flag and raises ValueUnhidden before the normal
				// ValueChanged.
				if (!mSuppressValueChanged)
				{
					if (mHideValue && mUserEdit)
					{
						mUserEdit = false;
						mHideValue = false;
						OnValueUnhidden(EventArgs.Empty);
					}

					base.OnValueChanged(e);
				}
			}


			private bool ensureParsed()
			{
				if (UserEdit)
				{
					mUserEdit = true;
					bool parsed = parseEditText();
					mUserEdit = false;
					return parsed;
				}

				return true;
			}

			private bool parseEditText()
			{
				string parseText = Text;

				// remove % symbol for multiplier:
				parseText = parseText.Replace(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, "");

				// UserEdit is cleared before parsing, so text that fails to parse is not parsed
				// again until the user edits it.
				UserEdit = false;

				decimal result;

				// Example: "12.5 %" becomes "12.5 " after the symbol is removed, then parses and
				// is stored as 0.125, clamped to Minimum and Maximum. NumberStyles.Any also
				// accepts whitespace and group separators.
				bool parseSucceeded = decimal.TryParse(parseText, NumberStyles.Any, CultureInfo.CurrentCulture, out result);

				if (!parseSucceeded)
					return false;

				Value = Math.Min(Maximum, Math.Max(Minimum, result/100));
				return true;
			}

			protected virtual void OnValueUnhidden(EventArgs e)
			{
				EventHandler valueUnhidden = (EventHandler) Events[ValueUnhiddenEvent];
				if (valueUnhidden != null)
					valueUnhidden(this, e);
			}

			private static readonly object ValueUnhiddenEvent = new object();

			public event EventHandler ValueUnhidden
			{
				add { Events.AddHandler(ValueUnhiddenEvent, value); }
				remove { Events.RemoveHandler(ValueUnhiddenEvent, value); }
			}
		}

		#endregion

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		protected override System.Windows.Forms.NumericUpDown CreateSpinner()
		{
			PercentFormatUpDown spinner = new PercentFormatUpDown();
			spinner.ValueUnhidden += spinner_ValueUnhidden;
			return spinner;
		}

		protected override void InitializePropertyMap()
		{
			base.InitializePropertyMap();
		}

		public void HideValue()
		{
			((PercentFormatUpDown)Spinner).HideValue();
		}

		public void UnhideValue()
		{
			((PercentFormatUpDown)Spinner).UnhideValue();
		}

		void spinner_ValueUnhidden(object sender, EventArgs e)
		{
			OnValueUnhidden(e);
		}

		protected virtual void OnValueUnhidden(EventArgs e)
		{
		    EventHandler valueUnhidden = ValueUnhidden;
            if (valueUnhidden != null)
                valueUnhidden(this, e);
		}

		public event EventHandler ValueUnhidden;
	}
}
