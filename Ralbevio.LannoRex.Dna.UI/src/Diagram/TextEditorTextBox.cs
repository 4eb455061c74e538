/*
 * Provides a text box for in-place editing with two behaviours. Nullable OverrideMaxWidth and
 * OverrideMaxHeight properties, when set, replace whatever MaxWidth or MaxHeight is assigned,
 * through coercion callbacks. The box also gives the Return key special handling, depending on
 * whether Ctrl or Shift is held. Changing an override re-runs the coercion, so the limit updates
 * at once.
 */
using System;

using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;


namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal class TextEditorTextBox : TextBox
	{
		/// <summary>
		/// The override properties default to null, which leaves MaxWidth and MaxHeight as normally
		/// assigned.
		/// </summary>
		public static DependencyProperty OverrideMaxWidthProperty;
		public static DependencyProperty OverrideMaxHeightProperty;

		static TextEditorTextBox()
		{
			OverrideMaxWidthProperty = DependencyProperty.Register("OverrideMaxWidth",
				typeof(Nullable<double>),
				typeof(TextEditorTextBox),
				new FrameworkPropertyMetadata(null, OnOverrideMaxWidthChanged));
			OverrideMaxHeightProperty = DependencyProperty.Register("OverrideMaxHeight",
							typeof(Nullable<double>),
							typeof(TextEditorTextBox),
							new FrameworkPropertyMetadata(null, OnOverrideMaxHeightChanged));

			// Overriding the metadata for this type routes every MaxWidth and MaxHeight value
			// through the coercion methods below.
			FrameworkElement.MaxWidthProperty.OverrideMetadata(typeof(TextEditorTextBox), new FrameworkPropertyMetadata(null, CoerceMaxWidth));
			FrameworkElement.MaxHeightProperty.OverrideMetadata(typeof(TextEditorTextBox), new FrameworkPropertyMetadata(null, CoerceMaxHeight));
		}

		private static object CoerceMaxWidth(DependencyObject d, object value)
		{
			Double? overrideMaxWidth = (Double?)d.GetValue(TextEditorTextBox.OverrideMaxWidthProperty);
			// If OverrideMaxWidth is 200, MaxWidth is 200 whatever value is assigned. If it is
			// null, the assigned value passes through.
			if (overrideMaxWidth != default(double?)) {
				return overrideMaxWidth;
			} else {
				return value;
			}

		}

		private static object CoerceMaxHeight(DependencyObject d, object value)
		{
			Double? overrideMaxHeight = (Double?)d.GetValue(TextEditorTextBox.OverrideMaxHeightProperty);
			if (overrideMaxHeight != default(double?)) {
				return overrideMaxHeight;
			} else {
				return value;
			}
		}

		/// <summary>
		/// Re-coercing applies a new or cleared override to MaxWidth immediately, without waiting
		/// for MaxWidth itself to change.
		/// </summary>
		private static void OnOverrideMaxWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			d.CoerceValue(MaxWidthProperty);
		}

		private static void OnOverrideMaxHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			d.CoerceValue(MaxHeightProperty);
		}

		public Double? OverrideMaxWidth
		{
			get
			{
				return (Double?)GetValue(OverrideMaxWidthProperty);
			}
			set
			{
				SetValue(OverrideMaxWidthProperty, value);
			}
		}

		public Double? OverrideMaxHeight
		{
			get
			{
				return (Double?)GetValue(OverrideMaxHeightProperty);
			}
			set
			{
				SetValue(OverrideMaxHeightProperty, value);
			}
		}

		/// <summary>
		/// Throws ArgumentNullException for a null event argument.
		/// </summary>
		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			if (e == null) {
				throw new ArgumentNullException("e");
			}

			if (e.Key == Key.Return) {
				// pretend we don't do multi-line
				if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) {
					// With Ctrl or Shift held, the original preview event is marked handled. A
					// fresh KeyDown is then raised on this box while AcceptsReturn is off.
					e.Handled = true;

					try {
						this.AcceptsReturn = false;
						RaiseEvent(new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, e.Key) { RoutedEvent = TextEditorTextBox.KeyDownEvent });
					} finally {
						// The finally block restores AcceptsReturn even if a KeyDown handler
						// throws.
						this.AcceptsReturn = true;
					}
				}
			}

			base.OnPreviewKeyDown(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e == null) {
				throw new ArgumentNullException("e");
			}

			if (e.Key == Key.Return) {
				// pretend we don't do multi-line
				if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift)) {
					// Plain Return's KeyDown is marked handled before the base TextBox sees it, so
					// handlers further up the tree skip it unless they listen to handled events.
					e.Handled = true;
				}
			}

			base.OnKeyDown(e);
		}

	}
}
