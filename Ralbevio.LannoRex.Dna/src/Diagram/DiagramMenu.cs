/*
 * A menu sketch element with fill and border colours and a selected item index; unlike the menu
 * bar, it has no secondary colour. Neither horizontal nor vertical sizing is allowed. Its defaults
 * are set only in the public constructor, after the internal one has run, and the three values are
 * saved and loaded by key after the base data.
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
	public class DiagramMenu : DiagramUIElement, IBackgroundColorItem, IBorderColorItem, ICanEnableItem, IListItem, INotifyPropertyChanged
	{
		#region Private Fields
		
		private Color mBackgroundColor;
		private Color mBorderColor;
		private int mSelectedItemIndex;

		#endregion
		#region Internal Constructors

		internal DiagramMenu()
		{
		}

		internal DiagramMenu(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
		}
		
		#endregion
		#region Public Constructors

		public DiagramMenu(DiagramInfo diagramInfo) : this(diagramInfo, true)
		{
			mBackgroundColor = DefaultBackgroundColor;
			mBorderColor = DefaultBorderColor;
			ContentAlignment = ContentAlignment.MiddleLeft;
			// -1 lies outside any item index, so a new menu starts with no item selected.
			mSelectedItemIndex = -1;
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

		public override ContentAlignment SupportedContentAlignments
		{
			// Only middle-left and middle-right are offered, combined into one value.
			get { return ContentAlignment.MiddleLeft | ContentAlignment.MiddleRight; }
		}

		public override bool AllowHorizontalSizing
		{
			get { return false; }
		}

		public override bool AllowVerticalSizing
		{
			get { return false; }
		}

		#endregion
		#region Internal Methods

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);

			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
			context.WriteData("SelectedItemIndex", mSelectedItemIndex);
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
			// The value is read back through the setter, so a saved -1 restores the state with no
			// item selected.
			SelectedItemIndex = context.ReadInt32("SelectedItemIndex");
		}
		
		#endregion
	}
}
