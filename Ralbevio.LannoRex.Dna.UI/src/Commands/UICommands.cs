/*
 * Commands of the shell itself: ActivateSpecialContext selects the contextual ribbon tab group
 * for the SpecialContexts value passed as its parameter (MainWindow and DiagramWindow bind it),
 * and OpenWelcomeDialog opens the Welcome dialog through GlobalInterfaceScope. Built once, like
 * the other command classes, so bindings and handlers can match them by reference.
 */
namespace Ralbevio.LannoRex.Dna.UI.Commands {
	using ActiproSoftware.Windows.Controls.Ribbon.Input;

	public static class UICommands {
		public static RibbonCommand ActivateSpecialContext {
			get { return mActivateSpecialContext; }
		}

		public static RibbonCommand OpenWelcomeDialog {
			get { return mOpenWelcomeDialog; }
		}

		private static readonly RibbonCommand mActivateSpecialContext = new RibbonCommand("ActivateSpecialContext", typeof(UICommands));

		private static readonly RibbonCommand mOpenWelcomeDialog = new RibbonCommand("OpenWelcomeDialog", typeof(UICommands),
			Properties.Resources.UICommands_OpenWelcomeDialog_Name,
			CommandUtility.MakeResourcePath("/Images/Commands/Welcome32.png"),
			CommandUtility.MakeResourcePath("/Images/Commands/Welcome.png"),
			Properties.Resources.UICommands_OpenWelcomeDialog_Description);
	}
}
