/*
 * Shows a picker that lets the user choose a section from the project tree while a read-only
 * rich-text preview of the selected section sits beside it. Setting Context fills the tree and
 * viewer, selects the first root section and loads its preview. Each later tree selection reloads
 * the preview through loadPreview, which always ends in zoomPreview. The zoom buttons go through
 * adjustZoom, which switches between a whole-page fit and a stepped percentage held in
 * mCurrentZoom. Window size and tree column width are written back to settings as the window
 * closes.
 */
#define CODE_ANALYSIS
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;

using Ralbevio.LannoRex.Dna.UI.Commands;
using Ralbevio.LannoRex.Dna.UI.Controls;
using Xceed.Wpf.DataGrid;
using Ralbevio.LannoRex.Dna.UI.Properties;
using System.Windows.Markup;

namespace Ralbevio.LannoRex.Dna.UI
{
    /// <summary>
    /// Interaction logic for SectionSelectorDialog.xaml
    /// </summary>
    public sealed partial class SectionSelectorDialog : Window, IDisposable
    {
        /// <summary>
        /// Zoom state shared by adjustZoom and zoomPreview: while mIsInPageView is true the preview
        /// is fitted to the whole page, otherwise mCurrentZoom is the percentage, kept between 10
        /// and 500.
        /// </summary>
        private ApplicationContext mContext;
        private Requirement mDefinedRequirement;
        private CommandTunneler mTunneler;
        private GridExpanderManager mSplitterManager;
        private bool mIsInPageView;
        private int mCurrentZoom;

        public SectionSelectorDialog()
        {
            WindowUtility.HideIcon(this);
            InitializeComponent();
            this.Width = Settings.Default.SectionSelector_WindowWidth;
            this.Height = Settings.Default.SectionSelector_WindowHeight;
            this.documentViewer.IsReadOnly = true;
            this.documentViewer.Editor.IsTabStop = false;
            this.documentViewer.Editor.Options.HorizontalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
            this.documentViewer.Editor.Options.VerticalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
            // Starts in whole-page view, so Zoom In and Zoom Out are enabled and Zoom to Page is
            // disabled.
            this.adjustZoom(true, 0);
            mTunneler = new CommandTunneler(this.tree, null);
            // For every command the tree binds, the window adds its own binding that hands
            // CanExecute and Executed to the tunneler built around the tree.
            foreach (CommandBinding binding in this.tree.CommandBindings)
            {
                this.CommandBindings.Add(new CommandBinding(binding.Command, this.command_Executed, this.command_CanExecute));
            }
            mSplitterManager = new GridExpanderManager(this.gridMain, this.colTree, this.colPreview, "SectionSelectorDialog_TreeWidth");
        }

        public void Dispose()
        {
            var idisp = this.tree as IDisposable;
            if (idisp != null)
            {
                idisp.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        void command_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            mTunneler.ProcessCanExecute(e);
        }

        void command_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            mTunneler.ProcessExecute(e);
        }

        public ApplicationContext Context
        {
            get { return mContext; }
            set
            {
                this.mContext = value;
                this.tree.Context = value;
                this.documentViewer.Context = value;
                // Selects the first root subsection when the project has any, so the dialog opens
                // with a section chosen rather than an empty preview.
                if (value != null && value.Project != null && value.Project.RootSubsections.Count > 0)
                {
                    this.tree.SelectedItem = value.Project.RootSubsections[0];
                }
                // Runs after the tree and viewer have the new context, so the preview is loaded
                // from the new storage; a null context unloads the preview.
                this.loadPreview();
            }
        }


        public Requirement DefinedRequirement
        {
            get { return mDefinedRequirement; }
            set { this.mDefinedRequirement = value; }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            this.mSplitterManager.SaveSettings();
        }

        void loadPreview()
        {
            // The body is loaded from storage only on first use, and the viewer reloads only when
            // it holds a different section's IdPair, so reselecting the shown section keeps its
            // document. Zoom is reapplied in either case.
            if (this.SelectedSection != null && this.Context != null && !this.documentViewer.IsDisposed)
            {
                if (!this.SelectedSection.IsBodyLoaded)
                {
                    this.SelectedSection.LoadBody(this.Context.Storage);
                }
                var data = this.SelectedSection.GetBody();
                if (this.documentViewer.DocumentId == null || this.documentViewer.DocumentId != this.SelectedSection.IdPair)
                {
                    if (data != null)
                    {
                        this.documentViewer.LoadDocument(data, this.SelectedSection.IdPair);
                    }
                    else
                    {
                        this.documentViewer.LoadEmptyDocument(this.SelectedSection.IdPair);
                    }
                }
                this.zoomPreview();
            }
            else
            {
                this.documentViewer.UnloadDocument();
            }
        }

        void btnZoomOut_Click(object sender, EventArgs e)
        {
            this.adjustZoom(false, -1);
        }

        void btnZoomToPage_Click(object sender, EventArgs e)
        {
            this.adjustZoom(true, 0);
        }

        void btnZoomIn_Click(object sender, EventArgs e)
        {
            this.adjustZoom(false, 1);
        }

        /// <summary>
        /// With pageView true this only switches to the whole-page fit and ignores factor.
        /// Otherwise factor is +1 or -1 and moves the percentage by 10 below 100% or by 25 from
        /// 100% up.
        /// </summary>
        private void adjustZoom(bool pageView, int factor)
        {
            if (pageView)
            {
                this.mIsInPageView = true;
                this.btnZoomIn.IsEnabled = true;
                this.btnZoomOut.IsEnabled = true;
                this.btnZoomToPage.IsEnabled = false;
                this.documentViewer.Editor.HorizontalScrollBarVisibility = DevExpress.XtraRichEdit.RichEditScrollbarVisibility.Hidden;
            }
            else
            {
                // Leaving page view starts from the zoom actually rendered, e.g. 0.83 becomes 83,
                // so the first Zoom In gives 93 rather than jumping from an old value.
                if (this.mIsInPageView)
                {
                    ZoomMode mode; int left, top; float actualZoom; int? width; int? height; int? documentWidth;                    
                    this.documentViewer.GetZoomInfo(out mode, out actualZoom, out left, out top, out width, out height, out documentWidth);
                    this.mCurrentZoom = (int)Math.Round(actualZoom * 100);
                    this.mIsInPageView = false;
                }
                // A step that would cross 100% stops at 100 instead, e.g. 90 + 10 or 110 - 25 both
                // give 100. At exactly 100 a Zoom Out gives 75 because the step there is 25.
                var zoomFactor = (this.mCurrentZoom < 100 ? (10 * factor) : (25 * factor));
                // reset to 100%
                if (this.mCurrentZoom != 100 && Math.Sign(this.mCurrentZoom - 100) != Math.Sign((this.mCurrentZoom + zoomFactor) - 100))
                {
                    this.mCurrentZoom = 100;
                }
                else
                {
                    // Clamps to 10 through 500; the buttons below are disabled at those bounds, so
                    // 10 with Zoom Out stays 10.
                    this.mCurrentZoom = Math.Min(500, Math.Max(10, this.mCurrentZoom + zoomFactor));
                }
                this.btnZoomIn.IsEnabled = this.mCurrentZoom < 500;
                this.btnZoomOut.IsEnabled = this.mCurrentZoom > 10;
                this.btnZoomToPage.IsEnabled = true;
                this.documentViewer.Editor.HorizontalScrollBarVisibility = DevExpress.XtraRichEdit.RichEditScrollbarVisibility.Auto;
            }
            this.zoomPreview();
        }

        private void zoomPreview()
        {
            ZoomMode mode; int left, top; float actualZoom; int? width; int? height; int? documentWidth;            
            this.documentViewer.GetZoomInfo(out mode, out actualZoom, out left, out top, out width, out height, out documentWidth);
            // adjust renderred zoom for spacing around page
            if (this.mIsInPageView && width != null && documentWidth != null)
            {
                // Half an inch is 720 twips; it is added to both widths before the whole-page zoom
                // is computed.
                width += (int)MeasureHelper.Convert(0.5m,
                                                    MeasureUnit.Inches,
                                                    MeasureUnit.Twips);
                documentWidth += (int)MeasureHelper.Convert(0.5m,
                                                        MeasureUnit.Inches,
                                                        MeasureUnit.Twips);

                var val = DocumentUtility.GetWholePageZoom(left, top, width.Value, documentWidth.Value);
                mode = ZoomMode.WholePage;
                this.documentViewer.SetZoomInfo(mode, val);
            }
            else
            {
                // Percentage mode passes mCurrentZoom as a fraction, e.g. 125 becomes 1.25.
                mode = ZoomMode.Percentage;
                this.documentViewer.SetZoomInfo(mode, this.mCurrentZoom / 100f);
            }
        }

        void tree_SelectedItemChanged(object sender, EventArgs e)
        {
            this.loadPreview();
        }


        public Section SelectedSection
        {
            get
            {
                var section = this.tree.SelectedItem as Section;
                if (section == null)
                {
                    section = this.tree.SelectedItem as Section;
                }
                return section;
            }
        }

        /// <summary>
        /// Activating an item closes the dialog with a true result only when something is selected.
        /// </summary>
        void tree_ItemActivated(object sender, EventArgs e)
        {
            if (this.tree.SelectedItem != null)
            {
                this.DialogResult = true;
            }
        }

        void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Button_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter runs AddSection only when the command can execute, with this window as its
            // target.
            if (e.Key == Key.Return && ProjectCommands.AddSection.CanExecute(null, this))
            {
                ProjectCommands.AddSection.Execute(null, this);
            }
        }

        /// <summary>
        /// Only the in-memory settings are updated here; the tree column width is saved separately
        /// in OnClosed.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // save window size
            Settings.Default.SectionSelector_WindowHeight = this.Height;
            Settings.Default.SectionSelector_WindowWidth = this.Width;
        }
    }
}
