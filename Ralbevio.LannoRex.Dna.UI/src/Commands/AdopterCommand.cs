/*
 * Defines a ribbon command that copies its label, images and screen tip fields from whatever
 * command is assigned to it. When the assigned command is itself a RibbonCommand, it supplies
 * these values. Otherwise the RibbonCommandUIManager is asked for a UI provider, and if none
 * exists, only a text label is kept.
 */
using System;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Input;

namespace Ralbevio.LannoRex.Dna.UI.Commands {
	/// <summary>
	/// Represents a command that is adopted dynamically from UI objects serving as command sources.
	/// </summary>
	public class AdopterCommand : RibbonCommand {

		private ICommand mAdoptedCommand;

		public AdopterCommand(string name, Type ownerType) : base(name, ownerType) {}

		/// <summary>
		/// Gets or sets the command that is being adopted.
		/// </summary>
		public ICommand AdoptedCommand {
			get {
				return this.mAdoptedCommand;
			}
			set {
				// Assigning the command that is already held does nothing, so the display values
				// are not copied again.
				if (value == this.mAdoptedCommand)
					return;
				this.mAdoptedCommand = value;
				// Assigning null leaves the label and images that were copied from the previous
				// command in place.
				if (this.mAdoptedCommand != null) {
						// Adapt the command icons.
						IRibbonCommandUIProvider uiProvider;
						RibbonCommand ribbonCommand = this.mAdoptedCommand as RibbonCommand;
						if (ribbonCommand != null) {
							uiProvider = ribbonCommand;
						} else {
							// A plain ICommand gives no display data of its own, so a provider
							// registered for it is looked up instead.
							uiProvider = RibbonCommandUIManager.GetUIProvider(this.mAdoptedCommand);
						}
						if (uiProvider != null) {
							this.Label = uiProvider.Label;
							this.ImageSourceSmall = uiProvider.ImageSourceSmall;
							this.ImageSourceLarge = uiProvider.ImageSourceLarge;
							this.ScreenTipDescription = uiProvider.ScreenTipDescription;
							this.ScreenTipFooter = uiProvider.ScreenTipFooter;
							this.ScreenTipHeader = uiProvider.ScreenTipHeader;
							this.ScreenTipHelpUri = uiProvider.ScreenTipHelpUri;
							this.ScreenTipImageSource = uiProvider.ScreenTipImageSource;
						} else {
							// Without a provider, only a label is taken from the command text, and
							// every image and tip is set to null so none are left over from a
							// command adopted earlier.
							this.Label = CommandUtility.GetCommandText(this.mAdoptedCommand);
							this.ImageSourceSmall = null;
							this.ImageSourceLarge = null;
							this.ScreenTipDescription = null;
							this.ScreenTipFooter = null;
							this.ScreenTipHeader = null;
							this.ScreenTipHelpUri = null;
							this.ScreenTipImageSource = null;
						}
					}
			}
		}
	}
}
