/*
 * Hosts the widthEditor declared in its markup and registers it through FocusHelper as the initial
 * element. It also exposes a TableStyle dependency property that defaults to null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI {
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal partial class TableColumnPropertiesEditor : UserControl, IDisposable {
		public static DependencyProperty TableStyleProperty = DependencyProperty.Register("TableStyle", typeof(TableStyleInfo), typeof(TableColumnPropertiesEditor), new FrameworkPropertyMetadata(null));

		public TableColumnPropertiesEditor() {
			InitializeComponent();
			FocusHelper.SetInitialElement(this, widthEditor);
		}

		#region TableStyle

		public TableStyleInfo TableStyle {
			get { return (TableStyleInfo)GetValue(TableStyleProperty); }
			set { SetValue(TableStyleProperty, value); }
		}
		#endregion

		#region IDisposable Members

		public void Dispose() {
			// Disposing this control is the only way, in the code here, that the hosted width
			// editor gets disposed, so owners must call it.
			widthEditor.Dispose();
		}
		#endregion
	}
}
