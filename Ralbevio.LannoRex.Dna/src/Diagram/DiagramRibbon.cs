/*
 * A ribbon: a tabbed parent that adds an image and a secondary colour, and narrows text alignment
 * to top-left and top-right. SaveCore and LoadCore extend the tabbed parent's, handling these two
 * settings after everything the base saves.
 */
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramRibbon : DiagramTabbedParent, ISecondaryColorItem, IImageItem
	{
		#region Fields

		private ImageSource mImage;
		private Color mSecondaryColor;

		#endregion Fields

		#region Constructors

		internal DiagramRibbon()
		{
		}

		internal DiagramRibbon(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
			// New ribbons take the first library image and the default secondary colour. The
			// parameterless constructor sets neither, leaving both to LoadCore.
			mImage = ImageLibrary.Images[0];
			mSecondaryColor = DefaultSecondaryColor;
		}

		public DiagramRibbon(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}

		#endregion Constructors

		#region Properties

		public ImageSource Image
		{
			get
			{
				return mImage;
			}
			set
			{
				ChangeProperty<ImageSource>("Image", ref mImage, value);
			}
		}

		[Styling(StylingTypes.All)]
		public Color SecondaryColor
		{
			get
			{
				return mSecondaryColor;
			}
			set
			{
				ChangeProperty<Color>("SecondaryColor", ref mSecondaryColor, value);
			}
		}

		public override System.Drawing.ContentAlignment SupportedContentAlignments
		{
			// Narrows the six alignments that DiagramTabbedParent allows down to these two.
			get { return System.Drawing.ContentAlignment.TopLeft | System.Drawing.ContentAlignment.TopRight; }
		}

		#endregion Properties

		#region Methods

		// Internal Methods

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);

			context.WriteData("SecondaryColor", ColorHelper.ToXmlString(mSecondaryColor));
			// Written after the colour, matching the read order in LoadCore.
			ImageHelper.WriteImage(context, mImage, "Image");
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			SecondaryColor = ColorHelper.FromXmlString(context.ReadString("SecondaryColor"));
			Image = ImageHelper.ReadImage(context, "Image");
		}

		#endregion Methods
	}
}
