/*
 * Hooks into the image library's initialization: each image gets its gallery category and a
 * rendered preview thumbnail, and when initialization is finishing a progress dialog tracks the
 * rest. Init stores the application context used to show that dialog and hands the library the
 * dispatcher. The dialog's operation waits on a thread-pool thread until all images are
 * initialized. It turns the library's progress events into a percentage.
 */
using System;
using Ralbevio.LannoRex.Dna.Diagram;
using System.Windows.Media.Imaging;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon;
using System.Threading;
using Ralbevio.LannoRex.Dna.UI.Diagram;
using System.Windows.Threading;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Diagram
{
  /// <summary>
  /// Hooks into the initialization of the <see cref="ImageLibrary"/> images: assigns each image its gallery category,
  /// creates a preview image for it and shows a progress dialog while the images are being initialized.
  /// </summary>
  internal static class ImageHelper
  {
    #region Private Methods

    /// <summary>
    /// Set by Init; the finishing handler uses it to show the dialog, so Init must run before that
    /// event fires.
    /// </summary>
    private static ApplicationContext mContext;

    internal static void Init(ApplicationContext context, System.Windows.Threading.Dispatcher dispatcher)
    {
      mContext = context;
      ImageLibrary.ImageInitializing += new EventHandler<ImageInitializingEventArgs>(ImageLibrary_ImageInitializing);
      ImageLibrary.ImageInitializationFinishing += new EventHandler(ImageLibrary_ImageInitializationFinishing);
      ImageLibrary.SetDispatcher(dispatcher);
    }

    private static void ImageLibrary_ImageInitializationFinishing(object sender, EventArgs e)
    {
      ImageInitializationOperation operation = new ImageInitializationOperation();
      ProgressDialog dialog = new ProgressDialog(operation, "Preparing diagram");
      // The cancel button is hidden; StartCore never checks IsCanceled, so a cancel would not end
      // the wait.
      dialog.btnCancel.Visibility = Visibility.Collapsed;
      // Started before the dialog is shown, so polling is already running on the thread pool when
      // the dialog opens.
      operation.StartAsync();
      mContext.ShowDialog(dialog);
    }

    private static void ImageLibrary_ImageInitializing(object sender, ImageInitializingEventArgs e)
    {
      PopupGallery.SetCategory(e.Image, ImageLibrary.GetLibraryCategory(e.Image));
      createPreviewImage(e.Image);
    }

    private static void createPreviewImage(ImageSource original)
    {
      // Square bitmap with the side rounded up to whole pixels; at 96 dpi one device-independent
      // unit maps to one pixel.
      RenderTargetBitmap result = new RenderTargetBitmap((int)Math.Ceiling(DiagramWindow.PreviewImageSize), (int)Math.Ceiling(DiagramWindow.PreviewImageSize), 96, 96, PixelFormats.Pbgra32);
      Image image = new Image();
      image.Source = original;
      image.Width = DiagramWindow.PreviewImageSize;
      image.Height = DiagramWindow.PreviewImageSize;
      image.Stretch = Stretch.Uniform;
      // The Image is not hosted in any window, so it gets no layout pass; without Measure and
      // Arrange it would have no size and render empty.
      image.Measure(new Size(DiagramWindow.PreviewImageSize, DiagramWindow.PreviewImageSize));
      image.Arrange(new Rect(0, 0, DiagramWindow.PreviewImageSize, DiagramWindow.PreviewImageSize));

      result.Render(image);

      DiagramControl.SetPreviewImage(original, result);
    }

    class ImageInitializationOperation : OperationWithProgress
    {
      protected override void StartCore()
      {
        try {
          ImageLibrary.ImageInitializationProgress += ImageLibrary_ImageInitializationProgress;
          // Blocks this worker, checking every 50 ms; progress arrives meanwhile through the event
          // handler.
          while (!ImageLibrary.AreImagesInitialized) {
            Thread.Sleep(50);
          }
        }
        finally {
          // Unsubscribed in finally so the static event keeps no reference to this operation, even
          // if the wait throws.
          ImageLibrary.ImageInitializationProgress -= ImageLibrary_ImageInitializationProgress;
        }
      }

      private void ImageLibrary_ImageInitializationProgress(object sender, ImageInitializationProgressEventArgs e)
      {
        // A Count of 0 is skipped to avoid dividing by zero. Index is zero-based, so index 4 of 10
        // gives 50.
        if (e.Count > 0) {
          Progress = ((double)(e.Index + 1) / e.Count) * 100;
        }
      }
    }

    #endregion
  }
}
