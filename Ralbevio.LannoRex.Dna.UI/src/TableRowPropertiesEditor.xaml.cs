/*
 * Hosts the heightEditor declared in its markup and registers it through FocusHelper as the
 * initial element. It also exposes a TableStyle dependency property that defaults to null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI {
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal partial class TableRowPropertiesEditor : UserControl, IDisposable {
		public static DependencyProperty TableStyleProperty = DependencyProperty.Register("TableStyle", typeof(TableStyleInfo), typeof(TableRowPropertiesEditor), new FrameworkPropertyMetadata(null));

		public TableRowPropertiesEditor() {
			InitializeComponent();
			FocusHelper.SetInitialElement(this, heightEditor);
		}

		#region TableStyle

		public TableStyleInfo TableStyle {
			get { return (TableStyleInfo)GetValue(TableStyleProperty); }
			set { SetValue(TableStyleProperty, value); }
		}
		#endregion

		#region IDisposable Members

		public void Dispose() {
			// Forwards disposal to the height editor, which releases its up-down control, so this
			// control must be disposed for that to happen.
			heightEditor.Dispose();
		}
		#endregion
	}
}
