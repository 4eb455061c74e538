/*
 * Edits one custom property definition, held in the CurrentProperty dependency property, through a
 * name box and min/max checkboxes. A coercion callback clears any definition that is not in the
 * pane's current project, and BindToProject re-runs that coercion on every project change so a
 * stale value is dropped. Dispose stops spell checking on the name box.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Interaction logic for EditCustomPropertyPane.xaml
	/// </summary>
	internal partial class EditCustomPropertyPane : ContentPane, IDisposable
	{
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				WpfTextBoxAdapter.EndSpellChecking(txtName);
			}
		}

		public EditCustomPropertyPane()
		{
			InitializeComponent();
			FocusHelper.SetInitialElement(this, txtName);
		}

		public CustomPropertyDefinition CurrentProperty
		{
			get { return (CustomPropertyDefinition)GetValue(CurrentPropertyProperty); }
			set { SetValue(CurrentPropertyProperty, value); }
		}

		public static readonly DependencyProperty CurrentPropertyProperty =
			DependencyProperty.Register("CurrentProperty", typeof(CustomPropertyDefinition), typeof(EditCustomPropertyPane),
				new FrameworkPropertyMetadata(null, OnCoerceCurrentProperty));

		private static object OnCoerceCurrentProperty(DependencyObject d, object baseValue)
		{
			EditCustomPropertyPane pane = (EditCustomPropertyPane)d;
			CustomPropertyDefinition property = baseValue as CustomPropertyDefinition;
			if (property != null)
			{
				// A definition is kept only when the pane has a context, it belongs to that
				// context's project and it is still in the project's definition list; otherwise it
				// is coerced to null.
				if (pane.Context == null || property.Project != pane.Context.Project
					|| !pane.Context.Project.CustomPropertyDefinitions.Contains(property))
				{
					return null;
				}
			}
			return property;
		}

		protected override void BindToProject(Project oldProject, Project project)
		{
			CoerceValue(CurrentPropertyProperty);
		}

	}
}
