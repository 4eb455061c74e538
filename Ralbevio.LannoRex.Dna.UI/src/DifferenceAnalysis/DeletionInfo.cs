/*
 * Records a deleted change: the old document's text, placed at its position in the new document,
 * with the raw (OpenXml) content of the old range when the analysis had a document to take it from.
 */
namespace Ralbevio.LannoRex.Dna.UI.DifferenceAnalysis {
	internal class DeletionInfo : ChangeInfo {
		private string mDeletedText;
		private byte[] mSavedContent;

		public DeletionInfo(int startIndex, int length, byte[] rawContent, string textContent) : base(startIndex, length) {
			mSavedContent = rawContent;
			mDeletedText = textContent;
		}

		public override ChangeType ChangeType {
			get { return ChangeType.Deletion; }
		}

		public string DeletedText {
			get { return mDeletedText; }
		}

		/// <summary>
		/// False for a text-only analysis, which keeps no raw content.
		/// </summary>
		public bool HasRawContent {
			get { return mSavedContent != null; }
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
