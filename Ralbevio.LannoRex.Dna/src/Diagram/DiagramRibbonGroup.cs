/*
 * A ribbon group: a grouping element with border, background and secondary colours and a
 * corner-button flag. New groups take their border and background from the element defaults and a
 * fixed grey secondary colour. SaveCore and LoadCore append these four settings after the base
 * element's, reading them back through the property setters.
 */
using System.Linq;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	/// <summary>
	/// Border, background and secondary colours, all marked for full styling.
	/// </summary>
	public class DiagramRibbonGroup : DiagramGroupingElement, IBorderColorItem, IBackgroundColorItem, ISecondaryColorItem
	{
		#region Fields (4)

		private Color mBorderColor;
		private Color mBackgroundColor;
		private Color mSecondaryColor;
		private bool mShowCornerButton;

		#endregion Fields

		#region Constructors (3)

		/// <summary>
		/// Leaves all colours unset; LoadCore assigns them from saved data.
		/// </summary>
		internal DiagramRibbonGroup()
		{
		}

		internal DiagramRibbonGroup(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
			mBorderColor = DefaultBorderColor;
			mBackgroundColor = DefaultBackgroundColor;
			// Opaque grey, with red, green and blue each at 0x78 (120).
			mSecondaryColor = Color.FromArgb(0xFF, 0x78, 0x78, 0x78);
		}

		public DiagramRibbonGroup(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}

		#endregion Constructors

		#region Properties (5)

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

		/// <summary>
		/// Styled as CopiedStyling, unlike the three colours, which use All.
		/// </summary>
		[Styling(StylingTypes.CopiedStyling)]
		public bool ShowCornerButton
		{
			get
			{
				return mShowCornerButton;
			}
			set
			{
				ChangeProperty<bool>("ShowCornerButton", ref mShowCornerButton, value);
			}
		}

		/// <summary>
		/// No alignment flags, so a group offers no text alignment choice.
		/// </summary>
		public override System.Drawing.ContentAlignment SupportedContentAlignments
		{
			get { return 0; }
		}

		#endregion Properties

		#region Methods (2)

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);

			// These keys must match the ones LoadCore reads. Both methods handle the base settings
			// before their own.
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("SecondaryColor", ColorHelper.ToXmlString(mSecondaryColor));
			context.WriteData("ShowCornerButton", mShowCornerButton);
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			SecondaryColor = ColorHelper.FromXmlString(context.ReadString("SecondaryColor"));
			ShowCornerButton = context.ReadBoolean("ShowCornerButton");
		}
		#endregion Methods
	}
}
