/*
 * Models a combo box in a mockup diagram as a fixed-height element with background and border
 * colours, an auto-size flag and a flag for drawing its list opened. New instances get the shared
 * default colours and middle-left text from the constructor, while the parameterless constructor
 * leaves every field at its type default. SaveCore and LoadCore each call the base first and then
 * handle the same four keys in the same order, so the base data always comes before this class's
 * values.
 */
using System.Windows.Media;
using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
   public class DiagramComboBox : DiagramUIElement, IBackgroundColorItem, IBorderColorItem, ICanEnableItem, IAutoSizeItem
   {
		internal DiagramComboBox()
		{
		}

		/// <summary>
		/// Defaults are set here whatever isNew says. The colours are written straight to the
		/// fields, while ContentAlignment goes through the inherited property.
		/// </summary>
		internal DiagramComboBox(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
			mBorderColor = DiagramUIElement.DefaultBorderColor;
			mBackgroundColor = DiagramUIElement.DefaultBackgroundColor;
			ContentAlignment = System.Drawing.ContentAlignment.MiddleLeft;
		}

		public DiagramComboBox(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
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

      [Styling(StylingTypes.All)]
      public bool ShowDropDown
      {
         get { return mShowDropDown; }
         set { this.ChangeProperty("ShowDropDown", ref mShowDropDown, value); }
      }

      /// <summary>
      /// Always false, so only the width of a combo box can be changed by sizing.
      /// </summary>
      public override bool AllowVerticalSizing
      {
         get { return false; }
      }

		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);
			context.WriteData("AutoSize", mAutoSize);
			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
			context.WriteData("ShowDropDown", mShowDropDown);
		}

		/// <summary>
		/// Each value goes back through its property setter, so it takes the same ChangeProperty
		/// path, under the same name as its key, that an edit would.
		/// </summary>
		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);
			AutoSize = context.ReadBoolean("AutoSize");
			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
			ShowDropDown = context.ReadBoolean("ShowDropDown");
		}

		private bool mAutoSize;
		private Color mBackgroundColor;
		private Color mBorderColor;
		private bool mShowDropDown;
	}
}
