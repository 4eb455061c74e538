/*
 * Models a list box with background, border and secondary colours, a scroll bar flag and a
 * selected row index. Unlike most elements here, its defaults are applied in the public
 * constructor, after the chained two-argument one has run. Instances made through the internal
 * constructors therefore keep plain field defaults until LoadCore fills them. SaveCore and
 * LoadCore handle five keys in one order after the base data.
 */
using System.Windows.Media;
using System.ComponentModel;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
    public class DiagramListBox : DiagramUIElement, IBackgroundColorItem, IBorderColorItem, ICanEnableItem, IListItem, INotifyPropertyChanged, ISecondaryColorItem
   {

		internal DiagramListBox()
		{
		}

		internal DiagramListBox(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
		}

		/// <summary>
		/// Defaults are the shared default colours, a shown scroll bar, middle-left text and a
		/// SelectedItemIndex of -1, which lies below any zero-based index.
		/// </summary>
		public DiagramListBox(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
			mBackgroundColor = DiagramUIElement.DefaultBackgroundColor;
			mBorderColor = DiagramUIElement.DefaultBorderColor;
			mShowScrollBar = true;
			ContentAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			mSelectedItemIndex = -1;
			mSecondaryColor = DiagramUIElement.DefaultSecondaryColor;
		}

      [Styling(StylingTypes.All)]
      public bool ShowScrollBar
      {
         get { return mShowScrollBar; }
         set { this.ChangeProperty("ShowScrollBar", ref mShowScrollBar, value); }
      }

      [Styling(StylingTypes.All)]
      public Color BackgroundColor
      {
         get { return mBackgroundColor; }
         set { this.ChangeProperty("BackgroundColor", ref mBackgroundColor, value); }
      }

      [Styling(StylingTypes.All)]
      public Color BorderColor
      {
         get { return mBorderColor; }
         set { this.ChangeProperty("BorderColor", ref mBorderColor, value); }
      }

		/// <summary>
		/// No Styling attribute and no range check: any int, negative or large, is accepted and
		/// saved unchanged.
		/// </summary>
		public int SelectedItemIndex
		{
			get { return mSelectedItemIndex; }
			set { this.ChangeProperty("SelectedItemIndex", ref mSelectedItemIndex, value); }
		}

      [Styling(StylingTypes.All)]
      public Color SecondaryColor
      {
         get { return mSecondaryColor; }
         set { this.ChangeProperty("SecondaryColor", ref mSecondaryColor, value); }
      }

      /// <summary>
      /// MiddleLeft (16) plus MiddleRight (64) gives 80, so only these two alignments are offered.
      /// </summary>
      public override System.Drawing.ContentAlignment SupportedContentAlignments
      {
         get { return System.Drawing.ContentAlignment.MiddleLeft | System.Drawing.ContentAlignment.MiddleRight; }
      }

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);
			context.WriteData("ShowScrollBar", mShowScrollBar);
			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
			context.WriteData("SelectedItemIndex", mSelectedItemIndex);
			context.WriteData("SecondaryColor", ColorHelper.ToXmlString(mSecondaryColor));
		}

		/// <summary>
		/// Reads back in the order SaveCore wrote, through the setters, so a saved index of -1 is
		/// restored as -1.
		/// </summary>
		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);
			ShowScrollBar = context.ReadBoolean("ShowScrollBar");
			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
			SelectedItemIndex = context.ReadInt32("SelectedItemIndex");
			SecondaryColor = ColorHelper.FromXmlString(context.ReadString("SecondaryColor"));
		}

		private Color mBackgroundColor;
		private bool mShowScrollBar;
		private Color mBorderColor;
		private int mSelectedItemIndex;
		private Color mSecondaryColor;
	}
}
