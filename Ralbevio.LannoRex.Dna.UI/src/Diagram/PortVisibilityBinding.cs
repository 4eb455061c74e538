/*
 * Decides whether a node's connection ports are shown by combining six bound inputs into a
 * Visibility. The constructor reads the hover and selection state from the enclosing GoXam Node,
 * and the linking, exporting and diagram-type values from the enclosing DiagramControl. It also
 * reads SupportsRouting from the bound data. One shared converter turns these inputs into Visible
 * or Hidden. It leaves the target untouched while any required input is still unresolved.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;


namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
	internal class PortVisibilityBinding : MultiBinding
	{
		public PortVisibilityBinding()
		{
			// The converter reads these inputs by position: 0 mouse over, 1 linking, 2 exporting,
			// 3 routing, 4 selected, 5 diagram type. Adding or reordering bindings here means
			// changing the indexes in Convert too.
			this.Bindings.Add(new Binding("IsMouseOver") { RelativeSource = new RelativeSource(System.Windows.Data.RelativeSourceMode.FindAncestor, typeof(Northwoods.GoXam.Node), 1) });
			this.Bindings.Add(new Binding("IsLinking") { RelativeSource = new RelativeSource(System.Windows.Data.RelativeSourceMode.FindAncestor, typeof(DiagramControl), 1) });
			this.Bindings.Add(new Binding("IsExporting") { RelativeSource = new RelativeSource(System.Windows.Data.RelativeSourceMode.FindAncestor, typeof(DiagramControl), 1) });
			this.Bindings.Add(new Binding("Data.SupportsRouting"));
			this.Bindings.Add(new Binding("IsSelected") { RelativeSource = new RelativeSource(System.Windows.Data.RelativeSourceMode.FindAncestor, typeof(Northwoods.GoXam.Node), 1) });
			this.Bindings.Add(new Binding("DiagramInfo.DiagramType") { RelativeSource = new RelativeSource(System.Windows.Data.RelativeSourceMode.FindAncestor, typeof(DiagramControl), 1) });

			this.Converter = ConverterInstance;
		}

		/// <summary>
		/// The converter keeps no state, so one instance serves every binding.
		/// </summary>
		private static readonly VisibilityConverter ConverterInstance = new VisibilityConverter();

		private class VisibilityConverter : System.Windows.Data.IMultiValueConverter
		{

			#region IMultiValueConverter Members

			public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				// Index 3 is not required here; a missing or non-bool SupportsRouting counts as
				// false below instead of blocking the result.
				if ((values[0] is bool) &&
						(values[1] is bool) &&
						(values[2] is bool) &&
						(values[4] is bool) &&
						(values[5] is Ralbevio.LannoRex.Dna.Diagram.DiagramType)) {
					// the data bindings returned valid values

					Boolean isMouseOver = (Boolean)values[0];
					Boolean isLinking = (Boolean)values[1];
					Boolean isExporting = (Boolean)values[2];
					Boolean supportsRouting = (values[3] is Boolean) ? (Boolean)values[3] : false;
					Boolean isSelected = (Boolean)values[4];
					Ralbevio.LannoRex.Dna.Diagram.DiagramType dt = (Ralbevio.LannoRex.Dna.Diagram.DiagramType)(values[5]);

					// Ports show only when the diagram is not exporting, its type is Flowchart, the
					// data supports routing, and the node is hovered or selected or a link is
					// being drawn. For example, a selected node in a mockup stays hidden.
					Boolean vis = !isExporting && ((dt == Ralbevio.LannoRex.Dna.Diagram.DiagramType.Flowchart) && ((supportsRouting != false) && (isMouseOver || isLinking || isSelected)));

					if (vis == true) {
						return System.Windows.Visibility.Visible;
					} else {
						// Hidden keeps the port's layout space, so showing and hiding the port
						// does not shift the node's layout.
						return System.Windows.Visibility.Hidden;
					}
				} else {
					// the data bindings returned unset values (namely DependencyProperty.UnsetValue)
					return System.Windows.Data.Binding.DoNothing;
				}
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
			{
				// convert-back not supported; set all values back to their original value by returning DoNothing
				if (targetTypes != null) {
					object[] result = new object[targetTypes.Length];
					for (int i = 0; i < result.Length; ++i) {
						result[i] = System.Windows.Data.Binding.DoNothing;
					}
					return result;
				} else {
					return null;
				}
			}

			#endregion
		}
	}
}
