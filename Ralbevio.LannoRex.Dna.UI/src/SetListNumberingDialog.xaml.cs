/*
 * Asks whether list numbering should restart and from which number, exposing both as dependency
 * properties for binding. The caller reads RestartListNumbering and FirstNumber after OK sets a
 * true dialog result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Interaction logic for SetListNumberingDialog.xaml
    /// </summary>
    internal partial class SetListNumberingDialog : Window
    {
        public static readonly DependencyProperty RestartListNumberingProperty = DependencyProperty.Register("RestartListNumbering", typeof(bool), typeof(SetListNumberingDialog));
        /// <summary>
        /// Defaults to 1, and the validate callback accepts only positive values, so setting zero
        /// or a negative number throws instead of storing it.
        /// </summary>
        public static readonly DependencyProperty FirstNumberProperty = DependencyProperty.Register("FirstNumber", typeof(int), typeof(SetListNumberingDialog), new FrameworkPropertyMetadata(1), new ValidateValueCallback(OnValidateFirstNumber));

        private static bool OnValidateFirstNumber(object value)
        {
            return ((int)value) > 0;
        }
        
        /// <summary>
        /// Creates an instance of the <see cref="SetListNumberingDialog"/> class.
        /// </summary>
        public SetListNumberingDialog()
        {
            WindowUtility.HideIcon(this);
            InitializeComponent();
        }

        public bool RestartListNumbering
        {
            get { return (bool)this.GetValue(RestartListNumberingProperty); }
            set { this.SetValue(RestartListNumberingProperty, value); }
        }

        public int FirstNumber
        {
            get { return (int)this.GetValue(FirstNumberProperty); }
            set { this.SetValue(FirstNumberProperty, value); }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Disposes the number spinner after the base close handling has run.
            this.udNumber.Dispose();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
