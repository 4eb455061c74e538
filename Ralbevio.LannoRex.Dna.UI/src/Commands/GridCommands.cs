/*
 * Holds one shared ribbon command for each grid action: hiding, showing and toggling columns,
 * switching the auto-filter between And and Or, clearing filters, exporting to Excel, and saving,
 * selecting or managing grid setups. Each command is built once in a static field initializer from
 * a name, this class as owner type, and a label taken from the resources. Some are also given
 * images or a description. The public properties only hand back those instances, so every grid and
 * ribbon control that binds to a property gets the same command object. Nothing here runs a
 * command; the code that handles each one decides what it does.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Input;

using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Commands {
	/// <summary>
	/// Contains a collection of common <see cref="RibbonCommand"/> objects that are used by grids.
	/// </summary>
	public static class GridCommands {

		//// Note that member order within this class is important.  RibbonCommands require that their defining
		//// properties be set before instantiation (in this case, the Name and OwnerType values are the
		//// defining values.  Thus, the command must appear after any backing RibbonCommand member that it
		//// uses because of initialization order within C#.

		// ReSharper disable InconsistentNaming
		private static readonly RibbonCommand mHideColumn										= new RibbonCommand("HideGridColumn", typeof(GridCommands), Resources.GridCommands_HideColumn_Name, null, null, null, null);
		/// <summary>
		/// The four column commands carry only a name, an owner type and a label, with every image
		/// and tooltip argument passed as null.
		/// </summary>
		private static readonly RibbonCommand mShowColumn										= new RibbonCommand("ShowGridColumn", typeof(GridCommands), Resources.GridCommands_ShowColumn_Name, null, null, null, null);
		private static readonly RibbonCommand mToggleColumnVisibility							= new RibbonCommand("ToggleGridColumnVisibility", typeof(GridCommands), Resources.GridCommands_ToggleColumnVisibility_Name, null, null, null, null);
		private static readonly RibbonCommand mToggleCustomColumnVisibility						= new RibbonCommand("ToggleCustomColumnVisibility", typeof(GridCommands), Resources.GridCommands_ToggleCustomColumnVisibility_Name, null, null, null, null);
		/// <summary>
		/// This constructor overload takes one fewer argument and fills the last slot with a
		/// description, so the command shows a tooltip explaining the And/Or switch.
		/// </summary>
		private static readonly RibbonCommand mToggleAutoFilterAndOr							= new RibbonCommand("ToggleAutoFilterAndOr", typeof(GridCommands), Resources.GridCommands_ToggleAutoFilterAndOr_Name, null, null, Resources.GridCommands_ToggleAutoFilterAndOr_Description);
		private static readonly RibbonCommand mClearFilters										= new RibbonCommand("ClearFilters", typeof(GridCommands), Resources.GridCommands_ClearFilters_Name, null, null, null, null);
		/// <summary>
		/// The same 32-pixel image path is passed for both the small and the large image slots, so
		/// both sizes draw from one file.
		/// </summary>
		private static readonly RibbonCommand mExportToExcel									= new RibbonCommand("ExportToExcel", typeof(GridCommands), Resources.GridCommands_ExportToExcel_Name, CommandUtility.MakeResourcePath("/Images/Commands/ExportExcel32.png"), CommandUtility.MakeResourcePath("/Images/Commands/ExportExcel32.png"), null, null);
		/// <summary>
		/// The first image slot is null and the second gets an image, and a description is supplied
		/// for the tooltip.
		/// </summary>
		private static readonly RibbonCommand mSaveGridSetup									= new RibbonCommand("SaveGridView", typeof(GridCommands), Resources.GridCommands_SaveGridView_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SaveCurrentGridSetup.png"), Resources.GridCommands_SaveGridView_Description);
		/// <summary>
		/// The shortest overload is used here, with only a name, an owner type and a label.
		/// </summary>
		private static readonly RibbonCommand mSelectGridSetup									= new RibbonCommand("SelectGridView", typeof(GridCommands), Resources.GridCommands_SelectGridView_Name);
		/// <summary>
		/// Its label is read from a ProjectCommands resource key, and only one image slot is
		/// filled.
		/// </summary>
		private static RibbonCommand mManageGridSetups											= new RibbonCommand("ManageGridSetups", typeof(GridCommands), Resources.ProjectCommands_ManageGridSetups_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ManageGridSetups.png"));
		// ReSharper restore InconsistentNaming

		/// <summary>
		/// Gets the <b>HideColumn</b> command.
		/// </summary>
		public static RibbonCommand HideColumn {
			// Each getter returns the static instance unchanged, so handlers attached to a
			// property's command apply wherever that command is bound.
			get {
				return mHideColumn;
			}
		}

		/// <summary>
		/// Gets the <b>ShowColumn</b> command.
		/// </summary>
		public static RibbonCommand ShowColumn {
			get {
				return mShowColumn;
			}
		}

		/// <summary>
		/// Gets the <b>ToggleColumnVisibility</b> command.
		/// </summary>
		public static RibbonCommand ToggleColumnVisibility {
			get {
				return mToggleColumnVisibility;
			}
		}

		/// <summary>
		/// Gets the <b>ToggleCustomColumnVisibility</b> command.
		/// </summary>
		public static RibbonCommand ToggleCustomColumnVisibility {
			get {
				return mToggleCustomColumnVisibility;
			}
		}

		/// <summary>
		/// Gets the <b>ToggleAutoFilterAndOr</b> command.
		/// </summary>
		public static RibbonCommand ToggleAutoFilterAndOr {
			get {
				return mToggleAutoFilterAndOr;
			}
		}

		/// <summary>
		/// Gets the <b>ClearFilters</b> command.
		/// </summary>
		public static RibbonCommand ClearFilters {
			get {
				return mClearFilters;
			}
		}

		/// <summary>
		/// Gets the <b>ExportToExcel</b> command.
		/// </summary>
		public static RibbonCommand ExportToExcel {
			get {
				return mExportToExcel;
			}
		}

		/// <summary>
		/// Gets the <b>SaveGridSetup</b> command.
		/// </summary>
		public static RibbonCommand SaveGridSetup {
			get {
				return mSaveGridSetup;
			}
		}

		/// <summary>
		/// Gets the <b>SelectGridSetup</b> command.
		/// </summary>
		public static RibbonCommand SelectGridSetup {
			get {
				return mSelectGridSetup;
			}
		}

		/// <summary>
		/// Gets the <b>ManageGridSetups</b> command.
		/// </summary>
		public static RibbonCommand ManageGridSetups {
			get {
				// Returns the field as it stands, and nothing else in this class assigns to it.
				return mManageGridSetups;
			}
		}
	}
}
