/*
 * A UI element that groups others by holding their ids, not the elements themselves, and always
 * reports IsGroup as true. Both constructors give each instance its own empty
 * ObservableCollection, so SubitemIds is never null until a setter assigns a different list
 * through ChangeProperty.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramGroupingElement : DiagramUIElement
	{
		#region Fields (1)

		private IList<long> mSubitemIds;

		#endregion Fields

		internal DiagramGroupingElement()
		{
			mSubitemIds = new System.Collections.ObjectModel.ObservableCollection<long>();
		}

		internal DiagramGroupingElement(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
			mSubitemIds = new System.Collections.ObjectModel.ObservableCollection<long>();
		}

		public DiagramGroupingElement(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}

		#region Properties (2)

		public override bool IsGroup
		{
			get
			{
				return true;
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public override IList<long> SubitemIds
		{
			get
			{
				return mSubitemIds;
			}
			set
			{
				ChangeProperty<IList<long>>("SubitemIds", ref mSubitemIds, value);
			}
		}

		#endregion Properties
	}
}
