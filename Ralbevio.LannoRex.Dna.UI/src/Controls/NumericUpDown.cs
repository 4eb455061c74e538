/*
 * Hosts a Windows Forms numeric spinner inside WPF and keeps it in step with WPF dependency
 * properties. On initialization a virtual factory creates the spinner, and a property map pushes
 * each changed Minimum, Maximum, Increment, DecimalPlaces and CurrentValue onto it, clamping
 * CurrentValue to the range. Changes made in the spinner flow back through its ValueChanged
 * handler into CurrentValue, which binds two-way by default. Keyboard focus that lands on the host
 * itself is passed on to the spinner.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Threading;

#pragma warning disable 1591

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	public class NumericUpDown : WindowsFormsHost
	{
		public NumericUpDown()
		{
			Focusable = true;
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			// A derived control can override CreateSpinner to supply its own spinner type.
			// Everything below uses the returned instance, and the translators write straight to
			// mSpinner, so it must exist before InitializePropertyMap runs.
			mSpinner = CreateSpinner();
			mSpinner.GotFocus += mSpinner_GotFocus;

			Child = mSpinner;

			InitializePropertyMap();

			// This handler is subscribed last, once the translators exist. The write-back and the
			// CurrentValue translator form a loop. The loop stops because neither a dependency
			// property nor the spinner's Value raises a change when set to the value it already
			// holds.
			mSpinner.ValueChanged += mSpinner_ValueChanged;
		}

		public decimal Minimum
		{
			get { return (decimal) GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public decimal Maximum
		{
			get { return (decimal) GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public int DecimalPlaces
		{
			get { return (int) GetValue(DecimalPlacesProperty); }
			set { SetValue(DecimalPlacesProperty, value); }
		}

		public decimal Increment
		{
			get { return (decimal) GetValue(IncrementProperty); }
			set { SetValue(IncrementProperty, value); }
		}

		public decimal CurrentValue
		{
			get { return (decimal) GetValue(CurrentValueProperty); }
			set { SetValue(CurrentValueProperty, value); }
		}


		protected System.Windows.Forms.NumericUpDown Spinner
		{ get { return mSpinner; } }

		/// <summary>
		/// The Windows Forms spinner keeps its editable text in an inner TextBox among its child
		/// controls, and the first one found gets its text selected. Before OnInitialized there is
		/// no spinner and nothing happens.
		/// </summary>
		public void SelectAll()
		{
			if (Spinner != null)
				foreach (object control in Spinner.Controls)
				{
					System.Windows.Forms.TextBox textBox = control as System.Windows.Forms.TextBox;
					if (textBox != null)
					{
					    textBox.SelectAll();
					    break;
					}
				}
		}

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			base.OnGotKeyboardFocus(e);

			// Focus is forwarded only when it lands on the host itself and the spinner does not
			// already hold it. The move is posted to the dispatcher so the current focus change
			// completes before focus moves again.
			if (e.NewFocus == this && !mIsSpinnerFocused && Spinner != null)
					Dispatcher.BeginInvoke((Action) delegate { Spinner.Focus(); }, DispatcherPriority.Normal);
		}

		protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnLostKeyboardFocus(e);

			mIsSpinnerFocused = false;
		}

		private void mSpinner_GotFocus(object sender, EventArgs e)
		{
			mIsSpinnerFocused = true;
			OnTextBoxFocused(EventArgs.Empty);
		}


		protected virtual System.Windows.Forms.NumericUpDown CreateSpinner()
		{
			// create custom spinner here
			return new System.Windows.Forms.NumericUpDown();
		}

		protected virtual void InitializePropertyMap()
		{
			// create special property value translations if necessary:
			PropertyMap.Add("Minimum", OnMinimumChanged);
			PropertyMap.Add("Maximum", OnMaximumChanged);
			PropertyMap.Add("Increment", OnIncrementChanged);
			PropertyMap.Add("CurrentValue", OnCurrentValueChanged);
			PropertyMap.Add("DecimalPlaces", OnDecimalPlacesChanged);
		}

		private void OnMinimumChanged(object host, string propertyName, object value)
		{
			mSpinner.Minimum = (decimal) value;
		}

		private void OnMaximumChanged(object host, string propertyName, object value)
		{
			mSpinner.Maximum = (decimal) value;
		}

		private void OnIncrementChanged(object host, string propertyName, object value)
		{
			mSpinner.Increment = (decimal) value;
		}

		private void OnDecimalPlacesChanged(object host, string propertyName, object value)
		{
			mSpinner.DecimalPlaces = (int) value;
		}

		/// <summary>
		/// Example with Minimum 0 and Maximum 100: a value of 150 becomes Math.Min(Math.Max(150,
		/// 0), 100) = 100. If that changes the spinner, its ValueChanged handler writes 100 back
		/// into CurrentValue; otherwise the translator writes it back, so the property ends up in
		/// range.
		/// </summary>
		private void OnCurrentValueChanged(object host, string propertyName, object value)
		{
			// make sure it satisfies Minimum and Maximum constraints:
			mSpinner.Value = Math.Min(Math.Max((decimal) value, Minimum), Maximum);
			if (mSpinner.Value != (decimal) value)
				CurrentValue = mSpinner.Value;
			// The event is raised on every translation, so a clamped value that is written back
			// raises it twice.
			OnCurrentValueChanged(EventArgs.Empty);
		}

		private void mSpinner_ValueChanged(object sender, EventArgs e)
		{
			CurrentValue = mSpinner.Value;
		}




		


		public event EventHandler CurrentValueChanged;

		public event EventHandler TextBoxFocused;

		protected virtual void OnCurrentValueChanged(EventArgs e)
		{
		    // Copying the delegate first means a handler removed between the null check and the
		    // call cannot cause a call on null.
		    EventHandler valueChanged = CurrentValueChanged;
            if (valueChanged != null)
                valueChanged(this, e);
		}

		protected virtual void OnTextBoxFocused(EventArgs e)
		{
		    EventHandler textBoxFocused = TextBoxFocused;
            if (textBoxFocused != null)
                textBoxFocused(this, e);
		} 



		#region Dependency properties

		/// <summary>
		/// Defaults are cast to decimal because a dependency property's default must match its
		/// registered type exactly, and a plain integer literal would be rejected at registration.
		/// </summary>
		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum",
		                                                                                        typeof (decimal),
		                                                                                        typeof (NumericUpDown),
		                                                                                        new FrameworkPropertyMetadata(
		                                                                                        	(decimal) 0));

		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum",
		                                                                                        typeof (decimal),
		                                                                                        typeof (NumericUpDown),
		                                                                                        new FrameworkPropertyMetadata(
		                                                                                        	(decimal) 100));

		public static readonly DependencyProperty DecimalPlacesProperty =
			DependencyProperty.Register("DecimalPlaces", typeof (int), typeof (NumericUpDown),
			                            new FrameworkPropertyMetadata(0));

		public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment",
		                                                                                          typeof (decimal),
		                                                                                          typeof (NumericUpDown),
		                                                                                          new FrameworkPropertyMetadata(
		                                                                                          	(decimal) 1));

		public static readonly DependencyProperty CurrentValueProperty =
			DependencyProperty.Register("CurrentValue", typeof (decimal), typeof (NumericUpDown),
			                            new FrameworkPropertyMetadata((decimal) 0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		#endregion

		private System.Windows.Forms.NumericUpDown mSpinner;
		/// <summary>
		/// True while the spinner itself holds focus. Its GotFocus handler sets it, and it is
		/// cleared when the host loses keyboard focus.
		/// </summary>
		private bool mIsSpinnerFocused;
	}
}
