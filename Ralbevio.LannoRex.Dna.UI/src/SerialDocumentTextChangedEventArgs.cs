/*
 * Carries a start position and two lengths, old and new, stored as given; nothing checks that they
 * are in range or non-negative.
 */
using System;
using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
	class SerialDocumentTextChangedEventArgs : EventArgs
	{
		DocumentPosition mStartPosition;
		int mOldLength;
		int mNewLength;
		
		public SerialDocumentTextChangedEventArgs(DocumentPosition startPosition, int oldLength, int newLength)
		{
			mStartPosition = startPosition;
			mOldLength = oldLength;
			mNewLength = newLength;
		}
		
		public DocumentPosition StartPosition
		{
			get { return mStartPosition; }
		}
		
		public int OldLength
		{
			get { return mOldLength; }
		}
		
		public int NewLength
		{
			get { return mNewLength; }
		}
	}
}
