/*
 * Stands in for Actipro's RecentDocumentMenu (ActiproSoftware.Windows.Controls.Ribbon.Controls):
 * lists its manager's recent documents, newest first, each as a button that runs
 * ApplicationCommands.Open with the document reference.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.DocumentManagement;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
	/// <summary>The application menu's list of recent documents.</summary>
	public class RecentDocumentMenu : ItemsControl
	{
		public RecentDocumentMenu()
		{
			this.Manager = new RecentDocumentManager();
			this.ItemsSource = this.Manager.Documents;
		}

		public RecentDocumentManager Manager { get; private set; }

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return false;
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new System.Windows.Controls.Button();
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			System.Windows.Controls.Button button = (System.Windows.Controls.Button)element;
			button.Content = item.ToString();
			button.Command = ApplicationCommands.Open;
			button.CommandParameter = item;
			button.HorizontalContentAlignment = HorizontalAlignment.Left;
		}
	}
}
