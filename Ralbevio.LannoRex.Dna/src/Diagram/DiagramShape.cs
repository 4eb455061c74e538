/*
 * A bordered item with a fill colour and a Shape value, and it reports SupportsRouting as true.
 * The constructor first lets the base apply the black one-unit border, then gives new shapes a
 * white fill and a solid border. Save and load add BackgroundColor and the Shape name to the base
 * pairs, with the base data handled first.
 */
#region Using Directives

using System;
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;

#endregion

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramShape : DiagramBorderedItem, IBackgroundColorItem
	{
		#region Constant Fields
		
		public static readonly Color DefaultBackgroundColor = System.Windows.Media.Colors.White;
		
		#endregion
		#region Private Fields

		private Color mBackgroundColor;
		private Shape mShape;

		#endregion
		#region Internal Constructors

		internal DiagramShape()
		{
		}

		internal DiagramShape(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
			mBackgroundColor = DefaultBackgroundColor;
			BorderStyle = LineStyle.Solid;
		}

		#endregion
		#region Public Constructors
		
		public DiagramShape(DiagramInfo diagramInfo) : this(diagramInfo, true)
		{
		}

		#endregion
		#region Public Properties

		/// <summary>
		/// Virtual so that DiagramAutoAnnotation can override it while still using this backing
		/// field and this ChangeProperty call.
		/// </summary>
		[Styling(StylingTypes.All)]
		public virtual Color BackgroundColor
		{
			get { return mBackgroundColor; }

			set { ChangeProperty("BackgroundColor", ref mBackgroundColor, value); }
		}

		public Shape Shape
		{
			get { return mShape; }

			set { ChangeProperty("Shape", ref mShape, value); }
		}

		public override bool SupportsRouting
		{
			get { return true; }
		}

		#endregion
		#region Internal Methods

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);

			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("Shape", mShape.ToString());
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			// Shape is stored by enum name, so renaming a Shape member stops saved data that uses
			// the old name from loading.
			Shape = (Shape)Enum.Parse(typeof(Shape), context.ReadString("Shape"));
		}

		#endregion
	}
}
