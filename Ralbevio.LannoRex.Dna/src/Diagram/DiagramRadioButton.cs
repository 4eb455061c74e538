/*
 * Models a radio button with the same state as a check box: the inherited checked, auto-size and
 * colour values plus a secondary colour, with middle-left text by default.
 */
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
    public class DiagramRadioButton : DiagramButtonBase, ISecondaryColorItem
   {
		internal DiagramRadioButton()
		{
		}

		/// <summary>
		/// Set whatever isNew is; the background goes through the inherited property, while the
		/// secondary colour is stored straight in its field.
		/// </summary>
		internal DiagramRadioButton(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
	   {
          ContentAlignment = System.Drawing.ContentAlignment.MiddleLeft;
          BackgroundColor = DiagramUIElement.DefaultBackgroundColor;
		    mSecondaryColor = DiagramUIElement.DefaultSecondaryColor;
		}

		public DiagramRadioButton(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}

		[Styling(StylingTypes.All)]
		public Color SecondaryColor
		{
			get { return mSecondaryColor; }
			set { this.ChangeProperty("SecondaryColor", ref mSecondaryColor, value); }
		}

      /// <summary>
      /// The flags sum to 594 (2 + 16 + 64 + 512), so text can sit above, left of, right of or
      /// below the button.
      /// </summary>
      public override System.Drawing.ContentAlignment SupportedContentAlignments
      {
         get { return System.Drawing.ContentAlignment.TopCenter | System.Drawing.ContentAlignment.MiddleLeft | System.Drawing.ContentAlignment.MiddleRight | System.Drawing.ContentAlignment.BottomCenter; }
      }

		/// <summary>
		/// The secondary colour key follows every key written by the base classes, and LoadCore
		/// reads it at the same point.
		/// </summary>
		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);
			context.WriteData("SecondaryColor", ColorHelper.ToXmlString(mSecondaryColor));
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);
			SecondaryColor = ColorHelper.FromXmlString(context.ReadString("SecondaryColor"));
		}

		private Color mSecondaryColor;
	}
}
