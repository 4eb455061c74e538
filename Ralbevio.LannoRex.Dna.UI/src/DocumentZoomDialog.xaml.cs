/*
 * Lets the user pick a zoom as a fixed percentage (200, 100 or 75), a typed value, or a fit to
 * page width, text width or the whole page. ZoomMode and CurrentZoom are dependency properties,
 * and the change callback of each calls showZoom, which rebuilds the radio buttons and the percent
 * box from those two values. The fit choices work out their percentage through DocumentUtility
 * from the control and page sizes given to the constructor. A fit is offered only when the sizes
 * it needs were supplied. Handlers fired by showZoom's own updates would call back into it, so the
 * mIsShowingZoom flag breaks that loop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Interaction logic for DocumentZoomDialog.xaml
    /// </summary>

    [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "The references to all the controls are often accessed by name instead of through their member names.")]
    internal partial class DocumentZoomDialog : Window
    {
        public static readonly DependencyProperty ZoomModeProperty =
            DependencyProperty.Register("ZoomMode", typeof(ZoomMode), typeof(DocumentZoomDialog), new FrameworkPropertyMetadata(ZoomMode.Percentage, DocumentZoomDialog.OnZoomModeChanged));

        /// <summary>
        /// Holds a percentage: the fixed buttons store 200, 100 or 75, and the fit handlers
        /// multiply their helper's result by 100.
        /// </summary>
        public static readonly DependencyProperty CurrentZoomProperty =
            DependencyProperty.Register("CurrentZoom", typeof(float), typeof(DocumentZoomDialog), new FrameworkPropertyMetadata(1F, DocumentZoomDialog.OnCurrentZoomChanged));

        #region Static Event Handlers

        private static void OnZoomModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DocumentZoomDialog dialog = (DocumentZoomDialog)d;
            dialog.showZoom();
        }

        private static void OnCurrentZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DocumentZoomDialog dialog = (DocumentZoomDialog)d;
            dialog.showZoom();
        }

        #endregion

        #region Fields

        private int? mPageWidth;
        private int? mPageHeight;
        private int? mTextWidth;
        /// <summary>
        /// The control size that is passed to each DocumentUtility fit helper together with the
        /// page or text size.
        /// </summary>
        private int mControlWidth;
        private int mControlHeight;

        /// <summary>
        /// True only while showZoom runs; both showZoom and the percent box handler return early
        /// while it is set.
        /// </summary>
        private bool mIsShowingZoom;

        #endregion

        #region Constructor

        public DocumentZoomDialog(ApplicationContext context, ZoomMode zoomMode, float currentZoom, int controlWidth, int controlHeight, int? pageWidth, int? pageHeight, int? textWidth)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            WindowUtility.HideIcon(this);

            ContentPane.SetContext(this, context);

            InitializeComponent();

            // Initialize all the previews with the Normal style
            if (context.Project != null)
            {
                // foreach casts each child, so every child of previewPanel must be a
                // SimpleCombinedStylePreviewControl.
                foreach (SimpleCombinedStylePreviewControl preview in this.previewPanel.Children)
                {
                    preview.PreviewStyle = context.Project.GetStandardStyle(StandardStyleId.Normal);
                }
            }

            // These assignments can fire the change callbacks before the sizes below are stored,
            // so a fit handler reached at this point finds null sizes and does nothing.
            this.CurrentZoom = currentZoom;
            this.ZoomMode = zoomMode;

            mPageWidth = pageWidth;
            mPageHeight = pageHeight;
            mTextWidth = textWidth;

            mControlWidth = controlWidth;
            mControlHeight = controlHeight;

            this.rdoPageWidth.IsEnabled = pageWidth != null;
            this.rdoTextWidth.IsEnabled = textWidth != null;
            this.rdoWholePage.IsEnabled = (pageWidth != null && pageHeight != null);


            // Runs again now that the sizes are stored; checking a fit button here fires its
            // handler, which recomputes CurrentZoom from those sizes.
            showZoom();
        }

        #endregion

        #region Event Handlers

        public ZoomMode ZoomMode
        {
            get { return (ZoomMode)GetValue(ZoomModeProperty); }
            set { SetValue(ZoomModeProperty, value); }
        }

        public float CurrentZoom
        {
            get { return (float)GetValue(CurrentZoomProperty); }
            set { SetValue(CurrentZoomProperty, value); }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed (e);

            this.udPercent.Dispose();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void rdoPercent_Checked(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;
            // The Tag holds a boxed Int32 set in the XAML; a Tag of any other type makes this
            // unboxing throw.
            int percent = (int)element.Tag;

            this.ZoomMode = ZoomMode.Percentage;
            this.CurrentZoom = percent;
        }
        
        private void rdoPageWidth_Checked(object sender, RoutedEventArgs e)
        {
            if (mPageWidth != null)
            {
                // Setting CurrentZoom first redraws the choices under the old mode; the ZoomMode
                // assignment after it redraws them again and leaves this button checked.
                this.CurrentZoom = (DocumentUtility.GetPageWidthZoom(mControlWidth, mControlHeight, (int)mPageWidth) * 100);
                this.ZoomMode = ZoomMode.PageWidth;
            }
        }
        
        private void rdoTextWidth_Checked(object sender, RoutedEventArgs e)
        {
            if (mTextWidth != null)
            {
                this.CurrentZoom = (DocumentUtility.GetTextWidthZoom(mControlWidth, mControlHeight, (int)mTextWidth) * 100);
                this.ZoomMode = ZoomMode.TextWidth;
            }
        }
        
        private void rdoWholePage_Checked(object sender, RoutedEventArgs e)
        {
            if (mPageWidth != null && mPageHeight != null)
            {
                this.CurrentZoom = (DocumentUtility.GetWholePageZoom(mControlWidth, mControlHeight, (int)mPageWidth, (int)mPageHeight) * 100);
                this.ZoomMode = ZoomMode.WholePage;
            }
        }

        private void udPercent_CurrentValueChanged(object sender, EventArgs e)
        {
            // Ignores the change showZoom makes when it copies CurrentZoom into the box.
            if (mIsShowingZoom) return;

            // The cast truncates, so a typed 87.5 becomes 87.
            float typedZoom = (int)udPercent.CurrentValue;
            this.ZoomMode = ZoomMode.Percentage;
            this.CurrentZoom = typedZoom;
        }

        #endregion

        #region Methods

        private void showZoom()
        {
            // Prevent an infinite loop
            if (mIsShowingZoom) return;

            try
            {
                mIsShowingZoom = true;

                // Clears every choice first, so only the one that matches the current state ends
                // up checked.
                this.rdo200.IsChecked = this.rdo100.IsChecked = this.rdo75.IsChecked = this.rdoPageWidth.IsChecked = this.rdoTextWidth.IsChecked = this.rdoWholePage.IsChecked = false;

                switch (this.ZoomMode)
                {
                    case ZoomMode.PageWidth:
                        this.rdoPageWidth.IsChecked = true; break;
                    case ZoomMode.TextWidth:
                        this.rdoTextWidth.IsChecked = true; break;
                    case ZoomMode.WholePage:
                        this.rdoWholePage.IsChecked = true; break;
                    // A percentage other than 200, 100 or 75, such as 150, leaves all buttons
                    // clear and shows only in the percent box.
                    case ZoomMode.Percentage:
                        if (this.CurrentZoom == 200)
                        {
                            this.rdo200.IsChecked = true;
                        }
                        else if (this.CurrentZoom == 100)
                        {
                            this.rdo100.IsChecked = true;
                        }
                        else if (this.CurrentZoom == 75)
                        {
                            this.rdo75.IsChecked = true;
                        }
                        break;
                }

                // If this assignment raises the box's value-changed event,
                // udPercent_CurrentValueChanged sees the flag and returns.
                this.udPercent.CurrentValue = (decimal)this.CurrentZoom;
            }
            finally
            {
                // Reset in finally so that an exception in a handler does not leave the dialog
                // ignoring every later change.
                mIsShowingZoom = false;
            }
        }

        #endregion
    }

}
