/*
 * Holds the state shared by the horizontal and vertical scroll bar elements: background and border
 * colours, saved after the base data. Scroll bars carry no text and offer no content alignments.
 */
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
   public abstract class DiagramScrollBar : DiagramUIElement, IBackgroundColorItem, IBorderColorItem, ICanEnableItem
  {
		internal DiagramScrollBar()
		{
		}

		/// <summary>
		/// The background defaults to Gainsboro rather than the shared default background colour.
		/// </summary>
		internal DiagramScrollBar(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
			mBorderColor = DiagramUIElement.DefaultBorderColor;
			mBackgroundColor = Colors.Gainsboro;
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
		/// Always None, so no text is attached to a scroll bar.
		/// </summary>
		public override TextSupportModes TextSupport
		{
			get { return TextSupportModes.None; }
		}

		/// <summary>
		/// Zero sets no ContentAlignment flag, which leaves no alignment to choose.
		/// </summary>
		public override System.Drawing.ContentAlignment SupportedContentAlignments
      {
         get { return 0; }
      }

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);
			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);
			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
		}

		private Color mBackgroundColor;
		private Color mBorderColor;
	}
}
