/*
 * The content members the editor reads from its rich text box as the browser version of the box
 * offered them: Xaml (the whole content as Section XAML, read and written through the document's
 * XAML format), Blocks (the document's blocks) and ContentChanged (raised after each change of the
 * content).
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    public partial class RichTextBoxEx
    {
        /// <summary>
        /// Occurs when the content of the box changes.
        /// </summary>
        public event ContentChangedEventHandler ContentChanged;

        /// <summary>
        /// Gets the blocks of the document.
        /// </summary>
        public BlockCollection Blocks
        {
            get { return this.Document.Blocks; }
        }

        /// <summary>
        /// Gets or sets the content as Section XAML.
        /// </summary>
        public string Xaml
        {
            get
            {
                TextRange content = new TextRange(this.Document.ContentStart, this.Document.ContentEnd);
                using (MemoryStream stream = new MemoryStream())
                {
                    content.Save(stream, DataFormats.Xaml);
                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            set
            {
                TextRange content = new TextRange(this.Document.ContentStart, this.Document.ContentEnd);
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(value ?? string.Empty)))
                {
                    content.Load(stream, DataFormats.Xaml);
                }
            }
        }

        /// <summary>
        /// Raises ContentChanged after the box's own handling of a change.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (this.ContentChanged != null)
            {
                this.ContentChanged(this, new ContentChangedEventArgs());
            }
        }
    }
}
