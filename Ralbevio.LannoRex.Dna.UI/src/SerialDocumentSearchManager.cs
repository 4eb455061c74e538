/*
 * Steps a text search through a series of open documents, wrapping round until it returns to where
 * it began. ResetSearchUsingActiveEditor must run first: it fixes mode and direction, and through
 * the view manager it records the starting view and position. Each FindNext asks the editor to
 * search a range of the current view and moves to the next document when that range holds no
 * match. It reports FinishedSearch once the search reaches the starting position again. This class
 * creates the view manager and disposes of it.
 */
using System;
using DevExpress.XtraRichEdit.API.Native;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI
{
	class SerialDocumentSearchManager : IDisposable
	{
		ApplicationContext mContext;
		SerialDocumentViewManager mViewManager;
		SerialDocumentSearchDirection mDirection;
		SerialDocumentSearchMode mMode;
		ISerialDocumentSearcher mEditor;
		/// <summary>
		/// False until the search has moved past the starting document. Once true, a return to the
		/// starting view searches only up to the starting position.
		/// </summary>
		bool mSearchedFirstDocument;
		bool mFinishedSearch;
		
		public SerialDocumentSearchManager(ApplicationContext context, ISerialDocumentSearcher editor)
		{
			if (context == null)
				throw new ArgumentNullException("context");
			else if (editor == null)
				throw new ArgumentNullException("editor");
			
			mContext = context;
			mEditor = editor;
			mViewManager = new SerialDocumentViewManager(mContext);
		}
		
		public void Dispose()
		{
			mViewManager.Dispose();
		}

		public SerialDocumentSearchDirection Direction
		{
			get { return mDirection; }
		}
		
		public SerialDocumentSearchMode Mode
		{
			get { return mMode; }
		}
		
		public bool CanSearch
		{
			get { return (mViewManager.CurrentView != null) && !mViewManager.CurrentView.IsClosed; }
		}
		
		public bool ResetSearchUsingActiveEditor(SerialDocumentSearchMode mode, SerialDocumentSearchDirection direction)
		{
			// Searching up is refused with ArgumentException when the editor cannot move up.
			if (direction == SerialDocumentSearchDirection.Up && !mEditor.SupportsMovingUp)
				throw new ArgumentException(Resources.ArgumentException_SearchUpNotSupported, "direction");
			
			// When there is no active view, returns false and leaves mode, direction and flags as
			// they were.
			if (mViewManager.ResetAndGetActiveView(mode, mEditor, null) != null)
			{
				mSearchedFirstDocument = false;
				mMode = mode;
				mDirection = direction;
				mEditor.Reset();
				return true;
			}
			
			return false;
		}
		
		public SerialDocumentSearchResult FindNext()
		{
			// After a finished search, the next call starts over from the starting position.
			if (mFinishedSearch)
			{
				mFinishedSearch = false;
				mSearchedFirstDocument = false;
				mViewManager.ResetAndGetActiveView(mMode, mEditor, mViewManager.StartingPosition);
			}
			
			bool keepLooping = true;
			while (keepLooping)
			{
				// Fails when the current view is missing or has been closed.
				if ((mViewManager.CurrentView == null) || mViewManager.CurrentView.IsClosed)
					return SerialDocumentSearchResult.Failure;
				
				SerialDocumentSearchResult result;
				DocumentPosition searchStartPosition, searchEndPosition;
				// On any document other than the starting one, or on the first pass over it, the
				// search runs from the current position to the end going down, or from the start
				// to it going up. An empty range counts as no match.
				if (mViewManager.CurrentView != mViewManager.StartingView || !mSearchedFirstDocument)
				{
					if (mDirection == SerialDocumentSearchDirection.Down)
					{
						searchStartPosition = mViewManager.CurrentPosition;
						searchEndPosition = mViewManager.CurrentViewEndPosition;
						if (searchStartPosition < searchEndPosition)
							result = mEditor.FindNext(mViewManager.CurrentView, searchStartPosition, searchEndPosition, mDirection);
						else
							result = SerialDocumentSearchResult.Failure;
					}
					else
					{
						searchStartPosition = mViewManager.CurrentViewStartPosition;
						searchEndPosition = mViewManager.CurrentPosition;
						if (searchEndPosition > searchStartPosition)
							result = mEditor.FindNext(mViewManager.CurrentView, searchStartPosition, searchEndPosition, mDirection);
						else
							result = SerialDocumentSearchResult.Failure;
					}
				}
				else
				{
					// Back in the starting view after going round, the search covers only the part
					// before the starting position going down, or after it going up.
					if (mDirection == SerialDocumentSearchDirection.Down)
					{
						searchStartPosition = mViewManager.CurrentPosition;
						searchEndPosition = mViewManager.StartingPosition;
						if (searchEndPosition > mViewManager.CurrentViewStartPosition)
							result = mEditor.FindNext(mViewManager.CurrentView, searchStartPosition, searchEndPosition, mDirection);
						else
							result = SerialDocumentSearchResult.Failure;
					}
					else
					{
						searchStartPosition = mViewManager.StartingPosition;
						searchEndPosition = mViewManager.CurrentPosition;
						if (searchStartPosition < mViewManager.CurrentViewEndPosition)
							result = mEditor.FindNext(mViewManager.CurrentView, searchStartPosition, searchEndPosition, mDirection);
						else
							result = SerialDocumentSearchResult.Failure;
					}
				}
				
				if (result == SerialDocumentSearchResult.Failure)
				{
					// End of document
					if (mViewManager.CurrentView == mViewManager.StartingView && mSearchedFirstDocument)
					{
						// Whole thing done
						mFinishedSearch = true;
						return SerialDocumentSearchResult.FinishedSearch;
					}
					else
					{
						// Next document, may fail if no more items
						MoveToNextSerialDocumentResult nextDoc = mViewManager.MoveToNextDocument(mEditor, mDirection);
						// Succeeded means the loop searches a further document. Reset means the
						// view manager restarted, so the starting view counts as unsearched again.
						// Any other result ends the call with failure.
						if (nextDoc == MoveToNextSerialDocumentResult.Succeeded)
							mSearchedFirstDocument = true;
						else if (nextDoc == MoveToNextSerialDocumentResult.Reset)
							mSearchedFirstDocument = false;
						else
							return result;
					}
				}
				else
				{
					// May need to end the search at this point, preventing a potentially infinite loop
					if (mViewManager.CurrentView == mViewManager.StartingView && mSearchedFirstDocument)
					{
						// A match at or past the starting position (at or before it going up)
						// would repeat earlier results, so the search ends here.
						if (mDirection == SerialDocumentSearchDirection.Down && result.StartPosition >= mViewManager.StartingPosition ||
						    mDirection == SerialDocumentSearchDirection.Up && result.StartPosition <= mViewManager.StartingPosition)
						{
							mFinishedSearch = true;
							return SerialDocumentSearchResult.FinishedSearch;
						}
					}
					
					// Found the next match
					if (mDirection == SerialDocumentSearchDirection.Down)
						mViewManager.UpdateCurrentPosition(mViewManager.CurrentView.GetRichEditControl().Document.CreatePosition(result.StartPosition.ToInt() + 1));
					else
						mViewManager.UpdateCurrentPosition(mViewManager.CurrentView.GetRichEditControl().Document.CreatePosition(result.StartPosition.ToInt() + result.Length - 1));
					// The position was moved just past the match's start going down, or just
					// before its end going up. For example, a match at 10 with length 4 moves it
					// to 11 or to 13, and the next call resumes there.
					return result;
				}
			}
			
			// Shouldn't encounter this
			return SerialDocumentSearchResult.Failure;
		}
	}
}
