/*
 * Wraps a storage transaction so that closing or disposing it hands the transaction to a callback
 * on a thread pool thread rather than finishing it on the caller's thread. Close and Dispose do
 * the same thing, and only the first call queues the callback.
 */
using System;
using System.Threading;

namespace Ralbevio.LannoRex.Dna.Serialization
{
  /// <summary>
  /// Defines a transaction that automatically commits when the Dispose method is invoked.
  /// </summary>
  public class DelayedProjectTransaction : IDisposable
  {
    private WaitCallback mCallback;

    private IStorageTransaction mTransaction;

    internal DelayedProjectTransaction( WaitCallback callback, IStorageTransaction transaction )
    {
      mCallback = callback;
      mTransaction = transaction;
    }

    internal IStorageTransaction Transaction
    {
      get { return mTransaction; }
    }

    /// <summary>
    /// Closes this instance.
    /// </summary>
    public void Close()
    {
      Dispose( true );
    }

    /// <summary>
    /// Releases all unmanaged and managed resources used by this instance.
    /// </summary>
    public void Dispose()
    {
      Dispose( true );
    }

    private void Dispose( bool disposing )
    {
      if( disposing )
      {
        WaitCallback callback = Interlocked.Exchange( ref mCallback, null );
        if( callback != null )
        {
          ThreadPool.QueueUserWorkItem( callback, mTransaction );
        }
      }
    }
  }
}
