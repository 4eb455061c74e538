/*
 * The zoom slider of the status bar and the diagram window. Dragging it close to its target value
 * (100, the actual size) snaps it there, so the natural size is easy to hit. As a TrackSlider it drags
 * its thumb from any press (the template in themes/generic.xaml).
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	public class TargetValueSlider : TrackSlider
	{
		public static readonly DependencyProperty TargetValueProperty = DependencyProperty.Register(
			"TargetValue", typeof(double), typeof(TargetValueSlider), new FrameworkPropertyMetadata(100.0));

		public double TargetValue
		{
			get { return (double)GetValue(TargetValueProperty); }
			set { SetValue(TargetValueProperty, value); }
		}

		/// <summary>
		/// A value within 3% of the range from the target becomes the target.
		/// </summary>
		protected override void OnValueChanged(double oldValue, double newValue)
		{
			double target = TargetValue;
			double range = Maximum - Minimum;
			if (newValue != target && target >= Minimum && target <= Maximum && range > 0
				&& Math.Abs(newValue - target) <= range * 0.03)
			{
				Value = target;
				return;
			}
			base.OnValueChanged(oldValue, newValue);
		}
	}
}
