/*
 * Models a text box with background and border colours, an auto-size flag and an optional image
 * whose alignment is limited to horizontal values. Height is fixed, and the text takes only the
 * middle alignments. SaveCore writes the colours, then the image through ImageHelper, then the
 * image alignment as its enum name. LoadCore reads them back in that order after the base data.
 */
using System;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
    public class DiagramTextBox : DiagramUIElement, IBackgroundColorItem, IBorderColorItem, ICanEnableItem, IImageItem, IImageAlignmentItem, IAutoSizeItem
   {
		internal DiagramTextBox()
		{
		}

		internal DiagramTextBox(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
			mBorderColor = DiagramUIElement.DefaultBorderColor;
			mBackgroundColor = DiagramUIElement.DefaultBackgroundColor;
			ContentAlignment = System.Drawing.ContentAlignment.MiddleLeft;
		}

		public DiagramTextBox(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}

      /// <summary>
      /// Image carries no Styling attribute, unlike ImageAlignment and the colour properties.
      /// </summary>
      public ImageSource Image
      {
         get { return mImage; }
         set { this.ChangeProperty("Image", ref mImage, value); }
      }

      [Styling(StylingTypes.All)]
      public ImageAlignment ImageAlignment
      {
         get { return mImageAlignment; }
         set { this.ChangeProperty("ImageAlignment", ref mImageAlignment, value); }
      }

      [Styling(StylingTypes.AutomaticStyling)]
      public bool AutoSize
      {
         get { return mAutoSize; }
         set { this.ChangeProperty("AutoSize", ref mAutoSize, value); }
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

      public override System.Drawing.ContentAlignment SupportedContentAlignments
      {
         get { return DiagramItem.MiddleContentAlignments; }
      }

      /// <summary>
      /// Always false, so only the width of a text box can be changed by sizing.
      /// </summary>
      public override bool AllowVerticalSizing
      {
         get { return false; }
      }

      public bool SupportsHorizontalImageAlignments
      {
         get { return true; }
      }

      /// <summary>
      /// Only horizontal image alignments are reported as supported; vertical ones are not.
      /// </summary>
      public bool SupportsVerticalImageAlignments
      {
         get { return false; }
      }

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);
			context.WriteData("AutoSize", mAutoSize);
			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
            ImageHelper.WriteImage(context, mImage, "Image");
			// Stored as the member name from ToString, so renaming an ImageAlignment member makes
			// names saved earlier unreadable by LoadCore.
			context.WriteData("ImageAlignment", mImageAlignment.ToString());
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);
			AutoSize = context.ReadBoolean("AutoSize");
			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
			Image = ImageHelper.ReadImage(context, "Image");
			// Enum.Parse is case-sensitive here. It throws ArgumentException for a string that
			// names no member and ArgumentNullException for null, so a missing or altered value
			// stops the load at this step.
			ImageAlignment = (ImageAlignment)Enum.Parse(typeof(ImageAlignment), context.ReadString("ImageAlignment"));
		}

		private ImageSource mImage;
		private ImageAlignment mImageAlignment;
		private bool mAutoSize;
		private Color mBackgroundColor;
		private Color mBorderColor;
	}
}
