/*
 * WPF control that hosts a Windows Forms up-down whose Value is always in twips while its text
 * shows that value in DisplayUnits. The WPF DisplayUnits and NoUnitFormat properties are forwarded
 * to the inner spinner through the property map. Typed text is parsed by MeasureHelper, converted
 * to twips and clamped, and Value is rendered back through the same helper. Setting NullableValue
 * to null blanks the text; the first user change restores it and raises ValueUnhidden on the
 * spinner, which this control relays as its own event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms.Integration;
using System.Windows;
using System.Globalization;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	/// <summary>
	/// NumericUpDown-like WPF control for working with a measurement that must be displayed in pixels, but stored in twips.
	/// </summary>
	public class MeasureUpDown : NumericUpDown
	{
		#region Nested Types

		/// <summary>
		/// NumericUpDown that works with a particular set of units.
		/// </summary>
		private class ConverterUpDown : System.Windows.Forms.NumericUpDown
		{
			/// <summary>
			/// Raised when the value is unhidden.
			/// (The value is "unhidden" when it's no longer displayed as blank in preparation for the first input.
			/// </summary>
			public event EventHandler ValueUnhidden
			{
				// Handlers live in the component's Events list under a static key, so no delegate
				// field is added per instance.
				add
				{
					Events.AddHandler( ValueUnhiddenEvent, value );
				}
				remove
				{
					Events.RemoveHandler( ValueUnhiddenEvent, value );
				}
			}


			#region Properties
			/// <summary>
			/// The units to be used for measuring/displaying.
			/// </summary>
			public MeasureUnit DisplayUnits
			{
				[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode" )]
				get
				{
					return mDisplayUnit;
				}
				set
				{
					// Only numeric values 0 through 3 are accepted; assigning the current unit
					// returns without redrawing.
					if( ( int )value < 0 || ( int )value > 3 )
						throw new InvalidEnumArgumentException( "value", ( int )value, typeof( MeasureUnit ) );

					if( value == mDisplayUnit )
						return;

					mDisplayUnit = value;
					// Only the text is redrawn in the new unit; Value stays in twips, so switching
					// units never changes the stored measurement.
					UpdateEditText();
				}
			}
			/// <summary>
			/// A number to use for formatting when <see cref="DisplayUnits"/> is <see cref="MeasureUnit.NoUnit"/>.
			/// </summary>
			public string NoUnitFormat
			{
				[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode" )]
				get
				{
					return mNoUnitFormat;
				}
				set
				{
					if( value == mNoUnitFormat )
						return;

					mNoUnitFormat = value;
					// The format is only used in NoUnit, so other units skip the redraw.
					if( mDisplayUnit == MeasureUnit.NoUnit )
					{
						UpdateEditText();
					}
				}
			}
			#endregion
			#region Extra Public Methods
			/// <summary>
			/// Causes the value to be displayed as blank.
			/// (When a user edit is detected, the actual value will be shown again.)
			/// </summary>
			public void HideValue()
			{
				if( !mHideValue )
				{
					mHideValue = true;
					UpdateEditText();
					mUserEdit = false;
				}
			}
			/// <summary>
			/// Causes the actual value to be displayed.
			/// </summary>
			public void UnhideValue()
			{
				if( mHideValue )
				{
					mHideValue = false;
					UpdateEditText();
				}
			}
			#endregion

			#region NumericUpDown Overrides

			/// <summary>
			/// Increases the value by the amount displayed in edit text, making sure the value is valid after changing units.
			/// </summary>
			public override void UpButton()
			{
				// Commits any typed text first so the step starts from what the user sees.
				ensureParsed();

				// Adjust the value to be a multiple of increment
				// (if the value is doesn't evenly divide into DisplayUnits values)
				if( Value % Increment != 0 )
				{
					try
					{
						// The snap is not a real change, so OnValueChanged swallows it while this
						// flag is set; the finally clears the flag even if the setter throws.
						mSuppressValueChanged = true;
						// Snaps down to a multiple of Increment, clamped to the range, before the
						// base adds one step, e.g. Increment 20 and Value 1010 become 1000 and
						// then 1020.
						Value = Math.Max( Math.Min( Increment * Math.Floor( Value / Increment ), Maximum ), Minimum );
					}
					finally
					{
						mSuppressValueChanged = false;
					}

				}

				// Increment the value
				mUserEdit = true;
				// Setting mUserEdit just before lets the resulting OnValueChanged count the step
				// as user input and unhide a blank value.
				base.UpButton();
			}

			/// <summary>
			/// Decreases the value by the amount displayed in edit text, making sure the value is valid after changing units.
			/// </summary>
			public override void DownButton()
			{
				ensureParsed();

				// Adjust the value to be a multiple of increment
				// (if the value is doesn't evenly divide into DisplayUnits values)
				if( Value % Increment != 0 )
				{
					try
					{
						mSuppressValueChanged = true;
						// Snaps up before stepping down, e.g. Value 1010 with Increment 20 becomes
						// 1020 and then 1000, so both buttons land on multiples.
						Value = Math.Max( Math.Min( Increment * Math.Ceiling( Value / Increment ), Maximum ), Minimum );
					}
					finally
					{
						mSuppressValueChanged = false;
					}
				}

				// Decrement the value
				mUserEdit = true;
				base.DownButton();
			}

			/// <summary>
			/// <see cref="NumericUpDown"/> does manual processing of KeyPress events.
			/// We don't want to interfere with the text box; so override this nothing so we get the default behavior.
			/// </summary>
			/// <param name="source"></param>
			/// <param name="e"></param>
			protected override void OnTextBoxKeyPress( object source, System.Windows.Forms.KeyPressEventArgs e )
			{
				// NOOP
			}
			/// <summary>
			/// Validates the text property when the control is exited, and updates <see cref="Value"/> or, if the value doesn't parse, restore the previously valid text.
			/// </summary>
			protected override void ValidateEditText()
			{
				// Ignoring the differences between "true" and "false", base does exactly what we want.
				UpdateEditText();
			}

			/// <summary>
			/// Sets the text shown in the editable portion of the up-down control. Has no effect on the <see cref="Value"/>.
			/// Overridden to provide support for displaying the measure as a number in the current display units.
			/// </summary>
			protected override void UpdateEditText()
			{
				// Any pending edit is parsed first and the text is then rewritten from Value, so
				// text that fails to parse is replaced by the previous valid value.
				ensureParsed();
				{
					// Tells the base that the coming Text change is internal rather than typing,
					// so it does not set UserEdit.
					ChangingText = true;

					if( mHideValue )
					{
						Text = string.Empty;
					}
					else
					{
						// E.g. Value 1440 twips is 1 in inches and 72 in points.
						decimal val = MeasureHelper.Convert( Value, MeasureUnit.Twips, DisplayUnits );

						switch( DisplayUnits )
						{
							case MeasureUnit.Twips:
							case MeasureUnit.Points:
							case MeasureUnit.Inches:
								Text = MeasureHelper.ToString( val, DisplayUnits, DecimalPlaces );
								break;
							default:
								// DisplayUnits = NoUnit
								if( mNoUnitFormat == null )
								{
									// Without a custom format, NoUnit still goes through the
									// helper's no-unit resource format.
									Text = MeasureHelper.ToString( val, DisplayUnits, DecimalPlaces );
								}
								else
								{
									// The custom format gets the unconverted twips value, since
									// NoUnit conversion is a pass-through, and DecimalPlaces is
									// not applied.
									Text = string.Format( CultureInfo.CurrentCulture, mNoUnitFormat, val );
								}
								break;
						}
					}
				}
			}
			/// <summary>
			/// A hidden value is unhidden only for changes the user caused by typing or a button
			/// step; ValueUnhidden is raised before the base raises ValueChanged.
			/// </summary>
			protected override void OnValueChanged( EventArgs e )
			{
				// We want to suppress the ValueChanged event if we have to correct the value when the control is focused
				if( !mSuppressValueChanged )
				{
					// If we are hidden and the user tries to change the value, we want to unhide it.
					if( mHideValue && mUserEdit )
					{
						// mUserEdit is also cleared by HideValue, so user changes made while the
						// value was shown do not count here.
						mUserEdit = false;
						mHideValue = false;

						OnValueUnhidden( EventArgs.Empty );
					}

					base.OnValueChanged( e );
				}
			}
			#endregion

			#region Private Methods

			/// <summary>Ensures that the text and value are in sync.</summary>
			/// <returns>true iff the value is equal to the edit text parsed as the correct units.</returns>
			private bool ensureParsed()
			{
				// UserEdit is the base's flag for text typed into the box; it is copied into
				// mUserEdit so the coming value change counts as user input.
				if( UserEdit )
				{
					mUserEdit = true;
					return parseEditText();
				}
				else
				{
					// With nothing typed, the text and the value already agree.
					return true;
				}
			}
			/// <summary>
			/// Parses and stores the current Text as a measurement value.
			/// </summary>
			/// <returns>true iff the Text is a valid value.</returns>
			private bool parseEditText()
			{
				string text = Text;
				// Cleared before Value is set, so a redraw triggered by the new value finds no
				// pending edit and does not parse again.
				UserEdit = false;

				MeasureUnit? unit;
				decimal valueInUnit;
				
				// Unit-bearing text is parsed unless a custom format applies, which needs NoUnit
				// display and a non-empty NoUnitFormat; the custom path never yields a unit.
				if( DisplayUnits != MeasureUnit.NoUnit || string.IsNullOrEmpty( NoUnitFormat ) )
				{
					if( !MeasureHelper.TryParseMeasurement( text, CultureInfo.CurrentCulture, out unit, out valueInUnit ) )
					{
						return false;
					}
				}
				else
				{
					if( !MeasureHelper.TryParseValue( text, NoUnitFormat, CultureInfo.CurrentCulture, out valueInUnit ) )
					{
						return false;
					}

					unit = null;
				}

				// A parsed unit overrides the display unit, else the display unit applies, e.g. 12
				// typed while showing points is 240 twips. The result is clamped to Minimum and
				// Maximum.
				Value = Math.Min( Maximum, Math.Max( Minimum, MeasureHelper.Convert( valueInUnit, unit ?? DisplayUnits, MeasureUnit.Twips ) ) );
				
				return true;
			}
			#endregion
			#region User Event Methods
			/// <summary>
			/// Raises the <see cref="ValueUnhidden"/> event.
			/// </summary>
			/// <param name="e"></param>
			protected virtual void OnValueUnhidden( EventArgs e )
			{
				// Looked up at raise time, so an empty list gives null and nothing is called.
				EventHandler handler = ( EventHandler )Events[ValueUnhiddenEvent];
				if( handler != null )
				{
					handler( this, e );
				}
			}
			#endregion

			#region Fields and Events
			private static readonly object ValueUnhiddenEvent = new object();
			private bool mSuppressValueChanged;
			/// <summary>
			/// Starts at the enum's zero value until DisplayUnits is forwarded from the WPF
			/// property.
			/// </summary>
			private MeasureUnit mDisplayUnit;
			/// <summary>
			/// True while the text is blank; Value keeps its number underneath.
			/// </summary>
			private bool mHideValue;
			private string mNoUnitFormat;
			/// <summary>
			/// Set when a change came from typing or a button; read by OnValueChanged.
			/// </summary>
			private bool mUserEdit;
			#endregion

			/// <summary>
			/// Initializes a new instance of the <see cref="ConverterUpDown"/> class.
			/// </summary>
			[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily" )]
			public ConverterUpDown()
			{
				mUserEdit = false;
			}
		}
		#endregion

		#region Fields

		/// <summary>
		/// Backing delegate for the outer ValueUnhidden, updated without locks below.
		/// </summary>
		private EventHandler mValueUnhidden;

		#endregion

		#region Components

		/// <summary>
		/// Twips by default; changes reach the spinner through the property map entry added in
		/// InitializePropertyMap.
		/// </summary>
		public static readonly DependencyProperty DisplayUnitsProperty = DependencyProperty.Register(
			"DisplayUnits",
			typeof( MeasureUnit ),
			typeof( MeasureUpDown ),
			new FrameworkPropertyMetadata( MeasureUnit.Twips ) );
		/// <summary>
		/// Wrapper for access to the DisplayUnits dependency property
		/// </summary>
		public MeasureUnit DisplayUnits 
		{ 
			get
			{
				return ( MeasureUnit )GetValue( DisplayUnitsProperty );
			}
			set
			{
				SetValue( DisplayUnitsProperty, value );
			}
		}


		/// <summary>
		/// Null by default, which makes NoUnit display fall back to the helper's no-unit format.
		/// </summary>
		public static readonly DependencyProperty NoUnitFormatProperty = DependencyProperty.Register(
			"NoUnitFormat",
			typeof( string ),
			typeof( MeasureUpDown ),
			new FrameworkPropertyMetadata( null ) );
		/// <summary>
		/// Wrapper for access to the NoUnitFormat dependency property
		/// </summary>
		public string NoUnitFormat 
		{ 
			get
			{
				return (string)GetValue( NoUnitFormatProperty ); ; 
			}
			set
			{
				SetValue( NoUnitFormatProperty, value );
			}
		}


		/// <summary>
		/// Defaults to true rather than null, so the value starts shown; null hides it and any
		/// other value shows it again.
		/// </summary>
		public static DependencyProperty NullableValueProperty = DependencyProperty.Register( "NullableValue", typeof( object ), typeof( MeasureUpDown ), new FrameworkPropertyMetadata( true, new PropertyChangedCallback( OnNullableValueChanged ) ) );
		/// <summary>
		/// This is used solely for triggers.  Setting it has no effect whatsoever.
		/// (Use a binding if you want to use the values.)
		/// NullableValue will be null if the control is showing a blank string instead of a number.
		/// </summary>
		public object NullableValue 
		{ 
			get
			{
				return GetValue( NullableValueProperty );
			}
			set
			{
				SetValue( NullableValueProperty, value );
			}
		}

		private static void OnNullableValueChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			MeasureUpDown measure = ( MeasureUpDown )d;
			if( e.NewValue != null )
			{
				measure.UnhideValue();
			}
			else
			{
				measure.HideValue();
			}
		}

		/// <summary>
		/// Hides the measurement if it is shown and causes it to be shown again as soon as the user makes a change.
		/// </summary>
		public void HideValue()
		{
			((ConverterUpDown)Spinner).HideValue();
		}
		/// <summary>
		/// Unhides the measurement if it is hidden.
		/// </summary>
		public void UnhideValue()
		{
			((ConverterUpDown)Spinner).UnhideValue();
		}
		/// <summary>
		/// Raised when the measurement value is unhidden.
		/// (<see cref="HideValue"/> hides the value so that when the user types in a new value, it is overwritten by the incomplete text.)
		/// The ValueUnhidden event occurs when the first input is received and the value is shown.
		/// </summary>
		public event EventHandler ValueUnhidden
		{
			add
			{
				// Lock-free add: combine with the delegate read, then swap only if the field still
				// holds it. If another thread changed it in between, retry with the newer value.
				EventHandler handler = mValueUnhidden;
				EventHandler sendersHandler;

				do
				{
					sendersHandler = handler;
					EventHandler newHandler = ( EventHandler )Delegate.Combine( sendersHandler, value );
					handler = Interlocked.CompareExchange( ref mValueUnhidden, newHandler, sendersHandler );
				}
				while( handler != sendersHandler );
			}
			remove
			{
				// Same compare-and-swap loop as add, removing instead of combining.
				EventHandler handler = mValueUnhidden;
				EventHandler sendersHandler;

				do
				{
					sendersHandler = handler;
					EventHandler newHandler = ( EventHandler )Delegate.Remove( sendersHandler, value );
					handler = Interlocked.CompareExchange( ref mValueUnhidden, newHandler, sendersHandler );
				}
				while( handler != sendersHandler );
			}
		}


		/// <summary>
		/// Overridden to provide verification for the spinner controls.
		/// </summary>
		/// <returns></returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Reliability", "CA2000:Dispose objects before losing scope" )]
		protected override System.Windows.Forms.NumericUpDown CreateSpinner()
		{
			// The spinner is always a ConverterUpDown, which the casts in HideValue, UnhideValue
			// and the forwarding methods depend on.
			ConverterUpDown result = new ConverterUpDown();
			result.ValueUnhidden += new EventHandler( spinner_ValueUnhidden );
			return result;
		}

		/// <summary>
		/// Sets up the dependency property translations so that forwarding can work.
		/// </summary>
		protected override void InitializePropertyMap()
		{
			base.InitializePropertyMap();

			// Set up forwarding of the DisplayUnits and NoUnitFormat dependency properties to the spinner
			PropertyMap.Add( "DisplayUnits", new PropertyTranslator( OnDisplayUnitsChanged ) );
			PropertyMap.Add( "NoUnitFormat", new PropertyTranslator( OnNoUnitFormatChanged ) );
		}

		/// <summary>
		/// Relays the spinner's event so subscribers see this control as the sender.
		/// </summary>
		private void spinner_ValueUnhidden( object sender, EventArgs e )
		{
			OnValueUnhidden( e );
		}

		/// <summary>
		/// Forwards the DisplayUnits value to the spinner.
		/// </summary>
		/// <param name="host"></param>
		/// <param name="propertyName"></param>
		/// <param name="value"></param>
		private void OnDisplayUnitsChanged( object host, string propertyName, object value )
		{
			((ConverterUpDown)Spinner).DisplayUnits = (MeasureUnit)value;
		}
		/// <summary>
		/// Forwards the NoUnitFormat value to the spinner.
		/// </summary>
		/// <param name="host"></param>
		/// <param name="propertyName"></param>
		/// <param name="value"></param>
		private void OnNoUnitFormatChanged( object host, string propertyName, object value )
		{
			((ConverterUpDown)Spinner).NoUnitFormat = (string)value;
		}

		/// <summary>
		/// Raises the <see cref="ValueUnhidden"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnValueUnhidden( EventArgs e )
		{
			// Copied to a local so a concurrent remove between the null check and the call cannot
			// leave it null.
			EventHandler handler = mValueUnhidden;
			if( handler != null )
			{
				handler( this, e );
			}
		}
		#endregion
	}
}
