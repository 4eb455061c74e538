/*
 * Serves as the base for long-running operations whose state (progress, status message, cancel
 * flag, finished flag, error) is exposed as change-notifying properties. StartAsync queues the
 * work on the thread pool, while Start runs it on the calling thread. Both reset the state and set
 * IsInProgress first; StartCore then does the real work. If UseWorkerThread is true, startInternal
 * runs StartCore on a dedicated thread and waits for it. Failures are stored in Error and rethrown
 * on the application's dispatcher.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Reflection;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
  /// <summary>
  /// Defines the base class for an operation, which can be started and shows a
  /// <see cref="ProgressDialog" />.
  /// </summary>
  public abstract class OperationWithProgress : NotifyPropertyChanged
  {
    #region Private Members

    /// <summary>
    /// Guards the check and the set of mIsInProgress as one step, so two starts cannot both pass
    /// the Reset check.
    /// </summary>
    private object mLock;
    private double mProgress;
    private bool mHasIndeterminateProgress;
    private bool mIsCanceled;
    private string mStatusMessage;
    private bool mIsFinished;
    private bool mIsInProgress;
    private Exception mError;

    #endregion
    #region Protected Methods

    /// <summary>
    /// Starts the operation.
    /// </summary>
    protected abstract void StartCore();

    #endregion
    #region Protected Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OperationWithProgress" /> class.
    /// </summary>
    protected OperationWithProgress()
    {
      mLock = new object();
    }

    #endregion
    #region Public Properties

    /// <summary>
    /// Gets a value indicating whether this instance is in progress.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is in progress; otherwise, <c>false</c>.
    /// </value>
    [XmlIgnore]
    public bool IsInProgress {
      get { return mIsInProgress; }
      private set {
        // Like every setter here, this raises PropertyChanged only when the value differs, so
        // repeated assignments cause no extra notifications.
        if (value != mIsInProgress) {
          mIsInProgress = value;
          OnPropertyChanged("IsInProgress");
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="OperationWithProgress"/> is canceled.
    /// </summary>
    /// <value><c>true</c> if canceled; otherwise, <c>false</c>.</value>
    [XmlIgnore]
    public bool IsCanceled {
      get { return mIsCanceled; }
      private set {
        if (value != mIsCanceled) {
          mIsCanceled = value;
          OnPropertyChanged("IsCanceled");
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="OperationWithProgress"/> is finished.
    /// </summary>
    /// <value><c>true</c> if finished; otherwise, <c>false</c>.</value>
    [XmlIgnore]
    public bool IsFinished {
      get { return mIsFinished; }
      private set {
        if (value != mIsFinished) {
          mIsFinished = value;
          OnPropertyChanged("IsFinished");
        }
      }
    }

    /// <summary>
    /// Gets an exception, which occured in the worker thread (if any).
    /// </summary>
    [XmlIgnore]
    public Exception Error {
      get { return mError; }
      protected set {
        if (value != mError) {
          mError = value;
          OnPropertyChanged("Error");
        }
      }
    }

    /// <summary>
    /// Gets or sets the progress, the operation made so far (in percent ranging from 0.0 to 100.0).
    /// </summary>
    /// <value>The operation's progress so far (in percent ranging from 0.0 to 100.0).</value>
    [XmlIgnore]
    public double Progress {
      get { return mProgress; }
      protected set {
        // Clamped to 0..100 before the comparison: 120 becomes 100 and -5 becomes 0. If the
        // clamped value equals the current one, no change is raised.
        value = Math.Max(Math.Min(100, value), 0);
        if (value != mProgress) {
          mProgress = value;
          OnPropertyChanged("Progress");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the operation's decurition has an indeterminate progress.
    /// </summary>
    /// <value>A value indicating whether the operation's decurition has an indeterminate progress.</value>
    [XmlIgnore]
    public bool HasIndeterminateProgress {
      get { return mHasIndeterminateProgress; }
      protected set {
        if (value != mHasIndeterminateProgress) {
          mHasIndeterminateProgress = value;
          OnPropertyChanged("HasIndeterminateProgress");
        }
      }
    }

    /// <summary>
    /// Gets or sets the message to display while operation is in progress.
    /// </summary>
    /// <value>The message to display while operation is in progress.</value>
    [XmlIgnore]
    public string StatusMessage {
      get { return mStatusMessage; }
      protected set {
        if (value != mStatusMessage) {
          mStatusMessage = value;
          OnPropertyChanged("StatusMessage");
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether the operation shall be started on its own worker thread.
    /// </summary>
    /// <value><c>true</c> if the operation shall be started on its own worker thread; otherwise, <c>false</c>. The
    ///   default implementation always returns <c>false</c>.</value>
    [XmlIgnore]
    protected virtual bool UseWorkerThread {
      // Override to return true to run StartCore on its own Thread, which InitializeWorkerThread
      // can configure before it starts.
      get { return false; }
    }

    #endregion
    #region Public Methods

    /// <summary>
    /// Starts the operation asynchronously.
    /// </summary>
    public void StartAsync()
    {
      // Reset and the IsInProgress flag are set under one lock; Reset locks again, which succeeds
      // because Monitor locks are reentrant on the same thread. If the operation is already
      // running, Reset throws here on the caller's thread, before anything is queued.
      lock (mLock) {
        Reset();
        IsInProgress = true;
      }

      // startInternal runs on a pool thread, so StartAsync returns at once and all later property
      // changes are raised from that thread.
      ThreadPool.QueueUserWorkItem(startInternal);
    }

    /// <summary>
    /// Starts the operation.
    /// </summary>
    /// <param name="treatAsMainThread">
    /// <c>true</c> if the operation shall be treated as main thread.
    /// If this parameter is <c>true</c>, <see cref="StartCore"/> is called directly on the calling thread,
    /// even if the operation has set <see cref="UseWorkerThread"/>.
    /// If this parameter is <c>false</c>, the operation runs on the calling thread as well, unless it has set
    /// <see cref="UseWorkerThread"/>, in which case a worker thread is started and awaited; errors are then
    /// stored in <see cref="Error"/> and rethrown on the application's dispatcher.
    /// </param>
    public void Start(bool treatAsMainThread)
    {
      lock (mLock) {
        Reset();
        IsInProgress = true;
      }
      if (treatAsMainThread) {
        // There is no catch here, so exceptions from StartCore propagate to the caller and Error
        // stays null.
        try {
          StartCore();
        }
        finally {
          // IsInProgress is cleared before IsFinished is set, so a listener reacting to IsFinished
          // can start the operation again without Reset throwing.
          lock (mLock) {
            IsInProgress = false;
          }
          IsFinished = true;
        }
      }
      else {
        startInternal(null);
      }
    }

    private void startInternal(object state)
    {
      try {
        // Join makes this thread wait, so the finally below runs only after StartCore has ended on
        // the worker.
        if (UseWorkerThread) {
          Thread worker = new Thread(startThread);
          InitializeWorkerThread(worker);
          worker.Start();
          worker.Join();
        }
        else {
          StartCore();
        }
      }
      catch (Exception e) {
        // Error is set before the rethrow so observers see it. The exception is wrapped in a
        // TargetInvocationException, which keeps the original as InnerException, and is rethrown
        // on the UI thread through the application's dispatcher.
        Error = e;
        System.Windows.Application.Current.Dispatcher.Invoke(new Action<Exception>(rethrowException),
          new TargetInvocationException(e));
      }
      finally {
        // Runs on success and failure alike, so IsFinished is always reached.
        lock (mLock) {
          IsInProgress = false;
        }
        IsFinished = true;
      }
    }

    private void startThread()
    {
      try {
        // Exceptions are caught here because one escaping a plain Thread would not reach the catch
        // in startInternal; it would end the process instead.
        StartCore();
      }
      catch (Exception ex) {
        Error = ex;
        System.Windows.Application.Current.Dispatcher.Invoke(new Action<Exception>(rethrowException),
          new TargetInvocationException(ex));
      }
    }

    private void rethrowException(Exception ex)
    {
      // Executes on the dispatcher thread, so the wrapped exception surfaces there rather than on
      // the worker.
      throw ex;
    }

    /// <summary>
    /// Allows for initialization of the worker thread before the thread will be started.
    /// The default implementation does nothing.
    /// </summary>
    /// <param name="thread">The thread, which will be started.</param>
    protected virtual void InitializeWorkerThread(Thread thread)
    {
    }

    /// <summary>
    /// Resets an operation so it can be started again. If the operation is currently in progress an <see cref="InvalidOperationException" />
    /// is thrown.
    /// </summary>
    public void Reset()
    {
      lock (mLock) {
        // Only the check is locked; the resets below run outside it.
        if (mIsInProgress)
          throw new InvalidOperationException(Resources.InvalidOperationException_CannotResetOperationInProgress);
      }
      // Each reset raises a notification if the value changed, so bound views return to their
      // starting state.
      IsCanceled = false;
      IsFinished = false;
      Progress = 0;
      Error = null;
    }

    /// <summary>
    /// Cancels the operation, if it's still in progress.
    /// </summary>
    public void Cancel()
    {
      // Only sets the flag; nothing stops StartCore, which must check IsCanceled itself. The next
      // start clears the flag again through Reset.
      IsCanceled = true;
    }

    #endregion
  }
}
