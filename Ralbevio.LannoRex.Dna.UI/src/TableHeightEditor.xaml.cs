/*
 * Keeps a nullable row height in step with its editing parts: a three-state use flag, an amount
 * and a height type (at least or exactly). A change to the bound height is split into those parts,
 * and a change to a part is rebuilt into the height. The unchecked state is stored as Auto with
 * amount 0, for which no row height is written, and the indeterminate state as null. A suspend
 * counter stops each handler's writes from re-entering the other handlers.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI {
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal partial class TableHeightEditor : UserControl, IDisposable {
		/// <summary>
		/// Nesting depth of suspend calls. While it is above zero every change handler returns
		/// early, which breaks the loop between the height and its parts.
		/// </summary>
		int mSuspendCount;

		public static DependencyProperty TableHeightProperty = DependencyProperty.Register("TableHeight", typeof(TableHeight?), typeof(TableHeightEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTableHeightChanged));
		public static DependencyProperty InitialHeightProperty = DependencyProperty.Register("InitialHeight", typeof(TableHeight?), typeof(TableHeightEditor), new FrameworkPropertyMetadata(null, OnInitialHeightChanged));
		public static DependencyProperty UseTableHeightProperty = DependencyProperty.Register("UseTableHeight", typeof(bool?), typeof(TableHeightEditor), new FrameworkPropertyMetadata(null, OnUseTableHeightChanged));
		public static DependencyProperty ActiveHeightProperty = DependencyProperty.Register("ActiveHeight", typeof(float), typeof(TableHeightEditor), new FrameworkPropertyMetadata(0f, OnActiveHeightChanged));
		public static DependencyProperty HeightTypeProperty = DependencyProperty.Register("HeightType", typeof(HeightType), typeof(TableHeightEditor), new FrameworkPropertyMetadata(HeightType.AtLeast, OnHeightTypeChanged));

		#region TableHeight

		private static void OnTableHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TableHeightEditor editor = (TableHeightEditor)d;
			if (editor.mSuspendCount == 0) {
				try {
					editor.suspend();

					TableHeight? tableHeight = (TableHeight?)e.NewValue;
					if (!tableHeight.HasValue)
						editor.UseTableHeight = null;
					else {
						// AtLeast and Exact count as a set height and load their amount and type.
						// Auto, as the Auto 0 written for the unchecked state, clears the flag.
						// Suspension keeps that flag change from writing a height back.
						if (tableHeight.Value.Type == HeightType.AtLeast || tableHeight.Value.Type == HeightType.Exact) {
							editor.getHeightProperties(tableHeight.Value);
							editor.UseTableHeight = true;
						}
						else
							editor.UseTableHeight = false;
					}
				}
				finally {
					editor.resume();
				}
			}
		}
		#endregion

		#region InitialHeight

		private static void OnInitialHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TableHeightEditor editor = (TableHeightEditor)d;
			if (editor.mSuspendCount == 0) {
				try {
					editor.suspend();

					TableHeight? height = (TableHeight?)e.NewValue;
					// Seeds the parts only when no AtLeast or Exact height is set, so an existing
					// height keeps its amount. For example, bound Auto 0 with initial AtLeast 15
					// gives ActiveHeight 15 and HeightType AtLeast.
					if (height.HasValue && (editor.TableHeight == null || (editor.TableHeight.Value.Type != HeightType.AtLeast && editor.TableHeight.Value.Type != HeightType.Exact)))
						editor.getHeightProperties(height.Value);
				}
				finally {
					editor.resume();
				}
			}
		}
		#endregion

		#region ActiveHeight

		private static void OnActiveHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TableHeightEditor editor = (TableHeightEditor)d;
			if (editor.mSuspendCount == 0) {
				// This is not suspended, so the new height then passes through
				// OnTableHeightChanged, which for AtLeast or Exact reads the same values back. With
				// the flag off or null, the amount changes without touching the height.
				if (editor.UseTableHeight == true)
					editor.TableHeight = new TableHeight(editor.HeightType, (float)e.NewValue);
			}
		}
		#endregion

		#region HeightType

		private static void OnHeightTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TableHeightEditor editor = (TableHeightEditor)d;
			if (editor.mSuspendCount == 0) {
				HeightType heightType = (HeightType)e.NewValue;
				// For example, when checked with ActiveHeight 12, switching to Exact yields
				// TableHeight Exact 12.
				if (editor.UseTableHeight == true)
					editor.TableHeight = new TableHeight(heightType, editor.ActiveHeight);
			}
		}
		#endregion

		#region UseTableHeight

		private static void OnUseTableHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TableHeightEditor editor = (TableHeightEditor)d;
			if (editor.mSuspendCount == 0) {
				try {
					editor.suspend();

					bool? useTableHeight = (bool?)e.NewValue;
					// True rebuilds the height from the current parts, false stores Auto 0, and
					// null stores null. OnTableHeightChanged maps each of these back to the same
					// flag.
					if (useTableHeight.HasValue) {
						if (useTableHeight.Value)
							editor.TableHeight = new TableHeight(editor.HeightType, editor.ActiveHeight);
						else
							editor.TableHeight = new TableHeight(HeightType.Auto, 0);
					}
					else
						editor.TableHeight = null;
				}
				finally {
					editor.resume();
				}
			}
		}
		#endregion

		/// <summary>
		/// Runs under its own suspension, so these writes never rebuild TableHeight even when
		/// called outside a handler. Types other than AtLeast or Exact reset the parts to 0 and
		/// AtLeast.
		/// </summary>
		void getHeightProperties(TableHeight height) {
			try {
				suspend();

				if (height.Type == HeightType.AtLeast || height.Type == HeightType.Exact) {
					ActiveHeight = height.Amount;
					HeightType = height.Type;
				}
				else {
					ActiveHeight = 0;
					HeightType = HeightType.AtLeast;
				}
			}
			finally {
				resume();
			}
		}

		public TableHeightEditor() {
			InitializeComponent();
			FocusHelper.SetInitialElement(this, chkUseHeight);
		}


		public TableHeight? TableHeight {
			get { return (TableHeight?)GetValue(TableHeightProperty); }
			set { SetValue(TableHeightProperty, value); }
		}

		public TableHeight? InitialHeight {
			get { return (TableHeight?)GetValue(InitialHeightProperty); }
			set { SetValue(InitialHeightProperty, value); }
		}

		public bool? UseTableHeight {
			get { return (bool?)GetValue(UseTableHeightProperty); }
			set { SetValue(UseTableHeightProperty, value); }
		}

		public float ActiveHeight {
			get { return (float)GetValue(ActiveHeightProperty); }
			set { SetValue(ActiveHeightProperty, value); }
		}

		public HeightType HeightType {
			get { return (HeightType)GetValue(HeightTypeProperty); }
			set { SetValue(HeightTypeProperty, value); }
		}

		#region IDisposable Members

		public void Dispose() {
			// Releases the up-down control. The row editor forwards its own Dispose here.
			udValue.Dispose();
		}
		#endregion

		void suspend() {
			mSuspendCount++;
		}
		void resume() {
			// The guard keeps an unmatched resume from driving the count below zero.
			if (mSuspendCount > 0)
				mSuspendCount--;
		}
	}
}
