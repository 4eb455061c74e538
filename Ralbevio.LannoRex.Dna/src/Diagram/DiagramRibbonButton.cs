/*
 * Abstract base for ribbon buttons that keeps an image, auto-size, selection and drop-down-arrow
 * flags, and background and border colours. Every setter routes through the base element's
 * ChangeProperty. SaveCore writes these six settings after the base element's own, and LoadCore
 * reads them back in the same way through the property setters. A new button takes its colours
 * from the element's default secondary colour.
 */
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public abstract class DiagramRibbonButton : DiagramUIElement, ICanEnableItem, IImageItem, IAutoSizeItem, ISelectableItem, IBorderColorItem, IBackgroundColorItem
	{
		#region Fields (6)

		private ImageSource mImage;
		private bool mAutoSize;
		private bool mIsSelected;
		private bool mShowDropDownArrow;
		private Color mBackgroundColor;
		private Color mBorderColor;

		#endregion Fields

		#region Constructors (3)

		internal DiagramRibbonButton()
		{
		}

		internal DiagramRibbonButton(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
			// New buttons start with the first library image. The parameterless constructor sets
			// no image and no colours, so LoadCore is what fills them.
			mImage = ImageLibrary.Images[0];
			mBorderColor = DefaultSecondaryColor;
			// Same RGB as the secondary colour, but with alpha 100 of 255 (about 39% opacity). For
			// example, secondary (R,G,B) gives background (100,R,G,B).
			mBackgroundColor = Color.FromArgb(100, DefaultSecondaryColor.R, DefaultSecondaryColor.G, DefaultSecondaryColor.B);
		}

		public DiagramRibbonButton(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}

		#endregion Constructors

		#region Properties (6)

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

		[Styling(StylingTypes.AutomaticStyling)]
		public bool AutoSize
		{
			get
			{
				return mAutoSize;
			}
			set
			{
				ChangeProperty<bool>("AutoSize", ref mAutoSize, value);
			}
		}

		[Styling(StylingTypes.AutomaticStyling)]
		public bool IsSelected
		{
			get
			{
				return mIsSelected;
			}
			set
			{
				ChangeProperty<bool>("IsSelected", ref mIsSelected, value);
			}
		}

		[Styling(StylingTypes.AutomaticStyling)]
		public bool ShowDropDownArrow
		{
			get
			{
				return mShowDropDownArrow;
			}
			set
			{
				ChangeProperty<bool>("ShowDropDownArrow", ref mShowDropDownArrow, value);
			}
		}

		[Styling(StylingTypes.All)]
		public Color BackgroundColor
		{
			get
			{
				return mBackgroundColor;
			}
			set
			{
				ChangeProperty<Color>("BackgroundColor", ref mBackgroundColor, value);
			}
		}

		[Styling(StylingTypes.All)]
		public Color BorderColor
		{
			get
			{
				return mBorderColor;
			}
			set
			{
				ChangeProperty<Color>("BorderColor", ref mBorderColor, value);
			}
		}

		#endregion Properties

		/// <summary>
		/// Returns no alignment flags, so the button offers no text alignment choice.
		/// </summary>
		public override System.Drawing.ContentAlignment SupportedContentAlignments
		{
			get { return 0; }
		}

		#region Methods (2)

		// Internal Methods (2) 

		internal override void SaveCore(IDnaSerializationContext context)
		{
			// Base settings go first, and LoadCore reads them first too. Colours are stored as
			// strings through ColorHelper.
			base.SaveCore(context);

			context.WriteData("AutoSize", mAutoSize);
			ImageHelper.WriteImage(context, mImage, "Image");
			context.WriteData("IsSelected", mIsSelected);
			context.WriteData("ShowDropDownArrow", mShowDropDownArrow);
			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
		}
	
		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			// Assigned through the properties rather than the fields, so each loaded value passes
			// through ChangeProperty.
			AutoSize = context.ReadBoolean("AutoSize");
			Image = ImageHelper.ReadImage(context, "Image");
			IsSelected = context.ReadBoolean("IsSelected");
			ShowDropDownArrow = context.ReadBoolean("ShowDropDownArrow");
			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
		}

		#endregion Methods
	}
}
