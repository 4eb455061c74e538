/*
 * Loads the library's vector images one at a time on a thread-pool thread, parsing each XAML
 * resource on the WPF dispatcher thread and tagging it with read-only attached name, category,
 * tag-list and file-name values. SetDispatcher must be called once, on the dispatcher's own
 * thread, before anything else; it starts the background work. Results are built in locals and
 * published together under a lock, so readers see either nothing or the full set. Images,
 * FindImageByFileName and FinishImageLoading block until publication, telling the worker to stop
 * pausing between images, while events report each image, the start of the forced wait and the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Diagram
{
    // exposes the library images and methods for finding items by file name
    public static partial class ImageLibrary
    {
        #region Fields
        // infrastructure
        private static Dispatcher mDispatcher;
        /// <summary>
        /// Stays null until the worker publishes its results; this null test is what every reader
        /// uses to tell whether loading is done.
        /// </summary>
        private static ReadOnlyCollection<ImageSource> mImages;
        private static Dictionary<string, ImageSource> mImageNameTable;

        // read-only properties
        public static ReadOnlyCollection<ImageSource> Images
        {
            get
            {
                // Blocks the caller until loading has published its results, so the returned
                // collection is never null.
                ensureImages();
                return mImages;
            }
        }

        public static bool AreImagesInitialized
        {
            // Becomes true once the worker has published, even if it stopped early on an
            // exception.
            get { return mImages != null; }
        }

        public static Dispatcher Dispatcher
        {
            get { return mDispatcher; }
        }

        /// <summary>
        /// Raises ImageInitializationFinishing and waits on the calling thread, which must be the
        /// dispatcher's thread.
        /// </summary>
        public static void FinishImageLoading()
        {
            // If call this, assume that you want to finish right now.
            ensureImages();
        }
        #endregion


        #region Dispatcher
        public static void SetDispatcher(Dispatcher dispatcher)
        {
            // The dispatcher can be set only once; a second call throws rather than starting a
            // second worker.
            if (mDispatcher != null) throw new InvalidOperationException(Resources.InvalidOperationException_ImageLibraryDispatcherAlreadySet);

            // can only be set once
            mDispatcher = dispatcher;

            // start image loading between idle tasks
            startImages();
        }
        #endregion

        #region Image Support
        // just find the image then go from there
        internal static ImageSource FindImageByFileName(string fileName)
        {
            // After this returns, mImageNameTable is populated, so the lookup below cannot hit a
            // null table.
            ensureImages();

            ImageSource image;
            // A null name becomes an empty string because Dictionary rejects null keys; the
            // table's comparer makes the match case-insensitive, so "Arrow" and "arrow" find the
            // same image.
            mImageNameTable.TryGetValue(fileName ?? "", out image);
            return image;    // returns null if not found
        }
        #endregion

        #region Infrastructure

        private static void ensureDispatcher()
        {
            // Every public entry point passes through here, so calls from any thread other than
            // the dispatcher's own throw InvalidOperationException.
            if (mDispatcher == null) throw new InvalidOperationException(Resources.InvalidOperationException_NoImageLibraryDispatcher);
            if (mDispatcher.Thread != Thread.CurrentThread) throw new InvalidOperationException(Resources.InvalidOperationException_InvalidImageLibraryThread);
        }

        /// <summary>
        /// Called only from SetDispatcher, so the thread check runs on the thread that supplied the
        /// dispatcher.
        /// </summary>
        private static void startImages()
        {
            // this is the outside entry point, so it's a good place to make sure the dispatcher is set
            ensureDispatcher();

            // start the image loading in a threadpool thread
            ThreadPool.QueueUserWorkItem(loadImagesWork);
        }

        // This executes on a thread-pool thread, but uses the dispatcher to do its bidding.
        // This method runs until all images are loaded; once FinishImageLoading is called
        // it stops pausing between images.
        private static void loadImagesWork(object param)
        {
            // Built privately and handed over only at the end, so no reader can see a half-filled
            // list or table.
            List<ImageSource> imgs = new List<ImageSource>();
            // Case-insensitive keys so FindImageByFileName ignores letter case.
            Dictionary<string, ImageSource> map = new Dictionary<string, ImageSource>(StringComparer.OrdinalIgnoreCase);

            // Any exception ends the loop, but the finally block still publishes what was loaded
            // so far, so waiting callers are released.
            try
            {
                // index is used to walk the list, and report progress
                for (int i = 0; i < mImageInfos.Length; ++i)
                {
                    // pause between images unless the user wants us to finish
                    if (!mFinishImageInitialization)
                    {
                        // Spreads the load out; with 200 images the pauses alone add about 10
                        // seconds unless a caller forces completion.
                        Thread.Sleep(50);
                    }

                    // get an image from the info package
                    // this implementation doesn't rely on the UIElement implementation or consumer to deal with
                    // threads. Especially in a lengthy process like this one, that is too big a burden on the programmer.
                    ImageSource img = mDispatcher.Invoke((Func<LibraryImageInfo, ImageSource>)initializeImage, mImageInfos[i]) as ImageSource;
                    // A resource whose root is not an ImageSource yields null and is skipped with
                    // no progress event, so reported indexes can jump.
                    if (img != null)
                    {
                        imgs.Add(img);
                        // Add throws on a second image with the same file name, which ends loading
                        // at that point.
                        map.Add(mImageInfos[i].FileName, img);
                        // Invoke is synchronous, so progress handlers run on the dispatcher thread
                        // before the next image starts; the index is zero-based and the total is
                        // the full descriptor count.
                        mDispatcher.Invoke((Action<ImageInitializationProgressEventArgs>)OnImageInitializationProgress, new ImageInitializationProgressEventArgs(img, i, mImageInfos.Length));
                    }
                }
            }
            catch (Exception)
            {
                // loading stops at the failing image; what was loaded so far is published below
            }
            // finally so we don't rethrow while in a dodgy monitor state
            finally
            {
                // get the mutually exclusive lock, and pull the data into its fields
                // after this point, the consuming program knows that images exist
                lock (mImageLock)
                {
                    // assign the name table first, then set the mImages field, now that we are done.
                    mImageNameTable = map;
                    // mImages is assigned last because readers treat it as the done flag; the
                    // finished event is queued afterwards with BeginInvoke so handlers already see
                    // the published data.
                    mImages = new ReadOnlyCollection<ImageSource>(imgs);
                }

                // Raise the event, notifying the work is done...for whatever reason
                // This must happen after the mImages field is built...or the event won't be useful.
                mDispatcher.BeginInvoke((Action<EventArgs>)OnImageInitializationFinished, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread through Invoke, so it can create and modify the WPF
        /// objects before they are frozen.
        /// </summary>
        private static ImageSource initializeImage(LibraryImageInfo info)
        {
            // load the image and attach properties
            ImageSource image = loadImageContent("pack://application:,,,/Ralbevio.LannoRex.Dna;component/Diagram/ImageLibrary/" + info.FileName + ".xaml");
            // Null when the XAML root is not an ImageSource; no properties are set and no
            // initializing event is raised.
            if (image != null)
            {
                // set the info fields on this object
                SetLibraryFileName(image, info.FileName);
                SetLibraryName(image, info.Name);
                SetLibraryCategory(image, info.Category);
                // Tag values are set before the initializing event so handlers can read all four
                // properties.
                SetLibraryTagList(image, info.GetTagList());

                // allow specific static finishing in user code
                OnImageInitializing(new ImageInitializingEventArgs(image));

                // freezing makes it thread safe
                image.Freeze();

                // present the customized image
                return image;
            }

            // nothing to return...
            return null;
        }

        // This is how we invoke the task to finish the loading on demand.
        private static void ensureImages()
        {
            // No more waiting...
            if (mImages != null) return;

            // when this return sequence is complete, you can assume everything in this class is finished...
            if (mImages == null)
            {
                // can't do it from any other thread
                ensureDispatcher();

                // The worker may publish between the unlocked check and this lock, so the test is
                // repeated; the flag is set only if loading is really unfinished.
                bool firstFinish = false;
                lock (mImageLock)
                {
                    // When you come in the background may have finished
                    if (mImages == null && !mFinishImageInitialization)
                    {
                        // tell the background work to stop pausing
                        mFinishImageInitialization = true;
                        firstFinish = true;
                    }
                }

                // Raise event before waiting for the remaining work
                if (firstFinish)
                {
                    // Raised on the calling thread, and only when this call set the flag.
                    OnImageInitializationFinishing(EventArgs.Empty);
                }

                // keep trying to take quick snapshots
                while (true)
                {
                    // Polls under the lock every 50 ms; the loop exits only once the worker's
                    // finally block has published mImages.
                    lock (mImageLock)
                    {
                        // This is how you know it's time to quit
                        if (mImages != null) break;
                    }

                    // Keep the dispatcher running for 50 ms so the worker's Invoke calls can complete.
                    DispatcherFrame frame = new DispatcherFrame();
                    DispatcherTimer timer = new DispatcherTimer(TimeSpan.FromMilliseconds(50), DispatcherPriority.Background, delegate { frame.Continue = false; }, mDispatcher);
                    Dispatcher.PushFrame(frame);
                    timer.Stop();
                }
            }
        }


        private static ImageSource loadImageContent(string path)
        {
            // The path is resolved as an application resource and the stream is disposed once
            // parsing returns.
            using (Stream stream = Application.GetResourceStream(new System.Uri(path, System.UriKind.RelativeOrAbsolute)).Stream)
            {
                // The as cast gives null rather than throwing when the parsed root is some other
                // type.
                return XamlReader.Load(stream) as ImageSource;
            }
        }

        #endregion

        #region Attached Properties

        // LibraryName //
        [AttachedPropertyBrowsableForType(typeof(ImageSource))]
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static string GetLibraryName(ImageSource image)
        {
            // The thread check runs before the null check, so a call from the wrong thread throws
            // InvalidOperationException even with a null image.
            ensureDispatcher();

            if (image == null) throw new System.ArgumentNullException("image");
            return (string)image.GetValue(LibraryNameProperty);
        }

        /// <summary>
        /// Private so the values can only be assigned while the image is being built, before Freeze
        /// makes it unchangeable.
        /// </summary>
        private static void SetLibraryName(ImageSource image, string value)
        {
            if (image == null) throw new System.ArgumentNullException("image");
            image.SetValue(LibraryNamePropertyKey, value);
        }

        // LibraryTagList //
        [AttachedPropertyBrowsableForType(typeof(ImageSource))]
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static ReadOnlyCollection<string> GetLibraryTagList(ImageSource image)
        {
            // Returns the read-only collection stored at load time, so callers cannot change an
            // image's tags.
            ensureDispatcher();

            if (image == null) throw new System.ArgumentNullException("image");
            return (ReadOnlyCollection<string>)image.GetValue(LibraryTagListProperty);
        }

        private static void SetLibraryTagList(ImageSource image, ReadOnlyCollection<string> value)
        {
            if (image == null) throw new System.ArgumentNullException("image");
            image.SetValue(LibraryTagListPropertyKey, value);
        }

        // LibraryFileName //
        [AttachedPropertyBrowsableForType(typeof(ImageSource))]
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        internal static string GetLibraryFileName(ImageSource image)
        {
            // Internal, matching the internal property field.
            ensureDispatcher();

            if (image == null) throw new System.ArgumentNullException("image");
            return (string)image.GetValue(LibraryFileNameProperty);
        }

        private static void SetLibraryFileName(ImageSource image, string value)
        {
            if (image == null) throw new System.ArgumentNullException("image");
            image.SetValue(LibraryFileNamePropertyKey, value);
        }

        // LibraryCategory //
        [AttachedPropertyBrowsableForType(typeof(ImageSource))]
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static string GetLibraryCategory(ImageSource image)
        {
            ensureDispatcher();

            if (image == null) throw new System.ArgumentNullException("image");
            return (string)image.GetValue(LibraryCategoryProperty);
        }

        private static void SetLibraryCategory(ImageSource image, string value)
        {
            if (image == null) throw new System.ArgumentNullException("image");
            image.SetValue(LibraryCategoryPropertyKey, value);
        }
        #endregion

        #region Events

        /// <summary>
        /// Sender is always null because the class is static; handlers must rely on the event
        /// arguments.
        /// </summary>
        static void OnImageInitializationFinishing(EventArgs e)
        {
            // Copying to a local keeps a handler removed between the null check and the call from
            // causing a null reference.
            EventHandler h = ImageInitializationFinishing;
            if (h != null) h(null, e);
        }

        public static event EventHandler ImageInitializationFinishing;

        static void OnImageInitializationFinished(EventArgs e)
        {
            EventHandler h = ImageInitializationFinished;
            if (h != null) h(null, e);
        }

        public static event EventHandler ImageInitializationFinished;

        /// <summary>
        /// Raised before Freeze, so handlers may still change the image; after this call it can no
        /// longer be changed.
        /// </summary>
        static void OnImageInitializing(ImageInitializingEventArgs e)
        {
            EventHandler<ImageInitializingEventArgs> h = ImageInitializing;
            if (h != null) h(null, e);
        }

        public static event EventHandler<ImageInitializingEventArgs> ImageInitializing;

        /// <summary>
        /// Always invoked on the dispatcher thread by the worker, so handlers may touch UI objects.
        /// </summary>
        static void OnImageInitializationProgress(ImageInitializationProgressEventArgs e)
        {
            EventHandler<ImageInitializationProgressEventArgs> h = ImageInitializationProgress;
            if (h != null) h(null, e);
        }

        public static event EventHandler<ImageInitializationProgressEventArgs> ImageInitializationProgress;


        #endregion
    }
}
