/*
 * Hosts a TableWidthEditor and carries a TableStyleInfo in a dependency property that has no
 * change handling. Disposing this control disposes the width editor.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	///<summary>
	/// Interaction logic for TableCellPropertiesEditor.xaml
	///</summary>
	internal partial class TableCellPropertiesEditor : UserControl, IDisposable {
		public static DependencyProperty TableStyleProperty = DependencyProperty.Register("TableStyle", typeof(TableStyleInfo),
			typeof(TableCellPropertiesEditor), new FrameworkPropertyMetadata(null));

		public TableCellPropertiesEditor() {
			InitializeComponent();
			FocusHelper.SetInitialElement(this, widthEditor);
		}

		public TableStyleInfo TableStyle {
			get { return (TableStyleInfo)GetValue(TableStyleProperty); }
			set { SetValue(TableStyleProperty, value); }
		}

		public void Dispose() {
			widthEditor.Dispose();
		}
	}
}
