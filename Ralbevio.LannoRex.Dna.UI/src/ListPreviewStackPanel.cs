/*
 * Hosts list previews and derives two read-only measurements from the NumberPosition values of
 * ListStyle's levels. The constructor binds EffectiveInchSizeInternal and MinIndentSizeInternal to
 * converters over AvailableWidth, MaxLevels, InchSize and the nine positions. Each internal
 * property's change handler copies its value into the matching read-only property, which is the
 * value other code reads. Only the first MaxLevels positions take part, and any missing position
 * stops the update so the previous value stays.
 */
using System;
using DevExpress.XtraRichEdit.API.Native;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using DevExpress.Xpf.RichEdit;
using System.Globalization;

namespace Ralbevio.LannoRex.Dna.UI {
	internal class ListPreviewStackPanel : StackPanel {
		#region ListStyle dependency property

		public static DependencyProperty ListStyleProperty = DependencyProperty.Register("ListStyle", typeof(ListStyleInfo), typeof(ListPreviewStackPanel), new FrameworkPropertyMetadata(null));

		public ListStyleInfo ListStyle {
			get { return (ListStyleInfo)GetValue(ListStyleProperty); }
			set { SetValue(ListStyleProperty, value); }
		}

		#endregion

		#region MaxLevels dependency property

		/// <summary>
		/// Number of leading levels used in both calculations; the bindings supply nine positions,
		/// so values from 0 to 9 fit.
		/// </summary>
		public static DependencyProperty MaxLevelsProperty = DependencyProperty.Register("MaxLevels", typeof(int), typeof(ListPreviewStackPanel), new FrameworkPropertyMetadata(9));

		public int MaxLevels {
			get { return (int)GetValue(MaxLevelsProperty); }
			set { SetValue(MaxLevelsProperty, value); }
		}

		#endregion

		#region InchSize dependency property

		/// <summary>
		/// Preview length for one inch of indent, set through the dependency property because it
		/// has no CLR wrapper; EffectiveInchSize equals it unless the indents would not fit.
		/// </summary>
		public static DependencyProperty InchSizeProperty = DependencyProperty.Register("InchSize", typeof(double), typeof(ListPreviewStackPanel), new FrameworkPropertyMetadata(30.0));

		#endregion

		#region EffectiveInchSize dependency property (read-only)

		private static DependencyPropertyKey EffectiveInchSizePropertyKey = DependencyProperty.RegisterReadOnly("EffectiveInchSize", typeof(double), typeof(ListPreviewStackPanel), new FrameworkPropertyMetadata(30.0));

		public static DependencyProperty EffectiveInchSizeProperty = EffectiveInchSizePropertyKey.DependencyProperty;

		#endregion

		#region EffectiveInchSizeInternal dependency property

		private static DependencyProperty EffectiveInchSizeInternalProperty = DependencyProperty.Register("EffectiveInchSizeInternal", typeof(double), typeof(ListPreviewStackPanel), new FrameworkPropertyMetadata(30.0, OnEffectiveInchSizeInternalChanged));

		private static void OnEffectiveInchSizeInternalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			d.SetValue(EffectiveInchSizePropertyKey, e.NewValue);
		}

		public double EffectiveInchSizeInternal {
			get { return (double)GetValue(EffectiveInchSizeInternalProperty); }
			set { SetValue(EffectiveInchSizeInternalProperty, value); }
		}

		private double EffectiveInchSize {
			get { return (double)GetValue(EffectiveInchSizeProperty); }
			set { SetValue(EffectiveInchSizePropertyKey, value); }
		}

		#endregion

		#region MinIndentSize dependency property (read-only)

		private static DependencyPropertyKey MinIndentSizePropertyKey = DependencyProperty.RegisterReadOnly("MinIndentSize", typeof(double), typeof(ListPreviewStackPanel), new FrameworkPropertyMetadata(0.0));

		public static DependencyProperty MinIndentSizeProperty = MinIndentSizePropertyKey.DependencyProperty;

		#endregion

		#region MinIndentSizeInternal dependency property

		private static DependencyProperty MinIndentSizeInternalProperty = DependencyProperty.Register("MinIndentSizeInternal", typeof(double), typeof(ListPreviewStackPanel), new FrameworkPropertyMetadata(0.0, OnMinIndentSizeInternalChanged));

		private static void OnMinIndentSizeInternalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			d.SetValue(MinIndentSizePropertyKey, e.NewValue);
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Each result goes through an internal property rather than binding the read-only one
		/// directly, because a binding cannot target a read-only property.
		/// </summary>
		public ListPreviewStackPanel() {
			this.SetBinding(EffectiveInchSizeInternalProperty, new MultiBinding() {
				Converter = new EffectiveInchSizeConverter(),
				Bindings = {
					new Binding("AvailableWidth") { Source = this },
					new Binding("MaxLevels") { Source = this },
					new Binding("InchSize") { Source = this },
					new Binding("ListStyle.Level0.NumberPosition") { Source = this },
					new Binding("ListStyle.Level1.NumberPosition") { Source = this },
					new Binding("ListStyle.Level2.NumberPosition") { Source = this },
					new Binding("ListStyle.Level3.NumberPosition") { Source = this },
					new Binding("ListStyle.Level4.NumberPosition") { Source = this },
					new Binding("ListStyle.Level5.NumberPosition") { Source = this },
					new Binding("ListStyle.Level6.NumberPosition") { Source = this },
					new Binding("ListStyle.Level7.NumberPosition") { Source = this },
					new Binding("ListStyle.Level8.NumberPosition") { Source = this }
				}
			});
			this.SetBinding(MinIndentSizeInternalProperty, new MultiBinding() {
				Converter = new MinIndentSizeConverter(),
				Bindings = {
					new Binding("MaxLevels") { Source = this },
					new Binding("ListStyle.Level0.NumberPosition") { Source = this },
					new Binding("ListStyle.Level1.NumberPosition") { Source = this },
					new Binding("ListStyle.Level2.NumberPosition") { Source = this },
					new Binding("ListStyle.Level3.NumberPosition") { Source = this },
					new Binding("ListStyle.Level4.NumberPosition") { Source = this },
					new Binding("ListStyle.Level5.NumberPosition") { Source = this },
					new Binding("ListStyle.Level6.NumberPosition") { Source = this },
					new Binding("ListStyle.Level7.NumberPosition") { Source = this },
					new Binding("ListStyle.Level8.NumberPosition") { Source = this }
				}
			});
		}

		#endregion

		#region EffectiveInchSizeConverter

		/// <summary>
		/// Scales InchSize down so the spread of the NumberPosition values fits in three quarters
		/// of the available width.
		/// </summary>
		private class EffectiveInchSizeConverter : IMultiValueConverter {
			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {

				if (values != null && values.Length == 12) {
					if (values[0] is double && values[1] is int && values[2] is double) {
						double availableWidth = ((double)values[0]) * 0.75; // use 3/4th for all the list levels
						int maxLevels = (int)values[1];
						double inchSize = (double)values[2];

						// After the loop maxSize holds the smallest position and minSize the
						// largest.
						float maxSize = float.MaxValue;
						float minSize = float.MinValue;
						for (int i = 0; i < maxLevels; i++) {
							if (!(values[3 + i] is float))
								return Binding.DoNothing;

							float np = (float)values[3 + i];
							if (np < maxSize)
								maxSize = np;
							if (np > minSize)
								minSize = np;
						}
						// Positions from 360 to 5760 give 5400 / 1440 = 3.75 inches, times
						// InchSize 30 = 112.5; with AvailableWidth 100 the limit is 75, so the
						// result is 30 * 75 / 112.5 = 20. Equal positions give 0 and return
						// InchSize; with MaxLevels 0 the spread is negative infinity, which also
						// returns InchSize.
						double rangeInTwips = (minSize - maxSize) / 1440d * inchSize;
						if (rangeInTwips == 0 || rangeInTwips <= availableWidth)
							return inchSize;
						else
							return inchSize * (availableWidth / rangeInTwips);
					}
				}
				return Binding.DoNothing;
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
				throw new NotSupportedException();
			}
		}

		#endregion

		#region MinIndentSizeConverter

		/// <summary>
		/// Returns the smallest NumberPosition among the first MaxLevels levels as a double;
		/// positions 720, 360 and 1080 give 360, and MaxLevels 0 gives float.MaxValue.
		/// </summary>
		private class MinIndentSizeConverter : IMultiValueConverter {
			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {

				if (values != null && values.Length == 10 && values[0] is int) {
					int maxLevels = (int)values[0];

					float maxSize = float.MaxValue;
					float minSize = float.MinValue;
					for (int i = 0; i < maxLevels; i++) {
						// A null position or an unresolved binding fails this test and leaves
						// MinIndentSize unchanged.
						if (!(values[1 + i] is float))
							return Binding.DoNothing;

						float np = (float)values[1 + i];
						if (np < maxSize)
							maxSize = np;
						if (np > minSize)
							minSize = np;
					}

					return (double)maxSize;
				}
				return Binding.DoNothing;
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
				throw new NotSupportedException();
			}
		}

		#endregion
	}
}
