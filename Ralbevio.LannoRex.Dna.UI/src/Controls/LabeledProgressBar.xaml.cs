/*
 * Shows progress by dividing a two-column grid in proportion to Percent, using star widths that
 * together total 100. Label holds a string. The read-only Column1Width and Column2Width properties
 * are registered with the same empty-bar defaults, 0* and 100*, but OnPercentChanged sets the grid
 * columns directly.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Controls {

	internal partial class LabeledProgressBar : UserControl {

		public static readonly DependencyProperty LabelProperty =
			DependencyProperty.Register("Label", typeof(string), typeof(LabeledProgressBar));
		private static readonly DependencyPropertyKey Column1WidthPropertyKey =
			DependencyProperty.RegisterAttachedReadOnly("Column1Width", typeof(GridLength), typeof(LabeledProgressBar),
				new FrameworkPropertyMetadata(new GridLength(0.0, GridUnitType.Star)));
		public static readonly DependencyProperty Column1WidthProperty = Column1WidthPropertyKey.DependencyProperty;
		private static readonly DependencyPropertyKey Column2WidthPropertyKey =
			DependencyProperty.RegisterAttachedReadOnly("Column2Width", typeof(GridLength), typeof(LabeledProgressBar),
				new FrameworkPropertyMetadata(new GridLength(100.0, GridUnitType.Star)));
		public static readonly DependencyProperty Column2WidthProperty = Column2WidthPropertyKey.DependencyProperty;
		public static readonly DependencyProperty PercentProperty =
			DependencyProperty.Register("Percent", typeof(double), typeof(LabeledProgressBar),
				new FrameworkPropertyMetadata(OnPercentChanged));

		/// <summary>
		/// Percent 37.5 gives columns of 37.5* and 62.5*, so the first column takes 37.5% of the
		/// width. Percent 120 gives 120* and 0*, filling the full width. NaN or infinity resets the
		/// bar to empty.
		/// </summary>
		static void OnPercentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			LabeledProgressBar lpb = (LabeledProgressBar)d;
			double percent = lpb.Percent;
			if (double.IsNaN(percent) || double.IsInfinity(percent)) {
				lpb.column1.Width = new GridLength(0.0, GridUnitType.Star);
				lpb.column2.Width = new GridLength(100.0, GridUnitType.Star);
			}
			else {
				lpb.column1.Width = new GridLength(percent, GridUnitType.Star);
				if (percent < 100.0)
					lpb.column2.Width = new GridLength(100.0 - percent, GridUnitType.Star);
				else
					lpb.column2.Width = new GridLength(0.0, GridUnitType.Star);
			}
		}

		public LabeledProgressBar() {
			InitializeComponent();
		}

		public string Label {
			get { return (string)GetValue(LabelProperty); }
			set { SetValue(LabelProperty, value); }
		}

		public double Percent {
			get { return (double)GetValue(PercentProperty); }
			set { SetValue(PercentProperty, value); }
		}
	}
}
