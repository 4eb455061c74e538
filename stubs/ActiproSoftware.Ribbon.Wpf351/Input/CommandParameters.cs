/*
 * Stands in for the command parameter types of Actipro's WPF ribbon
 * (ActiproSoftware.Windows.Controls.Ribbon.Input). A ribbon control hands one of these to its
 * command's CanExecute and Execute: a checkable parameter carries the checked state a CanExecute
 * handler reports back, a value parameter carries the value being applied, the value a handler
 * updates it to, and whether the value is committed.
 */
using System;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Ribbon.Input
{
	/// <summary>What a value command parameter asks the handler to do with its value.</summary>
	public enum ValueCommandParameterAction
	{
		/// <summary>Apply the value for good.</summary>
		Commit
	}

	/// <summary>A command parameter that a handler can mark checked or unchecked.</summary>
	public interface ICheckableCommandParameter
	{
		/// <summary>Set by a handler that filled in the parameter.</summary>
		bool Handled { get; set; }

		/// <summary>The checked state a CanExecute handler reports; null is indeterminate.</summary>
		bool? IsChecked { get; set; }

		/// <summary>Data the control attached to the parameter (the control's Tag).</summary>
		object Tag { get; set; }
	}

	/// <summary>The plain checkable command parameter.</summary>
	public class CheckableCommandParameter : ICheckableCommandParameter
	{
		public bool Handled { get; set; }

		public bool? IsChecked { get; set; }

		public object Tag { get; set; }
	}

	/// <summary>Lets a ribbon control fill in a value parameter without knowing its type.</summary>
	internal interface IValueCommandParameter
	{
		Type ValueType { get; }

		object Value { get; set; }

		ValueCommandParameterAction Action { get; set; }
	}

	/// <summary>A checkable command parameter carrying a value of type T.</summary>
	public class ValueCommandParameter<T> : CheckableCommandParameter, IValueCommandParameter
	{
		Type IValueCommandParameter.ValueType
		{
			get { return typeof(T); }
		}

		object IValueCommandParameter.Value
		{
			get { return this.Value; }
			set { this.Value = (T)value; }
		}

		/// <summary>The value the control asks the handler to apply.</summary>
		public T Value { get; set; }

		/// <summary>The value a handler reports back for the control to show.</summary>
		public T UpdatedValue { get; set; }

		public ValueCommandParameterAction Action { get; set; }
	}

	/// <summary>Value command parameter carrying a brush.</summary>
	public class BrushValueCommandParameter : ValueCommandParameter<Brush> { }

	/// <summary>Value command parameter carrying a double.</summary>
	public class DoubleValueCommandParameter : ValueCommandParameter<double> { }

	/// <summary>Value command parameter carrying a font family.</summary>
	public class FontFamilyValueCommandParameter : ValueCommandParameter<FontFamily> { }

	/// <summary>Value command parameter carrying any object.</summary>
	public class ObjectValueCommandParameter : ValueCommandParameter<object> { }

	/// <summary>Value command parameter carrying a string.</summary>
	public class StringValueCommandParameter : ValueCommandParameter<string> { }
}
