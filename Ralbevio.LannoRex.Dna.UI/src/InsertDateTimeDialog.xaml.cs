/*
 * Lets the user pick a date/time format from a list, with the stored default preselected. The
 * Default button stores the selection as the new default and refreshes each item's font-weight
 * binding. OK closes the dialog with a true result, so the caller can read Format.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Ralbevio.LannoRex.Dna.UI {
    partial class InsertDateTimeDialog {
        public InsertDateTimeDialog() {
            WindowUtility.HideIcon(this);
            // Added before InitializeComponent so the resource exists when the markup loads. It is
            // captured once, so the value doesn't change while the dialog is open.
            Resources.Add("Now", DateTimeOffset.Now);
            InitializeComponent();
            list.SelectedItem = Properties.Settings.Default.DocumentEditor_DefaultDateTimeFormat;
        }

        public string Format {
            // Null when nothing is selected or the selected item is not a string.
            get { return list.SelectedItem as string; }
        }

        private void btnDefault_Click(object sender, RoutedEventArgs e) {
            Properties.Settings.Default.DocumentEditor_DefaultDateTimeFormat = this.Format;

            foreach(object value in list.Items) {
                // Containers exist only for realized items; the null ones are skipped, and their
                // bindings evaluate when they are created.
                DependencyObject item = list.ItemContainerGenerator.ContainerFromItem(value);
                if(item != null) {
                    TextBlock label = TreeUtility.FindDescendant<TextBlock>(item);
                    if(label != null) {
                        // Forces the FontWeight binding to re-read its source, so the weight is
                        // recomputed against the newly stored default.
                        BindingExpressionBase expression = BindingOperations.GetBindingExpressionBase(label, TextBlock.FontWeightProperty);
                        if(expression != null) {
                            expression.UpdateTarget();
                        }
                    }
                }
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = true;
        }
    }
}
