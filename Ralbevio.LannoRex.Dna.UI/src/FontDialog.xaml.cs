/*
 * Wraps a character style editor named editor in a dialog. CurrentStyle, ShowHighlightColor and
 * PreviewText pass through to that editor, so callers set them before showing the window. Setting
 * ResetStyle shows or collapses the Reset button. Clicking Reset replaces the current style with a
 * clone of the reset style, going through the CurrentStyle setter so the editor receives it. OK
 * ends the dialog with a true result.
 */
namespace Ralbevio.LannoRex.Dna.UI {
    using System;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Interop;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// FontDialog
    /// </summary>
    internal partial class FontDialog : System.Windows.Window {
        private CharacterStyleInfo mCurrentStyle;
        private CharacterStyleInfo mResetStyle;
        
        /// <summary>
        /// FontDialog Constructor
        /// </summary>
        public FontDialog() {
            WindowUtility.HideIcon(this);
            InitializeComponent();
        }
        
        public CharacterStyleInfo CurrentStyle {
            get {
                return this.mCurrentStyle;
            }
            set {
                // The field and the editor are updated together; assigning only the field would
                // leave the editor showing the previous style while this getter reports the new
                // one.
                this.mCurrentStyle = value;
                editor.CurrentStyle = value;
            }
        }
        
        public bool ShowHighlightColor {
            [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            get {
                return editor.ShowHighlightColor;
            }
            set {
                editor.ShowHighlightColor = value;
            }
        }
        
        public string PreviewText {
            [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            get {
                return editor.PreviewText;
            }
            set {
                editor.PreviewText = value;
            }
        }
        
        public CharacterStyleInfo ResetStyle {
            get {
                return this.mResetStyle;
            }
            set {
                this.mResetStyle = value;
                // The markup leaves the button visible, so it stays shown until ResetStyle is
                // first assigned; a null style collapses it, so Reset is offered only when there
                // is a style to restore.
                if ((this.mResetStyle != null)) {
                    this.btnReset.Visibility = Visibility.Visible;
                }
                else {
                    this.btnReset.Visibility = Visibility.Collapsed;
                }
            }
        }
        
        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
        }
        
        internal void FocusUnderline() {
            this.editor.FocusUnderline();
        }
        
        private void btnReset_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Nothing happens while either style is null, so a click before CurrentStyle is set is
            // ignored.
            if (((this.mCurrentStyle != null) 
                        && (this.mResetStyle != null))) {
                // Assigning the property rather than mCurrentStyle also pushes the restored style
                // into the editor.
                this.CurrentStyle = this.mResetStyle.Clone();
            }
        }
        
        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }
    }
}
