/*
 * A read-only stream over another stream that counts the bytes read and raises ProgressChanged
 * after each read, so an upload can report progress while the service client pulls the file. Each
 * read first checks the publish context; once it is cancelled the read throws
 * OperationCanceledException, which stops the upload.
 */
using System;
using System.IO;

namespace Ralbevio.LannoRex.Dna.Ors
{
	/// <summary>
	/// Wraps a stream being uploaded, reporting progress and honouring cancellation.
	/// </summary>
	class StreamWithProgress : Stream
	{
		/// <summary>
		/// Carries the bytes read so far and the total length of the wrapped stream.
		/// </summary>
		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(long bytesRead, long length)
			{
				mBytesRead = bytesRead;
				mLength = length;
			}

			public long BytesRead
			{
				get { return mBytesRead; }
			}

			public long Length
			{
				get { return mLength; }
			}

			readonly long mBytesRead;
			readonly long mLength;
		}

		/// <summary>
		/// Raised after every read that returned data, on the reading thread.
		/// </summary>
		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		public StreamWithProgress(Stream inner, PublishReviewAsyncContext context)
		{
			if (inner == null)
			{
				throw new ArgumentNullException("inner");
			}
			mInner = inner;
			mContext = context;
			mLength = inner.Length;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (mContext != null && mContext.IsCancelling)
			{
				throw new OperationCanceledException("The upload was cancelled.");
			}
			int read = mInner.Read(buffer, offset, count);
			if (read > 0)
			{
				mBytesRead += read;
				EventHandler<ProgressChangedEventArgs> handler = ProgressChanged;
				if (handler != null)
				{
					handler(this, new ProgressChangedEventArgs(mBytesRead, mLength));
				}
			}
			return read;
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override long Length
		{
			get { return mLength; }
		}

		public override long Position
		{
			get { return mBytesRead; }
			set { throw new NotSupportedException(); }
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException();
		}

		readonly Stream mInner;
		readonly PublishReviewAsyncContext mContext;
		readonly long mLength;
		long mBytesRead;
	}
}
