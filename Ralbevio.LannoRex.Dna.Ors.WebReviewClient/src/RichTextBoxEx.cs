namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Overriden RichTextBox to support the LostFocus event.
    /// </summary>
    public partial class RichTextBoxEx : RichTextBox
    {
        /// <summary>
        /// Occurs when the user leaves the <see cref="T:System.Windows.Controls.RichTextBox"/> editable area.
        /// </summary>
        /// <param name="e">Information about the <see cref="E:System.Windows.Input.Keyboard.LostFocus"/> event.</param>
        protected override void OnLostFocus(RoutedEventArgs e) {
            //Disabled base funtionality that resets the selction on focus lost.
        }
    }
}
