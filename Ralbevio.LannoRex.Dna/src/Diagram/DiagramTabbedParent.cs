/*
 * A grouping element shown as tabs, whose captions are the parts of its multi-part Text. It keeps
 * background and border colours and a selected tab index that is always clamped to the range of
 * text parts. Changing Text re-clamps the stored index, so the selection follows the caption
 * count. Left and right alignments at top, middle and bottom are supported, and the colours and
 * index are saved after the base settings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramTabbedParent : DiagramGroupingElement, IBackgroundColorItem, IBorderColorItem
	{
		#region Fields (3)

		private Color mBackgroundColor;
		private int mSelectedTabIndex;
		private Color mBorderColor;
		#endregion Fields

		#region Constructors (3)

		internal DiagramTabbedParent()
		{
		}

		internal DiagramTabbedParent(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
			// New tabbed parents start top-left, which is one of the six supported alignments.
			ContentAlignment = System.Drawing.ContentAlignment.TopLeft;
			mBackgroundColor = DefaultBackgroundColor;
			mBorderColor = DefaultBorderColor;
		}

		public DiagramTabbedParent(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}

		#endregion Constructors

		#region Properties (5)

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

		public int SelectedTabIndex
		{
			get
			{
				return mSelectedTabIndex;
			}
			set
			{
				// Clamps to the range 0 to the part count minus one. For example, with 3 parts, a value
				// of 7 becomes 2 and -2 becomes 0.
				ChangeProperty<int>("SelectedTabIndex", ref mSelectedTabIndex, Math.Max(0, Math.Min(DiagramTextHelper.CountMultitextParts(Text) - 1, value)));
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

		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
				// Runs after the base has stored the new text, so the old index is clamped against
				// the new part count. For example, index 4 with text that now has 2 parts becomes
				// 1.
				SelectedTabIndex = mSelectedTabIndex;
			}
		}

		public override System.Drawing.ContentAlignment SupportedContentAlignments
		{
			get { return System.Drawing.ContentAlignment.MiddleLeft | System.Drawing.ContentAlignment.MiddleRight
				| System.Drawing.ContentAlignment.BottomLeft | System.Drawing.ContentAlignment.BottomRight
				| System.Drawing.ContentAlignment.TopLeft | System.Drawing.ContentAlignment.TopRight; }
		}
		#endregion Properties

		#region Methods (2)

		// Internal Methods (2)

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);

			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("SelectedTabIndex", mSelectedTabIndex);
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			// Goes through the setter, so the saved index is clamped against Text as it stands
			// after base.LoadCore.
			SelectedTabIndex = context.ReadInt32("SelectedTabIndex");
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
		}

		#endregion Methods
	}
}
