/*
 * Shows one requirement as its id (in the specification's id format) followed by its name, as the
 * section editor's "requirement added" pop-up does.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Dna.UI.Controls
{
	public class RequirementDisplayControl : ContentControl
	{
		public static readonly DependencyProperty RequirementProperty = DependencyProperty.Register(
			"Requirement", typeof(Requirement), typeof(RequirementDisplayControl),
			new FrameworkPropertyMetadata(null, OnRequirementChanged));

		public Requirement Requirement
		{
			get { return (Requirement)GetValue(RequirementProperty); }
			set { SetValue(RequirementProperty, value); }
		}

		/// <summary>
		/// The id and name are copied into new text blocks only when Requirement is replaced, so
		/// the panel shows the values the requirement had at that moment.
		/// </summary>
		private static void OnRequirementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RequirementDisplayControl control = (RequirementDisplayControl)d;
			Requirement requirement = e.NewValue as Requirement;
			// A null or non-Requirement value clears the content instead of leaving the previous
			// panel.
			if (requirement == null)
			{
				control.Content = null;
				return;
			}
			StackPanel panel = new StackPanel();
			panel.Orientation = Orientation.Horizontal;
			TextBlock id = new TextBlock();
			id.FontWeight = FontWeights.Bold;
			// The 6-unit right margin separates the bold id from the name.
			id.Margin = new Thickness(0, 0, 6, 0);
			// The id goes through the resource format with the current culture, so it matches how
			// requirement ids are written elsewhere in the specification.
			id.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Spec_RequirementIdFormat, requirement.Id);
			TextBlock name = new TextBlock();
			name.Text = requirement.Name;
			name.TextTrimming = TextTrimming.CharacterEllipsis;
			panel.Children.Add(id);
			panel.Children.Add(name);
			control.Content = panel;
		}
	}
}
