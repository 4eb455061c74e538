/*
 * Shows the requirements defined in the bound Section in the left list and the sections related to
 * it in the right list, and turns user actions on them into controller actions that can be undone.
 * Setting Section, either directly or through coercion when the project changes, runs
 * updateSection, which swaps the requirement collection, points the related-sections collection at
 * the new section and refreshes the image and the Add buttons. BindToProject rebuilds the
 * related-sections collections for each project and then coerces Section again. Edit and add run
 * inside a held transaction that is rolled back when the dialog is cancelled. Add and Remove put
 * all their define or undefine actions into one transaction, so each is a single undo step.
 */
#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.UI.Commands;
#endregion

namespace Ralbevio.LannoRex.Dna.UI
{
    internal partial class RelatedRequirementsPane : ContentPane, IDisposable
    {
        #region Initialization

        public RelatedRequirementsPane()
        {
            InitializeComponent();
            // All six buttons start disabled: updateSection enables Add once a section is set, and
            // the selection handler enables Edit and Remove while the requirements list has a
            // selection.
            btnAdd.IsEnabled =
            btnAdd2.IsEnabled =
            btnRemove.IsEnabled =
            btnEdit.IsEnabled =
            btnRemove2.IsEnabled =
            btnEdit2.IsEnabled = false;
        }

        public void Dispose()
        {
            if (mSortedRelatedSections != null)
            {
                mSortedRelatedSections.Dispose();
            }
            if (mRelatedSections != null)
            {
                mRelatedSections.Dispose();
            }
            var disposable = lstRequirements.ItemsSource as IDisposable;
            lstRequirements.ItemsSource = null;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }


        #endregion


        #region Properties

        public Section Section
        {
            get { return (Section)GetValue(SectionProperty); }
            set { SetValue(SectionProperty, value); }
        }


        #endregion


        #region Event Handling

        private static void OnSectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RelatedRequirementsPane)d).updateSection ((Section)e.NewValue);
        }

        /// <summary>
        /// Runs on every set and on the CoerceValue call in BindToProject; while there is no
        /// context, or when the section's Project differs from the context's project, the value
        /// becomes null, which clears the pane through OnSectionChanged.
        /// </summary>
        private static object OnCoerceSection(DependencyObject d, object baseValue)
        {
            var pane = (RelatedRequirementsPane)d;
            var section = baseValue as Section;

            if (section != null)
            {
                if (pane.Context == null || section.Project != pane.Context.Project)
                {
                    // This object should no longer be selected since we're working in a new project
                    return null;
                }
            }
            return section;
        }

        private void updateSection(Section newSection)
        {
            if (mRelatedSections != null)
            {
                mRelatedSections.Section = newSection;
            }
            // The old list source is captured before the swap and disposed only after the ListBox
            // has been given the new source or null.
            var disposable = lstRequirements.ItemsSource as IDisposable;
            if (newSection != null)
            {
                lstRequirements.ItemsSource = new SortedRequirementCollection(newSection.DefinedRequirements);
            }
            else
            {
                lstRequirements.ItemsSource = null;
            }
            if (disposable != null)
            {
                disposable.Dispose();
            }
            // The sorted collection already follows the new section through
            // mRelatedSections.Section, and is reassigned here because BindToProject may have
            // replaced it.
            lstSections.ItemsSource = mSortedRelatedSections;

            image.Source = Images.MakeSectionImage32(newSection);

            // Add needs a target section; Edit and Remove are left to
            // lstRequirements_SelectionChanged.
            btnAdd.IsEnabled =
            btnAdd2.IsEnabled = (newSection!=null);

            ActiveSection = newSection;
        }

        #endregion


        #region Overrides

        protected override string CalculateTitle()
        {
            return Properties.Resources.RelatedRequirementsPane_Title;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        protected override void BindToProject(Project oldProject, Project project)
        {
            // Update our collections
            var oldRelatedSections = mRelatedSections;
            // With no project both related-sections fields end up null and the sections list is
            // emptied on the next updateSection.
            var newRelatedSections = (project == null) ? null : new RelatedSectionsCollection(project);

            if (mSortedRelatedSections != null)
            {
                mSortedRelatedSections.Dispose();
            }
            if (newRelatedSections != null)
            {
                // The new collection takes the current Section before the sorted wrapper is built
                // on it, and the old collection is disposed only after mRelatedSections points at
                // the new one.
                newRelatedSections.Section = Section;
                mSortedRelatedSections = new SortedSectionCollection(project, newRelatedSections);
            }
            else
            {
                mSortedRelatedSections = null;
            }
            mRelatedSections = newRelatedSections;

            if (oldRelatedSections != null)
            {
                oldRelatedSections.Dispose();
            }

            // If the current section belongs to the previous project it is coerced to null here,
            // and updateSection then pushes null into the new collection.
            CoerceValue(SectionProperty);
        }

        protected override void LoadGlobalSettings()
        {
            if (mColumnManager == null)
            {
                // Created only on the first load; the settings key names the saved width of the
                // requirements column.
                mColumnManager = new GridExpanderManager( mainGrid, colRequirements, colSections, "RelatedRequirements_RequirementListWidth");
            }
        }

        protected override void SaveGlobalSettings()
        {
            // Nothing is saved if settings were never loaded.
            if (mColumnManager != null)
            {
                mColumnManager.SaveSettings();
            }
        }

        #endregion


        #region Event Handling

        private void lstRequirements_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) {
                activateRequirement(); }
        }

        private void lstRequirements_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left) {
                activateRequirement(); }
        }

        private void activateRequirement()
        {
            // With extended selection this is the first selected requirement; only it is edited.
            var requirement = lstRequirements.SelectedItem as Requirement;

            if (Context!=null && Context.Project != null && requirement != null)
            {
                // The held transaction collects every change made while the dialog is open into
                // one undo step.
                var transaction = new MergableTransactionAction(Properties.Resources.Action_EditRequirement);
                bool success = false;
                try
                {
                    Context.Controller.ExecuteHold(transaction);
                    success = true;
                    var requirementDialog = new RequirementPropertiesDialog();
                    ContentPane.SetContext(requirementDialog, Context);
                    requirementDialog.Requirement = new RequirementFacade(requirement);
                    success = Context.ShowDialog(requirementDialog) ?? false;
                }
                finally
                {
                    // Rolls back when the dialog was cancelled, returned null or threw, and also
                    // when it returned true but recorded no actions, so an empty edit leaves no
                    // undo entry.
                    if (!success || !transaction.HasActions)
                    {
                        Context.Controller.UndoTo(transaction);
                    }
                    else
                    {
                        transaction.Seal();
                        Context.Controller.FinishHold();
                    }
                }
            }
        }

        private void lstSections_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) {
                activateSection(); }
        }

        private void lstSections_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left) {
                activateSection(); }
        }

        private void activateSection()
        {
            var section = lstSections.SelectedItem as Section;

            if (section != null)
            {
                // The creator is keyed by the section's Id.
                this.Context.ContentPaneManager.ShowPane(new SectionPaneCreator(section.Id));
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override void InitializeCommands(CommandTable commandTable)
        {
            commandTable.AddCommand(ProjectCommands.ToggleRequirementIsDefined,
                canToggleRequirementIsDefined, executeToggleRequirementIsDefined);
            commandTable.AddCommand(ProjectCommands.AddRequirement, canAddRequirement, executeAddRequirement);
        }

        private bool canAddRequirement(ICommand command, object parameter)
        {
            return (Context != null) && (Context.Project != null) && (this.Section != null);
        }

        /// <summary>
        /// Order matters: the hold starts first, the add action creates the requirement so the
        /// dialog can edit it by its new Id, and on OK the define action, the Seal and the
        /// FinishHold make add, edit and define one undo step. On cancel, UndoTo also removes the
        /// new requirement. The method returns true whenever the preconditions held, even after a
        /// cancel.
        /// </summary>
        private bool executeAddRequirement(ICommand command, object parameter)
        {
            if (Context != null && (Context.Project != null) && (this.Section != null))
            {
                var addRequirementAction = new AddRequirementAction(Context.Project);
                var transaction = new MergableTransactionAction(CommandUtility.GetCommandText(command));
                Context.Controller.ExecuteHold(transaction);
                Context.Controller.Execute(addRequirementAction);
                var requirementDialog = new RequirementPropertiesDialog();
                ContentPane.SetContext(requirementDialog, Context);
                requirementDialog.Requirement = new RequirementFacade(Context.Project.Requirements.GetById(addRequirementAction.Facade.Id));
                if (Context.ShowDialog(requirementDialog) ?? false)
                {
                    // Section is read again after the modal dialog instead of being captured
                    // before it.
                    if (this.Section != null)
                    {
                        var defineAction = new DefineRequirementInSectionAction();
                        defineAction.RequirementId = addRequirementAction.Facade.Id;
                        defineAction.SectionId = this.Section.Id;
                        Context.Controller.Execute(defineAction);
                    }
                    transaction.Seal();
                    Context.Controller.FinishHold();
                }
                else
                {
                    Context.Controller.UndoTo(transaction);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Besides enabling the command only while a requirement is selected, this keeps a
        /// checkable command item showing that requirement's IsDefined value.
        /// </summary>
        private bool canToggleRequirementIsDefined(ICommand command, object parameter)
        {
            var requirement = lstRequirements.SelectedItem as Requirement;

            if (Context!=null && Context.Project != null && requirement != null)
            {
                var checkable = parameter as CheckableCommandParameter;
                if (checkable != null)
                {
                    checkable.IsChecked = requirement.IsDefined;
                }
                return true;
            }
 
            return false;
        }

        private bool executeToggleRequirementIsDefined(ICommand command, object parameter)
        {
            var requirement = lstRequirements.SelectedItem as Requirement;

            if (Context!=null && Context.Project != null && requirement != null)
            {
                // The flip goes through the controller so it can be undone; IsChecked is read back
                // afterwards so it shows the value the action left.
                Context.Controller.Execute(RequirementPropertyActions.IsDefined(requirement, !requirement.IsDefined));

                var checkable = parameter as CheckableCommandParameter;
                if (checkable != null)
                {
                    checkable.IsChecked = requirement.IsDefined;
                }
                return true;
            }
 
            return false;
        }

        private void lstRequirements_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnRemove.IsEnabled =
            btnEdit.IsEnabled =
            btnRemove2.IsEnabled =
            btnEdit2.IsEnabled = (lstRequirements.SelectedItem != null);
        }

        private void lstSections_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnOpen.IsEnabled = (lstSections.SelectedItem != null);
        }

        /// <summary>
        /// Requirements already defined in the section are skipped, so picking three where one is
        /// already defined adds two define actions. All of them are executed as one transaction,
        /// even when it ends up empty.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (Section!=null && Context != null && Context.Controller != null)
            {
                var selectNext = new SelectRequirementWindow(Context);
                if (Context.ShowDialog(selectNext) ?? false)
                {
                    var transaction = new TransactionAction(Properties.Resources.SectionPropertiesDialog_AddRequirement);
                    foreach (var requirement in selectNext.GetSelectedRequirements())
                    {
                        if (!Section.DefinedRequirements.Contains(requirement))
                        {
                            var defineAction = new DefineRequirementInSectionAction();
                            defineAction.SectionId = Section.Id;
                            defineAction.RequirementId = requirement.Id;
                            transaction.AddAction(defineAction);
                        }
                    }
                    Context.Controller.Execute(transaction);
                }
            }
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            var requirement = lstRequirements.SelectedItem as Requirement;
            // The single-item check only makes sure something is selected; the loop then undefines
            // every selected requirement in one transaction.
            if (Section!=null && Context != null && Context.Controller != null && requirement != null)
            {
                var transaction = new TransactionAction(Properties.Resources.SectionPropertiesDialog_RemoveRequirement);
                foreach (Requirement selectedRequirement in lstRequirements.SelectedItems)
                {
                    var defineAction = new UndefineRequirementInSectionAction();
                    defineAction.RequirementId = selectedRequirement.Id;
                    defineAction.SectionId = Section.Id;
                    transaction.AddAction(defineAction);    
                }
                Context.Controller.Execute(transaction);
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            activateRequirement();
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            activateSection();
        }

        #endregion


        #region Fields
        /// <summary>
        /// Created in LoadGlobalSettings and saved in SaveGlobalSettings.
        /// </summary>
        private GridExpanderManager mColumnManager;

        /// <summary>
        /// Related-sections collection for the current project; its Section follows the pane's
        /// Section.
        /// </summary>
        private RelatedSectionsCollection mRelatedSections;
        /// <summary>
        /// Sorted view over mRelatedSections that serves as the sections list's source; it is
        /// rebuilt for each project.
        /// </summary>
        private SortedSectionCollection mSortedRelatedSections;

        /// <summary>
        /// Defaults to null, coerces through OnCoerceSection and runs OnSectionChanged on change.
        /// </summary>
        public static DependencyProperty SectionProperty = DependencyProperty.Register("Section", typeof(Section), typeof(RelatedRequirementsPane), 
            new FrameworkPropertyMetadata((Section)null, OnSectionChanged, OnCoerceSection));
        #endregion
    }
}
