/*
 * Keeps a nullable table width in step with an enable checkbox, an absolute value, a percent value
 * and a unit choice, all held in dependency properties. TableWidth is the two-way bound result.
 * Its callback splits it into AbsoluteWidth, PercentWidth and WidthUnits, and changes to those
 * fields or to UseWidth rebuild TableWidth. TotalWidth converts between absolute and percent, and
 * InitialWidth fills the fields when TableWidth holds no usable width. Each callback raises a
 * shared suspension counter before writing other properties, so those writes do not run callbacks
 * back into it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
	///<summary>
	/// Interaction logic for TableWidthEditor.xaml
	///</summary>
	internal partial class TableWidthEditor : UserControl, IDisposable {
		/// <summary>
		/// Depth of nested suspend calls. While it is above zero, every property callback returns
		/// without acting.
		/// </summary>
		private int mSuspendCount;

		public static DependencyProperty TableWidthProperty = DependencyProperty.Register("TableWidth", typeof(TableWidth?),
			typeof(TableWidthEditor), new FrameworkPropertyMetadata((TableWidth?)null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
			new PropertyChangedCallback(OnTableWidthChanged)));

		/// <summary>
		/// Null clears UseWidth. Fixed or FiftiethsOfPercent fills the value fields and checks
		/// UseWidth. Any other type, such as Auto, unchecks it. The work runs suspended, so setting
		/// UseWidth here does not write TableWidth again.
		/// </summary>
		private static void OnTableWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TableWidthEditor editor = (TableWidthEditor)d;

			if(editor.mSuspendCount == 0) {
				try {
					editor.suspend();

					TableWidth? width = (TableWidth?)e.NewValue;

					if(width == null)
						editor.UseWidth = null;
					else {
						if(width.Value.Type == WidthType.Fixed || width.Value.Type == WidthType.FiftiethsOfPercent) {
							editor.getWidthProperties(width.Value);
							editor.UseWidth = true;
						}
						else
							editor.UseWidth = false;
					}
				}
				finally {
					editor.resume();
				}
			}
		}

		/// <summary>
		/// Only ever fills the value fields. It never sets TableWidth or UseWidth.
		/// </summary>
		public static DependencyProperty InitialWidthProperty = DependencyProperty.Register("InitialWidth", typeof(TableWidth?),
			typeof(TableWidthEditor), new FrameworkPropertyMetadata((TableWidth?)null, new PropertyChangedCallback(OnInitialWidthChanged)));

		private static void OnInitialWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TableWidthEditor editor = (TableWidthEditor)d;

			if(editor.mSuspendCount == 0) {
				try {
					editor.suspend();

					TableWidth? width = (TableWidth?)e.NewValue;

					// Applies InitialWidth only when TableWidth is null or is neither Fixed nor
					// FiftiethsOfPercent, so a width already shown is not overwritten.
					if(width != null && (editor.TableWidth == null || editor.TableWidth.Value.Type != WidthType.Fixed && editor.TableWidth.Value.Type != WidthType.FiftiethsOfPercent))
						editor.getWidthProperties(width.Value);
				}
				finally {
					editor.resume();
				}
			}
		}

		public static DependencyProperty TotalWidthProperty = DependencyProperty.Register("TotalWidth", typeof(float),
			typeof(TableWidthEditor), new FrameworkPropertyMetadata(1f, new PropertyChangedCallback(OnTotalWidthChanged),
			new CoerceValueCallback(CoerceTotalWidth)));

		/// <summary>
		/// Rescales only the derived field of whichever width is in effect, TableWidth first and
		/// InitialWidth second. The stored amount is left as it is.
		/// </summary>
		private static void OnTotalWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TableWidthEditor editor = (TableWidthEditor)d;

			if(editor.mSuspendCount == 0) {
				try {
					editor.suspend();

					if(editor.TableWidth != null && (editor.TableWidth.Value.Type == WidthType.Fixed || editor.TableWidth.Value.Type == WidthType.FiftiethsOfPercent))
						editor.getOtherWidthProperty(editor.TableWidth.Value);
					else if(editor.InitialWidth != null && (editor.InitialWidth.Value.Type == WidthType.Fixed || editor.InitialWidth.Value.Type == WidthType.FiftiethsOfPercent))
						editor.getOtherWidthProperty(editor.InitialWidth.Value);
				}
				finally {
					editor.resume();
				}
			}
		}

		/// <summary>
		/// Clamps the value to at least 1, so the divisions by TotalWidth never divide by zero or
		/// flip sign. For example, 0 or -5 becomes 1.
		/// </summary>
		private static object CoerceTotalWidth(DependencyObject d, object baseValue) {
			return Math.Max(1f, (float)baseValue);
		}

		public static DependencyProperty UseTableWidthProperty = DependencyProperty.Register("UseWidth", typeof(bool?),
			typeof(TableWidthEditor), new FrameworkPropertyMetadata((bool?)null, new PropertyChangedCallback(OnUseTableWidthChanged)));

		/// <summary>
		/// True builds a width from the current units and the matching field, false stores Auto
		/// with amount 0, and null stores null. When true is set with units other than Fixed or
		/// FiftiethsOfPercent, TableWidth is left unchanged.
		/// </summary>
		private static void OnUseTableWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TableWidthEditor editor = (TableWidthEditor)d;

			if(editor.mSuspendCount == 0) {
				try {
					editor.suspend();

					bool? useWidth = (bool?)e.NewValue;

					if(useWidth != null) {
						if(useWidth.Value) {
							if(editor.WidthUnits == WidthType.Fixed)
								editor.TableWidth = new TableWidth(WidthType.Fixed, editor.AbsoluteWidth);
							else if(editor.WidthUnits == WidthType.FiftiethsOfPercent)
								editor.TableWidth = new TableWidth(WidthType.FiftiethsOfPercent, editor.PercentWidth);
						}
						else
							editor.TableWidth = new TableWidth(WidthType.Auto, 0f);
					}
					else
						editor.TableWidth = null;
				}
				finally {
					editor.resume();
				}
			}
		}

		public static DependencyProperty PercentWidthProperty = DependencyProperty.Register("PercentWidth", typeof(float),
			typeof(TableWidthEditor), new FrameworkPropertyMetadata(0f, new PropertyChangedCallback(OnPercentWidthChanged)));

		/// <summary>
		/// Runs unsuspended, so the TableWidth write reaches OnTableWidthChanged, which refreshes
		/// both fields under suspension. AbsoluteWidth is the amount times TotalWidth: 0.5 with
		/// TotalWidth 400 gives 200. The units check in OnAbsoluteWidthChanged stops that write
		/// from feeding back.
		/// </summary>
		private static void OnPercentWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TableWidthEditor editor = (TableWidthEditor)d;

			if(editor.mSuspendCount == 0) {
				float percent = (float)e.NewValue;

				if(editor.UseWidth == true && editor.WidthUnits == WidthType.FiftiethsOfPercent) {
					editor.TableWidth = new TableWidth(WidthType.FiftiethsOfPercent, (float)e.NewValue);
					editor.AbsoluteWidth = percent * editor.TotalWidth;
				}
			}
		}

		public static DependencyProperty AbsoluteWidthProperty = DependencyProperty.Register("AbsoluteWidth", typeof(float),
			typeof(TableWidthEditor), new FrameworkPropertyMetadata(0f, new PropertyChangedCallback(OnAbsoluteWidthChanged)));

		/// <summary>
		/// Mirrors OnPercentWidthChanged for Fixed units. For example, 200 with TotalWidth 400
		/// gives PercentWidth 0.5.
		/// </summary>
		private static void OnAbsoluteWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TableWidthEditor editor = (TableWidthEditor)d;

			if(editor.mSuspendCount == 0) {
				float absolute = (float)e.NewValue;

				if(editor.UseWidth == true && editor.WidthUnits == WidthType.Fixed) {
					editor.TableWidth = new TableWidth(WidthType.Fixed, (float)e.NewValue);
					editor.PercentWidth = absolute / editor.TotalWidth;
				}
			}
		}

		public static DependencyProperty WidthUnitsProperty = DependencyProperty.Register("WidthUnits", typeof(WidthType),
			typeof(TableWidthEditor), new FrameworkPropertyMetadata(WidthType.Fixed, new PropertyChangedCallback(OnWidthUnitsChanged)));

		/// <summary>
		/// With UseWidth true, switching units rebuilds TableWidth from the field that matches the
		/// new unit.
		/// </summary>
		private static void OnWidthUnitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TableWidthEditor editor = (TableWidthEditor)d;

			if(editor.mSuspendCount == 0) {
				WidthType units = (WidthType)e.NewValue;

				if(editor.UseWidth == true) {
					if(units == WidthType.Fixed)
						editor.TableWidth = new TableWidth(WidthType.Fixed, editor.AbsoluteWidth);
					else if(units == WidthType.FiftiethsOfPercent)
						editor.TableWidth = new TableWidth(WidthType.FiftiethsOfPercent, editor.PercentWidth);
				}
			}
		}

		/// <summary>
		/// The field that matches the type takes the amount, and the other is converted through
		/// TotalWidth. All writes run suspended, so none of them rebuilds TableWidth. Any other
		/// type leaves the fields alone but still becomes WidthUnits.
		/// </summary>
		private void getWidthProperties(TableWidth width) {
			try {
				suspend();

				if(width.Type == WidthType.Fixed) {
					AbsoluteWidth = width.Amount;
					PercentWidth = width.Amount / TotalWidth;
				}
				else if(width.Type == WidthType.FiftiethsOfPercent) {
					PercentWidth = width.Amount;
					AbsoluteWidth = width.Amount * TotalWidth;
				}

				WidthUnits = width.Type;
			}
			finally {
				resume();
			}
		}

		/// <summary>
		/// Rewrites only the converted field. The field that holds the stored amount is not
		/// touched.
		/// </summary>
		private void getOtherWidthProperty(TableWidth width) {
			try {
				suspend();

				if(width.Type == WidthType.Fixed)
					PercentWidth = width.Amount / TotalWidth;
				else if(width.Type == WidthType.FiftiethsOfPercent)
					AbsoluteWidth = width.Amount * TotalWidth;
			}
			finally {
				resume();
			}
		}

		public TableWidthEditor() {
			InitializeComponent();
			FocusHelper.SetInitialElement(this, chkUseWidth);
		}

		public TableWidth? TableWidth {
			get { return (TableWidth?)GetValue(TableWidthProperty); }
			set { SetValue(TableWidthProperty, value); }
		}

		public TableWidth? InitialWidth {
			get { return (TableWidth?)GetValue(InitialWidthProperty); }
			set { SetValue(InitialWidthProperty, value); }
		}

		public float TotalWidth {
			get { return (float)GetValue(TotalWidthProperty); }
			set { SetValue(TotalWidthProperty, value); }
		}

		public bool? UseWidth {
			get { return (bool?)GetValue(UseTableWidthProperty); }
			set { SetValue(UseTableWidthProperty, value); }
		}

		public float PercentWidth {
			get { return (float)GetValue(PercentWidthProperty); }
			set { SetValue(PercentWidthProperty, value); }
		}

		public float AbsoluteWidth {
			get { return (float)GetValue(AbsoluteWidthProperty); }
			set { SetValue(AbsoluteWidthProperty, value); }
		}

		public WidthType WidthUnits {
			get { return (WidthType)GetValue(WidthUnitsProperty); }
			set { SetValue(WidthUnitsProperty, value); }
		}

		/// <summary>
		/// Disposes the two numeric inputs declared in the markup.
		/// </summary>
		public void Dispose() {
			udAbsolute.Dispose();
			udPercent.Dispose();
		}

		private void suspend() {
			mSuspendCount++;
		}

		/// <summary>
		/// Never drops below zero, so an extra resume leaves the counter at zero.
		/// </summary>
		private void resume() {
			if(mSuspendCount > 0)
				mSuspendCount--;
		}
	}

	/// <summary>
	/// Immutable value for a width type and amount. The editor stores it in TableWidth and
	/// InitialWidth.
	/// </summary>
	internal struct TableWidth {
		private WidthType mType;
		private float mAmount;

		public TableWidth(WidthType type, float amount) {
			mType = type;
			mAmount = amount;
		}

		public WidthType Type {
			get { return mType; }
		}

		public float Amount {
			get { return mAmount; }
		}

		/// <summary>
		/// Uses exact float equality, so 0.5f and a computed 0.49999997f are not equal.
		/// </summary>
		public bool Equals(TableWidth other) {
			return other.mType == mType && other.mAmount == mAmount;
		}

		public override bool Equals(object obj) {
			return (obj is TableWidth) && Equals((TableWidth)obj);
		}

		/// <summary>
		/// XORs the amount hash with the type hash shifted left 20 bits. Values that are equal
		/// under Equals give the same hash.
		/// </summary>
		public override int GetHashCode() {
			return mAmount.GetHashCode() ^ (mType.GetHashCode() << 20);
		}

		public static bool operator ==(TableWidth x, TableWidth y) {
			return x.Equals(y);
		}

		public static bool operator !=(TableWidth x, TableWidth y) {
			return !x.Equals(y);
		}
	}
}
