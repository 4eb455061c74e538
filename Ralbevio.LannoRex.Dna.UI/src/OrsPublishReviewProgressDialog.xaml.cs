/*
 * Uploads a document for online review while showing progress. The constructor attaches the
 * handlers and starts the upload, and progress events drive the bar. On completion the handlers
 * are detached and the dialog closes with true, or with false if the upload was cancelled. An
 * error keeps the dialog open and shows its message instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ralbevio.LannoRex.Dna.Ors;
using Ralbevio.LannoRex.Dna.UI.Ors;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Dna.UI {
    /// <summary>
    /// Interaction logic for OrsPublishReviewProgressDialog.xaml
    /// </summary>
    public partial class OrsPublishReviewProgressDialog {
        OnlineReview mReview;
        public OrsPublishReviewProgressDialog(OnlineReview review, string docPath) {
            InitializeComponent();
            this.mReview = review;
            // Handlers are attached before PublishDocumentAsync is called, so no progress or
            // completion event is missed.
            this.mReview.PublishDocumentProgressChanged += new ProgressChangedEventHandler(mReview_PublishDocumentProgressChanged);
            this.mReview.PublishDocumentCompleted += new AsyncCompletedEventHandler(mReview_PublishDocumentCompleted);
            this.mReview.PublishDocumentAsync(docPath);
        }

        void mReview_PublishDocumentCompleted(object sender, AsyncCompletedEventArgs e) {
            this.mReview.PublishDocumentProgressChanged -= new ProgressChangedEventHandler(mReview_PublishDocumentProgressChanged);
            this.mReview.PublishDocumentCompleted -= new AsyncCompletedEventHandler(mReview_PublishDocumentCompleted);
            if (e.Error == null) {
                this.DialogResult = !e.Cancelled;
                this.Close();
            } else {
                lblErrorMessage.Text = e.Error.Message;
                this.pnlError.Visibility = Visibility.Visible;
                this.pnlServiceCall.Visibility = Visibility.Collapsed;
            }
        }

        void mReview_PublishDocumentProgressChanged(object sender, ProgressChangedEventArgs e) {
            // ProgressPercentage goes straight into Value. For example, 40 fills the bar to 40 on
            // its default 0 to 100 range.
            this.progressBar1.Value = e.ProgressPercentage;
        }

        protected override void OnClosed(EventArgs e) {
            this.mReview.PublishDocumentProgressChanged -= new ProgressChangedEventHandler(mReview_PublishDocumentProgressChanged);
            this.mReview.PublishDocumentCompleted -= new AsyncCompletedEventHandler(mReview_PublishDocumentCompleted);
            base.OnClosed(e);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            // Only requests cancellation. The dialog closes later, when the completion handler
            // sees Cancelled and sets DialogResult to false.
            this.mReview.CancelAsync();
        }
    }
}
