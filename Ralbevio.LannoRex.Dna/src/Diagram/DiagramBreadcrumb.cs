/*
 * Models a breadcrumb bar with a border colour and an auto-size flag but no background colour, and
 * saves both values after the base element's data.
 */
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
   public class DiagramBreadcrumb : DiagramUIElement, IBorderColorItem, ICanEnableItem, IAutoSizeItem
   {
		internal DiagramBreadcrumb()
		{
		}

		/// <summary>
		/// Only the border colour gets a default; AutoSize starts false.
		/// </summary>
		internal DiagramBreadcrumb(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
			mBorderColor = DiagramUIElement.DefaultBorderColor;
		}

		public DiagramBreadcrumb(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}

      [Styling(StylingTypes.All)]
      public Color BorderColor
      {
         get { return mBorderColor; }
         set { this.ChangeProperty("BorderColor", ref mBorderColor, value); }
      }

      [Styling(StylingTypes.AutomaticStyling)]
      public bool AutoSize
      {
         get { return mAutoSize; }
         set { this.ChangeProperty("AutoSize", ref mAutoSize, value); }
      }

      /// <summary>
      /// Zero combines no ContentAlignment flags, so no text alignment is offered for a breadcrumb.
      /// </summary>
      public override System.Drawing.ContentAlignment SupportedContentAlignments
      {
         get { return 0; }
      }

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
			context.WriteData("AutoSize", mAutoSize);
		}

		/// <summary>
		/// Reads the two keys written by SaveCore through the setters, after the base has read its
		/// own.
		/// </summary>
		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
			AutoSize = context.ReadBoolean("AutoSize");
		}

		private Color mBorderColor;
		private bool mAutoSize;
	}
}
