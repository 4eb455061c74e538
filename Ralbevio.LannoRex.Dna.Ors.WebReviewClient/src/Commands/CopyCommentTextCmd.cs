/*
 * Copies the plain text of the review pane's selected comment to the clipboard. The comment text
 * is rich text stored as Section XAML, so it is loaded into a flow document and its text read out.
 * It can run while a comment is selected.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands{using System;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using Views;

	public class CopyCommentTextCmd : ICommand
	{
        private ReviewPane mPane;

        public CopyCommentTextCmd(ReviewPane reviewPane)
        {
            mPane = reviewPane;
        }

		#region ICommand Members

		public bool CanExecute(object parameter)
		{
			return mPane != null && mPane.SelectedComment != null;
		}

		public event EventHandler CanExecuteChanged;

		public void Execute(object parameter)
		{
            if (!CanExecute(parameter))
            {
                return;
            }
            Clipboard.SetText(GetPlainText(mPane.SelectedComment.Text));
		}

		#endregion

        /// <summary>
        /// The text of Section XAML; text that is not XAML is returned as it is.
        /// </summary>
        internal static string GetPlainText(string xaml)
        {
            if (String.IsNullOrEmpty(xaml))
            {
                return String.Empty;
            }
            try
            {
                Block block = XamlReader.Parse(xaml) as Block;
                if (block == null)
                {
                    return xaml;
                }
                FlowDocument document = new FlowDocument(block);
                return new TextRange(document.ContentStart, document.ContentEnd).Text.TrimEnd();
            }
            catch (XamlParseException)
            {
                return xaml;
            }
        }
	}
}
