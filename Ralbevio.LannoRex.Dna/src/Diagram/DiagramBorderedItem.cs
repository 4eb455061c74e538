/*
 * Adds a border colour, thickness and line style to DiagramItem, for the shapes and separators
 * that derive from it. New items start with a black border one unit thick, and the line style
 * keeps its enum default until a subclass sets one. SaveCore writes the three values after the
 * base data, the colour as an XML string and the style as its enum name. LoadCore reads them back
 * under the same keys through the property setters, so ChangeProperty also runs for each loaded
 * value.
 */
#region Using Directives

using System;
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;

#endregion

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramBorderedItem : DiagramItem, IBorderColorItem
	{
		#region Constant Fields
		
		public static readonly Color DefaultBorderColor = System.Windows.Media.Colors.Black;

		#endregion
		#region Private Fields

		private Color mBorderColor;
		private double mBorderThickness;
		private LineStyle mBorderStyle;

		#endregion
		#region Internal Constructors

		/// <summary>
		/// Sets no defaults, so all three fields keep their type defaults until they are assigned.
		/// </summary>
		internal DiagramBorderedItem()
		{
		}

		internal DiagramBorderedItem(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
			mBorderColor = DefaultBorderColor;
			mBorderThickness = 1;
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
		public double BorderThickness
		{
			get { return mBorderThickness; }

			set { ChangeProperty("BorderThickness", ref mBorderThickness, value); }
		}

		[Styling(StylingTypes.All)]
		public LineStyle BorderStyle
		{
			get { return mBorderStyle; }

			set { ChangeProperty("BorderStyle", ref mBorderStyle, value); }
		}

		#endregion
		#region Internal Methods

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);

			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
			context.WriteData("BorderThickness", mBorderThickness);
			context.WriteData("BorderStyle", mBorderStyle.ToString());
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
			BorderThickness = context.ReadDouble("BorderThickness");
			// Enum.Parse needs the exact name that ToString wrote in SaveCore; an unknown or
			// missing name makes it throw.
			BorderStyle = (LineStyle)Enum.Parse(typeof(LineStyle), context.ReadString("BorderStyle"));
		}

		#endregion
	}
}
