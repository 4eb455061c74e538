/*
 * A slider sketch element that holds a fill colour, a border colour and a numeric value, and has
 * no text and no content alignment. A new slider takes DiagramUIElement's border default but a
 * Gainsboro fill instead of the shared background default. SaveCore writes the three values after
 * the base data, and LoadCore reads them back under the same keys through the setters, so
 * ChangeProperty runs for each one.
 */
#region Using Directives

using System.Drawing;
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;

using Color = System.Windows.Media.Color;

#endregion

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramSlider : DiagramUIElement, IBackgroundColorItem, IBorderColorItem, IValueItem
	{
		#region Private Fields
		
		private Color mBackgroundColor;
		private Color mBorderColor;
		/// <summary>
		/// No range check happens here; any double, negative ones included, is stored and saved as
		/// given.
		/// </summary>
		private double mValue;

		#endregion
		#region Internal Constructors

		internal DiagramSlider()
		{
		}

		internal DiagramSlider(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
			mBorderColor = DefaultBorderColor;
			// Value is not set, so a new slider starts at 0.
			mBackgroundColor = Colors.Gainsboro;
		}

		#endregion
		#region Public Constructors
		
		public DiagramSlider(DiagramInfo diagramInfo) : this(diagramInfo, true)
		{
		}

		#endregion
		#region Public Properties
		
		public double Value
		{
			get { return mValue; }

			set { ChangeProperty("Value", ref mValue, value); }
		}
		
		[Styling(StylingTypes.All)]
		public Color BackgroundColor
		{
			get { return mBackgroundColor; }

			set { ChangeProperty("BackgroundColor", ref mBackgroundColor, value); }
		}

		[Styling(StylingTypes.All)]
		public Color BorderColor
		{
			get { return mBorderColor; }

			set { ChangeProperty("BorderColor", ref mBorderColor, value); }
		}

		public override ContentAlignment SupportedContentAlignments
		{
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

			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
			context.WriteData("Value", mValue);
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
			Value = context.ReadDouble("Value");
		}
		
		#endregion
	}
}
