/*
 * Holds one action journal entry: the action itself and the references it unlinked, which undoing
 * restores. The list is null when there is nothing to restore. A merge can make the list writable
 * before adding references to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralbevio.LannoRex.Dna
{
	/// <summary>Provides information relevant to an action execution that is used to store undo and redo data
	/// in the action journal.</summary>
	internal class ActionExecutionInfo
	{
		ISystemAction mAction;
		/// <summary>
		/// Often a read-only array from ReferenceWatcher, so it must be made editable before
		/// anything is inserted.
		/// </summary>
		IList<IProjectReference> mUnlinkedReferences;

		public ActionExecutionInfo(ISystemAction action, IList<IProjectReference> unlinkedReferences)
		{
			mAction = action;
			mUnlinkedReferences = unlinkedReferences;
		}

		/// <summary>If this is a read-only reference list returned from ReferenceWatcher, replaces it with
		/// a copy that is read/write and editable.</summary>
		public void EnsureEditableReferenceList()
		{
			// Null becomes a new empty list; arrays report IsReadOnly as true, so a list that came
			// from ReferenceWatcher is copied.
			if (mUnlinkedReferences == null)
			{
				mUnlinkedReferences = new List<IProjectReference>();
			}
			else if(mUnlinkedReferences.IsReadOnly)
			{
				// Make a new list when we need to add references - this will be rare enough the copy
				// is negligible.
				mUnlinkedReferences = new List<IProjectReference>(mUnlinkedReferences);
			}
		}

		/// <summary>Gets the system action represented by this action information.</summary>
		public ISystemAction Action
		{
			get { return mAction; }
		}

		/// <summary>Gets a list of references that were unlinked as a part of the action represented by this instance.</summary>
		public IList<IProjectReference> UnlinkedReferences
		{
			get { return mUnlinkedReferences; }
		}
	}
}
