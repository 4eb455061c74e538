/*
 * A tree view sketch element whose item lines encode their structure as text prefixes: each
 * leading '>' adds one level of depth, and a following '+' marks the item as shown collapsed.
 * GetItemDepth and GetShowItemCollapsed each remove their own prefix from the string passed by
 * reference, so they must be called in that order on the same string. The element also holds fill,
 * border and secondary colours, a scroll bar flag and a selected index, all saved and loaded by
 * key after the base data.
 */
#region Using Directives

using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;

using Color = System.Windows.Media.Color;

#endregion

namespace Ralbevio.LannoRex.Dna.Diagram
{
	public class DiagramTreeView : DiagramUIElement, IBackgroundColorItem, IBorderColorItem, ICanEnableItem, IListItem, INotifyPropertyChanged, ISecondaryColorItem
	{
		#region Constants Fields

		private const char IndentCharacter = '>';
		/// <summary>
		/// Only the first character left after the indent is checked, so at most one '+' is read as
		/// the collapse mark.
		/// </summary>
		private const char CollapsedCharacter = '+';
		
		#endregion
		#region Private Fields
		
		private Color mBackgroundColor;
		private bool mShowScrollBar;
		private Color mBorderColor;
		private int mSelectedItemIndex;
		private Color mSecondaryColor;

		#endregion
		#region Public Methods

		/// <summary>
		/// Counts and removes the run of leading '&gt;' characters. For example, "&gt;&gt;+Docs"
		/// returns 2 and leaves itemText as "+Docs". "Docs" returns 0 and stays unchanged, an empty
		/// string returns 0, and null returns 0 and stays null.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "0#")]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public static int GetItemDepth(ref string itemText)
		{
			if (itemText == null)
			{
				return 0;
			}

			int index = 0;
			int retValue = 0;

			while ((index < itemText.Length) && (itemText[index] == IndentCharacter))
			{
				index++;
				retValue++;
			}

			itemText = itemText.Substring(index);

			return retValue;
		}

		/// <summary>
		/// Removes at most one leading '+' and reports whether it was there. For example, "+Docs"
		/// returns true and leaves "Docs", while "++Docs" returns true and leaves "+Docs". Called
		/// before GetItemDepth, "&gt;+Docs" returns false because the '&gt;' comes first.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		[SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "0#")]
		public static bool GetShowItemCollapsed(ref string itemText)
		{
			if (itemText == null)
			{
				return false;
			}

			int index = 0;
			bool retValue = false;

			if ((index < itemText.Length) && (itemText[index] == CollapsedCharacter))
			{
				index++;
				retValue = true;
			}

			itemText = itemText.Substring(index);

			return retValue;
		}

		#endregion
		#region Internal Constructors

		internal DiagramTreeView()
		{
		}

		internal DiagramTreeView(DiagramInfo diagramInfo, bool isNew) : base(diagramInfo, isNew)
		{
		}
		
		#endregion
		#region Public Constructors

		public DiagramTreeView(DiagramInfo diagramInfo) : this(diagramInfo, true)
		{
			// These defaults are set only here, after the internal constructor has run, so objects
			// built through the internal constructors keep the field defaults instead.
			mBackgroundColor = DefaultBackgroundColor;
			mBorderColor = DefaultBorderColor;
			mShowScrollBar = true;
			ContentAlignment = ContentAlignment.MiddleLeft;
			// -1 lies outside any list index, so a new tree view starts with no item selected.
			mSelectedItemIndex = -1;
			mSecondaryColor = DefaultSecondaryColor;
		}
		
		#endregion
		#region Public Properties

		public bool ShowScrollBar
		{
			get { return mShowScrollBar; }

			set { ChangeProperty("ShowScrollBar", ref mShowScrollBar, value); }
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
		
		public int SelectedItemIndex
		{
			get { return mSelectedItemIndex; }

			set { ChangeProperty("SelectedItemIndex", ref mSelectedItemIndex, value); }
		}
		
		[Styling(StylingTypes.All)]
		public Color SecondaryColor
		{
			get { return mSecondaryColor; }

			set { ChangeProperty("SecondaryColor", ref mSecondaryColor, value); }
		}

		public override ContentAlignment SupportedContentAlignments
		{
			get { return ContentAlignment.MiddleLeft | ContentAlignment.MiddleRight; }
		}

		#endregion
		#region Internal Methods

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);

			context.WriteData("ShowScrollBar", mShowScrollBar);
			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
			context.WriteData("SelectedItemIndex", mSelectedItemIndex);
			context.WriteData("SecondaryColor", ColorHelper.ToXmlString(mSecondaryColor));
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);

			ShowScrollBar = context.ReadBoolean("ShowScrollBar");
			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
			SelectedItemIndex = context.ReadInt32("SelectedItemIndex");
			SecondaryColor = ColorHelper.FromXmlString(context.ReadString("SecondaryColor"));
		}

		#endregion
	}
}
