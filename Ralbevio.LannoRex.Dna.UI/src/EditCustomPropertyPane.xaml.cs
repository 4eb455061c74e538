/*
 * Edits one custom property definition, held in the CurrentProperty dependency property, through a
 * name box and the limits of its type, all bound to CurrentFacade, the definition's binding facade,
 * so each edit runs as an undoable action; only the limits of the definition's type are shown. A
 * coercion callback clears any definition that is not in the pane's current project, and
 * BindToProject re-runs that coercion on every project change so a stale value is dropped. Dispose
 * stops spell checking on the name box.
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
				new FrameworkPropertyMetadata(OnCurrentPropertyChanged, OnCoerceCurrentProperty));

		public object CurrentFacade
		{
			get { return GetValue(CurrentFacadeProperty); }
			private set { SetValue(CurrentFacadeProperty, value); }
		}

		public static readonly DependencyProperty CurrentFacadeProperty =
			DependencyProperty.Register("CurrentFacade", typeof(object), typeof(EditCustomPropertyPane));

		private static void OnCurrentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EditCustomPropertyPane pane = (EditCustomPropertyPane)d;
			object facade = null;
			if (e.NewValue is TextPropertyDefinition)
			{
				facade = FacadeBuilder.GetBindingFacade((TextPropertyDefinition)e.NewValue);
			}
			else if (e.NewValue is WholeNumberPropertyDefinition)
			{
				facade = FacadeBuilder.GetBindingFacade((WholeNumberPropertyDefinition)e.NewValue);
			}
			else if (e.NewValue is NumberPropertyDefinition)
			{
				facade = FacadeBuilder.GetBindingFacade((NumberPropertyDefinition)e.NewValue);
			}
			else if (e.NewValue is BooleanPropertyDefinition)
			{
				facade = FacadeBuilder.GetBindingFacade((BooleanPropertyDefinition)e.NewValue);
			}
			pane.CurrentFacade = facade;

			pane.textPanel.Visibility = (facade is TextPropertyDefinitionFacade) ? Visibility.Visible : Visibility.Collapsed;
			pane.wholeNumberPanel.Visibility = (facade is WholeNumberPropertyDefinitionFacade) ? Visibility.Visible : Visibility.Collapsed;
			pane.numberPanel.Visibility = (facade is NumberPropertyDefinitionFacade) ? Visibility.Visible : Visibility.Collapsed;
		}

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
