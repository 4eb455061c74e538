/*
 * Lets the user pick a bullet character for the bound Level from a list box holding every
 * character code from 32 through 255. A new selection is scrolled into view, through its container
 * when one has been generated and through the list box otherwise.
 */
using System.Windows;
using System.Windows.Controls;


namespace Ralbevio.LannoRex.Dna.UI
{
	public partial class BulletStyleEditor : UserControl
	{
		
		#region Public Properties
		public ListLevelInfo Level
		{
			get
			{
				return (ListLevelInfo)GetValue(LevelProperty);
			}
			set
			{
				SetValue(LevelProperty, value);
			}
		}
		public static readonly DependencyProperty LevelProperty =
			DependencyProperty.Register("Level", typeof(ListLevelInfo), typeof(BulletStyleEditor));
		#endregion
		#region Constructors
		public BulletStyleEditor()
		{
			InitializeComponent();

			FocusHelper.SetInitialElement(this, list);

			// 96 + 128 = 224 slots, one per code from 32 to 255, so code 32 lands in slot 0 and
			// 255 in slot 223.
			char[] chars = new char[96 + 128];
			for (int i = 32; i < 256; i++)
			{
				chars[i - 32] = (char)i;
			}
			list.ItemsSource = chars;
		}
		#endregion

		private void list_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (list.SelectedItem != null)
			{
				// ContainerFromIndex returns null for an item whose container is not generated
				// yet, as happens in a virtualized list, so ScrollIntoView is the fallback.
				Control item = list.ItemContainerGenerator.ContainerFromIndex(list.SelectedIndex) as Control;
				if (item != null)
					item.BringIntoView();
				else
					list.ScrollIntoView(list.SelectedItem);
			}
		}

	}
}
