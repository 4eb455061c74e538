/*
 * Models a browser pane as a grouping element, with a scroll bar flag and background and border
 * colours saved after the base data. Its defaults reuse the DiagramUIElement defaults and, as in
 * the list box, are set only by the public constructor.
 */
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
    public class DiagramBrowser : DiagramGroupingElement, IBackgroundColorItem, IBorderColorItem, ICanEnableItem
   {
		internal DiagramBrowser()
		{
		}

		internal DiagramBrowser(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
		}

		/// <summary>
		/// Runs after the chained constructor, so the two-argument constructor alone leaves both
		/// colours at their type defaults and ShowScrollBar false.
		/// </summary>
		public DiagramBrowser(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
			mBackgroundColor = DiagramUIElement.DefaultBackgroundColor;
			mBorderColor = DiagramUIElement.DefaultBorderColor;
			mShowScrollBar = true;
		}

		/// <summary>
		/// Has no Styling attribute, unlike the two colours.
		/// </summary>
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

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);
			context.WriteData("ShowScrollBar", mShowScrollBar);
			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
		}

		/// <summary>
		/// Reads in the order SaveCore wrote, through the setters, after the base data.
		/// </summary>
		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);
			ShowScrollBar = context.ReadBoolean("ShowScrollBar");
			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
		}

		private Color mBackgroundColor;
		private bool mShowScrollBar;
		private Color mBorderColor;
	}
}
