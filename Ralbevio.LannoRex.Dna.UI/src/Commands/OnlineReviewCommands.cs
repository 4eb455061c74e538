/*
 * Provides the ribbon commands for online reviews: extend a review, add a reviewer, end a review
 * and configure the service. Each command is built once in a static readonly field from its routed
 * name, owner type, localized label and description, and a 32- and a 16-pixel image resolved
 * through CommandUtility.MakeResourcePath. The public properties always return those same
 * instances, so bindings and handlers can match the command by reference. None of these commands
 * has a keyboard gesture.
 */
namespace Ralbevio.LannoRex.Dna.UI.Commands {
	using System.Windows;
	using ActiproSoftware.Windows.Controls.Ribbon.Input;
	
	public static class OnlineReviewCommands {
		public static RibbonCommand ExtendReview {
			get { return mExtend; }
		}

		public static RibbonCommand AddReviewer {
			get { return mInvite; }
		}
		
		public static RibbonCommand EndReview {
			get { return mEnd; }
		}
		
		public static RibbonCommand ConfigService {
			get { return mConfigService; }
		}
		
		/// <summary>
		/// Static field initializers finish before the first property read, so the getters above
		/// never return null.
		/// </summary>
		private static readonly RibbonCommand mExtend = new RibbonCommand("Extend", typeof(OnlineReviewCommands),
			Properties.Resources.OnlineReviewCommands_Extend_Name,
			CommandUtility.MakeResourcePath("/Images/Commands/ExtendReview32.png"),
			CommandUtility.MakeResourcePath("/Images/Commands/ExtendReview16.png"),
			Properties.Resources.OnlineReviewCommands_Extend_Description);

		private static readonly RibbonCommand mInvite = new RibbonCommand("Invite", typeof(OnlineReviewCommands),
			Properties.Resources.OnlineReviewCommands_Invite_Name,
			CommandUtility.MakeResourcePath("/Images/Commands/InviteReviewer32.png"),
			CommandUtility.MakeResourcePath("/Images/Commands/InviteReviewer16.png"),
			Properties.Resources.OnlineReviewCommands_Invite_Description);

		private static readonly RibbonCommand mEnd = new RibbonCommand("Close", typeof(OnlineReviewCommands),
			Properties.Resources.OnlineReviewCommands_End_Name,
			CommandUtility.MakeResourcePath("/Images/Commands/EndReview32.png"),
			CommandUtility.MakeResourcePath("/Images/Commands/EndReview16.png"),
			Properties.Resources.OnlineReviewCommands_End_Description);

		private static readonly RibbonCommand mConfigService = new RibbonCommand("Online Reviews", typeof(OnlineReviewCommands),
			Properties.Resources.OnlineReviewCommands_Config_Name,
			CommandUtility.MakeResourcePath("/Images/Commands/ConfigOnlineReviews32.png"),
			CommandUtility.MakeResourcePath("/Images/Commands/ConfigOnlineReviews16.png"),
			Properties.Resources.OnlineReviewCommands_Config_Description);
	}	
}
