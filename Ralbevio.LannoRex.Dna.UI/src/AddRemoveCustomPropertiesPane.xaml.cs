/*
 * Lists the current project's custom property definitions. Commands add text, whole-number, number
 * and boolean definitions, delete the selected definition, or move it up or down. Every change is
 * built as an action object and run through Context.Controller, after which the pane reselects the
 * affected definition. The SelectedItem dependency property and the list box selection feed each
 * other: the list box handler sets the property, the property's changed callback sets the list
 * box, and coercion rejects items the list does not contain.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Ralbevio.LannoRex.Dna.UI.Commands;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Interaction logic for AddRemoveCustomPropertiesPane.xaml
	/// </summary>
	internal partial class AddRemoveCustomPropertiesPane : ContentPane
	{
		public AddRemoveCustomPropertiesPane()
		{
			InitializeComponent();
			FocusHelper.SetInitialElement(this, listBox);
		}

		#region SelectedItem Dependency Property

		/// <summary>
		/// <see cref="SelectedItemProperty"/>.
		/// </summary>
		public CustomPropertyDefinition SelectedItem
		{

			get { return (CustomPropertyDefinition)GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		/// <summary>
		/// <see cref="SelectedItemProperty"/>
		/// </summary>
		public static readonly DependencyProperty SelectedItemProperty =
			DependencyProperty.Register("SelectedItem", typeof(CustomPropertyDefinition), typeof(AddRemoveCustomPropertiesPane),
			new FrameworkPropertyMetadata(OnSelectedItemChanged, OnCoerceSelectedItem));

		private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AddRemoveCustomPropertiesPane pane = (AddRemoveCustomPropertiesPane)d;
			// When the change came from the list box, this writes back the same item, and
			// listBox_SelectionChanged skips setting SelectedItem when it already matches, so the
			// sync does not loop.
			pane.listBox.SelectedItem = e.NewValue;
		}

		private static Object OnCoerceSelectedItem(DependencyObject d, Object baseValue)
		{
			AddRemoveCustomPropertiesPane pane = (AddRemoveCustomPropertiesPane)d;
			// Only items in the list are accepted; any other value, such as a definition outside
			// the bound project, is replaced by the list box's current selection, which may be
			// null.
			if (pane.listBox.Items.Contains(baseValue))
				return baseValue;
			return pane.listBox.SelectedItem;
		}

		#endregion

		#region Private Stuff
#pragma warning disable 1591

		private CustomPropertyDefinition getSelectedItem()
		{
			// Without a project, the pane reports no selection even if the list box still holds
			// one.
			if (this.Context == null || this.Context.Project == null)
				return null;
			return listBox.SelectedItem as CustomPropertyDefinition;
		}

		private void listBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			CustomPropertyDefinition item = getSelectedItem();
			if (item != SelectedItem)
				SelectedItem = item;
		}

		#endregion
		#region ContentPane stuff

		protected override void BindToProject(Project oldProject, Project project)
		{
			if (project == null)
				listBox.ItemsSource = null;
			else
				listBox.ItemsSource = project.CustomPropertyDefinitions;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override void InitializeCommands(CommandTable commandTable)
		{
			commandTable.AddCommand(ProjectCommands.AddTextPropertyDefinition, canAddPropertyDefinition, executeAddTextPropertyDefinition);
			commandTable.AddCommand(ProjectCommands.AddWholeNumberPropertyDefinition, canAddPropertyDefinition, executeAddWholeNumberPropertyDefinition);
			commandTable.AddCommand(ProjectCommands.AddNumberPropertyDefinition, canAddPropertyDefinition, executeAddNumberPropertyDefinition);
			commandTable.AddCommand(ProjectCommands.AddBooleanPropertyDefinition, canAddPropertyDefinition, executeAddBooleanPropertyDefinition);
			commandTable.AddCommand(ProjectCommands.DeletePropertyDefinition, canDeletePropertyDefinition, executeDeletePropertyDefinition);
			commandTable.AddCommand(ComponentCommands.MoveUp, canMoveUp, executeMoveUp);
			commandTable.AddCommand(ComponentCommands.MoveDown, canMoveDown, executeMoveDown);
		}
		#region Add

		private bool canAddPropertyDefinition(ICommand command, object parameter)
		{
			ICheckableCommandParameter checkable = parameter as ICheckableCommandParameter;
			if (checkable != null)
			{
				// All add commands share this check; only the command the add button currently
				// runs is shown as checked, so the popup marks the type added last.
				checkable.IsChecked = (command == addButton.Command);
				checkable.Handled = true;
			}
			return Context.Project != null;
		}

		private bool executeAddTextPropertyDefinition(ICommand command, object parameter)
		{
			if (Context.Project == null)
				return false;

			Actions.AddTextPropertyDefinitionAction action = new Actions.AddTextPropertyDefinitionAction(Context.Project);
			// The new definition is named before the action runs, using a resource format with the
			// facade's Id as its argument.
			FacadeSpecifier.RealFacade(action.Facade).Name = String.Format(CultureInfo.CurrentCulture, Properties.Resources.AddCustomProperty_NewPropertyName, action.Facade.Id);
			addPropertyDefinition(command, parameter, action);
			// The added definition is looked up again by Id in the project's list and selected;
			// setting the list box raises SelectionChanged, which updates SelectedItem.
			listBox.SelectedItem = Context.Project.CustomPropertyDefinitions.GetById(action.Facade.Id);
			return true;
		}

		private bool executeAddWholeNumberPropertyDefinition(ICommand command, object parameter)
		{
			if (Context.Project == null)
				return false;

			Actions.AddWholeNumberPropertyDefinitionAction action = new Actions.AddWholeNumberPropertyDefinitionAction(Context.Project);
			FacadeSpecifier.RealFacade(action.Facade).Name = String.Format(CultureInfo.CurrentCulture, Properties.Resources.AddCustomProperty_NewPropertyName, action.Facade.Id);
			addPropertyDefinition(command, parameter, action);
			listBox.SelectedItem = Context.Project.CustomPropertyDefinitions.GetById(action.Facade.Id);
			return true;
		}

		private bool executeAddNumberPropertyDefinition(ICommand command, object parameter)
		{
			if (Context.Project == null)
				return false;

			Actions.AddNumberPropertyDefinitionAction action = new Actions.AddNumberPropertyDefinitionAction(Context.Project);
			FacadeSpecifier.RealFacade(action.Facade).Name = String.Format(CultureInfo.CurrentCulture, Properties.Resources.AddCustomProperty_NewPropertyName, action.Facade.Id);
			addPropertyDefinition(command, parameter, action);
			// Setting SelectedItem directly goes through coercion, which accepts the definition
			// once it is in the bound list, and the changed callback then selects it in the list
			// box.
			SelectedItem = Context.Project.CustomPropertyDefinitions.GetById(action.Facade.Id);
			return true;
		}

		private bool executeAddBooleanPropertyDefinition(ICommand command, object parameter)
		{
			if (Context.Project == null)
				return false;

			Actions.AddBooleanPropertyDefinitionAction action = new Actions.AddBooleanPropertyDefinitionAction(Context.Project);
			FacadeSpecifier.RealFacade(action.Facade).Name = String.Format(CultureInfo.CurrentCulture, Properties.Resources.AddCustomProperty_NewPropertyName, action.Facade.Id);
			addPropertyDefinition(command, parameter, action);
			SelectedItem = Context.Project.CustomPropertyDefinitions.GetById(action.Facade.Id);
			return true;
		}

		private void addPropertyDefinition(System.Windows.Input.ICommand command, object parameter, ISystemAction action)
		{
			ICheckableCommandParameter checkable = parameter as ICheckableCommandParameter;
			if (checkable != null)
			{
				checkable.IsChecked = true;
				checkable.Handled = true;
			}
			// The add button takes on the command just used, so pressing the button again adds the
			// same type and canAddPropertyDefinition shows that command as checked.
			addButton.Command = command;
			Context.Controller.Execute(action);
		}

		#endregion
		#region Delete

		private bool canDeletePropertyDefinition(ICommand command, object parameter)
		{
			// Deletion is enabled whenever a definition is selected.
			return SelectedItem != null;
		}

		private bool executeDeletePropertyDefinition(ICommand command, object parameter)
		{
			CustomPropertyDefinition item = SelectedItem;
			if (item == null)
				return false;

			Actions.RemoveCustomPropertyDefinitionAction action = new Actions.RemoveCustomPropertyDefinitionAction();
			// The action identifies the definition by its Id rather than by the object reference.
			action.Id = item.Id;
			Context.Controller.Execute(action);
			return true;
		}

		#endregion
		#region MoveUp

		private bool canMoveUp(ICommand command, object parameter)
		{
			CustomPropertyDefinition item = SelectedItem;
			// Requiring an index above 0 excludes the first definition, and also any definition
			// not in the list, for which IndexOf returns -1.
			return item != null && (Context.Project != null) && Context.Project.CustomPropertyDefinitions.IndexOf(item) > 0;
		}

		private bool executeMoveUp(ICommand command, object parameter)
		{
			if (Context.Project == null)
				return false;

			CustomPropertyDefinition item = SelectedItem;
			if (item != null)
			{
				Int32 oldIndex = Context.Project.CustomPropertyDefinitions.IndexOf(item);
				if (oldIndex > 0)
				{
					Actions.MoveCustomPropertyDefinitionAction action = new Actions.MoveCustomPropertyDefinitionAction();
					action.Id = item.Id;
					// For example, a definition at index 2 gets NewIndex 1, which puts it above
					// the one that was at index 1.
					action.NewIndex = oldIndex - 1;
					Context.Controller.Execute(action);
					// Reassigning keeps the moved definition selected if the move changed the list
					// box selection, which the selection handler would have copied into
					// SelectedItem.
					SelectedItem = item;
					return true;
				}
			}
			return false;
		}

		#endregion
		#region MoveDown

		private bool canMoveDown(ICommand command, object parameter)
		{
			CustomPropertyDefinition item = SelectedItem;
			// For example, with 3 definitions, the one at index 2 is last and cannot move down.
			return item != null && (Context.Project != null) && Context.Project.CustomPropertyDefinitions.IndexOf(item) < Context.Project.CustomPropertyDefinitions.Count - 1;
		}

		private bool executeMoveDown(ICommand command, object parameter)
		{
			if (Context.Project == null)
				return false;

			CustomPropertyDefinition item = SelectedItem;
			if (item != null)
			{
				Int32 oldIndex = Context.Project.CustomPropertyDefinitions.IndexOf(item);
				if (oldIndex < Context.Project.CustomPropertyDefinitions.Count - 1)
				{
					Actions.MoveCustomPropertyDefinitionAction action = new Actions.MoveCustomPropertyDefinitionAction();
					action.Id = item.Id;
					// NewIndex is one past the old index, so a definition at index 0 moves to 1.
					action.NewIndex = oldIndex + 1;
					Context.Controller.Execute(action);
					SelectedItem = item;
					return true;
				}
			}
			return false;
		}

		#endregion
#pragma warning restore
		#endregion
	}
}
