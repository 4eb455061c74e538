/*
 * Abstract base for the two splitter bars: a UI element with only a border colour, no text and no
 * content alignment, which each subclass narrows to one sizing direction. The border colour starts
 * at DiagramUIElement's border default and is saved and loaded by key after the base data.
 */
#region Using Directives

using System.Drawing;
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;

using Color = System.Windows.Media.Color;

#endregion

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public abstract class DiagramSplitter : DiagramUIElement, IBorderColorItem, ICanEnableItem
	{
		#region Private Fields

		private Color mBorderColor;

		#endregion
		#region Internal Constructors

		/// <summary>
		/// Leaves the border colour at the Color default.
		/// </summary>
		internal DiagramSplitter()
		{
		}

		internal DiagramSplitter(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
			mBorderColor = DefaultBorderColor;
		}

		#endregion
		#region Public Properties

		[Styling(StylingTypes.All)]
		public Color BorderColor
		{
			get { return mBorderColor; }

			set { ChangeProperty("BorderColor", ref mBorderColor, value); }
		}

		public override ContentAlignment SupportedContentAlignments
		{
			// 0 matches none of the ContentAlignment values.
			get { return 0; }
		}

		public override TextSupportModes TextSupport
		{
			get { return TextSupportModes.None; }
		}

		#endregion

		#region Internal Methods

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);

			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
		}

		#endregion
	}
}
