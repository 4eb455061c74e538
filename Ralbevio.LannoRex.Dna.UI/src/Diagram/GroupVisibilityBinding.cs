/*
 * Decides whether a group's adornment is shown by combining four bound values into a Visibility.
 * The MultiBinding reads the export flag and hovered index from the nearest DiagramControl
 * ancestor. It reads its own index and selection state from the nearest MouseOverDetectionGroup
 * ancestor, then hands all four to one shared converter. Nothing is shown while exporting;
 * otherwise a hover match or a selection shows the group.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
    internal class GroupVisibilityBinding : MultiBinding
    {
        public GroupVisibilityBinding()
        {
            // Binding order matters because the converter reads values by position: 0 is the
            // export flag, 1 the diagram's hover index, 2 the group's index and 3 the selection
            // flag.
            Bindings.Add(new Binding("IsExporting") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DiagramControl), 1) });
            Bindings.Add(new Binding("MouseOverIndex") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DiagramControl), 1) });
            // Ancestor level 1 picks the closest enclosing group, so a nested group compares its
            // own innermost index.
            Bindings.Add(new Binding("MouseOverIndex") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(MouseOverDetectionGroup), 1) });
            Bindings.Add(new Binding("IsSelected") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(MouseOverDetectionGroup), 1) });
            Converter = ConverterInstance;
        }

        /// <summary>
        /// The converter keeps no state, so one instance serves every binding.
        /// </summary>
        private static readonly InnerConverter ConverterInstance = new InnerConverter();
        private class InnerConverter : IMultiValueConverter
        {
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Until each ancestor is found, a value can have another type, such as
                // DependencyProperty.UnsetValue; Binding.DoNothing is then returned and the target
                // keeps its current visibility.
                if (values[0] is bool && values[1] is int && values[2] is int && values[3] is bool )
                {
                    var isExporting = (bool)values[0];
                    var mouseOverIndex = (int)values[1];
                    var linkIndex = (int)values[2];
                    var isSelected = (bool)values[3];
                    var exactMatch = (mouseOverIndex == linkIndex);
                    // Example: not exporting, diagram hover index 4, group index 4 and not
                    // selected gives Visible; the same values with exporting true give Hidden
                    // regardless of hover or selection.
                    var show = !isExporting && ( exactMatch || isSelected );
                    if( show )
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        // Needed to prevent a dragging anomoly. If this was 'Collapsed' when drag selecting, when it 
                        // hides, the link will still be hidden when the mouse comes over the link because the GroupVisibilityBinding
                        // converter will not be called. It only gets called when the parameters change, so it would not be 
                        // re-evaluated. Causing the MouseOverIndex to remain unchanged, and the link will be hidden still.
                        return Visibility.Hidden;
                    }
                }
                return Binding.DoNothing;
            }

            /// <summary>
            /// Every source slot receives Binding.DoNothing, so nothing is ever written back to the
            /// bound properties.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                if (targetTypes != null)
                {
                    var result = new object[targetTypes.Length];
                    for (int i = 0; i < result.Length; i++)
                    {
                        result[i] = Binding.DoNothing;
                    }
                    return result;
                }
                return null;
            }
        }
    }
}
