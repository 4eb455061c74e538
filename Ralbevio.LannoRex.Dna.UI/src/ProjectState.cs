/*
 * Remembers, for one open project, where the user was in each document the document editor
 * showed (caret and scroll position), so that coming back to a document puts the user back there.
 * The project is held weakly (ProjectLinkedState), because the editor keeps this state in a static
 * field.
 */
using System;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// The saved document positions of one project.
	/// </summary>
	internal sealed class ProjectState : ProjectLinkedState
	{
		/// <summary>
		/// Initializes a new, empty state for the project.
		/// </summary>
		public ProjectState(Project project)
			: base(project)
		{
		}

		/// <summary>
		/// Records the editor's current caret and scroll position for the document.
		/// </summary>
		public void UpdatePosition(IdPair documentId, DocumentEditor editor)
		{
			RichEditorPlus control = editor.editor;
			SavedPosition position = new SavedPosition();
			position.Caret = control.Document.CaretPosition.ToInt();
			position.Scroll = (control.VerticalScrollBar != null) ? (long)control.VerticalScrollBar.Value : 0;
			mPositions[documentId] = position;
		}

		/// <summary>
		/// Puts the editor back to the position recorded for the document, if there is one.
		/// </summary>
		public void ApplySavedPosition(IdPair documentId, DocumentEditor editor)
		{
			SavedPosition position;
			if (!mPositions.TryGetValue(documentId, out position))
				return;
			RichEditorPlus control = editor.editor;
			// CreatePosition keeps the caret inside a document that has become shorter.
			control.Document.CaretPosition = control.Document.CreatePosition(position.Caret);
			editor.ScrollTo(position.Scroll);
		}

		private sealed class SavedPosition
		{
			public int Caret;
			public long Scroll;
		}

		private readonly Dictionary<IdPair, SavedPosition> mPositions = new Dictionary<IdPair, SavedPosition>();
	}
}
