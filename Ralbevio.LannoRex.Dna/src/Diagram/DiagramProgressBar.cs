/*
 * A progress bar sketch element with fill, border and secondary colours plus a value. A new bar
 * takes all three colours from DiagramUIElement's defaults, and its value starts at 0. Unlike the
 * slider, it keeps the inherited text support and content alignments. SaveCore adds the four
 * values after the base data, and LoadCore reads them back by key through the setters.
 */
#region Using Directives

using System.Drawing;
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;

using Color = System.Windows.Media.Color;

#endregion

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramProgressBar : DiagramUIElement, IBackgroundColorItem, IBorderColorItem, IValueItem, ISecondaryColorItem
	{
		#region Private Fields
		
		private Color mBackgroundColor;
		private Color mBorderColor;
		/// <summary>
		/// Stored and saved as given; nothing here limits it to a range.
		/// </summary>
		private double mValue;
		private Color mSecondaryColor;

		#endregion
		#region Internal Constructors

		/// <summary>
		/// Sets none of the colours, so they stay at the Color default.
		/// </summary>
		internal DiagramProgressBar()
		{
		}

		internal DiagramProgressBar(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
			mBorderColor = DefaultBorderColor;
			mBackgroundColor = DefaultBackgroundColor;
			mSecondaryColor = DefaultSecondaryColor;
		}

		#endregion
		#region Public Constructors
		
		public DiagramProgressBar(DiagramInfo diagramInfo) : this(diagramInfo, true)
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
		
		[Styling(StylingTypes.All)]
		public Color SecondaryColor
		{
			get { return mSecondaryColor; }

			set { ChangeProperty("SecondaryColor", ref mSecondaryColor, value); }
		}

		#endregion
		#region Internal Methods

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);

			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
			context.WriteData("Value", mValue);
			context.WriteData("SecondaryColor", ColorHelper.ToXmlString(mSecondaryColor));
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
			Value = context.ReadDouble("Value");
			SecondaryColor = ColorHelper.FromXmlString(context.ReadString("SecondaryColor"));
		}
		
		#endregion
	}
}
