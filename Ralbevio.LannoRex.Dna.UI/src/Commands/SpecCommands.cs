/*
 * Holds each spec-related ribbon command as a single static instance, created once when the class
 * is first used, and hands out that same instance through a read-only property so that ribbon
 * controls and command bindings elsewhere all refer to one shared object. Each instance is built
 * from a command name, this class as owner type, a localized label from the resource file,
 * optional large and small image paths, an optional screen-tip description and, for the
 * change-navigation commands, keyboard gestures. Only the snapshot command does extra work on
 * access: it fills in its images from application resources whenever they are still unset.
 */
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Commands
{
	/// <summary>	
	/// Provides a set of <see cref="RibbonCommand"/> objects that are relevant to specs.
	/// </summary>
	public static class SpecCommands
	{
		/// <summary>
		/// The arguments run name, owner type, label, large image path, small image path and
		/// screen-tip description, and the later fields keep this order, leaving off trailing
		/// arguments they do not use. Image paths are built by CommandUtility.MakeResourcePath from
		/// a path under the Images/Commands folder.
		/// </summary>
		private static readonly RibbonCommand mGenerate								= new RibbonCommand("Generate",																	typeof(SpecCommands), Resources.SpecCommands_Generate_Name,								CommandUtility.MakeResourcePath("/Images/Commands/GenerateSpec32.png"),			CommandUtility.MakeResourcePath("/Images/Commands/GenerateSpec.png"),			Resources.SpecCommands_Generate_Description);
		/// <summary>
		/// Passes null for both image paths, so this command and the next carry no images, only a
		/// label and a description.
		/// </summary>
		private static readonly RibbonCommand mSpecOptions							= new RibbonCommand("SpecOptions",																typeof(SpecCommands), Resources.SpecCommands_SpecOptions_Name,							null,																				null,																				Resources.SpecCommands_SpecOptions_Description);
		private static readonly RibbonCommand mCustomizeText						= new RibbonCommand("CustomizeText",															typeof(SpecCommands), Resources.SpecCommands_CustomizeText_Name,							null,																				null,																				Resources.SpecCommands_CustomizeText_Description);
		/// <summary>
		/// Only a large image is given here and in the next field, and both comparison commands
		/// point at the same image file, so replacing that file changes both buttons.
		/// </summary>
		private static readonly RibbonCommand mGenerateComparison					= new RibbonCommand("GenerateComparison",														typeof(SpecCommands), Resources.SpecCommands_GenerateComparison_Name,					CommandUtility.MakeResourcePath("/Images/Commands/SetFullComparison32.png"),	null,																				Resources.SpecCommands_GenerateComparison_Description);
		private static readonly RibbonCommand mGenerateComparisonFromDocument		= new RibbonCommand("GenerateComparisonFromDocument",											typeof(SpecCommands), Resources.SpecCommands_GenerateComparisonFromDocument_Name,		CommandUtility.MakeResourcePath("/Images/Commands/SetFullComparison32.png"),	null,																				Resources.SpecCommands_GenerateComparisonFromDocument_Description);
		/// <summary>
		/// Its images come from the TakeSnapshot getter, which looks up an application resource
		/// while the small image is still unset.
		/// </summary>
		private static readonly RibbonCommand mTakeSnapshot							= new RibbonCommand("TakeSnapshot",																typeof(SpecCommands), Resources.SpecCommands_TakeSnapshot_Name,							string.Empty,																		string.Empty,																		Resources.SpecCommands_TakeSnapshot_Description);
		/// <summary>
		/// Gives no large image, a placeholder small image and no description, because this
		/// overload stops after the two image paths.
		/// </summary>
		private static readonly RibbonCommand mToggleSnapshot						= new RibbonCommand("ToggleSnapshot",															typeof(SpecCommands), Resources.SpecCommands_ToggleSnapshot_Name,						null,																				CommandUtility.MakeResourcePath("/Images/Commands/Placeholder.png"));
		/// <summary>
		/// Back and forward each pass the same 32-pixel file as both the large and the small image.
		/// </summary>
		private static readonly RibbonCommand mNavigateBack							= new RibbonCommand("NavigateBack",																typeof(SpecCommands), Resources.SpecCommands_NavigateBack_Name,							CommandUtility.MakeResourcePath("/Images/Commands/Back32.png"),						CommandUtility.MakeResourcePath("/Images/Commands/Back32.png"));
		private static readonly RibbonCommand mNavigateForward						= new RibbonCommand("NavigateForward",															typeof(SpecCommands), Resources.SpecCommands_NavigateForward_Name,						CommandUtility.MakeResourcePath("/Images/Commands/Forward32.png"),					CommandUtility.MakeResourcePath("/Images/Commands/Forward32.png"));
		/// <summary>
		/// From here to the print commands only a large image is passed, with null for the small
		/// one.
		/// </summary>
		private static readonly RibbonCommand mExport								= new RibbonCommand("Save",																		typeof(SpecCommands), Resources.SpecCommands_Export_Name,								CommandUtility.MakeResourcePath("/Images/Commands/Export32.png"),					null);
		private static readonly RibbonCommand mExportAsPdf							= new RibbonCommand("ExportAsPdf",																typeof(SpecCommands), Resources.SpecCommands_ExportAsPdf_Name,							CommandUtility.MakeResourcePath("/Images/Commands/ExportAsPdf32.png"),				null);
		/// <summary>
		/// The Docx and Doc exports share one image file, so the two buttons differ only by their
		/// labels.
		/// </summary>
		private static readonly RibbonCommand mExportAsDocx							= new RibbonCommand("ExportAsDocx",																typeof(SpecCommands), Resources.SpecCommands_ExportAsDocx_Name,							CommandUtility.MakeResourcePath("/Images/Commands/ExportAsDoc32.png"),				null);
		private static readonly RibbonCommand mExportAsDoc							= new RibbonCommand("ExportAsDoc",																typeof(SpecCommands), Resources.SpecCommands_ExportAsDoc_Name,							CommandUtility.MakeResourcePath("/Images/Commands/ExportAsDoc32.png"),				null);
		private static readonly RibbonCommand mSendAsDoc							= new RibbonCommand("SendAsDoc",																typeof(SpecCommands), Resources.SpecCommands_SendAsDoc_Name,							CommandUtility.MakeResourcePath("/Images/Commands/SendAsDoc32.png"), null);
		private static readonly RibbonCommand mSendAsPdf							= new RibbonCommand("SendAsPdf",																typeof(SpecCommands), Resources.SpecCommands_SendAsPdf_Name,							CommandUtility.MakeResourcePath("/Images/Commands/SendAsPdf32.png"), null);
		private static readonly RibbonCommand mExportAsRtf							= new RibbonCommand("ExportAsRtf",																typeof(SpecCommands), Resources.SpecCommands_ExportAsRtf_Name,							CommandUtility.MakeResourcePath("/Images/Commands/ExportAsRtf32.png"),				null);
		private static readonly RibbonCommand mExportAsHtm							= new RibbonCommand("ExportAsHtm",																typeof(SpecCommands), Resources.SpecCommands_ExportAsHtm_Name,							CommandUtility.MakeResourcePath("/Images/Commands/ExportAsHtm32.png"),				null);
		/// <summary>
		/// The only export or publish command here with a separate 16-pixel small image.
		/// </summary>
		private static readonly RibbonCommand mPublishToOrs							= new RibbonCommand("PublishToOrs",																typeof(SpecCommands), Resources.SpecCommands_PublishToOrs_Name,							CommandUtility.MakeResourcePath("/Images/Commands/PublishToOrs32.png"),				CommandUtility.MakeResourcePath("/Images/Commands/PublishToOrs16.png"));
		private static readonly RibbonCommand mPrint									= new RibbonCommand("Print",																	typeof(SpecCommands), Resources.SpecCommands_Print_Name,									CommandUtility.MakeResourcePath("/Images/Commands/Print32.png"),					null);
		private static readonly RibbonCommand mPrintPreview							= new RibbonCommand("PrintPreview",																typeof(SpecCommands), Resources.SpecCommands_PrintPreview_Name,							CommandUtility.MakeResourcePath("/Images/Commands/PrintPreview32.png"),				null);
		/// <summary>
		/// These four comparison settings use the shortest overload, with name, owner type and
		/// label only, and so have no images or description.
		/// </summary>
		private static readonly RibbonCommand mToggleIncludeComparisonChangeLog		= new RibbonCommand("ToggleIncludeComparisonChangeLog",											typeof(SpecCommands), Resources.SpecCommands_ToggleIncludeComparisonChangeLog_Name);
		private static readonly RibbonCommand mToggleIncludeDeletedTextInComparison	= new RibbonCommand("ToggleIncludeDeletedTextInComparison",										typeof(SpecCommands), Resources.SpecCommands_ToggleIncludeDeletedTextInComparison_Name);
		private static readonly RibbonCommand mToggleChangedRequirementsInComparison = new RibbonCommand("ToggleChangedRequirementsInComparison",								typeof(SpecCommands), Resources.SpecCommands_ToggleChangedRequirementsInComparison_Name);
		private static readonly RibbonCommand mComparisonMode						= new RibbonCommand("ComparisonMode",															typeof(SpecCommands), Resources.SpecCommands_ComparisonMode_Name);
		private static readonly RibbonCommand mCloseDocument						= new RibbonCommand("CloseDocument",															typeof(SpecCommands), Resources.SpecCommands_CloseDocument_Name,						CommandUtility.MakeResourcePath("/Images/Commands/Cross32.png"), null);
		private static readonly RibbonCommand mEditSnapshots							= new RibbonCommand("EditSnapshots",															typeof(SpecCommands), Resources.SpecCommands_EditSnapshots_Name);
		/// <summary>
		/// Alt+Down is registered as an input gesture, so that key press raises this command
		/// through WPF command routing wherever a matching CommandBinding is in scope, not only
		/// when the ribbon button is clicked.
		/// </summary>
		private static readonly RibbonCommand mNextChange							= new RibbonCommand("NextChange",																typeof(SpecCommands), Resources.SpecCommands_NextChange_Name,							CommandUtility.MakeResourcePath("/Images/Commands/NextChange32.png"),				CommandUtility.MakeResourcePath("/Images/Commands/NextChange.png"),				Resources.SpecCommands_NextChange_Description,					CommandUtility.Gestures(new KeyGesture(Key.Down, ModifierKeys.Alt)));
		/// <summary>
		/// Same pattern as NextChange, with Alt+Up as the gesture.
		/// </summary>
		private static readonly RibbonCommand mPreviousChange						= new RibbonCommand("PreviousChange",															typeof(SpecCommands), Resources.SpecCommands_PreviousChange_Name,						CommandUtility.MakeResourcePath("/Images/Commands/PreviousChange32.png"),			CommandUtility.MakeResourcePath("/Images/Commands/PreviousChange.png"),			Resources.SpecCommands_PreviousChange_Description,				CommandUtility.Gestures(new KeyGesture(Key.Up, ModifierKeys.Alt)));

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will generate a new document from the spec's requirements.
		/// </summary>
		public static RibbonCommand Generate
		{
			// Every property returns the stored field rather than building a new command, because
			// WPF matches a CommandBinding to its command by reference; a new object per access
			// would never reach the handlers bound to it.
			get { return mGenerate; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will view the current spec options.
		/// </summary>
		public static RibbonCommand SpecOptions
		{
			get { return mSpecOptions; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will edit custom text to be added to the document's spec.
		/// </summary>
		public static RibbonCommand CustomizeText
		{
			get { return mCustomizeText; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will create a comparison document for this spec.  The comparison 
		/// document will be set as the new one being edited.
		/// </summary>
		public static RibbonCommand GenerateComparison
		{
			get { return mGenerateComparison; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will open a comparison document for this spec.  This document will
		/// not be set as the new one being edited, instead it will go into a special preview mode.
		/// </summary>
		public static RibbonCommand GenerateComparisonFromDocument
		{
			get { return mGenerateComparisonFromDocument; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will take a snapshot of the current state of the showing spec.
		/// </summary>
		public static RibbonCommand TakeSnapshot
		{
			// Unlike the other getters, this one can change the command before returning it.
			get
			{
                // The check runs on every access, so the lookup is repeated until the small image
                // is set, and a resource that becomes available later is still picked up.
                if (mTakeSnapshot.ImageSourceSmall == null)
				{
					// A missing SnapshotImage key is caught below and ignored, leaving both images
					// unset; the command is then returned without images and the lookup is tried
					// again next time.
					try
					{
						// FindResource searches the application's resource dictionaries by key and
						// throws ResourceReferenceKeyNotFoundException when the key is not found.
						mTakeSnapshot.ImageSourceSmall = (System.Windows.Media.ImageSource) System.Windows.Application.Current.FindResource("SnapshotImage");
						// The same resource is used for the large image, and it is assigned only
						// after the small one succeeds, so if the first lookup throws, neither
						// image changes.
						mTakeSnapshot.ImageSourceLarge = (System.Windows.Media.ImageSource)System.Windows.Application.Current.FindResource("SnapshotImage");
					}
					catch (System.Windows.ResourceReferenceKeyNotFoundException) { }
				}
				// Returned whether or not the images were found.
				return mTakeSnapshot;
			}
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will take and show or hide a snapshot of the current state of the 
		/// showing spec.
		/// </summary>
		public static RibbonCommand ToggleSnapshot
		{
			get { return mToggleSnapshot; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will move back to the previous document.
		/// </summary>
		public static RibbonCommand NavigateBack
		{
			get { return mNavigateBack; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will move to the next document.
		/// </summary>
		public static RibbonCommand NavigateForward
		{
			get { return mNavigateForward; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that presents an export options dialog to the user.
		/// </summary>
		public static RibbonCommand Export
		{
			// Used for the export options dialog, while the ExportAs and SendAs commands below
			// each select one format directly.
			get { return mExport; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will export a spec as a PDF file.
		/// </summary>
		public static RibbonCommand ExportAsPdf
		{
			get { return mExportAsPdf; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will export a spec as a Microsoft Word Doc file.
		/// </summary>
		public static RibbonCommand ExportAsDoc
		{
			get { return mExportAsDoc; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will export a spec as a Microsoft Word Docx file.
		/// </summary>
		public static RibbonCommand ExportAsDocx
		{
			get { return mExportAsDocx; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will Send in a mail as a Microsoft Word Doc file.
		/// </summary>
		public static RibbonCommand SendAsDoc
		{
			get { return mSendAsDoc; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will Send in a mail as a PDF file.
		/// </summary>
		public static RibbonCommand SendAsPdf
		{
			get { return mSendAsPdf; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will export a spec as an Rtf file.
		/// </summary>
		public static RibbonCommand ExportAsRtf
		{
			get { return mExportAsRtf; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will export a spec as a Html file.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Htm")]
		public static RibbonCommand ExportAsHtm
		{
			get { return mExportAsHtm; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will publish a spec to a live ORS server.
		/// </summary>
		public static RibbonCommand PublishToOrs
		{
			get { return mPublishToOrs; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will print a spec.
		/// </summary>
		public static RibbonCommand Print
		{
			get { return mPrint; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that shows the print preview window for a spec.
		/// </summary>
		public static RibbonCommand PrintPreview
		{
			get { return mPrintPreview; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will toggle whether or not a comparison spec includes a change log or not.
		/// </summary>
		public static RibbonCommand ToggleIncludeComparisonChangeLog
		{
			// The three toggles below and ComparisonMode carry no images, so any ribbon control
			// bound to them shows only the label.
			get { return mToggleIncludeComparisonChangeLog; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will toggle whether or not a comparison spec includes deleted text or not.
		/// </summary>
		public static RibbonCommand ToggleIncludeDeletedTextInComparison
		{
			get { return mToggleIncludeDeletedTextInComparison; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will toggle whether or not a comparison spec includes changed requirements or not.
		/// </summary>
		public static RibbonCommand ToggleChangedRequirementsInComparison
		{
			get { return mToggleChangedRequirementsInComparison; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will toggle whether or not a showing spec is in the comparison mode.
		/// </summary>
		public static RibbonCommand ComparisonMode
		{
			get { return mComparisonMode; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that closes the showing spec's document.
		/// </summary>
		public static RibbonCommand CloseDocument
		{
			get { return mCloseDocument; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that opens the snapshots editing window.
		/// </summary>
		public static RibbonCommand EditSnapshots
		{
			get { return mEditSnapshots; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will move to the next change in the comparison document.
		/// </summary>
		public static RibbonCommand NextChange
		{
			// Reached by the Alt+Down gesture as well as by a ribbon button.
			get { return mNextChange; }
		}

		/// <summary>
		/// A <see cref="RoutedCommand"/> that will move to the previous change in the comparison document.
		/// </summary>
		public static RibbonCommand PreviousChange
		{
			// Reached by the Alt+Up gesture as well as by a ribbon button.
			get { return mPreviousChange; }
		}
	}
}
