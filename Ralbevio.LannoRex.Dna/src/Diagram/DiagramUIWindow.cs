/*
 * Models an application window in a mockup as a grouping element with minimize, maximize and close
 * buttons, a status bar, a resize handle, an icon, and background, border and secondary colours.
 * All five display flags start true and text starts at the top left. The icon doubles as the
 * IImageItem image, so code that sets an element's image through that interface sets this icon.
 * SaveCore and LoadCore handle nine keys after the base data in one fixed order, with the icon
 * handled by ImageHelper between the background and border colours.
 */
using System.Windows.Media;

using Ralbevio.LannoRex.Dna.Serialization;

namespace Ralbevio.LannoRex.Dna.Diagram
{
    public class DiagramUIWindow : DiagramGroupingElement, IBackgroundColorItem, IBorderColorItem, IImageItem, ISecondaryColorItem
   {
		internal DiagramUIWindow()
		{
		}

		/// <summary>
		/// Defaults are set whatever isNew says: every Show flag is true, so a new window shows all
		/// its parts, and the colours are the shared defaults.
		/// </summary>
		internal DiagramUIWindow(DiagramInfo diagramInfo, bool isNew)
			: base(diagramInfo, isNew)
		{
		   ContentAlignment = System.Drawing.ContentAlignment.TopLeft;
		  mBackgroundColor = DiagramUIElement.DefaultBackgroundColor;
		  mBorderColor = DiagramUIElement.DefaultBorderColor;
		  mShowMinimize = true;
		  mShowMaximize = true;
		  mShowClose = true;
		  mShowStatusBar = true;
		  mShowResizeHandle = true;
		  mSecondaryColor = DiagramUIElement.DefaultSecondaryColor;
		}

		public DiagramUIWindow(DiagramInfo diagramInfo)
			: this(diagramInfo, true)
		{
		}

      [Styling(StylingTypes.All)]
      public Color BackgroundColor
      {
         get { return mBackgroundColor; }
         set { this.ChangeProperty("BackgroundColor", ref mBackgroundColor, value); }
      }

      [Styling(StylingTypes.All)]
      public bool ShowMinimize
      {
         get { return mShowMinimize; }
         set { this.ChangeProperty("ShowMinimize", ref mShowMinimize, value); }
      }

      [Styling(StylingTypes.All)]
      public bool ShowMaximize
      {
         get { return mShowMaximize; }
         set { this.ChangeProperty("ShowMaximize", ref mShowMaximize, value); }
      }

      [Styling(StylingTypes.All)]
      public bool ShowClose
      {
         get { return mShowClose; }
         set { this.ChangeProperty("ShowClose", ref mShowClose, value); }
      }

      [Styling(StylingTypes.All)]
      public bool ShowStatusBar
      {
         get { return mShowStatusBar; }
         set { this.ChangeProperty("ShowStatusBar", ref mShowStatusBar, value); }
      }

      [Styling(StylingTypes.All)]
      public bool ShowResizeHandle
      {
         get { return mShowResizeHandle; }
         set { this.ChangeProperty("ShowResizeHandle", ref mShowResizeHandle, value); }
      }

      /// <summary>
      /// No Styling attribute, unlike the flags and colours.
      /// </summary>
      public ImageSource Icon
      {
         get { return mIcon; }
         set { this.ChangeProperty("Icon", ref mIcon, value); }
      }

      /// <summary>
      /// Explicit interface mapping: the image read or written through IImageItem is Icon, and it
      /// is saved under the key Icon, not Image.
      /// </summary>
      ImageSource IImageItem.Image
      {
         get { return Icon; }
         set { Icon = value; }
      }

      [Styling(StylingTypes.All)]
      public Color BorderColor
      {
         get { return mBorderColor; }
         set { this.ChangeProperty("BorderColor", ref mBorderColor, value); }
      }

      [Styling(StylingTypes.All)]
      public Color SecondaryColor
      {
         get { return mSecondaryColor; }
         set { this.ChangeProperty("SecondaryColor", ref mSecondaryColor, value); }
      }

      /// <summary>
      /// Offers only the alignments in DiagramItem.TopContentAlignments.
      /// </summary>
      public override System.Drawing.ContentAlignment SupportedContentAlignments
      {
         get { return DiagramItem.TopContentAlignments; }
      }

		/// <summary>
		/// The key order here matches LoadCore, which reads the same nine keys in the same sequence
		/// after the base.
		/// </summary>
		internal override void SaveCore(IDnaSerializationContext context)
		{
			base.SaveCore(context);
			context.WriteData("ShowMinimize", mShowMinimize);
			context.WriteData("ShowMaximize", mShowMaximize);
			context.WriteData("ShowClose", mShowClose);
			context.WriteData("ShowStatusBar", mShowStatusBar);
			context.WriteData("ShowResizeHandle", mShowResizeHandle);
			context.WriteData("BackgroundColor", ColorHelper.ToXmlString(mBackgroundColor));
			ImageHelper.WriteImage(context, mIcon, "Icon");
			context.WriteData("BorderColor", ColorHelper.ToXmlString(mBorderColor));
			context.WriteData("SecondaryColor", ColorHelper.ToXmlString(mSecondaryColor));
		}

		/// <summary>
		/// Each value passes through its setter, and the icon is rebuilt by ImageHelper.ReadImage
		/// from the Icon key.
		/// </summary>
		internal override void LoadCore(IDnaDeserializationContext context)
		{
			base.LoadCore(context);
			ShowMinimize = context.ReadBoolean("ShowMinimize");
			ShowMaximize = context.ReadBoolean("ShowMaximize");
			ShowClose = context.ReadBoolean("ShowClose");
			ShowStatusBar = context.ReadBoolean("ShowStatusBar");
			ShowResizeHandle = context.ReadBoolean("ShowResizeHandle");
			BackgroundColor = ColorHelper.FromXmlString(context.ReadString("BackgroundColor"));
			Icon = ImageHelper.ReadImage(context, "Icon");
			BorderColor = ColorHelper.FromXmlString(context.ReadString("BorderColor"));
			SecondaryColor = ColorHelper.FromXmlString(context.ReadString("SecondaryColor"));
		}

        private bool mShowMinimize;
		private bool mShowMaximize;
		private bool mShowClose;
		private bool mShowStatusBar;
		private bool mShowResizeHandle;
		private Color mBackgroundColor;
		private ImageSource mIcon;
		private Color mBorderColor;
		private Color mSecondaryColor;
	}
}
