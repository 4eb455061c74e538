/*
 * An accordion: a tabbed parent whose panes are the parts of its text, adding a secondary colour
 * and a scroll-bar flag. Through the explicit IListItem property, the selected list item is the
 * selected tab, so list-based code gets the same clamping to the part count. It saves and loads
 * its two settings after the tabbed parent's, with no text alignment offered.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramAccordion : DiagramTabbedParent, ISecondaryColorItem, IListItem, INotifyPropertyChanged
	{

		#region Fields (2)

		private Color mSecondaryColor;
		private bool mShowScrollBar;

		#endregion Fields

		#region Constructors (3)

		internal DiagramAccordion()
		{
		}

		internal DiagramAccordion(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
			mSecondaryColor = DefaultSecondaryColor;
		}

		public DiagramAccordion(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}

		#endregion Constructors

		#region Properties (4)

		[Styling(StylingTypes.All)]
		public Color SecondaryColor
		{
			get
			{
				return mSecondaryColor;
			}
			set
			{
				ChangeProperty<Color>("SecondaryColor", ref mSecondaryColor, value);
			}
		}

		/// <summary>
		/// Both directions go through SelectedTabIndex. A value set here is therefore clamped to
		/// between 0 and the text part count minus one, and the change is raised as
		/// SelectedTabIndex.
		/// </summary>
		int IListItem.SelectedItemIndex
		{
			get
			{
				return SelectedTabIndex;
			}
			set
			{
				SelectedTabIndex = value;
			}
		}

		[Styling(StylingTypes.All)]
		public bool ShowScrollBar
		{
			get
			{
				return mShowScrollBar;
			}
			set
			{
				ChangeProperty<bool>("ShowScrollBar", ref mShowScrollBar, value);
			}
		}

		/// <summary>
		/// Returns no flags, replacing the six alignments the tabbed parent allows.
		/// </summary>
		public override System.Drawing.ContentAlignment SupportedContentAlignments
		{
			get { return 0; }
		}

		#endregion Properties

		#region Methods (2)

		// Internal Methods (2)

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);
			context.WriteData("SecondaryColor", ColorHelper.ToXmlString(mSecondaryColor));
			context.WriteData("ShowScrollBar", mShowScrollBar);
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			SecondaryColor = ColorHelper.FromXmlString(context.ReadString("SecondaryColor"));
			ShowScrollBar = context.ReadBoolean("ShowScrollBar");
		}

		#endregion Methods
	}
}
