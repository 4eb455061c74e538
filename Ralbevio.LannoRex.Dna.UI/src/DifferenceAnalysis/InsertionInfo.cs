/*
 * Records an inserted change range together with its inserted text and its raw content bytes.
 */
namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis {
	internal class InsertionInfo : ChangeInfo {
		private string mInsertedText;
		private byte[] mSavedContent;
		
		public InsertionInfo(int startIndex, int length, byte[] rawContent, string textContent) : base(startIndex, length) {
			mSavedContent = rawContent;
			mInsertedText = textContent;
		}

		public override ChangeType ChangeType {
			get { return ChangeType.Insertion; }
		}

		public string InsertedText {
			get { return mInsertedText; }
		}

		/// <summary>
		/// Returns a fresh copy on every call, so a caller can change the bytes without altering
		/// the saved content.
		/// </summary>
		public byte[] GetRawContent() {
			byte[] bytes = new byte[mSavedContent.Length];
			mSavedContent.CopyTo(bytes, 0);
			return bytes;
		}
	}
}
