/*
 * Stands in for Actipro's editors (ActiproSoftware.Windows.Controls.Editors): DoubleEditBox is a
 * text box editing a nullable double, taking typed text as its value when the user presses Enter
 * or leaves it, and showing its value as text (through its StringValueConverter when it has one);
 * IStringValueConverter is the interface of the editors' text converters.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Editors.Primitives
{
	/// <summary>Converts an editor's value to and from text.</summary>
	public interface IStringValueConverter<T>
	{
		bool CanConvertFromString(string text);

		bool CanConvertToString(T value);

		T ConvertFromString(string text);

		string ConvertToString(T value);
	}
}

namespace ActiproSoftware.Windows.Controls.Editors
{
	/// <summary>A text box editing a nullable double.</summary>
	public class DoubleEditBox : TextBox
	{
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
			"Value", typeof(double?), typeof(DoubleEditBox),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

		public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
			"ValueChanged", RoutingStrategy.Bubble, typeof(EventHandler<PropertyChangedRoutedEventArgs<double?>>), typeof(DoubleEditBox));

		public double? Value
		{
			get { return (double?)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		/// <summary>Turns the value into text and typed text into the value, when set.</summary>
		public Primitives.IStringValueConverter<double?> StringValueConverter { get; set; }

		public event EventHandler<PropertyChangedRoutedEventArgs<double?>> ValueChanged
		{
			add { AddHandler(ValueChangedEvent, value); }
			remove { RemoveHandler(ValueChangedEvent, value); }
		}

		/// <summary>Called after Value changed; raises ValueChanged.</summary>
		protected virtual void OnValueChanged(PropertyChangedRoutedEventArgs<double?> e)
		{
			RaiseEvent(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Key == Key.Enter)
			{
				CommitText();
				e.Handled = true;
			}
		}

		protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnLostKeyboardFocus(e);
			CommitText();
		}

		// Takes the typed text as the value; text that is no number puts the value back.
		private void CommitText()
		{
			double value;
			if (string.IsNullOrWhiteSpace(this.Text))
				this.Value = null;
			else if (this.StringValueConverter != null)
			{
				if (this.StringValueConverter.CanConvertFromString(this.Text))
					this.Value = this.StringValueConverter.ConvertFromString(this.Text);
			}
			else if (double.TryParse(this.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out value))
				this.Value = value;
			ShowValue();
		}

		private void ShowValue()
		{
			double? value = this.Value;
			string text = !value.HasValue ? string.Empty
				: (this.StringValueConverter != null) ? this.StringValueConverter.ConvertToString(value)
				: value.Value.ToString(CultureInfo.CurrentCulture);
			if (this.Text != text)
				this.Text = text;
		}

		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DoubleEditBox box = (DoubleEditBox)d;
			box.ShowValue();
			box.OnValueChanged(new PropertyChangedRoutedEventArgs<double?>(ValueChangedEvent, (double?)e.OldValue, (double?)e.NewValue));
		}
	}
}
