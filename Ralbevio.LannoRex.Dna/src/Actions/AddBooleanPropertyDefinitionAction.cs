/*
 * Adds a new boolean property definition to a project as an undoable step by supplying the
 * item-specific hooks that AddItemAction<T> calls. CreateItem builds the definition,
 * AddItemToProject inserts it at the position held in Index, and RemoveItemFromProject takes it
 * out again. Index can be set only before the action executes, so every insertion of the item uses
 * the same position.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Dna.Properties;

namespace Ralbevio.LannoRex.Dna.Actions
{
	/// <summary>
	///     Adds a new instance of the <see cref="BooleanPropertyDefinition"/> class to a
	///     project.
	/// </summary>
	public class AddBooleanPropertyDefinitionAction : AddItemAction<BooleanPropertyDefinition>
	{
		#region private data members -----------------------------------------------------------

		/// <summary>
		/// Insertion position handed to AddCustomPropertyDefinition; -1, the constructor's default,
		/// means append.
		/// </summary>
		private int mIndex;

		#endregion

		#region singleton construction ---------------------------------------------------------

		/// <summary>
		///     Initializes a new instance of the <see cref="AddBooleanPropertyDefinitionAction"/>
		///     class.
		/// </summary>
		/// <param name="project">
		///     The <see cref="Project"/> in which the item will be created or removed.
		/// </param>
		public AddBooleanPropertyDefinitionAction(Project project)
			: base(project)
		{
			mIndex = -1;
		}

		#endregion

		#region public properties --------------------------------------------------------------

		/// <summary>
		///     Gets or sets the index at which to insert the new property definition. -1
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
				// Frozen after execution because AddItemToProject reads mIndex on each insert;
				// changing it between undo and redo would put the definition back somewhere else.
				if (HasExecuted)
					throw new InvalidOperationException(Resources.InvalidOperationException_ActionHasExecuted);
				mIndex = value;
			}
		}

		#endregion

		#region AddItemAction<BooleanPropertyDefinition> Members -------------------------------

		/// <summary>
		///     Gets the action description.
		/// </summary>
		/// <value>
		///     A short phrase describing the action.
		/// </value>
		public override string Description
		{
			get { return Resources.BooleanPropertyDefinition_AddNewAction; }
		}

		/// <summary>
		///   Creates a new boolean property in the specified project.
		/// </summary>
		/// <param name="project">
		///   The project that should own the property.
		/// </param>
		/// <returns>
		///   A <see cref="BooleanPropertyDefinition"/> with a default name and no default value.
		/// </returns>
		protected override BooleanPropertyDefinition CreateItem(Project project)
		{
			return new BooleanPropertyDefinition(project, true);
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
		protected override void AddItemToProject(ActionContext context, BooleanPropertyDefinition item)
		{
			// Passes mIndex straight through, so -1 appends and any value from zero up is a
			// position in the project's custom property definition list.
			context.Project.AddCustomPropertyDefinition(item, mIndex);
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
		protected override void RemoveItemFromProject(ActionContext context, BooleanPropertyDefinition item)
		{
			// No index is remembered here; the position is applied again from mIndex on the next
			// AddItemToProject.
			context.Project.RemoveCustomPropertyDefinition(item);
		}

		#endregion
	}
}
