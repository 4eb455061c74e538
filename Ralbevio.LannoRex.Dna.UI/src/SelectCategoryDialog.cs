/*
 * Dialog that lets the user pick a category from a project explorer tree. The constructor gives
 * the tree the application context and re-registers each of the tree's commands on the window
 * itself. Both can-execute and execute are routed through a CommandTunneler built on the tree. The
 * chosen category is read from the tree's selection, and pressing OK or activating an item closes
 * the dialog with a true result. The window size is kept in user settings.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Interaction logic for SelectCategoryDialog.xaml
    /// </summary>
    internal partial class SelectCategoryDialog
    {
        private CommandTunneler mTunneler;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectCategoryDialog"/> class.
        /// </summary>
        /// <param name="context">The current application context.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="context"/> is <see langword="null"/>.
        /// </exception>
        public SelectCategoryDialog(ApplicationContext context)
        {
            if (context == null) throw new ArgumentNullException("context");

            WindowUtility.HideIcon(this);
            InitializeComponent();
            this.Width = Properties.Settings.Default.CategorySelector_WindowWidth;
            this.Height = Properties.Settings.Default.CategorySelector_WindowHeight;

            tree.Context = context;
            mTunneler = new CommandTunneler(tree, null);

            // Only bindings present on the tree at construction are mirrored. Each one gets the
            // window's own handlers, which hand the event arguments to the tunneler.
            foreach (System.Windows.Input.CommandBinding binding in tree.CommandBindings)
            {
                this.CommandBindings.Add(new System.Windows.Input.CommandBinding(binding.Command,
                    new System.Windows.Input.ExecutedRoutedEventHandler(command_Executed),
                    new System.Windows.Input.CanExecuteRoutedEventHandler(command_CanExecute)));
            }
        }

        /// <summary>
        /// Called to determine whether a command can execute based upon its current context.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void command_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            mTunneler.ProcessCanExecute(e);
        }

        /// <summary>
        /// Called to execute a command.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void command_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            mTunneler.ProcessExecute(e);
        }

        /// <summary>
        /// Gets or sets the category that is selected by the user.
        /// </summary>
        /// <value>The category that is selected by the user.</value>
        public Category Category
        {
            // Returns null when the selection is not a Category, including when nothing is
            // selected.
            get { return tree.SelectedItem as Category; }
            set
            {
                // Setting null selects EmptyCategory.Instance instead of clearing the selection.
                if (value != null)
                {
                    tree.SelectedItem = value;
                }
                else
                {
                    tree.SelectedItem = EmptyCategory.Instance;
                }
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The size is saved from the Closing event, whether the dialog ends by OK, by item
            // activation or by the close button.
            Properties.Settings.Default.CategorySelector_WindowHeight = this.Height;
            Properties.Settings.Default.CategorySelector_WindowWidth = this.Width;
        }

        private void tree_ItemActivated(object sender, EventArgs e)
        {
            // Activating an item accepts the current selection just as OK does.
            DialogResult = true;
        }

        private void tree_SelectedItemChanged(object sender, EventArgs e)
        {
        }
    }
}
