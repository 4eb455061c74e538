/*
 * Carries the ids of the items being dragged plus one extra id, together with a marker that tells
 * whether the payload was built in this AppDomain. The ids are copied when the object is
 * constructed and can then be searched by id type.
 */
using System;
using System.Collections.Generic;


namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// drag and drop container
	/// </summary>
	class DraggedItemsInfo
	{
		/// <summary>
		/// Generated once per AppDomain when the type is first used. Every instance built by these
		/// constructors stores it, so IsFromCurrentApplication is true for them.
		/// </summary>
		static readonly Guid ApplicationDragId = Guid.NewGuid();
		Guid mDragId;
		List<IdPair> mSelectedIds;
		Guid mOtherId;

		/// <summary>
		/// Initializes a new instance of the <see cref="DraggedItemsInfo"/> class.
		/// </summary>
		/// <param name="selectedIds">The selected ids.</param>
		public DraggedItemsInfo(IList<IdPair> selectedIds)
			: this(selectedIds, Guid.Empty)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="DraggedItemsInfo"/> class.
		/// </summary>
		/// <param name="selectedIds">The selected ids.</param>
		/// <param name="otherId">The other id.</param>
		public DraggedItemsInfo(IList<IdPair> selectedIds, Guid otherId)
		{

			// Copies the caller's list, so later changes to it do not affect the drag; a null list
			// throws from the List constructor.
			mSelectedIds = new List<IdPair>(selectedIds);
			mDragId = ApplicationDragId;
			mOtherId = otherId;
		}
		/// <summary>
		/// Gets a value indicating whether this instance is from current application.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is from current application; otherwise, <c>false</c>.
		/// </value>
		public bool IsFromCurrentApplication
		{
			get { return mDragId == ApplicationDragId; }
		}
		/// <summary>
		/// Gets the id pairs.
		/// </summary>
		/// <value>The id pairs.</value>
		public IList<IdPair> IdPairs
		{
			get { return mSelectedIds; }
		}
		/// <summary>
		/// Gets the other id.
		/// </summary>
		/// <value>The other id.</value>
		public Guid OtherId
		{
			get { return mOtherId; }
		}
		/// <summary>
		/// Determines whether any of the dragged ids has the specified id type.
		/// </summary>
		/// <param name="idType">Type of the id.</param>
		/// <returns>
		/// 	<c>true</c> if an id of the specified type is present; otherwise, <c>false</c>.
		/// </returns>
		public bool HasIdType(string idType)
		{
			if (IdPairs != null && IdPairs.Count > 0)
			{
				foreach (IdPair pair in IdPairs)
				{
					// Id types are compared with string ==, which is ordinal and case-sensitive;
					// an empty list returns false.
					if (pair.IdType == idType)
						return true;
				}
			}

			return false;
		}
	}
}
