/*
 * Window for editing a section. The Section dependency property feeds the list of requirements
 * defined in that section, and the Add and Remove buttons turn the user's choices into batched
 * actions that run through the application controller. The window size is restored from user
 * settings and saved back to them. Values in force when the user presses OK are kept in static
 * fields, and InitializeNewSection applies them to the next new section, so a caller creating a
 * section sets Section first and then calls InitializeNewSection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Interaction logic for SectionPropertiesDialog.xaml
    /// </summary>
    public partial class SectionPropertiesDialog
    {
        /// <summary>
        /// Changing this property rebinds the requirements list through OnSectionChanged.
        /// </summary>
        public static readonly DependencyProperty SectionProperty = DependencyProperty.Register(
            "Section", typeof(SectionFacade), typeof(SectionPropertiesDialog), new FrameworkPropertyMetadata(null, OnSectionChanged));

        /// <summary>
        /// These fields are static, so every instance shares them for the life of the process. Each
        /// stays null until OK is first pressed with a section set, and a null default leaves the
        /// section's own value untouched.
        /// </summary>
        private static bool? mDefaultStartOnNewPage;
        private static bool? mDefaultIsHidden;
        private static bool? mDefaultCombineChildRelations;

        public SectionPropertiesDialog()
        {
            WindowUtility.HideIcon(this);

            InitializeComponent();

            Height = Settings.Default.SectionPropertiesDialog_WindowHeight;
            Width = Settings.Default.SectionPropertiesDialog_WindowWidth;
        }

        public SectionFacade Section
        {
            get { return (SectionFacade)GetValue(SectionProperty); }
            set { SetValue(SectionProperty, value); }
        }

        #region Behaviors

        internal void InitializeNewSection()
        {
            if (Section != null)
            {
                if (mDefaultStartOnNewPage.HasValue)
                {
                    Section.StartOnNewPage = mDefaultStartOnNewPage.Value;
                }

                if (mDefaultIsHidden.HasValue)
                {
                    Section.IsHidden = mDefaultIsHidden.Value;
                }

                if (mDefaultCombineChildRelations.HasValue)
                {
                    Section.CombineChildSectionRelations = mDefaultCombineChildRelations.Value;
                }
            }
        }

        private static void OnSectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SectionPropertiesDialog dlg = (SectionPropertiesDialog)d;
            SectionFacade newValue = (SectionFacade)e.NewValue;
            // The old source is read before it is replaced and disposed only afterwards, so the
            // list box is never left bound to a disposed collection.
            IDisposable disposable = dlg.lstDefinedRequirements.ItemsSource as IDisposable;

            if (newValue != null)
            {
                // A new SortedRequirementCollection is built for each section, and if it is
                // disposable it gets disposed on the next change.
                dlg.lstDefinedRequirements.ItemsSource = new SortedRequirementCollection(newValue.DefinedRequirements);
            }
            else
            {
                dlg.lstDefinedRequirements.ItemsSource = null;
            }

            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        private void btnAdd_Click(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e)
        {
            ApplicationContext context = ContentPane.GetContext(this);

            // Without a section, a context or a controller, the click only moves focus back to the
            // list.
            if (Section != null && context != null && context.Controller != null)
            {
                var dlg = new SelectRequirementWindow(context);
                dlg.Owner = this;

                if (dlg.ShowDialog() == true)
                {
                    // Every chosen requirement becomes one sub-action of a single
                    // TransactionAction, which the controller executes once.
                    var action = new TransactionAction(Properties.Resources.SectionPropertiesDialog_AddRequirement);

                    foreach (Requirement req in dlg.GetSelectedRequirements())
                    {
                        // Requirements already defined in the section are skipped, so choosing 3
                        // where 1 is already defined adds 2 sub-actions.
                        if (!Section.DefinedRequirements.Contains(req))
                        {
                            var subAction = new DefineRequirementInSectionAction();
                            subAction.SectionId = Section.Id;
                            subAction.RequirementId = req.Id;
                            action.AddAction(subAction);
                        }
                    }
                    context.Controller.Execute(action);
                }
            }

            lstDefinedRequirements.Focus();
        }

        private void btnRemove_Click(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e)
        {
            ApplicationContext context = ContentPane.GetContext(this);

            if (Section != null && context != null && context.Controller != null)
            {
                var action = new TransactionAction(Properties.Resources.SectionPropertiesDialog_RemoveRequirement);

                // Each selected list item is cast to Requirement, and all of them are removed in
                // one transaction.
                foreach (Requirement req in lstDefinedRequirements.SelectedItems)
                {
                    var subAction = new UndefineRequirementInSectionAction();
                    subAction.RequirementId = req.Id;
                    subAction.SectionId = Section.Id;
                    action.AddAction(subAction);
                }

                context.Controller.Execute(action);
            }

            lstDefinedRequirements.Focus();
        }

        #endregion

        #region Overrides

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The size is stored before the base call, so it is saved even if a Closing handler
            // cancels the close.
            Settings.Default.SectionPropertiesDialog_WindowHeight = Height;
            Settings.Default.SectionPropertiesDialog_WindowWidth = Width;

            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Spell checking on the name box ends only after the window has fully closed.
            WpfTextBoxAdapter.EndSpellChecking(txtName);
        }

        #endregion

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (Section != null)
            {
                // The current values become the defaults that InitializeNewSection applies to the
                // next new section.
                mDefaultStartOnNewPage = Section.StartOnNewPage;
                mDefaultIsHidden = Section.IsHidden;
                mDefaultCombineChildRelations = Section.CombineChildSectionRelations;
            }

            DialogResult = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtName.SelectAll();
            txtName.Focus();
        }
    }
}
