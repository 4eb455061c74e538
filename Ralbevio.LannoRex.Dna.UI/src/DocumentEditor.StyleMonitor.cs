/*
 * The rest of DocumentEditor.StyleMonitor: finding a watched style, taking a style that left the
 * project out of the open document, and unhooking the monitor from the project and the style
 * dialog when the editor lets it go.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal sealed partial class DocumentEditor
	{
		private sealed partial class StyleMonitor
		{
			/// <summary>
			/// Stops watching the project's styles and the style dialog. A scope taken when the
			/// dialog opened is released.
			/// </summary>
			public void Dispose()
			{
				if (mProject == null)
					return;

				CollectionChangedEventManager.RemoveListener(mProject.DocumentStyles, this);
				foreach (KeyValuePair<string, DocumentStyle> pair in mWatchedStyles)
					PropertyChangedEventManager.RemoveListener(pair.Value, this, string.Empty);
				mWatchedStyles.Clear();
				StyleDialogOpeningEventManager.RemoveListener(this);
				StyleDialogClosedEventManager.RemoveListener(this);

				if (mInternalizedStyleNames != null)
				{
					mInternalizedStyleNames.Dispose();
					mInternalizedStyleNames = null;
				}
				mProject = null;
			}

			/// <summary>
			/// Gets the index of the style in the watched list, or -1 if it is not watched.
			/// </summary>
			private int findWatchedStyleIndex(DocumentStyle style)
			{
				for (int i = 0; i < mWatchedStyles.Count; i++)
				{
					if (mWatchedStyles[i].Value == style)
						return i;
				}
				return -1;
			}

			/// <summary>
			/// Deletes the document's copy of a style that was removed from the project (for a
			/// paragraph style also its linked character style); text formatted with it falls back
			/// to its parent. While suspended nothing is done, because the dialog-close handler
			/// brings the document's styles in line with the project in one pass.
			/// </summary>
			private void processRemovedStyle(DocumentStyle style)
			{
				if (mSuspendLevel > 0)
					return;

				RichEditorPlus editor = mEditor.editor;
				bool deleted = false;
				ParagraphStyle paragraphStyle = style as ParagraphStyle;
				if (paragraphStyle != null)
				{
					DevExpress.XtraRichEdit.API.Native.ParagraphStyle realParagraphStyle;
					DevExpress.XtraRichEdit.API.Native.CharacterStyle realLinkedStyle;
					StyleUtility.FindControlStyle(editor, paragraphStyle, out realParagraphStyle, out realLinkedStyle);
					if (realParagraphStyle != null)
					{
						StyleUtility.DeleteStyle(editor, realParagraphStyle);
						deleted = true;
					}
					if (realLinkedStyle != null)
					{
						StyleUtility.DeleteStyle(editor, realLinkedStyle);
						deleted = true;
					}
				}
				else
				{
					CharacterStyle characterStyle = style as CharacterStyle;
					if (characterStyle != null)
					{
						DevExpress.XtraRichEdit.API.Native.CharacterStyle realStyle = StyleUtility.FindControlStyle(editor, characterStyle);
						if (realStyle != null)
						{
							StyleUtility.DeleteStyle(editor, realStyle);
							deleted = true;
						}
					}
				}

				// As with the other changes driven by the project, undo cannot step back across it.
				if (deleted)
					editor.ClearUndo();
			}
		}
	}
}
