/*
 * Supplies the shared state of the button-like elements: a checked flag, an auto-size flag, and
 * background and border colours. The selection interface is mapped onto IsChecked, so selecting
 * the element through ISelectableItem and checking it are one state. Only the border colour gets a
 * default here. Derived classes set the background through the property and append their own keys
 * after this class's in SaveCore and LoadCore.
 */
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
   public abstract class DiagramButtonBase : DiagramUIElement, IBackgroundColorItem, IBorderColorItem, ISelectableItem, ICanEnableItem, IAutoSizeItem
   {
		internal DiagramButtonBase()
		{
		}

		internal DiagramButtonBase(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
			mBorderColor = DiagramUIElement.DefaultBorderColor;
		}

		public bool IsChecked
		{
			get { return mIsChecked; }
			set { this.ChangeProperty("IsChecked", ref mIsChecked, value); }
		}

		[Styling(StylingTypes.AutomaticStyling)]
		public bool AutoSize
		{
			get { return mAutoSize; }
			set { this.ChangeProperty("AutoSize", ref mAutoSize, value); }
		}

      [Styling(StylingTypes.All)]
      public Color BackgroundColor
      {
         get { return mBackgroundColor; }
         set { this.ChangeProperty("BackgroundColor", ref mBackgroundColor, value); }
      }

		[Styling(StylingTypes.All)]
		public Color BorderColor
		{
			get { return mBorderColor; }
			set { this.ChangeProperty("BorderColor", ref mBorderColor, value); }
		}

	    /// <summary>
	    /// Both accessors delegate to IsChecked, so setting IsSelected runs the IsChecked setter
	    /// and the value is saved under the IsChecked key.
	    /// </summary>
	    bool ISelectableItem.IsSelected
	    {
	        get
	        { 
                return IsChecked;
	        }
	        set
	        {
	            IsChecked = value;
	        }
	    }

	    /// <summary>
	    /// Writes after the base and before any derived class's keys; LoadCore reads them back in
	    /// the same order.
	    /// </summary>
	    internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);
			context.WriteData("IsChecked", mIsChecked);
			context.WriteData("AutoSize", mAutoSize);
			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
		}

		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);
			IsChecked = context.ReadBoolean("IsChecked");
			AutoSize = context.ReadBoolean("AutoSize");
			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
		}

		private bool mIsChecked;
		private bool mAutoSize;
		private Color mBackgroundColor;
		private Color mBorderColor;
   }
}
