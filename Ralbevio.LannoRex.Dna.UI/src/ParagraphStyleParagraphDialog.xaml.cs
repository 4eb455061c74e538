/*
 * A fixed-size modal Paragraph window hosting ParagraphStyleParagraphEditor, whose CurrentStyle,
 * PreviewText and FocusLineSpacing it passes straight through. OK sets DialogResult true; Tabs
 * does the same and also sets ShowTabsDialog, so the caller opens the tabs dialog next. The
 * editor is disposed when the window closes.
 */
using System;
using System.Windows;

namespace Ralbevio.LannoRex.Dna.UI
{
	public partial class ParagraphStyleParagraphDialog : Window
	{
		public ParagraphStyleParagraphDialog()
		{
			WindowUtility.HideIcon(this);
			InitializeComponent();
		}

		public ParagraphStyleInfo CurrentStyle
		{
			get { return editor.CurrentStyle; }
			set { editor.CurrentStyle = value; }
		}

		public string PreviewText
		{
			get { return editor.PreviewText; }
			set { editor.PreviewText = value; }
		}

		/// <summary>
		/// Gets whether the user closed the window with the Tabs button.
		/// </summary>
		public bool ShowTabsDialog { get; private set; }

		internal void FocusLineSpacing()
		{
			editor.FocusLineSpacing();
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			editor.Dispose();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void btnTabs_Click(object sender, RoutedEventArgs e)
		{
			this.ShowTabsDialog = true;
			this.DialogResult = true;
		}
	}
}
