/*
 * Defines a ribbon command that carries the list style it toggles, so whatever handles the command
 * can read that style from ToggleStyle. The short constructor forwards with no input gestures. The
 * full constructor passes everything else to RibbonCommand and rejects a null style.
 */
namespace Ralbevio.LannoRex.Dna.UI.Commands {
	using System;
	using System.Windows;
	using System.Windows.Input;
	using ActiproSoftware.Windows.Controls.Ribbon.Input;
	
	public class ListStyleToggleCommand : RibbonCommand {
		private ListStyleInfo mToggleStyle;

		public ListStyleToggleCommand(string name, Type ownerType, string label, string imageSourceLarge, string imageSourceSmall, string screenTipDescription,
				ListStyleInfo toggleStyle) : this(name, ownerType, label, imageSourceLarge, imageSourceSmall,
				screenTipDescription, toggleStyle, null) {
			// Do nothing
		}
		
	    public ListStyleToggleCommand(string name, Type ownerType, string label, string imageSourceLarge, string imageSourceSmall, string screenTipDescription,
				ListStyleInfo toggleStyle, InputGestureCollection inputGestures) : base(name, ownerType, label, imageSourceLarge, imageSourceSmall, screenTipDescription, inputGestures) {
			// Only construction checks for null; the ToggleStyle setter assigns whatever it is
			// given.
			if (toggleStyle == null) throw new ArgumentNullException("toggleStyle");
			mToggleStyle = toggleStyle;
		}
		
		public ListStyleInfo ToggleStyle {
			get { return mToggleStyle; }
			set { mToggleStyle = value; }
		}
	}
}
