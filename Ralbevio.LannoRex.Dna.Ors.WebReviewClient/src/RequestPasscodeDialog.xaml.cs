/*
 * Prompts for a passcode in a child window. OK or Enter sets DialogResult to true, Cancel or
 * Escape sets it to false, and either one closes the window. The caller reads Passcode after the
 * window closes, and the first time the window gets focus, focus moves into the password box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    public partial class RequestPasscodeDialog : ChildWindow
    {

        /// <summary>
        /// Ensures focus is redirected only once, so later focus changes, such as tabbing to the
        /// buttons, are not pulled back.
        /// </summary>
        private bool mIsFirstCall = true;

        /// <summary>
        /// Returns the password box's current content. It is not cleared on cancel, so callers
        /// check DialogResult first.
        /// </summary>
        internal string Passcode
        {
            get { return txtPasscode.Password; }
        }

        public RequestPasscodeDialog()
        {
            InitializeComponent();

            this.GotFocus += new RoutedEventHandler(RequestPasscodeDialog_GotFocus);

        }

        void RequestPasscodeDialog_GotFocus(object sender, RoutedEventArgs e)
        {
            // If this is the first time it gets the focus, then set the focus on the
            // focus on the passcode password box.
            if (mIsFirstCall)
            {
                this.txtPasscode.Focus();
                mIsFirstCall = false;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        
        /// <summary>
        /// Handles key-up anywhere in the window, so Enter confirms whichever control has focus.
        /// </summary>
        private void ChildWindow_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
            }
            else if (e.Key == Key.Enter)// - close dialog when hitting enter in the passcode box
            {
                this.DialogResult = true;
            }
        }

    }
}
