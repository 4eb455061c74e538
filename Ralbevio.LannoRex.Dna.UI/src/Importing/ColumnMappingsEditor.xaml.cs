/*
 * Edits the value mappings of one ImportColumn in a grid whose rows pair an original value with a
 * mapped value. Setting Column makes the column the grid's DataContext, so the grid lists its
 * ValueMappings, while the mapped-value cells take their display and edit templates from the
 * column's type. The Add and Remove buttons, or the Insert and Delete keys, add a mapping seeded
 * with the type's default value or remove the selected one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.DataGrid;

namespace Ralbevio.LannoRex.Dna.UI.Importing
{
	/// <summary>
	/// Provides an editor for a column and its value mappings.
	/// </summary>
	public partial class ColumnMappingsEditor : UserControl
	{
		#region Dependency Properties

		/// <summary>
		/// Any change to this property runs OnColumnChanged, which points the grid at the new
		/// column.
		/// </summary>
		public static readonly DependencyProperty ColumnProperty =
			DependencyProperty.Register("Column", typeof(ImportColumn), typeof(ColumnMappingsEditor),
			new FrameworkPropertyMetadata((ImportColumn)null, OnColumnChanged));

		#endregion //Dependency Properties

		#region Methods

		#region Constructor

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public ColumnMappingsEditor()
		{
			InitializeComponent();

			#region Horrible ListBox-like behaviour simulator

			// Bind CellEditor template to Column.ColumnType.ValueEditorTemplate
			CellEditor editor = (CellEditor)FindResource("ValueEditor");
			// The binding uses this control as its source and a path through Column, so the
			// templates follow every replacement of Column; while Column is null the path resolves
			// to nothing.
			Binding bind = new Binding();
			bind.Source = this;
			bind.Path = new PropertyPath("Column.ColumnType.ValueEditorTemplate");
			BindingOperations.SetBinding(editor, CellEditor.EditTemplateProperty, bind);

			// Bind cell template to Column.ColumnType.GridCellContentTemplate
			bind = new Binding();
			bind.Source = this;
			bind.Path = new PropertyPath("Column.ColumnType.GridCellContentTemplate");
			BindingOperations.SetBinding(colMappedValue, ColumnBase.CellContentTemplateProperty, bind);

			// Do stuff with TextBoxes
			Style style = new Style(typeof(TextBox));
			style.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness()));
			style.Setters.Add(new Setter(TextBox.MarginProperty, new Thickness()));
			style.Setters.Add(new Setter(TextBox.PaddingProperty, new Thickness()));
			style.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.Transparent));
			Resources.Add(typeof(TextBox), style);

			// Do stuff with ComboBoxes
			style = new Style(typeof(ComboBox));
			style.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness()));
			style.Setters.Add(new Setter(TextBox.MarginProperty, new Thickness()));
			style.Setters.Add(new Setter(TextBox.PaddingProperty, new Thickness()));
			style.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.Transparent));
			Resources.Add(typeof(ComboBox), style);

			// Do this with CheckBoxes (they don't look as bad already)
			style = new Style(typeof(CheckBox));
			style.Setters.Add(new Setter(TextBox.MarginProperty, new Thickness()));
			style.Setters.Add(new Setter(TextBox.PaddingProperty, new Thickness()));
			style.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.Transparent));
			Resources.Add(typeof(CheckBox), style);

			#endregion
		}

		#endregion //Constructor

		#region Override

		#region OnKeyDown

		/// <summary>
		/// Raises the <see cref="UIElement.KeyDown"/> routed event.
		/// </summary>
		/// <param name="e">An object that contains the event data.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			base.OnKeyDown(e);
			// The keys act only when nothing earlier handled the event and the matching button is
			// enabled, so keyboard and buttons share the same enablement.
			if (!e.Handled)
			{
				if (e.Key == Key.Insert && btnAdd.IsEnabled)
				{
					addMapping();
					return;
				}
				if (e.Key == Key.Delete && btnRemove.IsEnabled)
				{
					removeSelectedMapping();
					return;
				}
			}
		}

		#endregion //OnKeyDown

		#endregion //Override

		#region Event Handlers

		#region OnColumnChanged

		private static void OnColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ImportColumn column = (ImportColumn)e.NewValue;
			ColumnMappingsEditor instance = (ColumnMappingsEditor)d;
			// Only the grid's DataContext changes, so its ValueMappings binding now reads from the
			// new column; a null column leaves the grid without items.
			instance.grid.DataContext = column;
		}

		#endregion //OnColumnChanged

		#endregion //Event Handlers

		#region Helpers

		private void btnAdd_Click(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e)
		{
			addMapping();
		}

		private void addMapping()
		{
			// Adds a new value mapping whose mapped value is the column type's default, then puts the
			// "original value" cell of the new row into edit mode and focuses it, like adding an item to an editable list.

			// The add button is focused first so that the grid does not move focus to the mapped value editor;
			// then the mapping is added and the cell of its row is looked up.

			if (Column != null)
			{
				btnAdd.Focus();
				ValueMapping mapping = new ValueMapping();
				mapping.MappedValue = Column.ColumnType.DefaultValue;
				Column.ValueMappings.Add(mapping);
				// UpdateLayout makes the grid generate the new row at once; without it,
				// GetContainerFromItem may not find a container yet.
				grid.UpdateLayout();
				grid.CurrentItem = mapping;
				grid.Focus();

				DataRow row = grid.GetContainerFromItem(mapping) as DataRow;
				if (row != null)
				{
					Cell cell = row.Cells["OriginalData"] as Cell;
					if (cell != null)
					{
						cell.BeginEdit();
						// The handler is attached once for each added row and removes itself on
						// the first loss of focus.
						cell.LostFocus += handler;
						cell.Focus();
					}
				}
			}
		}

		/// <summary>
		/// Runs when the new row's cell loses focus: it detaches itself, then hooks h2 to whichever
		/// element holds keyboard focus at that moment.
		/// </summary>
		private void handler(object sender, EventArgs e)
		{
			Cell cell = (Cell)sender;
			cell.LostFocus -= handler;
			IInputElement focused = Keyboard.FocusedElement;
			if (focused != null)
				focused.LostKeyboardFocus += h2;
		}
		/// <summary>
		/// Detaches itself the first time the element it was attached to loses keyboard focus.
		/// </summary>
		private void h2(object sender, KeyboardFocusChangedEventArgs e)
		{
			IInputElement focused = (IInputElement)sender;
			focused.LostKeyboardFocus -= h2;
		}

		private void btnRemove_Click(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e)
		{
			removeSelectedMapping();
		}

		private void removeSelectedMapping()
		{
			if (Column != null && grid.SelectedItem != null)
			{
				Column.ValueMappings.Remove(grid.SelectedItem as ValueMapping);
			}
		}

		#endregion //Helpers

		#endregion //Methods

		#region Properties

		/// <summary>
		/// Setting this property goes through the dependency property, so it also triggers
		/// OnColumnChanged, whether it is set in code or by a binding.
		/// </summary>
		public ImportColumn Column
		{
			get { return (ImportColumn)GetValue(ColumnProperty); }
			set { SetValue(ColumnProperty, value); }
		}

		#endregion //Properties
	}
}
