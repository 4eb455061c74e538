/*
 * Lists the project's document styles and keeps the SelectedItem dependency property and the list
 * box selection in step in both directions. A value assigned from outside that is not in the list
 * is coerced back to the current selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal partial class SimpleStyleList : ContentPane
	{
		#region Dependency Properties

		public static readonly DependencyProperty SelectedItemProperty =
			DependencyProperty.Register(
				"SelectedItem",
				typeof(DocumentStyle),
				typeof(SimpleStyleList),
				new FrameworkPropertyMetadata(OnSelectedItemChanged, OnCoerceSelectedItem));

		/// <summary>
		/// Pushing the value into the list box raises listBox_SelectionChanged, which finds the
		/// values equal and stops there.
		/// </summary>
		private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var styleList = (SimpleStyleList)d;
			styleList.listBox.SelectedItem = e.NewValue;
		}

		/// <summary>
		/// Example: assigning a style missing from Items leaves SelectedItem at whatever the list
		/// box currently has selected.
		/// </summary>
		private static object OnCoerceSelectedItem(DependencyObject d, object baseValue)
		{
			var styleList = (SimpleStyleList)d;
			if (styleList.listBox.Items.Contains(baseValue))
				return baseValue;
			else
				return styleList.listBox.SelectedItem;
		}

		#endregion

		public SimpleStyleList()
		{
			this.InitializeComponent();

			FocusHelper.SetInitialElement(this, listBox);
		}

		public DocumentStyle SelectedItem
		{
			get { return (DocumentStyle)this.GetValue(SelectedItemProperty); }
			set { this.SetValue(SelectedItemProperty, value); }
		}

		/// <summary>
		/// Reads the list box selection only while a project is loaded; otherwise it returns null.
		/// </summary>
		private DocumentStyle getSelectedItem()
		{
			if (Context.Project != null)
				return listBox.SelectedItem as DocumentStyle;
			else
				return null;
		}

		private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var newValue = getSelectedItem();
			if (newValue != this.SelectedItem)
				this.SelectedItem = newValue;
		}

		/// <summary>
		/// The list shows the project's own DocumentStyles collection, and is cleared when no
		/// project is bound.
		/// </summary>
		protected override void BindToProject(Project oldProject, Project project)
		{
			if (project != null)
				listBox.ItemsSource = project.DocumentStyles;
			else
				listBox.ItemsSource = null;
		}
	}
}
