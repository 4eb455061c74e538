/*
 * Provides the ribbon commands used while comparing snapshots: choose a snapshot, switch between
 * viewing and comparison selection, print, close, step between changes and refresh. Each is
 * created once in a static readonly field and handed out unchanged by a public property, so every
 * caller shares one instance per command. The constructor arguments are the routed name, owner
 * type, localized label, large image, small image and localized description. A trailing gesture
 * list is built by CommandUtility.Gestures where a key binding exists. A null image argument means
 * the command has no picture at that size.
 */
namespace Ralbevio.LannoRex.Dna.UI.Commands {
	using System.Windows;
	using System.Windows.Input;
	using ActiproSoftware.Windows.Controls.Ribbon.Input;
	
	public static class SnapshotComparisonCommands {
		public static RibbonCommand SetSpecificSnapshot {
			get { return mSetSpecificSnapshot; }
		}

		public static RibbonCommand ToggleViewMode {
			get { return mToggleViewMode; }
		}

		public static RibbonCommand ToggleCompareMode {
			get { return mToggleCompareMode; }
		}

		public static RibbonCommand Print {
			get { return mPrint; }
		}

		public static RibbonCommand Close {
			get { return mClose; }
		}

		public static RibbonCommand NextChange {
			get { return mNextChange; }
		}

		public static RibbonCommand PreviousChange {
			get { return mPreviousChange; }
		}

		public static RibbonCommand RefreshDocument {
			get { return mRefreshDocument; }
		}
		
		/// <summary>
		/// Passes no large or small image, so this command shows only its localized label and
		/// screen tip.
		/// </summary>
		private static readonly RibbonCommand mSetSpecificSnapshot = new RibbonCommand("SetSpecificRevision",
			typeof(SnapshotComparisonCommands),
			Properties.Resources.SnapshotComparisonCommands_SetSpecificSnapshot_Name,
			null,
			null,
			Properties.Resources.SnapshotComparisonCommands_SetSpecificSnapshot_Description);

		/// <summary>
		/// This and the following mode, print, close and refresh commands supply only a small
		/// image, with null for the large one.
		/// </summary>
		private static readonly RibbonCommand mToggleViewMode = new RibbonCommand("ToggleViewMode", typeof(SnapshotComparisonCommands),
			Properties.Resources.SnapshotComparisonCommands_ToggleViewMode_Name,
			null,
			CommandUtility.MakeResourcePath("/Images/Commands/SelectForViewing.png"),
			Properties.Resources.SnapshotComparisonCommands_ToggleViewMode_Description);

		private static readonly RibbonCommand mToggleCompareMode = new RibbonCommand("ToggleCompareMode", typeof(SnapshotComparisonCommands),
			Properties.Resources.SnapshotComparisonCommands_ToggleCompareMode_Name,
			null,
			CommandUtility.MakeResourcePath("/Images/Commands/SelectForComparison.png"),
			Properties.Resources.SnapshotComparisonCommands_ToggleCompareMode_Description);

		private static readonly RibbonCommand mPrint = new RibbonCommand("Print", typeof(SnapshotComparisonCommands),
			Properties.Resources.SnapshotComparisonCommands_Print_Name,
			null,
			CommandUtility.MakeResourcePath("/Images/Commands/Print.png"),
			Properties.Resources.SnapshotComparisonCommands_Print_Description);

		private static readonly RibbonCommand mClose = new RibbonCommand("Close", typeof(SnapshotComparisonCommands),
			Properties.Resources.SnapshotComparisonCommands_Close_Name,
			null,
			CommandUtility.MakeResourcePath("/Images/Commands/Cross.png"),
			Properties.Resources.SnapshotComparisonCommands_Close_Description);

		/// <summary>
		/// Alt+Down moves to the next change, and it mirrors Alt+Up on PreviousChange below; only
		/// this pair carries both a 32-pixel and a small image.
		/// </summary>
		private static readonly RibbonCommand mNextChange = new RibbonCommand("NextChange", typeof(SnapshotComparisonCommands),
			Properties.Resources.SnapshotComparisonCommands_NextChange_Name,
			CommandUtility.MakeResourcePath("/Images/Commands/NextChange32.png"),
			CommandUtility.MakeResourcePath("/Images/Commands/NextChange.png"),
			Properties.Resources.SnapshotComparisonCommands_NextChange_Description,
			CommandUtility.Gestures(new KeyGesture(Key.Down, ModifierKeys.Alt)));
		
		/// <summary>
		/// Bound to Alt+Up, the counterpart of NextChange, with the same image layout.
		/// </summary>
		private static readonly RibbonCommand mPreviousChange = new RibbonCommand("PreviousChange", typeof(SnapshotComparisonCommands),
			Properties.Resources.SnapshotComparisonCommands_PreviousChange_Name,
			CommandUtility.MakeResourcePath("/Images/Commands/PreviousChange32.png"),
			CommandUtility.MakeResourcePath("/Images/Commands/PreviousChange.png"),
			Properties.Resources.SnapshotComparisonCommands_PreviousChange_Description,
			CommandUtility.Gestures(new KeyGesture(Key.Up, ModifierKeys.Alt)));

		/// <summary>
		/// Alt+R triggers a refresh; like the mode commands, it has a small image only.
		/// </summary>
		private static readonly RibbonCommand mRefreshDocument = new RibbonCommand("RefreshDocument", typeof(SnapshotComparisonCommands),
			Properties.Resources.SnapshotComparisonCommands_RefreshDocument_Name,
			null,
			CommandUtility.MakeResourcePath("/Images/Commands/Refresh.png"),
			Properties.Resources.SnapshotComparisonCommands_RefreshDocument_Description,
			CommandUtility.Gestures(new KeyGesture(Key.R, ModifierKeys.Alt)));
	}
}
