/*
 * Adds a new document list style to a project as an undoable step by filling in the three hooks of
 * AddItemAction<T>: creating the style, inserting it and removing it. The insertion position comes
 * from Index, which defaults to -1 to append and is locked once the action has run.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
	/// <summary>
	///     Adds a new instance of the <see cref="DocumentListStyle"/> class to a project.
	/// </summary>
	public class AddListStyleAction : AddItemAction<DocumentListStyle>
	{
		#region private data members -----------------------------------------------------------

		/// <summary>
		/// Position given to AddDocumentListStyle on every insert; -1 appends.
		/// </summary>
		private int mIndex;

		#endregion

		#region singleton construction ---------------------------------------------------------

		/// <summary>
		///     Initializes a new instance of the <see cref="AddListStyleAction"/> class.
		/// </summary>
		/// <param name="project">
		///     The <see cref="Project"/> in which the item will be created or removed.
		/// </param>
		public AddListStyleAction(Project project)
			: base(project)
		{
			mIndex = -1;
		}

		#endregion

		#region public properties --------------------------------------------------------------

		/// <summary>
		///     Gets or sets the index at which to insert the new list style. -1
		///     indicates that the new items should be appended to the list of significant items.
		/// </summary>
		/// <value>
		///     An integer greater than or equal to -1. Defaults to -1.
		/// </value>
		public int Index
		{
			get
			{
				return mIndex;
			}

			set
			{
				// Locked after execution so that a redo inserts the style at the same position as
				// the first run.
				if (HasExecuted)
					throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
				mIndex = value;
			}
		}

		#endregion

		#region AddItemAction<DocumentListStyle> Members -------------------------------

		/// <summary>
		///     Gets the action description.
		/// </summary>
		/// <value>
		///     A short phrase describing the action.
		/// </value>
		public override string Description
		{
			get { return Resources.DocumentListStyle_AddAction; }
		}

		/// <summary>
		///   Creates a new list style in the specified project.
		/// </summary>
		/// <param name="project">
		///   The project that should own the style.
		/// </param>
		/// <returns>
		///   A <see cref="DocumentListStyle"/> with a default name.
		/// </returns>
		protected override DocumentListStyle CreateItem(Project project)
		{
			return new DocumentListStyle(project, true);
		}

		/// <summary>
		///     Actually inserts the item into its collection.
		/// </summary>
		/// <param name="context">
		///     An <see cref="ActionContext"/> in which the item may be inserted.
		/// </param>
		/// <param name="item">
		///     The item to insert.
		/// </param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override void AddItemToProject(ActionContext context, DocumentListStyle item)
		{
			// Example: with styles [A, B] and mIndex 1, the new style is inserted at position 1,
			// between A and B; with -1 it goes after B.
			context.Project.AddDocumentListStyle(item, mIndex);
		}

		/// <summary>
		///     Actually removes the item from its collection.
		/// </summary>
		/// <param name="context">
		///     The context in which the item may be removed.
		/// </param>
		/// <param name="item">
		///     The item to remove.
		/// </param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		protected override void RemoveItemFromProject(ActionContext context, DocumentListStyle item)
		{
			// Removal is by reference, so it finds the style wherever it sits at the time of undo.
			context.Project.RemoveDocumentListStyle(item);
		}

		#endregion
	}
}
