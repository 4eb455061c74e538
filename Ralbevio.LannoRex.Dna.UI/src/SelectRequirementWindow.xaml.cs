/*
 * Lists the project's requirements in a read-only, sortable grid and lets the user pick one or
 * several. The constructor builds four fixed columns, fills the grid from a requirement provider
 * (all requirements unless one is given) and restores the sort order saved in settings. Searching
 * swaps in a new collection view over either a global text search or all requirements again. Picks
 * are grid facades, which are resolved back to project requirements by Id. On closing, the window
 * size and the current view's sort order are stored in settings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Xceed.Wpf.DataGrid;
using System.ComponentModel;
using System.Windows.Controls;
using Ralbevio.LannoRex.Dna.UI.Controls;
using Ralbevio.LannoRex.Dna.UI.Properties;
using Xceed.Wpf.DataGrid.Views;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;


namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Interaction logic for SelectRequirementWindow.xaml
    /// </summary>
    internal partial class SelectRequirementWindow : Window
    {
        private ApplicationContext mContext;
        private Project mProject;
        private Requirement mSelectedRequirement;

        public SelectRequirementWindow(ApplicationContext context) : this(context, null)
        {
            
        }

        /// <summary>
        /// Throws ArgumentNullException for a null context. A null provider falls back to listing
        /// all requirements.
        /// </summary>
        public SelectRequirementWindow(ApplicationContext context, RequirementProvider provider)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            WindowUtility.HideIcon(this);
            InitializeComponent();
            this.Height = Settings.Default.SelectRequirement_WindowHeight;
            this.Width = Settings.Default.SelectRequirement_WindowWidth;

            this.mContext = context;
            this.mProject = context.Project;
            var tableview = new TableflowView();
            this.grid.View = tableview;
            tableview.ColumnStretchMode = ColumnStretchMode.None;
            tableview.ShowFixedColumnSplitter = false;

            var col = ColumnHelper.EnsureColumn(this.grid, "Id");
            ColumnHelper.ResetWidth(col);
            col.ReadOnly = true;
            this.grid.Columns.Add(col);

            col = ColumnHelper.EnsureColumn(this.grid, "Name");
            ColumnHelper.ResetWidth(col);
            // The Name column keeps its reset width as a minimum and then takes a star width, so
            // it absorbs the spare width while the other three columns stay at their reset widths.
            col.MinWidth = (double)col.Width;
            col.Width = new ColumnWidth(1.0, ColumnWidthUnitType.Star);
            col.ReadOnly = true;
            this.grid.Columns.Add(col);

            col = ColumnHelper.EnsureColumn(this.grid, "_Category");
            ColumnHelper.ResetWidth(col);
            col.ReadOnly = true;
            this.grid.Columns.Add(col);

            col = ColumnHelper.EnsureColumn(this.grid, "DateCreated");
            ColumnHelper.ResetWidth(col);
            col.ReadOnly = true;
            this.grid.Columns.Add(col);

            if (provider == null)
            {
                provider = new AllRequirementsProvider(this.mContext);
            }
            this.grid.ItemsSource = new DataGridCollectionView(new FlatRequirementView(this.mProject, provider));
            this.grid.ContextMenu = null;
            // Saved sorts replace the view's default ones in their saved order; with no saved
            // sorts the view keeps its defaults.
            if (Settings.Default.SelectRequirement_Sorts != null)
            {
                var view = (DataGridCollectionView)this.grid.ItemsSource;
                view.SortDescriptions.Clear();
                foreach (var info in Settings.Default.SelectRequirement_Sorts)
                {
                    view.SortDescriptions.Add(new SortDescription(info.Column, info.Direction));
                }
            }
        }
        

        public Requirement SelectedRequirement
        {
            get { return this.mSelectedRequirement; }
        }

        /// <summary>
        /// Returns an array the same length and order as the grid's selection, with each selected
        /// facade's Id resolved through the project's requirement collection.
        /// </summary>
        public IEnumerable<Requirement> GetSelectedRequirements()
        {
            Requirement[] requirements = new Requirement[this.grid.SelectedItems.Count];
            for (int i = 0; i < requirements.Length; i++)
            {
                requirements[i] = this.mContext.Project.Requirements.GetById(
                    ((RequirementFacade)this.grid.SelectedItems[i]).Id);
            }
            return requirements;
        }

        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when nothing is selected. Otherwise only the grid's SelectedItem is
            // stored, and GetSelectedRequirements covers multiple picks.
            if (this.grid.SelectedItems.Count > 0)
            {
                this.mSelectedRequirement = this.mContext.Project.Requirements.GetById(((RequirementFacade)this.grid.SelectedItem).Id);
                this.DialogResult = true;
                this.Close();
            }
        }

        void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            this.search();
        }

        void btnClear_Click(object sender, RoutedEventArgs e)
        {
            this.txtSearch.Clear();
            this.search();
        }

        /// <summary>
        /// Each call builds a fresh collection view. Empty text, for example after Clear, lists
        /// every requirement again.
        /// </summary>
        private void search()
        {
            if (!String.IsNullOrEmpty(this.txtSearch.Text))
            {
                var searchText = this.txtSearch.Text;
                this.grid.ItemsSource = new DataGridCollectionView(new FlatRequirementView(this.mProject,
                                                                new GlobalSearchRequirementProvider(this.mProject,
                                                                    searchText)));
            }
            else
            {
                this.grid.ItemsSource = new DataGridCollectionView(new FlatRequirementView(this.mProject,
                                                                new AllRequirementsProvider(this.mContext)));
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // save window size
            Settings.Default.SelectRequirement_WindowHeight = this.Height;
            Settings.Default.SelectRequirement_WindowWidth = this.Width;
            // Sorts are read from whichever view is current at closing, including one built by a
            // search.
            var view = this.grid.ItemsSource as DataGridCollectionView;
            if (view != null)
            {
                if (Settings.Default.SelectRequirement_Sorts == null)
                {
                    Settings.Default.SelectRequirement_Sorts = new GridSortInfoCollection();
                }
                // Clearing first means the stored list mirrors the current sort order exactly,
                // with no leftovers from an earlier session.
                Settings.Default.SelectRequirement_Sorts.Clear();
                for (int i = 0; i < view.SortDescriptions.Count; i++)
                {
                    var desc = view.SortDescriptions[i];
                    Settings.Default.SelectRequirement_Sorts.Add(new GridSortInfo(desc.PropertyName, desc.Direction));
                }
            }
        }
    }
}
