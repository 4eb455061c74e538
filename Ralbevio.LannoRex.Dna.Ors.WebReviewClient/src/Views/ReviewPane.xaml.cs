/*
 * Hosts the review page: on navigation it takes the current ReviewModel from MainPage, asks it to
 * fetch the review, and when ReviewRetrieved fires it hands the document to the viewer's
 * DataSource and enables annotations from the comment store. The SelectedComment dependency
 * property is the hub: list clicks, token lookups and navigation commands all set it, and its
 * change callback recolors the old and new annotations, scrolls the viewer and syncs the list to
 * the root comment. An InactivityMonitor drives a warning dialog and the logout path. Isolated
 * storage keeps the comment column width, the view mode index and the help flag between sessions.
 */
using System;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.IO.IsolatedStorage;
using FirstFloor.Documents;
using FirstFloor.Documents.Annotations;
using FirstFloor.Documents.Controls;
using FirstFloor.Documents.IO;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.CustomAnnotations;
using Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Ors.Services;
using Page = System.Windows.Controls.Navigation.Page;
using TextPointer = FirstFloor.Documents.TextPointer;
using TextRange = FirstFloor.Documents.TextRange;


namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Views
{
    public partial class ReviewPane : Page
    {
        /// <summary>
        /// The change callback runs on every assignment, whatever its source, so all selection
        /// paths share one recolor-and-scroll routine; assigning the comment that is already
        /// selected raises no change and does nothing.
        /// </summary>
        public static readonly DependencyProperty SelectedCommentProperty =
                DependencyProperty.Register(
                        "SelectedComment",
                        typeof(Comment),
                        typeof(ReviewPane),
                        new PropertyMetadata(null, OnSelectedCommentPropertyChanged)
                   );

        /// <summary>
        /// Taken from MainPage in OnNavigatedTo and null until then; comments, reviewers and the
        /// document are all read through it.
        /// </summary>
        private ReviewModel mReview;
        /// <summary>
        /// Created in the constructor but enabled only once the review arrives, because the
        /// annotation store comes with the retrieved comments.
        /// </summary>
        private AnnotationService mAnnotationService;
        /// <summary>
        /// Backing fields for the command properties below; each is created on first read and
        /// reused afterwards, so every binding shares one instance.
        /// </summary>
        private AddSubCommentCmd mAddSubCommentCmd;
        private DeleteCommentCmd mDeleteCommentCmd;
        private AddHighlightCommentCmd mAddHighlightCommentCmd;
        private AddStrikethroughCommentCmd mAddStrikethroughCommentCmd;
        private AddPageCommentCmd mAddPageCommentCmd;
        private PreviousCommentCmd mPreviousCommentCmd;
        private NextCommentCmd mNextCommentCmd;
        /// <summary>
        /// Starts true so the welcome dialog shows when nothing is stored; loadAppSettings and the
        /// welcome dialog's Closed handler overwrite it.
        /// </summary>
        private bool mShowHelp = true;


        private InactivityMonitor mInactivityMonitor;
        /// <summary>
        /// Created on the first inactivity event and kept afterwards, so the logout handler closes
        /// it rather than logging out directly once it exists.
        /// </summary>
        private InactivityDialog mInactivityDlg;


        public ReviewPane()
        {
            // Must run first, since every step below touches named XAML elements.
            this.InitializeComponent();

            // make sure the entire page is shown on the doc viewer
            ViewModePicker.SelectedViewMode = ViewModePicker.ViewModes[4];

            // load settings
            loadAppSettings();
            
            // The monitor watches docViewer; InActivity shows the warning dialog and Logout either
            // locks or ends the session, both handled below.
            mInactivityMonitor = new InactivityMonitor(docViewer);
            mInactivityMonitor.InActivity += mInactivityMonitor_InActivity;
            mInactivityMonitor.Logout += mInactivityMonitor_Logout;

            // Bound to the viewer now, but it stays disabled until mReview_ReviewRetrieved
            // supplies the annotation store.
            mAnnotationService = new AnnotationService(this.docViewer);

            // Assign the commands
            ctxAddHighlightComment.Command = AddHighlightComment;
            // Reading these properties creates the cached commands, so the context menu and any
            // other binding use the same instances.
            ctxAddStrikethroughComment.Command = AddStrikethroughComment;
            ctxAddPageComment.Command = AddPageComment;
            ctxPreviousComment.Command = PreviousComment;
            ctxNextComment.Command = NextComment;

            // Start/End inking commands
            StartInkSessionCmd startInk = new StartInkSessionCmd();
            // Ink commands receive the pane and the shared inkEditorSettings resource through
            // properties; start and end point at the same settings object, so both act on one
            // editor state.
            startInk.ReviewPane = this;
            startInk.InkEditorSettings = (InkEditorSettings)Resources["inkEditorSettings"];
            ctxStartInkComment.Command = startInk;
            EndInkSessionCmd endInk = new EndInkSessionCmd();
            endInk.ReviewPane = this;
            endInk.InkEditorSettings = (InkEditorSettings)Resources["inkEditorSettings"];
            ctxEndInkComment.Command = endInk;

            // start/end erasing commands
            EraseInkCmd beginEraser = new EraseInkCmd();
            // Two separate EraseInkCmd instances back the start and end eraser items, each wired
            // to the same pane and settings resource.
            beginEraser.ReviewPane = this;
            beginEraser.InkEditorSettings = (InkEditorSettings)Resources["inkEditorSettings"];
            ctxStartEraser.Command = beginEraser;
            EraseInkCmd endEraser = new EraseInkCmd();
            endEraser.ReviewPane = this;
            endEraser.InkEditorSettings = (InkEditorSettings)Resources["inkEditorSettings"];
            ctxEndEraser.Command = endEraser;

            // The copy command is also run from lstComments_KeyDown on Control+Space.
            CopyCommentTextCmd copyCmd = new CopyCommentTextCmd(this);
            ctxCopyCommentText.Command = copyCmd;

            // When IsInDna is true the logout panel is hidden, so the review-complete checkbox and
            // logout button are not offered on this page.
            App app = Application.Current as App;
            if (app.IsInDna)
            {
                pnlLogout.Visibility = Visibility.Collapsed;
            }
        }

        internal void SelectCommentFromToken(string clientToken)
        {
            // Looks the comment up by token in the Comments indexer; assigning through the
            // property scrolls the viewer and syncs the list as a list click would, though without
            // forcing a scroll when the comment is on the current page.
            SelectedComment = this.Review.Comments[clientToken];
        }

        /// <summary>
        /// Closes a comment hover over a FP
        /// </summary>
        internal void CloseFixedPageComment()
        {
            this.ucCommentHoverView.CloseNote();
        }

        /// <summary>
        /// Opens only when the note is closed, so a second hover while it shows keeps the first
        /// comment and position. Example: a point of (200, 80) gives a note margin of left 205 and
        /// top 85.
        /// </summary>
        internal void OpenFixedPageComment(System.Windows.Point position, string commentToken)
        {
            if (!this.ucCommentHoverView.Note.IsOpen)
            {
                this.ucCommentHoverView.NoteOffset = new Thickness(position.X + 5, position.Y + 5, 0, 0);      // set the position of where to show the note

                this.ucCommentHoverView.Comment = Review.Comments[commentToken];

                this.ucCommentHoverView.Note.IsOpen = true;
            }
        }

        /// <summary>
        /// With IsInDna the review becomes read-only, the hosting page's inactivityDisconnect
        /// script function is called, and any dialog is closed; closing it also runs dlg_Closed,
        /// which repeats the stop and read-only steps. Otherwise, if a dialog exists, closing it
        /// raises Closed and dlg_Closed logs out unless its DialogResult was set true;
        /// Logout(false) is called directly only when no dialog was ever created.
        /// </summary>
        private void mInactivityMonitor_Logout(object sender, EventArgs e)
        {
            mInactivityMonitor.Stop();
            App app = Application.Current as App;
            if (app.IsInDna)
            {
                Review.IsReadOnly = true;
                // Invokes a global script function on the hosting HTML page, so that page must
                // define it.
                HtmlPage.Window.Invoke("inactivityDisconnect");
                if (mInactivityDlg != null)
                {
                    mInactivityDlg.Close();
                }
                mInactivityMonitor.Stop();
            }
            else
            {
                if (mInactivityDlg != null)
                {
                    mInactivityDlg.Close();
                }
                else
                {
                    Logout(false);
                }
            }
        }

        /// <summary>
        /// One dialog is reused, and Closed is subscribed only when it is created, so repeated
        /// warnings never attach the handler twice.
        /// </summary>
        private void mInactivityMonitor_InActivity(object sender, EventArgs e)
        {
            if (mInactivityDlg == null)
            {
                mInactivityDlg = new InactivityDialog();
                mInactivityDlg.Closed += new EventHandler(dlg_Closed);
            }
            mInactivityDlg.Show();
        }

        void dlg_Closed(object sender, EventArgs e)
        {
            // DialogResult is nullable; null counts as false, so only an explicit true keeps the
            // session and restarts the idle timer.
            if (mInactivityDlg.DialogResult ?? false)
            {
                mInactivityMonitor.Reset();
            }
            else
            {
                // Any other outcome stops the monitor first so no further inactivity events fire;
                // IsInDna then only makes the review read-only, while otherwise the user is logged
                // out without marking the review complete.
                mInactivityMonitor.Stop();
                App app = Application.Current as App;
                if(app.IsInDna)
                {
                    Review.IsReadOnly = true;
                }
                else
                {
                    Logout(false);
                }
            }
        }

        /// <summary>
        /// Each of three keys is restored if present, otherwise seeded from the current value (the
        /// column width only once laid out, above zero); seeds are added but not saved here, as the
        /// splitter, view-mode and welcome handlers save later. It runs after the constructor picks
        /// ViewModes[4], so a stored VMPicker index overrides that, and with none stored, 4 is what
        /// gets seeded.
        /// </summary>
        private void loadAppSettings()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (settings.Contains("CommentsColumnWidth"))
            {
                // Stored as a double, so the unboxing cast must match; the width is restored as
                // fixed pixels, e.g. a stored 320.0 makes column 0 320 pixels wide.
                gdSplitGrid.ColumnDefinitions[0].Width = new GridLength((double)settings["CommentsColumnWidth"]);
            }
            else
            {
                if (gdSplitGrid.ColumnDefinitions[0].ActualWidth > 0)
                {
                    settings.Add("CommentsColumnWidth", gdSplitGrid.ColumnDefinitions[0].ActualWidth);
                }
            }

            if (settings.Contains("VMPicker"))
            {
                // The index is stored rather than the mode, so this relies on ViewModes keeping
                // the same order between runs; a stored 2 selects ViewModes[2].
                ViewModePicker.SelectedViewMode = ViewModePicker.ViewModes[(int)settings["VMPicker"]];
            }
            else
            {
                settings.Add("VMPicker", ViewModePicker.ViewModes.IndexOf(ViewModePicker.SelectedViewMode));
            }

            if (settings.Contains("ShowHelp"))
            {
                mShowHelp = (bool)settings["ShowHelp"];
            }
            else
            {
                settings.Add("ShowHelp", true);
            }
        }

        /// <summary>
        /// Created on first read and cached; the constructor's read creates it for the context
        /// menu.
        /// </summary>
        public AddPageCommentCmd AddPageComment
        {
            get
            {
                if (mAddPageCommentCmd == null)
                {
                    mAddPageCommentCmd = new AddPageCommentCmd(this);
                }
                return mAddPageCommentCmd;
            }
        }

        public AddStrikethroughCommentCmd AddStrikethroughComment
        {
            get
            {
                if (mAddStrikethroughCommentCmd == null)
                {
                    mAddStrikethroughCommentCmd = new AddStrikethroughCommentCmd(this);
                }
                return mAddStrikethroughCommentCmd;
            }
        }

        public AddHighlightCommentCmd AddHighlightComment
        {
            get
            {
                if (mAddHighlightCommentCmd == null)
                {
                    mAddHighlightCommentCmd = new AddHighlightCommentCmd(this);
                }
                return mAddHighlightCommentCmd;
            }
        }
        public AddSubCommentCmd AddSubComment
        {
            get
            {
                if (mAddSubCommentCmd == null)
                {
                    mAddSubCommentCmd = new AddSubCommentCmd(this);
                }
                return mAddSubCommentCmd;
            }
        }

        /// <summary>
        /// Unlike the other commands it is built from the review model rather than the pane, taking
        /// mReview as it stands on first read.
        /// </summary>
        public DeleteCommentCmd DeleteComment
        {
            get
            {
                if (mDeleteCommentCmd == null)
                {
                    mDeleteCommentCmd = new DeleteCommentCmd(mReview);
                }
                return mDeleteCommentCmd;
            }
        }
        public PreviousCommentCmd PreviousComment
        {
            get
            {
                if (mPreviousCommentCmd == null)
                {
                    mPreviousCommentCmd = new PreviousCommentCmd(this);
                }
                return mPreviousCommentCmd;
            }
        }

        public NextCommentCmd NextComment
        {
            get
            {
                if (mNextCommentCmd == null)
                {
                    mNextCommentCmd = new NextCommentCmd(this);
                }
                return mNextCommentCmd;
            }
        }

        /// <summary>
        /// When MainPage holds no review the frame is sent to /Logon and nothing else is set up.
        /// Otherwise DataContext points bindings at the model before GetReview starts loading.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            mReview = ((MainPage)Application.Current.RootVisual).Review;
            if(mReview == null)
            {
                ((Frame)Parent).Source = new Uri("/Logon", UriKind.Relative);
                return;
            }
            // Subscribed before GetReview so the handler is in place however soon the model raises
            // the event.
            mReview.ReviewRetrieved += new EventHandler(mReview_ReviewRetrieved);
            this.DataContext = mReview;
            mReview.GetReview();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (mReview != null)
            {
                mReview.ReviewRetrieved -= mReview_ReviewRetrieved;
            }
            base.OnNavigatedFrom(e);
        }

        void mReview_ReviewRetrieved(object sender, EventArgs e)
        {
            // The viewer reads pages through a DefaultPackageReader over the retrieved document,
            // and the annotation service is bound to the comment store so existing comments appear
            // on those pages.
            DataSource.PackageReader = new DefaultPackageReader(mReview.Document);
            mAnnotationService.Enable(mReview.Comments.AnnotationStore);
            // The review number is formatted into the page title using the current culture.
            this.Title = string.Format(CultureInfo.CurrentCulture, "LannoRex DNA Online Review - #{0}", mReview.ReviewNumber);

            if (mShowHelp)
            {
                WelcomeDialog dlg = new WelcomeDialog();
                dlg.Closed += new EventHandler(welcomeDlg_Closed);
                dlg.Show();
            }
        }

        void welcomeDlg_Closed(object sender, EventArgs e)
        {
            // The welcome dialog's checkbox decides whether it shows next time; Save writes the
            // choice to isolated storage at once.
            mShowHelp = ((WelcomeDialog)sender).IsShowHelpChecked;
            IsolatedStorageSettings.ApplicationSettings["ShowHelp"] = mShowHelp;
            IsolatedStorageSettings.ApplicationSettings.Save();
        }

        private void DataSource_LoadError(object sender, FirstFloor.Documents.Controls.ErrorEventArgs e)
        {
            MessageBox.Show(e.Error.Message);
        }

        private void btnAddComment_Click(object sender, RoutedEventArgs e)
        {
            // A page comment on the page shown, whatever type the last comment had (an ink one
            // leaves Ink); a null ParentComment makes it top-level rather than a reply; its
            // position is taken from docViewer.
            commentEditor.AnnotationType = AnnotationType.StickyNote;
            commentEditor.SetLocation(docViewer);
            commentEditor.ParentComment = null;
            this.commentEditor.IsOpen = true;
        }


        private void lstComments_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The flag is raised around the assignment so the change callback scrolls the
                // viewer even when the comment is on the page already shown; finally clears it
                // even if the callback throws, so later programmatic selections scroll only on a
                // page change.
                OverrideCommentScroll = true;
                SelectedComment = (sender as ListBox).SelectedItem as Comment;
            }
            finally
            {
                OverrideCommentScroll = false;
            }
        }

        public Comment SelectedComment
        {
            get
            {
                return (Comment)GetValue(SelectedCommentProperty);
            }
            set
            {
                this.SetValue(SelectedCommentProperty, value);
            }
        }

        public ReviewModel Review
        {
            get
            {
                return this.mReview;
            }
        }

        /// <summary>
        /// Read by OnSelectedCommentPropertyChanged; true only while a list click is being handled.
        /// </summary>
        public bool OverrideCommentScroll
        {
            get;
            set;
        }

        /// <summary>
        /// First the old comment's annotation returns to its reviewer's normal color, then the new
        /// one takes the reviewer's SelectedColor and yields a scroll target: the start of its
        /// first text range for highlight and strikethrough, its page plus a point for ink, else
        /// the comment's page. Finally the viewer scrolls and the list selects the comment's root.
        /// </summary>
        private static void OnSelectedCommentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ReviewPane reviewPane = d as ReviewPane;
            if (reviewPane != null)
            {
                TextPointer textPointer = null;
                System.Windows.Point offsetPointer = new System.Windows.Point();
                Comment newComment = e.NewValue as Comment;
                //if old value is set then take out adorner from the comment
                if (e.OldValue != null)
                {
                    Comment oldComment = e.OldValue as Comment;
                    if (oldComment != null)
                    {
                        // Only highlight, strikethrough and ink annotations are recolored; any
                        // other annotation type keeps its color.
                        Annotation oldAnnotation = oldComment.GetAnnotation();
                        HighlightEx highlight = oldAnnotation as HighlightEx;
                        if (highlight != null)
                        {
                            highlight.Background = oldComment.Reviewer.Color;
                        }
                        // Change Strikethrough line color back to normal
                        Strikethrough strikethrough = oldAnnotation as Strikethrough;
                        if (strikethrough != null)
                        {
                            strikethrough.LineColor = oldComment.Reviewer.Color;
                        }
                        Ink ink = oldAnnotation as Ink;
                        if (ink != null)
                        {
                            foreach (Stroke stroke in ink.Strokes)
                            {
                                stroke.DrawingAttributes.Color = oldComment.Reviewer.Color;
                            }
                        }
                    }
                }

                // If new value has been given, find pageNumber and display comment using 
                //  FirstFloor from pagenumber
                if (e.NewValue != null && newComment != null)
                {
                    // Show adorner on new comment
                    Annotation annotation = newComment.GetAnnotation();
                    HighlightEx highlight = annotation as HighlightEx;
                    if (highlight != null)
                    {
                        highlight.Background = newComment.Reviewer.SelectedColor;
                        // Only the first text range is used, so a comment spanning several ranges
                        // scrolls to the first.
                        textPointer = getFirstPositionFromTextRange(highlight.TextRanges[0]);
                    }
                    // Change Strikethrough line color for selected comment
                    Strikethrough strikethrough = annotation as Strikethrough;
                    if (strikethrough != null)
                    {
                        strikethrough.LineColor = newComment.Reviewer.SelectedColor;
                        textPointer = getFirstPositionFromTextRange(strikethrough.TextRanges[0]);
                    }
                    Ink ink = annotation as Ink;
                    if (ink != null)
                    {
                        // Every stroke is recolored, but the offset is overwritten per stroke, so
                        // after the loop it holds the first point of the last stroke. Example: a
                        // first point of (40, 350) gives an offset of (40, 250); (40, 90) stays as
                        // it is.
                        foreach (Stroke stroke in ink.Strokes)
                        {
                            stroke.DrawingAttributes.Color = newComment.Reviewer.SelectedColor;
                            StylusPoint sp = stroke.StylusPoints[0];
                            offsetPointer.X = sp.X;
                            offsetPointer.Y = stroke.StylusPoints[0].Y;
                            if (offsetPointer.Y > 101)
                            {
                                offsetPointer.Y = offsetPointer.Y - 100;
                            }
                        }
                        // Ink scrolls by page plus the offset above, so the text position is the
                        // page start.
                        textPointer = new TextPointer(ink.PageNumber, 0);
                    }
                    // If we could not get page number from either highlight or ink, just set the pagenumber
                    if (textPointer == null)
                    {
                        // Fallback for annotations that gave no position, such as page comments,
                        // using the comment's own page number.
                        textPointer = new TextPointer(newComment.PageNumber, 0);
                    }

                    // Reset the IsMerged property
                    /* If default comments have 1 child then both logo comment and actual comment is merged at the
                     *  time of loading fixed page. This method resets isMergedFlag so that those two comments arent
                     *  merged after making another selection. */
                    newComment.ClearIsMergedAferLoadAdornment();
                }

                // Bring appropriate page into view
                if (textPointer != null)
                {
                    // Scrolls only when the target is on another page or the call came from a list
                    // click. Example: with the viewer on page 3, a comment on page 3 chosen by a
                    // command leaves the view still, while a list click on it scrolls.
                    if (textPointer.PageNumber != reviewPane.docViewer.PageNumber || reviewPane.OverrideCommentScroll)
                    {
                        // Call docViewer.updateLayout(); to force docviewer to update its layout
                        // so that it works with windows7 machines with IE8
                        reviewPane.docViewer.UpdateLayout();
                        // Highlight and strikethrough leave the offset at (0, 0) and scroll by
                        // text position; ink whose chosen point has an X of 0 also falls back to
                        // that path.
                        if (offsetPointer.X > 0)
                        {
                            reviewPane.docViewer.BringIntoView(textPointer.PageNumber, offsetPointer);
                        }
                        else
                        {
                            reviewPane.docViewer.BringIntoView(textPointer);
                        }
                    }
                }
                // Set the data item in the comment list to be selected and visible
                if (newComment != null)
                {
                    Comment oComment = newComment;
                    // Walks up to the root, so selecting a reply selects the thread it belongs to
                    // in the list.
                    while (oComment.Parent != null)
                    {
                        oComment = oComment.Parent;
                    }
                    // Setting SelectedItem raises SelectionChanged, which re-enters this callback
                    // through lstComments_SelectionChanged with the root comment; this check stops
                    // the loop once list and selection agree.
                    if (reviewPane.lstComments.SelectedItem != oComment)
                    {
                        reviewPane.lstComments.SelectedItem = oComment;
                        // Layout is updated first so ScrollIntoView works from current item
                        // positions.
                        reviewPane.lstComments.UpdateLayout();
                        reviewPane.lstComments.ScrollIntoView(oComment);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the earlier of the two ends, so the result does not depend on which end the
        /// range lists first; equal ends return End, and a null range throws.
        /// </summary>
        static private TextPointer getFirstPositionFromTextRange(TextRange textRange)
        {
            if (textRange == null)
            {
                throw new System.ArgumentNullException("textRange");
            }
            if (textRange.Start < textRange.End)
            {
                return textRange.Start;
            }
            return textRange.End;
        }

        private void TextSelection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Only the list's scroll position changes, not its selection. Example: with the selected
        /// comment on page 2 and the viewer on page 5, the list scrolls to the first page-5
        /// comment; with none on page 5 nothing happens. Every item is cast to Comment.
        /// </summary>
        private void DataSource_FixedPageLoaded(object sender, FixedPageLoadedEventArgs e)
        {
            /* While scrolling, if a new page gets loaded, check current selected comment
             *  and make sure that the pagenumber is same. If not the next comment of new page
             *  should be highlighted */
            if (lstComments.SelectedItem != null && (lstComments.SelectedItem as Comment).PageNumber != this.docViewer.PageNumber)
            {
                for (int count = 0; count < lstComments.Items.Count; count++)
                {
                    if ((lstComments.Items[count] as Comment).PageNumber == this.docViewer.PageNumber)
                    {
                        lstComments.UpdateLayout();
                        lstComments.ScrollIntoView(lstComments.Items[count]);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A reply is scrolled to through its parent's token lookup in the comment store; after any
        /// save the viewer's text selection is cleared.
        /// </summary>
        private void commentEditor_CommentSaved(object sender, CommentSavedEventArgs e)
        {
            // Refresh and scroll the listbox to see the added comment
            if (e.SavedComment != null)
            {
                lstComments.UpdateLayout();
                if (e.SavedComment.Parent == null)
                {
                    lstComments.ScrollIntoView(e.SavedComment);
                }
                else
                {
                    lstComments.ScrollIntoView(mReview.Comments.FindComment(e.SavedComment.Parent.ClientToken));
                }
                docViewer.Selection.Unselect();
            }
        }

        private void btnLogout_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox state is passed as the review-complete flag.
            Logout(chkReviewIsComplete.IsChecked.Value);
        }

        /// <summary>
        /// The monitor stops first so no inactivity events fire during teardown. Clearing
        /// MainPage's review makes a later OnNavigatedTo send the user back to /Logon, and reviewer
        /// colors are reset for the next session.
        /// </summary>
        internal void Logout(bool isReviewComplete)
        {
            mInactivityMonitor.Stop();
            mReview.GoOffline(isReviewComplete);
            ((MainPage)Application.Current.RootVisual).Review = null;
            ((Frame)Parent).Source = new Uri("/Logon", UriKind.Relative);
            ReviewerColorHelper.Reset();
        }

        /// <summary>
        /// The handler unsubscribes itself, so each subscription handles one completion; it
        /// navigates only on success while the page is still in a frame, and resets colors either
        /// way.
        /// </summary>
        private void authSvc_LogoutCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            ((AuthenticationServiceClient)sender).LogoutCompleted -= authSvc_LogoutCompleted;
            if (e.Error == null && Parent != null)
            {
                ((Frame)Parent).Source = new Uri("/Logon", UriKind.Relative);
            }
            ReviewerColorHelper.Reset();
        }

        private void btnSelectNoReviewers_Click(object sender, RoutedEventArgs e)
        {
            // Sets each reviewer's flag individually, so per-reviewer toggles still work
            // afterwards.
            foreach (Reviewer reviewer in mReview.Reviewers)
            {
                reviewer.IsReviewerCommentsShown = false;
            }
        }

        private void btnSelectAllReviewers_Click(object sender, RoutedEventArgs e)
        {
            foreach (Reviewer reviewer in mReview.Reviewers)
            {
                reviewer.IsReviewerCommentsShown = true;
            }
        }

        private void Printer_PrintError(object sender, FirstFloor.Documents.Controls.ErrorEventArgs e)
        {
            new ErrorWindow(e.Error).Show();
        }

        private void ucNewCommentNotification_Click(object sender, EventArgs e)
        {
        }

        private void verticalSplitter_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            // Saved when the splitter is released, taking the width the user dragged to and
            // writing it at once.
            settings["CommentsColumnWidth"] = gdSplitGrid.ColumnDefinitions[0].ActualWidth;
            settings.Save();
        }

        private void ViewModePicker_LostFocus(object sender, RoutedEventArgs e)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            // Stored as an index when the picker loses focus; choosing the fourth mode stores 3.
            settings["VMPicker"] = ViewModePicker.ViewModes.IndexOf(ViewModePicker.SelectedViewMode);
            settings.Save();
        }

        /// <summary>
        /// Recursive walk up the visual tree returning the nearest ReviewPane ancestor, or null at
        /// the root; the item passed in is never tested itself.
        /// </summary>
        internal static DependencyObject FindReviewPane(DependencyObject item)
        {
            // Get the visual parent item
            DependencyObject parent = VisualTreeHelper.GetParent(item);
            if (parent == null)
            {
                return null;
            }
            if (parent is ReviewPane)
            {
                return parent;
            }
            // go to the next parent up the tree.
            return FindReviewPane(parent);
        }

        private void lstComments_KeyDown(object sender, KeyEventArgs e)
        {
            // Control+Space copies the selected comment's text, with Control read from the
            // current keyboard modifiers.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && e.Key == Key.Space)
            {
                ctxCopyCommentText.Command.Execute(null);
            }
            // needed for unit tests
            base.OnKeyDown(e);
        }

        private void lstComments_KeyUp(object sender, KeyEventArgs e)
        {
            // needed for unit tests
            base.OnKeyDown(e);
        }
    }
}
