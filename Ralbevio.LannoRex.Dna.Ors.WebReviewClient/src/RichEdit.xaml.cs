/*
 * Wraps a RichTextBox with a formatting toolbar, a context menu and keyboard shortcuts, and
 * exposes the content as XAML through the Text dependency property. Two flows meet here. Selection
 * changes read the selection's formatting back into the toolbar, while toolbar and shortcut
 * handlers apply formatting to the selection, so the mUpdatingToolbar flag stops the first flow
 * from triggering the second. Edits copy the box's XAML into Text, and setting Text from outside
 * reloads the box, with a comparison that stops the two from looping. Escape raises
 * RequestCloseEditor for the host to act on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Browser;

namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient
{
    public partial class RichEdit : UserControl
    {
        /// <summary>
        /// Markup loaded into every new editor: a single empty paragraph in Arial at size 12, so
        /// typed text starts in that font.
        /// </summary>
        public static string DefaultXaml = "<Section xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
                                                "<Paragraph FontFamily=\"Arial\" FontSize=\"12\"></Paragraph>" +
                                            "</Section>";

        // This is to ensure that ControlUpdating Event doesn't get triggered when we update the toolbar content
        private bool mUpdatingToolbar = false;
        private bool mIsControlKeyDown = false;
        /// <summary>
        /// True when the browser product name lacks "MSIE"; only then is the Ctrl key tracked, so
        /// the shortcuts stay inactive in Internet Explorer.
        /// </summary>
        private bool mNotIE;

        /// <summary>
        /// Raised on Escape key-up inside the box. The editor does nothing else on Escape, and
        /// nothing happens when no one subscribes.
        /// </summary>
        public event EventHandler<EventArgs> RequestCloseEditor;

        public RichEdit()
        {
            InitializeComponent();
            mNotIE = !HtmlPage.BrowserInformation.ProductName.Contains("MSIE");
            richTextBox.SelectionChanged += new RoutedEventHandler(richTextBox_SelectionChanged);

            richTextBox.Xaml = DefaultXaml;
        }

        /// <summary>
        /// Mirrors the selection's formatting into the toolbar. Each control is set from
        /// GetPropertyValue, which returns a typed value only when the whole selection shares it.
        /// Otherwise bold and italic keep their previous state, underline is cleared and the combo
        /// boxes fall back to their first item.
        /// </summary>
        private void richTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Setting the combo boxes below raises their SelectionChanged handlers, and the flag
            // makes those handlers skip applying formatting; the finally block clears it even if
            // an update throws.
            mUpdatingToolbar = true;

            try
            {
                RichTextBox rtb = sender as RichTextBox;

                // Update the toolbar when the style changes.
                ctxCopy.IsEnabled =
                    ctxCut.IsEnabled = rtb.Selection.Text.Length > 0 ? true : false;


                // Bold?
                object bold = rtb.Selection.GetPropertyValue(Inline.FontWeightProperty);
                if (bold is FontWeight) btnBold.IsChecked = (FontWeight)bold == FontWeights.Bold;


                // Italic?
                object italic = rtb.Selection.GetPropertyValue(Inline.FontStyleProperty);
                if (italic is FontStyle) btnItalic.IsChecked = (FontStyle)italic == FontStyles.Italic;


                // Underline
                object underline = rtb.Selection.GetPropertyValue(Inline.TextDecorationsProperty);
                // Underline is checked only when the decorations equal TextDecorations.Underline;
                // any other value, including one from a mixed selection, unchecks the button.
                if ((underline is TextDecorationCollection) && (TextDecorationCollection)underline == TextDecorations.Underline)
                {
                    btnUnderline.IsChecked = true;
                }
                else
                {
                    btnUnderline.IsChecked = false;
                }


                // Font Size
                object fontSize = rtb.Selection.GetPropertyValue(Inline.FontSizeProperty);
                if (fontSize is double)
                {
                    foreach (ComboBoxItem item in cmbFontSizes.Items)
                    {
                        double parsedSize;

                        // A tag that fails to parse leaves parsedSize at 0, so that item can only
                        // match a size of zero.
                        double.TryParse(item.Tag.ToString(), NumberStyles.Float | NumberStyles.AllowThousands,
                                        NumberFormatInfo.InvariantInfo, out parsedSize);

                        // The comparison is exact, so a size of 11.5 matches only an item tagged
                        // with that same value; with no match the previous item stays shown.
                        if (parsedSize == (double)fontSize)
                        {
                            cmbFontSizes.SelectedItem = item;
                            break;
                        }
                    }
                }
                else
                {
                    cmbFontSizes.SelectedItem = cmbFontSizes.Items[0];
                }


                // Font Family
                object fontFamily = rtb.Selection.GetPropertyValue(Inline.FontFamilyProperty);
                if (fontFamily is FontFamily)
                {
                    // The default font reports itself under this name and has no matching tag, so
                    // it is mapped to a fixed position in the font list; reordering the list items
                    // changes which entry shows for it.
                    if (fontFamily.ToString() == "Portable User Interface")
                    {
                        cmbFonts.SelectedIndex = 7; // Arial (DroidSans)
                    }
                    else
                    {
                        foreach (ComboBoxItem item in cmbFonts.Items)
                        {
                            if (item.Tag != null)
                            {
                                // Font items are matched by their tag text; items without a tag
                                // are skipped, and a family with no match leaves the previous item
                                // shown.
                                if (item.Tag.ToString() == fontFamily.ToString())
                                {
                                    cmbFonts.SelectedItem = item;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    cmbFonts.SelectedItem = cmbFonts.Items[0];
                }


                // Font Color
                object foregroundColor = rtb.Selection.GetPropertyValue(Inline.ForegroundProperty);
                if (foregroundColor is SolidColorBrush)
                {
                    SolidColorBrush brush = (SolidColorBrush)foregroundColor;

                    foreach (ComboBoxItem item in cmbFontColors.Items)
                    {
                        // Color.ToString gives "#AARRGGBB", and dropping the leading "#" gives the
                        // eight-digit form the tags use; for example, opaque black becomes
                        // "FF000000".
                        if (item.Tag.ToString() == brush.Color.ToString().Substring(1))
                        {
                            cmbFontColors.SelectedItem = item;
                            break;
                        }
                    }
                }
                else
                {
                    cmbFontColors.SelectedItem = cmbFontColors.Items[0];
                }
            }
            finally
            {
                mUpdatingToolbar = false;
            }
        }

        /// <summary>
        /// Document content as XAML. Edits made in the box flow into it through ContentChanged, and
        /// values set from outside reload the box.
        /// </summary>
        public string Text
        {

            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), 
                                        typeof(RichEdit),
                                        new PropertyMetadata(null, OnTextPropertyChanged));

        /// <summary>
        /// Loads a new Text value into the box. Blocks are cleared first, so null or empty leaves
        /// an empty document; a value the Xaml setter rejects, such as plain prose, is caught and
        /// inserted as literal text instead.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void OnTextPropertyChanged(DependencyObject re,
                                                  DependencyPropertyChangedEventArgs e)
        {
            RichEdit richEditControl = (RichEdit)re;

            // Text is copied from Xaml on every edit, which calls back into this method; the
            // equality check turns that echo into a no-op, so the content and caret are not reset
            // while typing.
            if (richEditControl.richTextBox.Xaml != (string)e.NewValue)
            {

                try
                {
                    richEditControl.richTextBox.Blocks.Clear();

                    if (!String.IsNullOrEmpty((string)e.NewValue))
                    {
                        richEditControl.richTextBox.Xaml = (string)e.NewValue;
                    }
                }
                catch
                {
                    // If the text doesnt loaded using Xaml, try text one
                    richEditControl.richTextBox.Blocks.Clear();

                    if (!String.IsNullOrEmpty((string)e.NewValue))
                    {
                        richEditControl.richTextBox.Selection.Text = (string)e.NewValue;
                    }
                }
            }
        }

        public Visibility FormatPanelVisibility
        {

            get { return (Visibility)GetValue(FormatPanelVisibilityProperty); }
            set { SetValue(FormatPanelVisibilityProperty, value); }
        }

        public static readonly DependencyProperty FormatPanelVisibilityProperty =
            DependencyProperty.Register("FormatPanelVisibility", typeof(Visibility),
                                typeof(RichEdit), new PropertyMetadata(OnFormatPanelVisibilityPropertyChanged));

        /// <summary>
        /// Showing the format panel makes the box editable and collapsing it makes the box
        /// read-only. IsReadOnly writes the same box property, so whichever of the two changed last
        /// decides.
        /// </summary>
        private static void OnFormatPanelVisibilityPropertyChanged(DependencyObject re,
                                                                  DependencyPropertyChangedEventArgs e)
        {
            RichEdit richEditControl = (RichEdit)re;

            // Updade FormatPanelVisibility property
            richEditControl.formatPanel.Visibility = richEditControl.FormatPanelVisibility;

            // Update ReadOnly property
            richEditControl.richTextBox.IsReadOnly = (richEditControl.FormatPanelVisibility == Visibility.Collapsed);
        }

        /// <summary>
        /// Forwards the limit to the inner scroll viewer, so it caps the scrolled content area.
        /// </summary>
        public double MaxHeight
        {

            get { return (double)GetValue(MaxHeightProperty); }
            set { SetValue(MaxHeightProperty, value); }
        }

        public static readonly DependencyProperty MaxHeightProperty =
            DependencyProperty.Register("MaxHeight", typeof(double),
                                typeof(RichEdit), new PropertyMetadata(OnMaxHeightPropertyChanged));

        private static void OnMaxHeightPropertyChanged(DependencyObject re,
                                                       DependencyPropertyChangedEventArgs e)
        {
            RichEdit richEditControl = (RichEdit)re;

            // Updade MaxHeight property
            richEditControl.scrollViewer.MaxHeight = richEditControl.MaxHeight;
        }


        /// <summary>
        /// Defaults to false and is pushed straight to the box, where it shares the read-only
        /// setting with FormatPanelVisibility.
        /// </summary>
        public bool IsReadOnly
        {

            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool),
                                typeof(RichEdit), new PropertyMetadata(false, OnIsReadOnlyPropertyChanged));

        private static void OnIsReadOnlyPropertyChanged(DependencyObject re,
                                               DependencyPropertyChangedEventArgs e)
        {
            RichEdit richEditControl = (RichEdit)re;

            // Updade IsReadOnly property
            richEditControl.richTextBox.IsReadOnly = (bool)e.NewValue;
        }

        /// <summary>
        /// Serializes the whole document to XAML on every change, which keeps Text current for
        /// bindings.
        /// </summary>
        private void richTextBox_ContentChanged(object sender, ContentChangedEventArgs e)
        {
            // We need to update Text property otherwise will not be update by default
            Text = richTextBox.Xaml;
        }

        /// <summary>
        /// Called after each toolbar action so that focus goes back to the text and typing
        /// continues in the box.
        /// </summary>
        private void ReturnFocus()
        {
            if (richTextBox != null)
                richTextBox.Focus();
        }

        private void cmbFonts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((richTextBox != null) && (!mUpdatingToolbar))
            {
                // An item tagged "Unknown" applies nothing; focus is still returned.
                if (((sender as ComboBox).SelectedItem as ComboBoxItem).Tag.ToString()
                    != "Unknown")
                {
                    richTextBox.Selection.ApplyPropertyValue(
                                    Inline.FontFamilyProperty,
                                    new FontFamily(((sender as ComboBox).SelectedItem as ComboBoxItem).Tag.ToString()));
                }
            }

            ReturnFocus();
        }

        private void cmbFontSizes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((richTextBox != null) && (!mUpdatingToolbar))
            {
                if (((sender as ComboBox).SelectedItem as ComboBoxItem).Tag.ToString()
                    != "Unknown")
                {
                    // Invariant parsing makes a tag like "10.5" read the same under any culture; a
                    // non-numeric tag throws FormatException here.
                    richTextBox.Selection.ApplyPropertyValue(
                                    Inline.FontSizeProperty,
                                    double.Parse(((sender as ComboBox).SelectedItem as ComboBoxItem).Tag.ToString(),
                                    System.Globalization.NumberFormatInfo.InvariantInfo));
                }
            }

            ReturnFocus();
        }

        private void cmbFontColors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((richTextBox != null) && (!mUpdatingToolbar))
            {
                // Tags are eight hex digits in AARRGGBB order.
                string ColorHexa = ((sender as ComboBox).SelectedItem as ComboBoxItem).Tag.ToString();

                if (ColorHexa != "Unknown")
                {
                    // Each pair is one channel. For example, "FFFF0000" gives alpha 255, red 255,
                    // green 0 and blue 0, an opaque red. A tag shorter than eight characters makes
                    // Substring throw.
                    SolidColorBrush color = new SolidColorBrush(Color.FromArgb(
                                                byte.Parse(ColorHexa.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo),    //Alpha
                                                byte.Parse(ColorHexa.Substring(2, 2), System.Globalization.NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo),    //Red
                                                byte.Parse(ColorHexa.Substring(4, 2), System.Globalization.NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo),    //Green
                                                byte.Parse(ColorHexa.Substring(6, 2), System.Globalization.NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo)));   //Blue

                    richTextBox.Selection.ApplyPropertyValue(
                                    Inline.ForegroundProperty,
                                    color);
                }
            }

            ReturnFocus();
        }

        /// <summary>
        /// Toggles from the selection's actual weight, not from the button state. Only a selection
        /// that is uniformly Normal becomes Bold; a mixed selection or any other weight, such as
        /// SemiBold, becomes Normal.
        /// </summary>
        private void btnBold_Click(object sender, RoutedEventArgs e)
        {
            if ((richTextBox != null) && (!mUpdatingToolbar))
            {
                if ((richTextBox.Selection.GetPropertyValue(Inline.FontWeightProperty) is FontWeight)
                    && ((FontWeight)richTextBox.Selection.GetPropertyValue(Inline.FontWeightProperty) == FontWeights.Normal))
                {
                    richTextBox.Selection.ApplyPropertyValue(Inline.FontWeightProperty, FontWeights.Bold);
                }
                else
                {
                    richTextBox.Selection.ApplyPropertyValue(Inline.FontWeightProperty, FontWeights.Normal);
                }
            }

            ReturnFocus();
        }

        /// <summary>
        /// Follows the same rule as bold: only a uniformly Normal selection becomes Italic, and
        /// anything else is set to Normal.
        /// </summary>
        private void btnItalic_Click(object sender, RoutedEventArgs e)
        {
            if ((richTextBox != null) && (!mUpdatingToolbar))
            {
                if ((richTextBox.Selection.GetPropertyValue(Inline.FontStyleProperty) is FontStyle)
                            && ((FontStyle)richTextBox.Selection.GetPropertyValue(Inline.FontStyleProperty) == FontStyles.Normal))
                {
                    richTextBox.Selection.ApplyPropertyValue(Inline.FontStyleProperty, FontStyles.Italic);
                }
                else
                {
                    richTextBox.Selection.ApplyPropertyValue(Inline.FontStyleProperty, FontStyles.Normal);
                }
            }

            ReturnFocus();
        }

        private void btnUnderline_Click(object sender, RoutedEventArgs e)
        {
            if ((richTextBox != null) && (!mUpdatingToolbar))
            {
                // Null means no decorations, so the selection is underlined; any other value,
                // including one from a mixed selection, clears all decorations.
                if ((richTextBox.Selection.GetPropertyValue(Inline.TextDecorationsProperty)) == null)
                {
                    richTextBox.Selection.ApplyPropertyValue(Inline.TextDecorationsProperty, TextDecorations.Underline);
                }
                else
                {
                    richTextBox.Selection.ApplyPropertyValue(Inline.TextDecorationsProperty, null);
                }
            }

            ReturnFocus();
        }

        /// <summary>
        /// Focus is requested through the dispatcher so that it runs after the current load pass
        /// rather than during it; a read-only box (list rows, hover notes) leaves the focus where
        /// it is.
        /// </summary>
        private void richTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Fix thanks to http://forums.silverlight.net/t/119521.aspx
            this.Dispatcher.BeginInvoke(() =>
            {
                if (!richTextBox.IsReadOnly)
                {
                    richTextBox.Focus();
                }
            });
        }

        /// <summary>
        /// Only the plain text reaches the clipboard, so formatting is lost; the selection is then
        /// removed by replacing it with an empty string.
        /// </summary>
        private void ctxCut_Click(object sender, RoutedEventArgs e)
        {
            if (richTextBox.Selection.Text.Length > 0)
            {
                Clipboard.SetText(richTextBox.Selection.Text);
                richTextBox.Selection.Text = String.Empty;
            }
        }

        private void ctxCopy_Click(object sender, RoutedEventArgs e)
        {
            if (richTextBox.Selection.Text.Length > 0)
            {
                Clipboard.SetText(richTextBox.Selection.Text);
            }
        }

        /// <summary>
        /// Clipboard text replaces the current selection as plain text.
        /// </summary>
        private void ctxPaste_Click(object sender, RoutedEventArgs e)
        {
            if (Clipboard.ContainsText())
            {
                richTextBox.Selection.Text = Clipboard.GetText();
            }
        }

        /// <summary>
        /// Starts the RapidSpell check through rapidSpellDialog1.
        /// </summary>
        private void btnSpell_Click(object sender, RoutedEventArgs e)
        {
            rapidSpellDialog1.Check();
        }

        /// <summary>
        /// Releasing Ctrl ends shortcut mode.
        /// </summary>
        private void richTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                mIsControlKeyDown = false;
            }

            if ((e.Key == Key.Escape) && (RequestCloseEditor != null))
            {
                RequestCloseEditor(this, EventArgs.Empty);
            }
        }

        // - support keyboard accelerators ctrl b - bold, ctrl i - italic, ctrl u - underline
        private void richTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl is recorded only outside Internet Explorer. The flag persists until Ctrl
            // key-up, so pressing B twice while holding Ctrl toggles bold twice.
            if (mNotIE && (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl))
            {
                mIsControlKeyDown = true;
            }

            if (mIsControlKeyDown)
            {
                if (e.Key == Key.B)
                {
                    // The button is flipped first so the toolbar shows the change at once. The
                    // click handler then decides from the selection's own formatting, and marking
                    // the key handled keeps the box from processing it further.
                    btnBold.IsChecked = !btnBold.IsChecked;
                    btnBold_Click(this, new RoutedEventArgs());
                    e.Handled = true;
                }

                if (e.Key == Key.I)
                {
                    btnItalic.IsChecked = !btnItalic.IsChecked;
                    btnItalic_Click(this, new RoutedEventArgs());
                    e.Handled = true;
                }

                if (e.Key == Key.U)
                {
                    btnUnderline.IsChecked = !btnUnderline.IsChecked;
                    btnUnderline_Click(this, new RoutedEventArgs());
                    e.Handled = true;
                }
            }

            // Passes the event on to the control's own OnKeyDown after the shortcut checks.
            base.OnKeyDown(e);
        }
    }
}
