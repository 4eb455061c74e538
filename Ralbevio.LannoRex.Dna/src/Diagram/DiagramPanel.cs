/*
 * A grouping element with its own border and fill colours, which take DiagramUIElement's shared
 * defaults when the panel is created. It shows no text and offers no content alignment. SaveCore
 * writes both colours as XML strings after the base data, and LoadCore reads them back under the
 * same keys through the setters.
 */
#region Using Directives

using System.Drawing;
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;

using Color = System.Windows.Media.Color;

#endregion

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramPanel : DiagramGroupingElement, IBorderColorItem, IBackgroundColorItem
	{
		#region Private Fields
		
		private Color mBorderColor;
		private Color mBackgroundColor;
		
		#endregion
		#region Internal Constructors

		/// <summary>
		/// Sets no colours, so both stay at the Color default until they are assigned.
		/// </summary>
		internal DiagramPanel()
		{
		}

		internal DiagramPanel(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
			mBorderColor = DiagramUIElement.DefaultBorderColor;
			mBackgroundColor = DiagramUIElement.DefaultBackgroundColor;
		}

		#endregion
		#region Public Constructors
		
		public DiagramPanel(DiagramInfo diagramInfo) : this(diagramInfo, true)
		{
		}

		#endregion
		#region Public Properties
		
		[Styling(StylingTypes.All)]
		public Color BorderColor
		{
			get { return mBorderColor; }

			set { ChangeProperty("BorderColor", ref mBorderColor, value); }
		}

		[Styling(StylingTypes.All)]
		public Color BackgroundColor
		{
			get { return mBackgroundColor; }

			set { ChangeProperty("BackgroundColor", ref mBackgroundColor, value); }
		}

		public override TextSupportModes TextSupport
		{
			get { return TextSupportModes.None; }
		}

		public override ContentAlignment SupportedContentAlignments
		{
			// 0 matches none of the ContentAlignment values.
			get { return 0; }
		}

		#endregion
		#region Internal Methods
		
		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);

			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
		}
		
		#endregion
	}
}
