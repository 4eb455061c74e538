/*
 * User control that exposes the filter being edited as the Filter dependency property and makes it
 * the DataContext of its inner panel, so anything bound inside the panel reads from that filter.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
    /// <summary>
    /// Interaction logic for ColumnFilterEditor.xaml
    /// </summary>
    public partial class ColumnFilterEditor : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnFilterEditor"/> class.
        /// </summary>
        public ColumnFilterEditor()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Identifies the <see cref="Filter"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.Register(
                "Filter",
                typeof(ImportColumnFilter),
                typeof(ColumnFilterEditor),
                new FrameworkPropertyMetadata(null, OnFilterChanged));

        /// <summary>
        /// Gets or sets the <see cref="ImportColumnFilter"/> to edit.
        /// </summary>
        /// <value>
        /// The <see cref="ImportColumnFilter"/> to edit.
        /// </value>
        public ImportColumnFilter Filter
        {
            get
            {
                return (ImportColumnFilter)this.GetValue(ColumnFilterEditor.FilterProperty);
            }
            set
            {
                this.SetValue(ColumnFilterEditor.FilterProperty, value);
            }
        }

        private static void OnFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColumnFilterEditor editor = (ColumnFilterEditor)d;
            // This runs only when the value actually changes, and the default null never triggers
            // it, so the panel's DataContext is set only once a filter is assigned; assigning null
            // afterwards sets it to null.
            editor.panel.DataContext = e.NewValue;
        }
    }
}
