/*
 * Edits one requirement, held as a BindingFacade in CurrentRequirement, and lists the sections it
 * appears in. CurrentRequirement is coerced to null unless it belongs to the context's project,
 * and its change callback fills the section list, sets ActiveRequirement and points every
 * custom-property row at the requirement. BindToProject rebuilds the custom-property rows and
 * moves a weak collection-changed listener from the old project's definitions to the new one, so
 * ReceiveWeakEvent can rebuild them when definitions change. The category text comes from a chain:
 * a multi-binding sets Category, whose change callback wraps it in a CategoryInfo that the text
 * block shows.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal sealed partial class EditRequirementPane : ContentPane, IDisposable, IWeakEventListener
	{
		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				WpfTextBoxAdapter.EndSpellChecking(txtName);
				WpfTextBoxAdapter.EndSpellChecking(txtDescription);
				// Passing null unhooks every custom-property row from its listener and facade,
				// empties the list and clears the list box source.
				initializeCustomProperties(null);
			}
		}

		public EditRequirementPane()
		{
			InitializeComponent();
			FocusHelper.SetInitialElement(this, txtName);

			// IsEnabled within the PaneContent is bound to the CurrentRequirement property within the paneContent.
			// This means that if CurrentRequirement is null, then IsEnabled will be false; meaning there will be no editable elements within the edit pane.
			Binding binding = new Binding();
			binding.RelativeSource = RelativeSource.Self;
			binding.Path = new PropertyPath(CurrentRequirementProperty);
			binding.Converter = new Converters.NullToBooleanConverter();
			SetBinding(IsEnabledProperty, binding);

			// CategoryConverter reads its inputs by position (Action, project, requirement
			// category, Action.ParentId), so this order must match it; each binding uses the pane
			// as Source, so a change on any path re-runs the conversion.
			MultiBinding customCategoryBinding = new MultiBinding();
			customCategoryBinding.Converter = new CategoryConverter();
			binding = new Binding("Action");
			binding.Source = this;
			customCategoryBinding.Bindings.Add(binding);
			binding = new Binding("Context.Project");
			binding.Source = this;
			customCategoryBinding.Bindings.Add(binding);
			binding = new Binding("CurrentRequirement.Category");
			binding.Source = this;
			customCategoryBinding.Bindings.Add(binding);
			binding = new Binding("Action.ParentId");
			binding.Source = this;
			customCategoryBinding.Bindings.Add(binding);
			this.SetBinding(CategoryProperty, customCategoryBinding);

			// CategoryInfo is replaced on each Category change, so this binding follows whichever
			// instance is current.
			binding = new Binding("CategoryInfo.DisplayName");
			binding.Source = this;
			txCategory.SetBinding(TextBlock.TextProperty, binding);

			// Created once and only cleared and refilled afterwards, so Dispose and the change
			// callback can always use it.
			mCustomProperties = new ObservableCollection<EditRequirementPaneCustomProperty>();
		}

		/// <summary>
		/// Rebuilds the rows: unhooks the old ones, adds one per definition in the project's order,
		/// then gives each the current requirement's facade if one is set. With a null project it
		/// only clears, leaving the list box empty.
		/// </summary>
		private void initializeCustomProperties(Project project)
		{
			// Initialize the custom properties
			if (mCustomProperties != null && mCustomProperties.Count > 0)
			{
				// Dispose of the old list of custom properties.
				foreach (var prop in mCustomProperties)
				{
					// Old rows are unhooked before Clear so none keeps a listener or the previous
					// requirement's facade.
					prop.RemoveCustomPropertyDefinitionListener();
					prop.SetFacade(null);
				}
			}
			mCustomProperties.Clear();

			if (project == null)
			{
				lstCustomProperties.ItemsSource = null;
				return;
			}

			foreach (var property in project.CustomPropertyDefinitions)
			{
				mCustomProperties.Add(new EditRequirementPaneCustomProperty(property));
			}

			// With no requirement the rows stay without a facade until OnCurrentRequirementChanged
			// supplies one.
			if (CurrentRequirement != null)
			{
				foreach (var prop in mCustomProperties)
				{
					prop.SetFacade(FacadeSpecifier.RealFacade(CurrentRequirement));
				}
			}

			// Reassigned on every rebuild because a null project earlier sets the source to null.
			lstCustomProperties.ItemsSource = mCustomProperties;
		}

		public BindingFacade<Requirement> CurrentRequirement
		{
			get { return (BindingFacade<Requirement>)GetValue(CurrentRequirementProperty); }
			set { SetValue(CurrentRequirementProperty, value); }
		}

		public static readonly DependencyProperty CurrentRequirementProperty =
			DependencyProperty.Register("CurrentRequirement", typeof(BindingFacade<Requirement>), typeof(EditRequirementPane),
				new FrameworkPropertyMetadata(OnCurrentRequirementChanged, OnCoerceCurrentRequirement));

		private static void OnCurrentRequirementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EditRequirementPane pane = (EditRequirementPane)d;

			// Display the current sections
			if (pane.CurrentRequirement != null && pane.CurrentRequirement.Project.Requirements.ContainsId(pane.CurrentRequirement.Id))
			{
				pane.lstSections.ItemsSource = new RequirementSectionCollection(pane.CurrentRequirement.Project.Requirements.GetById(pane.CurrentRequirement.Id));
			}
			else
			{
				pane.lstSections.ItemsSource = null;
			}

			// Do this regardless, because of the important side-effect that we want to null out
			// the ActiveRequirement for a requirement which only exists in a different action.
			if (pane.Context != null && pane.Context.Project != null && pane.CurrentRequirement != null
				&& pane.CurrentRequirement.Project == pane.Context.Project)
			{
				// ActiveRequirement is only updated when the Id exists in the context's project;
				// otherwise it keeps its previous value while the rows still get the new facade.
				if (pane.Context.Project.Requirements.ContainsId(pane.CurrentRequirement.Id))
				{
					pane.ActiveRequirement = pane.Context.Project.Requirements.GetById(pane.CurrentRequirement.Id);
				}

				// Set the custom properties facades
				foreach (var prop in pane.mCustomProperties)
				{
					prop.SetFacade(FacadeSpecifier.RealFacade(pane.CurrentRequirement));
				}
			}
			else
			{
				pane.ActiveRequirement = null;
			}
		}

		/// <summary>
		/// A non-null requirement survives only with a context and the same project as the context;
		/// null passes through. BindToProject re-runs this, so switching projects clears a
		/// requirement of the old one.
		/// </summary>
		private static object OnCoerceCurrentRequirement(DependencyObject d, object baseValue)
		{
			EditRequirementPane pane = (EditRequirementPane)d;
			BindingFacade<Requirement> requirement = baseValue as BindingFacade<Requirement>;
			if (requirement != null)
			{
				if (pane.Context == null || requirement.Project != pane.Context.Project)
				{
					return null;
				}
			}
			return requirement;
		}

		/// <summary>
		/// Private target of the category multi-binding; its change callback keeps CategoryInfo in
		/// step.
		/// </summary>
		private static readonly DependencyProperty CategoryProperty =
			DependencyProperty.Register("Category", typeof(Category), typeof(EditRequirementPane),
				new FrameworkPropertyMetadata(OnCategoryChanged));

		private static void OnCategoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((EditRequirementPane)d).OnCategoryChanged(e);
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		private void OnCategoryChanged(DependencyPropertyChangedEventArgs e)
		{
			Category newCategory = (Category)e.NewValue;
			// The new CategoryInfo is stored before the old one is disposed, so the text block
			// moves to the new object before the old one is torn down.
			CategoryInfo oldInfo = (CategoryInfo)GetValue(CategoryInfoProperty);
			SetValue(CategoryInfoProperty, new CategoryInfo(newCategory));

			if (oldInfo != null)
			{
				oldInfo.Dispose();
			}
		}

		/// <summary>
		/// Holds the CategoryInfo that txCategory binds to; each replaced instance is disposed by
		/// OnCategoryChanged.
		/// </summary>
		private static readonly DependencyProperty CategoryInfoProperty =
			 DependencyProperty.Register("CategoryInfo", typeof(CategoryInfo), typeof(EditRequirementPane));

		protected override string CalculateTitle()
		{
			return Properties.Resources.EditRequirementPane_Title;
		}

		protected override string CalculateDescription()
		{
			return Properties.Resources.EditRequirementPane_Description;
		}

		protected override System.Windows.Media.ImageSource CalculateImageSource()
		{
			return Images.Requirement;
		}

		/// <summary>
		/// Order matters: the old listener is removed, rows are rebuilt for the new project, the
		/// new listener is added, and only then is CurrentRequirement re-coerced, which may null it
		/// and fire OnCurrentRequirementChanged.
		/// </summary>
		protected override void BindToProject(Project oldProject, Project project)
		{
			if (oldProject != null)
			{
				// Stops rebuilds driven by a project the pane no longer shows.
				System.Collections.Specialized.CollectionChangedEventManager.RemoveListener(oldProject.CustomPropertyDefinitions, this);
			}

			initializeCustomProperties(project);

			if (project != null)
			{
				System.Collections.Specialized.CollectionChangedEventManager.AddListener(project.CustomPropertyDefinitions, this);
			}

			CoerceValue(CurrentRequirementProperty);
		}

		protected override void LoadGlobalSettings()
		{
			// Created once, on the first settings load; later calls keep the same instance.
			if (mColumnManager == null)
			{
				mColumnManager = new GridExpanderManager(gridDescription, colSections, colDescription, "RequirementEditor_SectionListWidth");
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

		private GridExpanderManager mColumnManager;

		/// <summary>
		/// Outside an AddRequirementAction it returns the requirement's own category. During one it
		/// looks up Action.ParentId in the project's categories instead: ParentId 7 with category 7
		/// present gives that category; no id, no project or no match gives null. Any value count
		/// other than four returns Binding.DoNothing, leaving Category unchanged.
		/// </summary>
		private class CategoryConverter : IMultiValueConverter
		{
			public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				if (values != null && values.Length == 4)
				{
					Dna.Actions.AddRequirementAction action = values[0] as Dna.Actions.AddRequirementAction;
					Project project = values[1] as Project;
					Category category = values[2] as Category;
					// The as cast yields null for any value that is not a boxed long, such as an
					// unresolved binding path.
					Nullable<long> id = values[3] as Nullable<long>;

					// If we're not in an add context, then just return the real category.
					if (action == null)
					{
						return category;
					}

					// TryGetById writes to category, so in this branch the requirement's own
					// category is never returned.
					if (id != null && project != null && project.Categories.TryGetById(id.Value, out category))
					{
						return category;
					}

					return null;
				}
				return Binding.DoNothing;
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
			{
				// The binding is one-way, so converting back is not supported.
				throw new NotSupportedException();
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override void InitializeCommands(CommandTable commandTable)
		{
			commandTable.AddCommand(Commands.ProjectCommands.EditSection,
				canEditSection,
				executeEditSection);

			commandTable.AddCommand(Commands.ProjectCommands.RemoveRequirementFromSection,
				canRemoveRequirementFromSection,
				executeRemoveRequirementFromSection);

			commandTable.AddCommand(Commands.ProjectCommands.SectionProperties,
				canSectionProperties,
				executeSectionProperties);
		}

		private bool canEditSection(ICommand command, object parameter)
		{
			return (CurrentRequirement != null && lstSections.SelectedItem != null);
		}

		private bool executeEditSection(ICommand command, object parameter)
		{
			if (CurrentRequirement != null && lstSections.SelectedItem != null)
			{
				// Passes the project's Requirement looked up by Id, not the facade.
				NavigationUtility.EditSection(Context.ContentPaneManager, (Section)lstSections.SelectedItem,
					Context.Project.Requirements.GetById(CurrentRequirement.Id));
				return true;
			}
			return false;
		}

		private bool canRemoveRequirementFromSection(ICommand command, object parameter)
		{
			return (CurrentRequirement != null && lstSections.SelectedItem != null);
		}

		private bool executeRemoveRequirementFromSection(ICommand command, object parameter)
		{
			if (CurrentRequirement != null && lstSections.SelectedItem != null)
			{
				// Unlinking runs an UndefineRequirementInSectionAction with the requirement and
				// section ids through the context's controller.
				var action = new Dna.Actions.UndefineRequirementInSectionAction();
				action.RequirementId = CurrentRequirement.Id;
				action.SectionId = ((Section)lstSections.SelectedItem).Id;
				Context.Controller.Execute(action);
				return true;
			}
			return false;
		}

		private bool canSectionProperties(ICommand command, object parameter)
		{
			return (CurrentRequirement != null && lstSections.SelectedItem != null);
		}

		private bool executeSectionProperties(ICommand command, object parameter)
		{
			if (CurrentRequirement != null && lstSections.SelectedItem != null)
			{
				SectionPropertiesDialog dialog = new SectionPropertiesDialog();
				ContentPane.SetContext(dialog, Context);
				dialog.Section = FacadeSpecifier.RealFacade(FacadeBuilder.GetBindingFacade<Section>((Section)lstSections.SelectedItem));

				Window window = Window.GetWindow(this);
				// Inside MainWindow the dialog is shown through the context; in any other window
				// that window becomes its owner and it is shown modally.
				if (window is MainWindow)
				{
					Context.ShowDialog(dialog);
				}
				else
				{
					dialog.Owner = window;
					dialog.ShowDialog();
				}
				return true;
			}
			return false;
		}

		private void lstSections_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Going through the EditSection command with this pane as target makes the
			// double-click obey canEditSection.
			if (Commands.ProjectCommands.EditSection.CanExecute(this, null))
			{
				Commands.ProjectCommands.EditSection.Execute(this, null);
			}
		}

		private void btnEditCategory_Click(object sender, RoutedEventArgs e)
		{
			if (CurrentRequirement == null)
			{
				return;
			}

			SelectCategoryDialog dialog = new SelectCategoryDialog(Context);
			dialog.Category = CurrentRequirement.RealFacade().Category;
			// The Id is checked again after the dialog closes, since the requirement may have left
			// the project while it was open; only then is the category change executed as an
			// action.
			if (Context.ShowDialog(dialog) == true && Context.Project.Requirements.ContainsId(CurrentRequirement.Id))
			{
				ISystemAction action = Dna.Actions.RequirementPropertyActions.Category(
					Context.Project.Requirements.GetById(CurrentRequirement.Id), dialog.Category);
				Context.Controller.Execute(action);
			}
		}

		private void ContentPane_Loaded(object sender, RoutedEventArgs e)
		{
			Keyboard.Focus(txtName);
		}

		// This code detects the following scenario:
		// 1. you are editing a requirement and there are custom properties.
		// 2. custom properties are updated.
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			// Only collection changes on the current project's definition list are handled; any
			// such change rebuilds all rows so added, removed or reordered definitions show.
			if (managerType == typeof(System.Collections.Specialized.CollectionChangedEventManager)
				&& sender == Context.Project.CustomPropertyDefinitions)
			{
				initializeCustomProperties(Context.Project);
				return true;
			}
			return false;
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		private void btnDefineCustomProperties_Click(object sender, RoutedEventArgs e)
		{
			// The dialog opens on its custom properties tab; any change it makes to the definition
			// list reaches this pane through ReceiveWeakEvent.
			if (Context != null)
			{
				ProjectPropertiesDialog dialog = new ProjectPropertiesDialog(Context);
				dialog.SelectCustomPropertiesTab();
				Context.ShowDialog(dialog, Properties.Resources.Project_EditProperties);
			}
		}

		/// <summary>
		/// One row per definition of the bound project, in project order; reused for the pane's
		/// lifetime.
		/// </summary>
		private ObservableCollection<EditRequirementPaneCustomProperty> mCustomProperties;
	}

	/// <summary>
	/// Extension methods that downcast a BindingFacade&lt;T&gt; to its concrete facade type; the
	/// cast throws InvalidCastException when the facade is of another type, and a null facade
	/// yields null.
	/// </summary>
	internal static class FacadeSpecifier
	{
		public static CategoryFacade RealFacade(this BindingFacade<Category> facade)
		{
			return (CategoryFacade)facade;
		}

		public static RequirementFacade RealFacade(this BindingFacade<Requirement> facade)
		{
			return (RequirementFacade)facade;
		}

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public static SectionFacade RealFacade(this BindingFacade<Section> facade)
		{
			return (SectionFacade)facade;
		}

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public static TextPropertyDefinitionFacade RealFacade(this BindingFacade<TextPropertyDefinition> facade)
		{
			return (TextPropertyDefinitionFacade)facade;
		}

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public static NumberPropertyDefinitionFacade RealFacade(this BindingFacade<NumberPropertyDefinition> facade)
		{
			return (NumberPropertyDefinitionFacade)facade;
		}

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public static BooleanPropertyDefinitionFacade RealFacade(this BindingFacade<BooleanPropertyDefinition> facade)
		{
			return (BooleanPropertyDefinitionFacade)facade;
		}

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		public static WholeNumberPropertyDefinitionFacade RealFacade(this BindingFacade<WholeNumberPropertyDefinition> facade)
		{
			return (WholeNumberPropertyDefinitionFacade)facade;
		}

		public static CharacterStyleFacade RealFacade(this BindingFacade<CharacterStyle> facade)
		{
			return (CharacterStyleFacade)facade;
		}

		public static ParagraphStyleFacade RealFacade(this BindingFacade<ParagraphStyle> facade)
		{
			return (ParagraphStyleFacade)facade;
		}
	}
}
