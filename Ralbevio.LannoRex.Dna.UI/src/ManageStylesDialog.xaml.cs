/*
 * Hosts the style list and selects Normal once the window has loaded. Its buttons open
 * EditDocumentStyleDialog to add or edit a style, or run a remove action after confirmation to
 * delete one. The application context is attached before InitializeComponent, so it is already set
 * while the markup is built.
 */
using System.Windows;
using Ralbevio.LannoRex.Dna.Actions;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal partial class ManageStylesDialog : Window
	{
		public ManageStylesDialog(ApplicationContext context)
		{
			WindowUtility.HideIcon(this);

			ContentPane.SetContext(this, context);
			InitializeComponent();

			this.Loaded += this_Loaded;
		}

		/// <summary>
		/// The handler unsubscribes itself, so Normal is preselected only on the first load.
		/// </summary>
		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			this.Loaded -= this_Loaded;

			// select the Normal style
			this.list.SelectedItem = this.Context.Project.GetStandardStyle(StandardStyleId.Normal);
		}

		private ApplicationContext Context
		{
			get { return ContentPane.GetContext(this); }
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		/// <summary>
		/// Starts from a new paragraph-type EditableStyle marked as new. On OK, the style is read
		/// back from the dialog rather than reusing defn. The id returned by
		/// CreateDocumentStyleFromEditableStyle is looked up in the project and selected.
		/// </summary>
		private void btnAddStyle_Click(object sender, RoutedEventArgs e)
		{
			if (Context != null && Context.Controller != null)
			{
				var defn = new EditableStyle(this.Context.Project, true);
				var dialog = new EditDocumentStyleDialog(this.Context);
				dialog.Owner = this;
				dialog.IsNewStyle = true;
				dialog.CurrentEditableStyle = defn;

				if (dialog.ShowDialog() == true)
				{
					defn = dialog.CurrentEditableStyle;

					var newStyle = Context.Project.DocumentStyles.GetById(StyleUtility.CreateDocumentStyleFromEditableStyle(Context, defn));
					this.list.SelectedItem = newStyle;
				}
			}
		}

		/// <summary>
		/// Edits a wrapper around the selected style and, on OK, applies it to the real facade of
		/// that style. Paragraph styles use the call with the extra true argument; character styles
		/// use the shorter form.
		/// </summary>
		private void btnEditStyle_Click(object sender, RoutedEventArgs e)
		{
			var dialog = new EditDocumentStyleDialog(ContentPane.GetContext(this));
			dialog.Owner = this;
			dialog.CurrentEditableStyle = new EditableStyle(this.list.SelectedItem);

			if (dialog.CurrentEditableStyle != null && dialog.ShowDialog() == true)
			{
				var paraStyle = this.list.SelectedItem as ParagraphStyle;
				if (paraStyle != null)
					StyleUtility.ApplyEditableStyle(dialog.CurrentEditableStyle, FacadeSpecifier.RealFacade(FacadeBuilder.GetBindingFacade(paraStyle)), true);
				else
				{
					var charStyle = this.list.SelectedItem as CharacterStyle;
					if (charStyle != null)
						StyleUtility.ApplyEditableStyle(dialog.CurrentEditableStyle, FacadeSpecifier.RealFacade(FacadeBuilder.GetBindingFacade(charStyle)));
				}
			}
		}

		/// <summary>
		/// Standard styles are never deleted. The confirmation defaults to Yes. Character styles
		/// are removed with RemoveCharacterStyleAction, and every other style with
		/// RemoveParagraphStyleAction, both run through the controller.
		/// </summary>
		private void btnDeleteStyle_Click(object sender, RoutedEventArgs e)
		{
			if (Context != null && Context.Controller != null && this.list.SelectedItem != null && !this.list.SelectedItem.IsStandardStyle)
			{
				if (MessageBox.Show(this, Dna.UI.Properties.Resources.Style_ConfirmDelete, Dna.UI.Properties.Resources.DialogTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
				{
					ISystemAction action;
					if (this.list.SelectedItem is CharacterStyle)
						action = new RemoveCharacterStyleAction { Id = this.list.SelectedItem.Id };
					else
						action = new RemoveParagraphStyleAction { Id = this.list.SelectedItem.Id };
					Context.Controller.Execute(action);
				}
			}
		}
	}
}
