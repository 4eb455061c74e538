/*
 * Models a check box as a button element with a secondary colour and middle-left text, offering
 * four alignments around the box. The secondary colour is saved after all inherited data.
 */
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
    public class DiagramCheckBox : DiagramButtonBase, ISecondaryColorItem
   {
		internal DiagramCheckBox()
		{
		}

		/// <summary>
		/// BackgroundColor is set through the property because its field belongs to
		/// DiagramButtonBase; the border default comes from the base constructor.
		/// </summary>
		internal DiagramCheckBox(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
			ContentAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			BackgroundColor = DiagramUIElement.DefaultBackgroundColor;
			mSecondaryColor = DiagramUIElement.DefaultSecondaryColor;
		}

		public DiagramCheckBox(DiagramInfo diagramInfo)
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
      /// TopCenter 2, MiddleLeft 16, MiddleRight 64 and BottomCenter 512 sum to 594, giving one
      /// position above, left of, right of or below the box.
      /// </summary>
      public override System.Drawing.ContentAlignment SupportedContentAlignments
      {
         get { return System.Drawing.ContentAlignment.TopCenter | System.Drawing.ContentAlignment.MiddleLeft | System.Drawing.ContentAlignment.MiddleRight | System.Drawing.ContentAlignment.BottomCenter; }
      }

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);
			context.WriteData("SecondaryColor", ColorHelper.ToXmlString(mSecondaryColor));
		}

		/// <summary>
		/// Reads the secondary colour only after the base classes have read their keys.
		/// </summary>
		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);
			SecondaryColor = ColorHelper.FromXmlString(context.ReadString("SecondaryColor"));
		}

		private Color mSecondaryColor;
	}
}
