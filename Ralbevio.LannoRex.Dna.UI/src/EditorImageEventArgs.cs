/*
 * Event data of RichEditorPlus.ImageResized: the picture that was resized, where it sits, its
 * picture properties (scale), and the undo history index of the resize, so that the handler can
 * tell whether the resize is still the latest change.
 */
using System;

using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Model;
using DevExpress.XtraRichEdit.Utils;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Provides data about an image of the editor's document.
	/// </summary>
	internal class EditorImageEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EditorImageEventArgs"/> class.
		/// </summary>
		public EditorImageEventArgs(RichEditImage image, DocumentPosition imagePosition, InlinePictureProperties imageProperties, int associatedUndoHistoryIndex)
		{
			mImage = image;
			mImagePosition = imagePosition;
			mImageProperties = imageProperties;
			mAssociatedUndoHistoryIndex = associatedUndoHistoryIndex;
		}

		/// <summary>
		/// Gets the image.
		/// </summary>
		public RichEditImage Image
		{
			get { return mImage; }
		}

		/// <summary>
		/// Gets the position of the image in the document.
		/// </summary>
		public DocumentPosition ImagePosition
		{
			get { return mImagePosition; }
		}

		/// <summary>
		/// Gets the picture properties of the image.
		/// </summary>
		public InlinePictureProperties ImageProperties
		{
			get { return mImageProperties; }
		}

		/// <summary>
		/// Gets the undo history index current when the event was raised.
		/// </summary>
		public int AssociatedUndoHistoryIndex
		{
			get { return mAssociatedUndoHistoryIndex; }
		}

		private readonly RichEditImage mImage;
		private readonly DocumentPosition mImagePosition;
		private readonly InlinePictureProperties mImageProperties;
		private readonly int mAssociatedUndoHistoryIndex;
	}
}
