/*
 * Carries a section id through drag and drop, together with a GUID created once per process. A
 * drop target can check that GUID to tell whether the drag started in this running instance.
 */
using System;

namespace Ralbevio.LannoRex.Dna.UI
{
	internal class DraggedSectionInfo
	{
		static readonly Guid ApplicationDragId = Guid.NewGuid();
		
		private Guid mDragId;
		private long mId;

		public DraggedSectionInfo(long id)
		{
			this.mId = id;
			this.mDragId = DraggedSectionInfo.ApplicationDragId;
		}

		public bool IsFromCurrentApplication
		{
			get
			{
				return mDragId == DraggedSectionInfo.ApplicationDragId;
			}
		}

		public long Id
		{
			get
			{
				return mId;
			}
		}
	}
}
