/*
 * Defines a DisplayFormat attached property for buttons, defaulting to ButtonDisplayFormat.Auto,
 * with typed get and set accessors that throw ArgumentNullException for a null button. Because the
 * accessors take Button, the attached property is offered for buttons only.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Attached properties and methods applied to buttons.
	/// </summary>
	internal static class ButtonService
	{
		/// <summary>
		/// Identifies the displayFormat attached property.
		/// </summary>
		public static readonly DependencyProperty DisplayFormatProperty = DependencyProperty.RegisterAttached(
			"DisplayFormat", typeof(ButtonDisplayFormat), typeof(ButtonService), new FrameworkPropertyMetadata(ButtonDisplayFormat.Auto, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>Gets the value of the attached property</summary>
		/// <param name="button">The button to which the attached property is written.</param>
		/// <returns>The values of the attached property.</returns>
		/// <remarks>Identifies the displayFormat attached property.</remarks>
		[AttachedPropertyBrowsableForType(typeof(Button))]
		public static ButtonDisplayFormat GetDisplayFormat(Button button)
		{
			if (button == null)
				throw new ArgumentNullException("button");
			// The property is registered as ButtonDisplayFormat with default Auto, so a button
			// that was never given a value yields Auto and the unboxing cast matches.
			return (ButtonDisplayFormat)button.GetValue(DisplayFormatProperty);
		}
		/// <summary>Sets the value of the attached property</summary>
		/// <param name="button">The button to which the attached property is written.</param>
		/// <param name="value">The values of the attached property.</param>
		/// <remarks>Identifies the displayFormat attached property.</remarks>
		public static void SetDisplayFormat(Button button, ButtonDisplayFormat value)
		{
			if (button == null)
				throw new ArgumentNullException("button");
			// The metadata marks the property as affecting measure, arrange and render, so setting
			// it makes WPF lay out and redraw the button again.
			button.SetValue(DisplayFormatProperty, value);
		}
	}
}
