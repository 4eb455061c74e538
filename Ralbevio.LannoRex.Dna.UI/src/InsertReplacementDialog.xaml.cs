/*
 * Lets the user pick one placeholder for a generated document and returns it in brace form through
 * SelectedReplacement. The list always starts with two conditional entries that take their text
 * from the custom box. These are followed by the static replacements, sorted without regard to
 * case. Each selection change refreshes the help and example text and decides whether the custom
 * box and OK button are enabled.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Interaction logic for InsertReplacementDialog.xaml
    /// </summary>
    internal partial class InsertReplacementDialog
    {
        public InsertReplacementDialog(ApplicationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            WindowUtility.HideIcon(this);
            InitializeComponent();
            mContext = context;
            // These two entries are added before the sorted ones, so they always sit at indices 0
            // and 1, which SelectedReplacement and the selection handler both rely on.
            lstReplacements.Items.Add("Conditional (single document)");
            lstReplacements.Items.Add("Conditional (comparison)");
            foreach (string replacement in DocumentGenerator.GetStaticReplacements().OrderBy(s => s, StringComparer.CurrentCultureIgnoreCase))
            {
                lstReplacements.Items.Add(replacement);
            }
            lstReplacements.SelectedIndex = mLastSelectedIndex;
            // These lines apply the selection handler's enabling rules to the initial index; for
            // example, index -1 leaves OK disabled, while -1 < 2 keeps the custom box enabled.
            btnOK.IsEnabled = lstReplacements.SelectedIndex >= 0;
            txtCustom.IsEnabled = lstReplacements.SelectedIndex < 2;
        }

        /// <summary>
        /// Gets the selected replacement string.
        /// </summary>
        public string SelectedReplacement
        {
            get
            {
                // With custom text Debug, index 0 gives {(S)Debug} (the doubled braces in the
                // format are literal braces) and index 1 gives {(C)Debug}. Any other entry is just
                // wrapped, so X becomes {X}.
                if (lstReplacements.SelectedIndex == 0)
                {
                    return String.Format(CultureInfo.InvariantCulture, "{{(S){0}}}", txtCustom.Text);
                }
                else if (lstReplacements.SelectedIndex == 1)
                {
                    return String.Format(CultureInfo.InvariantCulture, "{{(C){0}}}", txtCustom.Text);
                }
                return "{" + lstReplacements.SelectedItem + "}";
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (lstReplacements.SelectedIndex >= 0)
            {
                DialogResult = true;
                mLastSelectedIndex = lstReplacements.SelectedIndex;
            }
        }

        private void lstReplacements_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnOK.IsEnabled = lstReplacements.SelectedIndex >= 0;
            if (lstReplacements.SelectedIndex == 0)
            {
                txtCustom.IsEnabled = true;
                txHelp.Text = Properties.Resources.Replacement_ConditionalSingle;
                txExample.Text = String.Empty;
            }
            else if (lstReplacements.SelectedIndex == 1)
            {
                txtCustom.IsEnabled = true;
                txHelp.Text = Properties.Resources.Replacement_ConditionalComparison;
                txExample.Text = String.Empty;
            }
            else
            {
                txtCustom.IsEnabled = false;
                // The context passed to the constructor is used only here, to build a live example
                // for the chosen static replacement.
                string replacementText = lstReplacements.SelectedItem as string;
                txHelp.Text = DocumentGenerator.GetReplacementHelpText(replacementText);
                txExample.Text = DocumentGenerator.GetReplacementExample(replacementText, mContext);
            }
        }

        private ApplicationContext mContext;
        private static int mLastSelectedIndex = -1;
    }
}
