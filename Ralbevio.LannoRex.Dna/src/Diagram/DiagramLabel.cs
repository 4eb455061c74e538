/*
 * A label sketch element that can show an image beside its text, with settings for the image, its
 * size, its alignment and an auto-size flag. New labels start with an image size of 16 and
 * middle-left text alignment. SaveCore writes AutoSize, then the image through ImageHelper, then
 * the size and the alignment name. LoadCore reads them back under the same keys through the
 * setters.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;

#endregion

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramLabel : DiagramUIElement, ICanEnableItem, IImageItem, IImageSizeItem, IImageAlignmentItem, IAutoSizeItem
	{
		#region Private Fields
		
		private ImageSource mImage;
		private int mImageSize;
		private ImageAlignment mImageAlignment;
		private bool mAutoSize;
		
		#endregion
		#region Internal Constructors

		internal DiagramLabel()
		{
		}

		internal DiagramLabel(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
			mImageSize = 16;
			ContentAlignment = ContentAlignment.MiddleLeft;
		}

		#endregion
		#region Public Constructors
		
		public DiagramLabel(DiagramInfo diagramInfo) : this(diagramInfo, true)
		{
		}

		#endregion
		#region Public Properties
		
		public ImageSource Image
		{
			get { return mImage; }
			
			set { ChangeProperty("Image", ref mImage, value); }
		}
		
		[Styling(StylingTypes.All)]
		public int ImageSize
		{
			get { return mImageSize; }

			set { ChangeProperty("ImageSize", ref mImageSize, value); }
		}

		[Styling(StylingTypes.All)]
		public ImageAlignment ImageAlignment
		{
			get { return mImageAlignment; }

			set { ChangeProperty("ImageAlignment", ref mImageAlignment, value); }
		}

		/// <summary>
		/// Marked only for automatic styling, unlike the other styled properties here, which use
		/// StylingTypes.All.
		/// </summary>
		[Styling(StylingTypes.AutomaticStyling)]
		public bool AutoSize
		{
			get { return mAutoSize; }

			set { ChangeProperty("AutoSize", ref mAutoSize, value); }
		}

		/// <summary>
		/// Reports that the image may be aligned horizontally; the next property does the same for
		/// vertical alignment.
		/// </summary>
		public bool SupportsHorizontalImageAlignments
		{
			get { return true; }
		}

		public bool SupportsVerticalImageAlignments
		{
			get { return true; }
		}

		#endregion
		#region Internal Methods

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);

			context.WriteData("AutoSize", mAutoSize);

			ImageHelper.WriteImage(context, mImage, "Image");
			context.WriteData("ImageSize", mImageSize);
			context.WriteData("ImageAlignment", mImageAlignment.ToString());
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			AutoSize = context.ReadBoolean("AutoSize");

			Image = ImageHelper.ReadImage(context, "Image");
			ImageSize = context.ReadInt32("ImageSize");
			// The alignment is stored by enum name, so an unknown or missing name makes Enum.Parse
			// throw.
			this.ImageAlignment = (ImageAlignment)Enum.Parse(typeof(ImageAlignment), context.ReadString("ImageAlignment"));
		}
		
		#endregion
	}
}
