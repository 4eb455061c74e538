/*
 * A menu bar sketch element with fill, border and secondary colours and a selected item index,
 * whose text can only be aligned middle-left or middle-right. Its defaults, including left
 * alignment and no selection, are applied in the public constructor after the internal one has
 * run, so objects built through the internal constructors do not get them. SaveCore writes the
 * four values after the base data, and LoadCore reads them back by key through the setters.
 */
#region Using Directives

using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;

using Color = System.Windows.Media.Color;

#endregion

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramMenuBar : DiagramUIElement, IBackgroundColorItem, IBorderColorItem, ICanEnableItem, IListItem, INotifyPropertyChanged, ISecondaryColorItem
	{
		#region Private Fields
		
		private Color mBackgroundColor;
		private Color mBorderColor;
		/// <summary>
		/// This index is not checked against any item list here.
		/// </summary>
		private int mSelectedItemIndex;
		private Color mSecondaryColor;

		#endregion
		#region Internal Constructors

		internal DiagramMenuBar()
		{
		}

		internal DiagramMenuBar(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
		}
		
		#endregion
		#region Public Constructors

		public DiagramMenuBar(DiagramInfo diagramInfo) : this(diagramInfo, true)
		{
			mBackgroundColor = DefaultBackgroundColor;
			mBorderColor = DefaultBorderColor;
			ContentAlignment = ContentAlignment.MiddleLeft;
			// -1 lies outside any item index, so a new menu bar starts with no item selected.
			mSelectedItemIndex = -1;
			mSecondaryColor = DefaultSecondaryColor;
		}

		#endregion
		#region Public Properties

		[Styling(StylingTypes.All)]
		public Color BackgroundColor
		{
			get { return mBackgroundColor; }

			set { ChangeProperty("BackgroundColor", ref mBackgroundColor, value); }
		}

		[Styling(StylingTypes.All)]
		public Color BorderColor
		{
			get { return mBorderColor; }

			set { ChangeProperty("BorderColor", ref mBorderColor, value); }
		}

		public int SelectedItemIndex
		{
			get { return mSelectedItemIndex; }

			set { ChangeProperty("SelectedItemIndex", ref mSelectedItemIndex, value); }
		}
		
		[Styling(StylingTypes.All)]
		public Color SecondaryColor
		{
			get { return mSecondaryColor; }

			set { ChangeProperty("SecondaryColor", ref mSecondaryColor, value); }
		}

		public override ContentAlignment SupportedContentAlignments
		{
			// The two values are combined, so the element accepts either of these alignments and
			// no other.
			get { return ContentAlignment.MiddleLeft | ContentAlignment.MiddleRight; }
		}
		
		#endregion
		#region Internal Methods

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);

			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
			context.WriteData("SelectedItemIndex", mSelectedItemIndex);
			context.WriteData("SecondaryColor", ColorHelper.ToXmlString(mSecondaryColor));
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
			SelectedItemIndex = context.ReadInt32("SelectedItemIndex");
			SecondaryColor = ColorHelper.FromXmlString(context.ReadString("SecondaryColor"));
		}
		
		#endregion
	}
}
