/*
 * Hosts the table, row, column and cell editors over one shared TableStyleInfo, exposed as the
 * TableStyle dependency property that the window's root grid uses as its DataContext. Row and
 * column buttons move the style's selection. The borders and options buttons edit a clone in a
 * modal child dialog and copy it back only when that dialog returns true. Closing the window
 * disposes all four editors.
 */
using System;
using System.Windows;
namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Interaction logic for TablePropertiesDialog.xaml
    /// </summary>
    internal partial class TablePropertiesDialog : Window
    {
        #region Dependency Properties

        /// <summary>
        /// Registered with no change callback, so this class runs no code of its own when a new
        /// style is assigned.
        /// </summary>
        public static readonly DependencyProperty TableStyleProperty = System.Windows.DependencyProperty.Register("TableStyle", typeof(TableStyleInfo), typeof(TablePropertiesDialog),new System.Windows.FrameworkPropertyMetadata((System.Windows.PropertyChangedCallback)(null)));
        #endregion

        #region Construction
        public TablePropertiesDialog()
        {
            WindowUtility.HideIcon(this);
            InitializeComponent();
        }
        #endregion

        #region Public Properties
        public TableStyleInfo TableStyle
        {
            get { return (TableStyleInfo)GetValue(TableStyleProperty); }
            set { this.SetValue(TableStyleProperty, value); }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// The editors are disposed after base.OnClosed runs, whether the window closed through OK
        /// or any other way.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            this.tableEditor.Dispose();
            this.rowEditor.Dispose();
            this.columnEditor.Dispose();
            this.cellEditor.Dispose();
        }
        #endregion

        #region Private Methods (Event Handlers)

        private void btnPreviousRow_Click(object sender, RoutedEventArgs e)
        {
            // Without a style the navigation buttons do nothing.
            if (this.TableStyle == null) return;
            this.TableStyle.SelectPreviousRow();
        }

        private void btnNextRow_Click(object sender, RoutedEventArgs e)
        {
            if (this.TableStyle == null) return;
            this.TableStyle.SelectNextRow();
        }

        private void btnPreviousColumn_Click(object sender, RoutedEventArgs e)
        {
            if (this.TableStyle == null) return;
            this.TableStyle.SelectPreviousColumn();
        }

        private void btnNextColumn_Click(object sender, RoutedEventArgs e)
        {
            if (this.TableStyle == null) return;
            this.TableStyle.SelectNextColumn();
        }

        /// <summary>
        /// Edits a clone so that cancelling leaves TableStyle untouched; only the clone's
        /// SelectionStyle goes to the child, but ApplyOtherInfo copies the whole clone back.
        /// </summary>
        private void btnCellOptions_Click(object sender, RoutedEventArgs e)
        {
            if (this.TableStyle == null) return;

            var dlg = new TableCellOptionsDialog();
            var clone = this.TableStyle.Clone();
            dlg.SelectionStyle = clone.SelectionStyle;
            dlg.Owner = this;
            var result = dlg.ShowDialog();
            if (result != null && result.Value == true)
            {
                this.TableStyle.ApplyOtherInfo(clone);
            }
        }

        private void btnTableOptions_Click(object sender, RoutedEventArgs e)
        {
            if (this.TableStyle == null) return;

            var dlg = new TableOptionsDialog();
            var clone = this.TableStyle.Clone();
            dlg.TableStyle = clone;
            dlg.Owner = this;
            var result = dlg.ShowDialog();
            if (result != null && result.Value == true)
            {
                this.TableStyle.ApplyOtherInfo(clone);
            }
        }


        private void btnBorders_Click(object sender, RoutedEventArgs e)
        {
            if (this.TableStyle == null) return;

            var dlg = new TableBordersDialog();
            var clone = this.TableStyle.Clone();
            dlg.CurrentStyle = clone;
            dlg.Owner = this;
            var result = dlg.ShowDialog();
            if (result != null && result.Value == true)
            {
                this.TableStyle.ApplyOtherInfo(clone);
            }
        }

        /// <summary>
        /// Setting DialogResult on a window shown with ShowDialog closes it and returns true to the
        /// caller; no further copying happens here.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        #endregion
    }
}
