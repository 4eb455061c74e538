/*
 * Edits cell margins and cell spacing for a TableStyleInfo. Assigning TableStyle copies its
 * spacing into CellSpacing and checks LinkCellSpacing when that spacing is positive. While linked,
 * CellSpacing is two-way bound to TableStyle.CellSpacing. Unlinking removes the binding, zeroes
 * the style's spacing and keeps the last value in CellSpacing. OK closes with a true result, and
 * closing disposes the numeric inputs.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	///<summary>
	/// Interaction logic for TableOptionsDialog.xaml
	///</summary>
	internal partial class TableOptionsDialog : Window {
		public static readonly DependencyProperty TableStyleProperty = DependencyProperty.Register("TableStyle", typeof(TableStyleInfo),
			typeof(TableOptionsDialog), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnTableStyleChanged)));

		private static void OnTableStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TableOptionsDialog dialog = (TableOptionsDialog)d;
			TableStyleInfo value = (TableStyleInfo)e.NewValue;

			if(value != null) {
				dialog.CellSpacing = value.CellSpacing;
				dialog.LinkCellSpacing = value.CellSpacing > 0;
			}
		}

		public static DependencyProperty CellSpacingProperty = DependencyProperty.Register("CellSpacing", typeof(float),
			typeof(TableOptionsDialog), new FrameworkPropertyMetadata(0f));

		public static DependencyProperty LinkCellSpacingProperty = DependencyProperty.Register("LinkCellSpacing", typeof(bool),
			typeof(TableOptionsDialog), new FrameworkPropertyMetadata(false, OnLinkCellSpacingChanged));

		/// <summary>
		/// Linking writes the local CellSpacing into the style before binding, so the binding
		/// starts from the value the user entered. Unlinking reads the spacing before clearing the
		/// binding, because clearing drops the bound value and CellSpacing falls back to its
		/// default of 0. The saved value is then written back into CellSpacing.
		/// </summary>
		private static void OnLinkCellSpacingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TableOptionsDialog dialog = (TableOptionsDialog)d;
			bool value = (bool)e.NewValue;

			if(value) {
				dialog.TableStyle.CellSpacing = dialog.CellSpacing;
				dialog.SetBinding(CellSpacingProperty, new System.Windows.Data.Binding("TableStyle.CellSpacing") {
					Source = dialog, Mode = System.Windows.Data.BindingMode.TwoWay });
			}
			else {
				if(dialog.TableStyle != null) {
					float spacing = dialog.TableStyle.CellSpacing;

					System.Windows.Data.BindingOperations.ClearBinding(dialog, CellSpacingProperty);
					dialog.TableStyle.CellSpacing = 0;
					dialog.CellSpacing = spacing;
				}
			}
		}

		public TableOptionsDialog() {
			WindowUtility.HideIcon(this);
			InitializeComponent();
		}

		public TableStyleInfo TableStyle {
			get { return (TableStyleInfo)GetValue(TableStyleProperty); }
			set { SetValue(TableStyleProperty, value); }
		}

		public float CellSpacing {
			get { return (float)GetValue(CellSpacingProperty); }
			set { SetValue(CellSpacingProperty, value); }
		}

		public bool LinkCellSpacing {
			get { return (bool)GetValue(LinkCellSpacingProperty); }
			set { SetValue(LinkCellSpacingProperty, value); }
		}

		protected override void OnClosed(EventArgs e) {
			base.OnClosed(e);
			udTop.Dispose();
			udBottom.Dispose();
			udLeft.Dispose();
			udRight.Dispose();
			udCellSpacing.Dispose();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e) {
			DialogResult = true;
		}
	}
}
