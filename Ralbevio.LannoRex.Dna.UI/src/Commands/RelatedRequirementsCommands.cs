/*
 * Provides the ribbon commands for working with related requirements: switching and clearing the
 * defining requirement, removing a requirement and marking one as defined. It also serves two
 * shared images for the mark-as-defined state. The commands are static singletons with localized
 * text and a small image only. The images are built the first time they are read and then reused.
 */
namespace Ralbevio.LannoRex.Dna.UI.Commands {
	using System;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using ActiproSoftware.Windows.Controls.Ribbon.Input;
	
	public static class RelatedRequirementsCommands {
		private static ImageSource mMarkAsDefinedNormalImage;
		private static ImageSource mMarkAsDefinedClearImage;
		
		/// <summary>
		/// Built on first read and frozen, so the single BitmapImage becomes immutable and can be
		/// shared by every element that shows it. UriKind.RelativeOrAbsolute accepts whichever form
		/// MakeResourcePath returns. It uses the same image path as the MarkAsDefined command
		/// below.
		/// </summary>
		internal static ImageSource MarkAsDefinedNormalImage {
			get {
				if (mMarkAsDefinedNormalImage == null) {
					mMarkAsDefinedNormalImage = new BitmapImage(new Uri(CommandUtility.MakeResourcePath("/Images/commands/MarkAsDefined.png"), UriKind.RelativeOrAbsolute));
					mMarkAsDefinedNormalImage.Freeze();
				} //if
				return mMarkAsDefinedNormalImage;
			} //get
		} //prop
		
		/// <summary>
		/// Same lazy, frozen pattern as the normal image, but loads the separate
		/// MarkAsDefined_Clear picture.
		/// </summary>
		internal static ImageSource MarkAsDefinedClearImage {
			get {
				if (mMarkAsDefinedClearImage == null) {
					mMarkAsDefinedClearImage = new BitmapImage(new Uri(CommandUtility.MakeResourcePath("/Images/commands/MarkAsDefined_Clear.png"), UriKind.RelativeOrAbsolute));
					mMarkAsDefinedClearImage.Freeze();
				} //if
				return mMarkAsDefinedClearImage;
			} //get
		} //prop
		
		public static RibbonCommand SwitchDefining {
			get { return mSwitchDefining; }
		}
	
		public static RibbonCommand RemoveRequirement {
			get { return mRemoveRequirement; }
		}

		public static RibbonCommand ClearDefining {
			get { return mClearDefining; }
		}
	
		public static RibbonCommand MarkAsDefined {
			get { return mMarkAsDefined; }
		}

		/// <summary>
		/// Each command passes null for the large image and a resource path for the small one; none
		/// has a keyboard gesture.
		/// </summary>
		private static readonly RibbonCommand mSwitchDefining = new RibbonCommand("SwitchDefining", typeof(RelatedRequirementsCommands),
			Properties.Resources.RelatedRequirementsCommands_SwitchDefining_Name,
			null,
			CommandUtility.MakeResourcePath("/Images/Commands/SwitchDefinedRequirements.png"),
			Properties.Resources.RelatedRequirementsCommands_SwitchDefining_Description);
		
		private static readonly RibbonCommand mRemoveRequirement = new RibbonCommand("Remove", typeof(RelatedRequirementsCommands),
			Properties.Resources.RelatedRequirementsCommands_RemoveRequirement_Name,
			null,
			CommandUtility.MakeResourcePath("/Images/Commands/RemoveRequirementFromSection.png"),
			Properties.Resources.RelatedRequirementsCommands_RemoveRequirement_Description);
		
		private static readonly RibbonCommand mClearDefining = new RibbonCommand("Clear", typeof(RelatedRequirementsCommands),
			Properties.Resources.RelatedRequirementsCommands_ClearDefining_Name,
			null,
			CommandUtility.MakeResourcePath("/Images/Commands/ClearDefinedRequirement.png"),
			Properties.Resources.RelatedRequirementsCommands_ClearDefining_Description);
		
		/// <summary>
		/// Its small image path matches the one MarkAsDefinedNormalImage loads.
		/// </summary>
		private static readonly RibbonCommand mMarkAsDefined = new RibbonCommand("MarkAsDefined", typeof(RelatedRequirementsCommands),
			Properties.Resources.RelatedRequirementsCommands_MarkAsDefined_Name,
			null,
			CommandUtility.MakeResourcePath("/Images/commands/MarkAsDefined.png"),
			Properties.Resources.RelatedRequirementsCommands_MarkAsDefined_Description);
	} //class
} //ns
