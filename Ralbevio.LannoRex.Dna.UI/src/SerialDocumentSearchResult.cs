/*
 * Holds the result of one search step: either a found match, or one of two sentinels, Failure and
 * FinishedSearch, which carry no view. The sentinels differ only in mState, and equality compares
 * every field, so callers test a result with == against them.
 */
using System;
using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
	struct SerialDocumentSearchResult : IEquatable<SerialDocumentSearchResult>
	{
		public static readonly SerialDocumentSearchResult Failure = new SerialDocumentSearchResult(1);
		public static readonly SerialDocumentSearchResult FinishedSearch = new SerialDocumentSearchResult(2);
		
		int mState;
		SerialDocumentView mView;
		DocumentPosition mStartPosition;
		int mLength;
		
		SerialDocumentSearchResult(int knownState)
		{
			mState = knownState;
			mView = null;
			mStartPosition = null;
			mLength = 0;
		}
		
		public SerialDocumentSearchResult(SerialDocumentView view, DocumentPosition startPosition, int length)
		{
			if (view == null)
				throw new ArgumentNullException("view");
			
			mState = 0;
			mView = view;
			mStartPosition = startPosition;
			mLength = length;
		}
		
		/// <summary>
		/// True only for found matches; the sentinels and a default instance have no view.
		/// </summary>
		public bool IsValid
		{
			get { return mView != null; }
		}
		
		public SerialDocumentView View
		{
			get { return mView; }
		}
		
		public DocumentPosition StartPosition
		{
			get { return mStartPosition; }
		}
		
		public int Length
		{
			get { return mLength; }
		}
		
		/// <summary>
		/// Call only on a valid result, because a sentinel has a null view.
		/// </summary>
		public void Select()
		{
			mView.SelectText(mStartPosition, mLength);
		}
		
		public void Show(SerialDocumentSearchDirection direction)
		{
			mView.Show();
			// Going down scrolls to the match's start; going up scrolls to its end, which is start
			// plus length.
			if (direction == SerialDocumentSearchDirection.Down)
				mView.ScrollTo(mStartPosition);
			else
				mView.ScrollTo(mView.GetRichEditControl().Document.CreatePosition(mStartPosition.ToInt() + mLength));
		}
		
		public override bool Equals(object obj)
		{
			return (obj is SerialDocumentSearchResult) && Equals((SerialDocumentSearchResult)obj);
		}
		
		public override int GetHashCode()
		{
			int positionHash = ((object)mStartPosition != null) ? mStartPosition.GetHashCode() : 0;
			// The view is left out of the hash, so results equal under Equals still hash alike.
			return (mState.GetHashCode() << 30) | (positionHash << 16) ^ mLength.GetHashCode();
		}
		
		public bool Equals(SerialDocumentSearchResult other)
		{
			return other.mState == mState && other.mView == mView && other.mStartPosition == mStartPosition && other.mLength == mLength;
		}
		
		public static bool operator ==(SerialDocumentSearchResult a, SerialDocumentSearchResult b)
		{
			return a.Equals(b);
		}
		
		public static bool operator !=(SerialDocumentSearchResult a, SerialDocumentSearchResult b)
		{
			return !a.Equals(b);
		}
	}
}
