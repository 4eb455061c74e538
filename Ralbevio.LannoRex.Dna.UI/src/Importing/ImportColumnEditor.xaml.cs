/*
 * Edits one ImportColumn inside a docking pane. Setting Column rebinds the inner grid, and the
 * type list is rebuilt from the project's custom property definitions whenever a project is bound.
 * The conversion and filter buttons let dialogs work on a clone and copy the result back only on
 * confirmation. The type selection handler keeps separators from becoming the chosen type, and
 * writes a chosen type, with the project's custom property it is tied to, back to the column.
 */
namespace Ralbevio.LannoRex.Dna.UI.Importing
{
   using System.ComponentModel.Design;
   using System.Windows;
   using System.Windows.Controls;
   using System.Windows.Controls.Primitives;
   using System.Windows.Data;

   /// <summary>Defines an editor for import columns.</summary>
   internal partial class ImportColumnEditor : ContentPane
   {
      /// <summary>Import column dependency property.</summary>
      public static readonly DependencyProperty ColumnProperty =
         DependencyProperty.Register(
            "Column",
            typeof(ImportColumn),
            typeof(ImportColumnEditor),
            new FrameworkPropertyMetadata(null, OnColumnChanged));

      /// <summary>Initializes a new instance of the ImportColumnEditor class.</summary>
      public ImportColumnEditor()
      {
         this.InitializeComponent();
         // The list is filled without a project first so that it exists before any project is
         // bound.
         this.setColumnTypes(null);
      }

      /// <summary>Gets or sets the column being edited.</summary>
      public ImportColumn Column
      {
         get { return (ImportColumn)GetValue(ColumnProperty); }
         set { SetValue(ColumnProperty, value); }
      }

      /// <summary>Event is fired when the column changes.</summary>
      /// <param name="d">Target of the property being changed.</param>
      /// <param name="e">Arguments of the event.</param>
      private static void OnColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         var value = (ImportColumn)e.NewValue;
         var editor = (ImportColumnEditor)d;
         // The grid, not the pane, receives the column as DataContext, so bindings outside the
         // grid keep the pane's own context.
         editor.grid.DataContext = value;
         editor.selectColumnType();
      }

      /// <summary>Selects the entry of the column's type, the one tied to its custom property when there is one.</summary>
      private void selectColumnType()
      {
         object generic = null;
         object linked = null;
         if (this.Column != null)
         {
            foreach (object entry in this.cboType.Items)
            {
               if (entry is SelectableImportColumnType && ((SelectableImportColumnType)entry).ColumnType == this.Column.ColumnType)
               {
                  var definition = ((SelectableImportColumnType)entry).Definition;
                  if (definition == null)
                  {
                     generic = entry;
                  }
                  else if (definition.Id == this.Column.CustomPropertyId)
                  {
                     linked = entry;
                  }
               }
            }
         }

         this.cboType.SelectedItem = linked ?? generic;
      }

      /// <summary>Binds the pane to a new project.</summary>
      /// <param name="oldProject">Old project.</param>
      /// <param name="project">New project.</param>
      protected override void BindToProject(Project oldProject, Project project)
      {
         this.setColumnTypes(project);
      }

      /// <summary>Updates the possible column types based on the project custom properties.</summary>
      /// <param name="project">New project.</param>
      private void setColumnTypes(Project project)
      {
         this.cboType.Items.Clear();
         // Built-in types come first; the first separator and the project-specific entries appear
         // only when the project defines custom properties.
         this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.None));
         this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.Name));
         this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.Description));
         this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.RequirementType));
         this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.IsDefined));
         this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.Priority));
         this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.Effort));
         this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.Risk));
         if (project != null && project.CustomPropertyDefinitions.Count > 0)
         {
            this.cboType.Items.Add(new ColumnTypeListSeparator());
            foreach (var definition in project.CustomPropertyDefinitions)
            {
               // Each definition becomes a typed entry tied to that definition; property types
               // other than these four are not offered.
               if (definition.PropertyType == CustomPropertyType.Text)
               {
                  this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.CustomText, definition));
               }
               else if (definition.PropertyType == CustomPropertyType.Number)
               {
                  this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.CustomNumber, definition));
               }
               else if (definition.PropertyType == CustomPropertyType.WholeNumber)
               {
                  this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.CustomWholeNumber, definition));
               }
               else if (definition.PropertyType == CustomPropertyType.Boolean)
               {
                  this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.CustomBoolean, definition));
               }
            }
         }

         // The trailing group of custom types carries no definition and is always present.
         this.cboType.Items.Add(new ColumnTypeListSeparator());
         this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.CustomText));
         this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.CustomWholeNumber));
         this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.CustomNumber));
         this.cboType.Items.Add(new SelectableImportColumnType(ImportColumnTypes.CustomBoolean));
         this.selectColumnType();
      }

      /// <summary>Event handler for conversions button.</summary>
      /// <param name="sender">Source of the event.</param>
      /// <param name="e">Event arguments.</param>
      private void btnConversion_Click(object sender, RoutedEventArgs e)
      {
         // The dialog edits a clone, so Cancel leaves the column untouched. On OK the mappings are
         // replaced with fresh clones, so the column shares no mapping objects with the dialog's
         // copy.
         var clone = this.Column.Clone();
         var dialog = new ColumnMappingsDialog(clone) { Owner = Window.GetWindow(this) };
         var result = dialog.ShowDialog();
         if (result ?? false)
         {
            this.Column.ValueMappings.Clear();
            foreach (ValueMapping mapping in clone.ValueMappings)
            {
               this.Column.ValueMappings.Add(mapping.Clone());
            }
         }
      }

      /// <summary>Event handler for filter button.</summary>
      /// <param name="sender">Source of the event.</param>
      /// <param name="e">Event arguments.</param>
      private void btnFilter_Click(object sender, RoutedEventArgs e)
      {
         var clone = this.Column.Clone();
         var dialog = new ColumnFilterDialog(clone.Filter) { Owner = Window.GetWindow(this) };
         var result = dialog.ShowDialog();
         if (result ?? false)
         {
            // Only the clone's filter is edited; CopyFrom moves its state into the column's
            // existing filter object, which stays in place.
            this.Column.Filter.CopyFrom(clone.Filter);
         }
      }

      /// <summary>Event handler for type selection change.</summary>
      /// <param name="sender">Source of the event.</param>
      /// <param name="e">Event arguments.</param>
      private void cboType_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         // Anything other than exactly one added SelectableImportColumnType, such as a separator
         // or a cleared selection, counts as no valid choice.
         var item = e.AddedItems.Count == 1 ? e.AddedItems[0] as SelectableImportColumnType? : null;
         if (item == null)
         {
            Binding storedBinding = null;
            try
            {
               // Assigning SelectedItem from code can replace a one-way binding on it, so the
               // binding is read first and reapplied in finally, even if the assignment throws.
               storedBinding = BindingOperations.GetBinding(this.cboType, Selector.SelectedItemProperty);
               // The previous item is restored when there was one; otherwise the column's current
               // type is selected.
               if (e.RemovedItems.Count == 1)
               {
                  this.cboType.SelectedItem = e.RemovedItems[0];
               }
               else
               {
                  this.cboType.SelectedItem = this.Column.ColumnType;
               }
            }
            finally
            {
               if (storedBinding != null)
               {
                  BindingOperations.SetBinding(this.cboType, Selector.SelectedItemProperty, storedBinding);
               }
            }
         }
         else if (this.Column != null)
         {
            // An entry tied to a custom property of the project maps the column onto it; the
            // others make the import define a new one.
            this.Column.ColumnType = item.Value.ColumnType;
            this.Column.CustomPropertyId = item.Value.Definition != null ? item.Value.Definition.Id : 0;
            if (item.Value.Definition != null)
            {
               this.Column.CustomPropertyName = item.Value.Definition.Name;
            }
         }
      }
   }
}
