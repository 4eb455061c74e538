/*
 * Builds, once, the shared set of ribbon commands that the diagram editor's ribbon and handlers
 * use, and exposes each one through a read-only static property. A static constructor creates
 * every command from a name string, DiagramCommands as owner type and a label from the resource
 * file. Most commands also get icon paths made by CommandUtility.MakeResourcePath. After that, the
 * constructor gives the four colour commands their starting brushes. Every field is static
 * readonly and assigned only in that constructor, so the first read of any property builds the
 * whole set, and later reads always return the same objects.
 */
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Ralbevio.LannoRex.Dna.UI.Commands;
using Ralbevio.LannoRex.Dna.Diagram;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Diagram {
    /// <summary>
    /// Holds no instance state. Callers reach commands only through the static properties below,
    /// and every caller in the application domain shares the same command objects.
    /// </summary>
    public static class DiagramCommands {

        /// <summary>
        /// These fields are readonly, so the static constructor is the only place they can be
        /// assigned. A new command needs an assignment there and a getter below; a field with no
        /// assignment stays null, and so does its property.
        /// </summary>
        private static readonly RibbonCommand mCopyEntireDiagram;
        private static readonly RibbonCommand mSendAsImage;
        private static readonly RibbonCommand mDiagramOptions;
        private static readonly RibbonCommand mCloseWithoutSave;
        private static readonly RibbonCommand mDiagramProperties;
        /// <summary>
        /// Unlike the closing and options commands above, save carries a description resource as
        /// well as both icon sizes.
        /// </summary>
        private static readonly RibbonCommand mSaveDiagram;

        // arrange
        private static readonly RibbonCommand mBringToFront;
        /// <summary>
        /// The arrange commands are built with null where the large icon path goes, so each has
        /// only a small icon.
        /// </summary>
        private static readonly RibbonCommand mBringForward;
        private static readonly RibbonCommand mSendToBack;
        private static readonly RibbonCommand mSendBackward;

        // align
        private static readonly RibbonCommand mAlignContent;
        /// <summary>
        /// mAlignContent belongs to this group, but its icon is a table-cell centre-middle image
        /// rather than one of the per-edge alignment images the six fields after it use.
        /// </summary>
        private static readonly RibbonCommand mAlignLefts;
        private static readonly RibbonCommand mAlignCenters;
        private static readonly RibbonCommand mAlignRights;
        private static readonly RibbonCommand mAlignTops;
        private static readonly RibbonCommand mAlignMiddles;
        private static readonly RibbonCommand mAlignBottoms;

        // resize
        private static readonly RibbonCommand mMakeSameWidth;
        /// <summary>
        /// The resize commands follow the same small-icon-only pattern as the arrange and align
        /// groups.
        /// </summary>
        private static readonly RibbonCommand mMakeSameHeight;
        private static readonly RibbonCommand mMakeSameSize;

        // distribute
        private static readonly RibbonCommand mDistributeHorizontally;
        /// <summary>
        /// The two distribute commands likewise pass null for the large icon.
        /// </summary>
        private static readonly RibbonCommand mDistributeVertically;

        // group/ungroup
        private static readonly RibbonCommand mGroup;
        /// <summary>
        /// Group and Ungroup get both a 32.png and a plain .png icon path.
        /// </summary>
        private static readonly RibbonCommand mUngroup;

        // views
        private static readonly RibbonCommand mToggleGridlines;
        /// <summary>
        /// The three view toggles have small icons only.
        /// </summary>
        private static readonly RibbonCommand mToggleSnapToGrid;
        private static readonly RibbonCommand mToggleSnaplines;

        // text appearance
        private static readonly RibbonCommand mSetFontFamily;
        /// <summary>
        /// The font commands take their label and description from DocumentCommands_ resources, not
        /// DiagramCommands_ ones, and have no icon paths.
        /// </summary>
        private static readonly RibbonCommand mSetFontSize;
        /// <summary>
        /// Each of the four colour families has three commands. The current-colour one is a
        /// BrushCollectionCommand, so it carries a CurrentBrush. The SetSpecific one reuses that
        /// command's label resource. The Choose one has its own label.
        /// </summary>
        private static readonly BrushCollectionCommand mSetCurrentTextColor;
        private static readonly RibbonCommand mSetSpecificTextColor;
        private static readonly RibbonCommand mChooseTextColor;

        // fill appearance
        private static readonly BrushCollectionCommand mSetCurrentFillColor;
        /// <summary>
        /// Same trio as text colour; the fill's current brush starts white rather than black.
        /// </summary>
        private static readonly RibbonCommand mSetSpecificFillColor;
        private static readonly RibbonCommand mChooseFillColor;

        // outline
        private static readonly BrushCollectionCommand mSetCurrentOutlineColor;
        /// <summary>
        /// Outline colour starts black, as text colour does.
        /// </summary>
        private static readonly RibbonCommand mSetSpecificOutlineColor;
        private static readonly RibbonCommand mChooseOutlineColor;
        /// <summary>
        /// The shape and line commands sit under the outline heading. Each has a small icon and a
        /// null description.
        /// </summary>
        private static readonly RibbonCommand mSetShape;
        private static readonly RibbonCommand mSetLineWeight;
        private static readonly RibbonCommand mSetLineStyle;
        private static readonly RibbonCommand mSetLineArrowheads;
        private static readonly RibbonCommand mSetLineCurvature;

        // images
        private static readonly RibbonCommand mSetImage;
        /// <summary>
        /// Only mSetImage among the image commands has a large icon path; mSizeToImage and
        /// mSetOpacity have no icon at all.
        /// </summary>
        private static readonly RibbonCommand mChooseImage;
        private static readonly RibbonCommand mSizeToImage;
        private static readonly RibbonCommand mSetOpacity;

        // misc
        private static readonly RibbonCommand mToggleSelected;
        /// <summary>
        /// The misc commands mix small-icon toggles with icon-less commands, such as SetValue,
        /// Nudge and NudgeSize.
        /// </summary>
        private static readonly RibbonCommand mToggleEnabled;
        private static readonly RibbonCommand mSetImageSize;
        private static readonly RibbonCommand mSetImagePlacement;
        private static readonly RibbonCommand mToggleAutoSize;
        private static readonly RibbonCommand mSetValue;
        /// <summary>
        /// Nudge and NudgeSize are built with the three-argument form, so they carry only a name
        /// and a label.
        /// </summary>
        private static readonly RibbonCommand mNudge;
        private static readonly RibbonCommand mNudgeSize;

        /// <summary>
        /// This secondary-colour trio has no section heading. Its current brush ends up as
        /// DiagramUIElement.DefaultSecondaryColor, not the black passed to its constructor.
        /// </summary>
        private static readonly BrushCollectionCommand mSetCurrentSecondaryColor;
        private static readonly RibbonCommand mSetSpecificSecondaryColor;
        private static readonly RibbonCommand mChooseSecondaryColor;
        /// <summary>
        /// Backs the FormatPainter property; the command's name string is "FormatPainter".
        /// </summary>
        private static readonly RibbonCommand mFormatPaitner;
        private static readonly RibbonCommand mSetImageFromClipboard;

        /// <summary>
        /// Silences CA1810, which asks for static reference fields to be initialised inline instead
        /// of in an explicit static constructor. The constructor has to stay, because its last four
        /// statements read properties after the fields behind them are assigned.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static DiagramCommands() {
            // In the longest form, the arguments are the command name, DiagramCommands as owner
            // type, a label resource, an image path ending in 32.png, a plain .png path, and a
            // description resource. This command uses all six.
            mCopyEntireDiagram = new RibbonCommand("CopyEntireDiagram", typeof(DiagramCommands), Properties.Resources.DiagramCommands_CopyEntireDiagram_Name, CommandUtility.MakeResourcePath("/Images/Commands/Copy32.png"), CommandUtility.MakeResourcePath("/Images/Commands/Copy.png"), Properties.Resources.DiagramCommands_CopyEntireDiagram_Description);
            // Null takes the place of the plain .png path, so send-as-image has only the 32.png
            // image, plus a description.
            mSendAsImage = new RibbonCommand("SendAsImage", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SendAsImage_Name, CommandUtility.MakeResourcePath("/Images/Commands/SendAsImage32.png"), null, Properties.Resources.DiagramCommands_SendAsImage_Description);
            // Five-argument form: both image paths, but no description resource.
            mDiagramOptions = new RibbonCommand("DiagramOptions", typeof(DiagramCommands), Properties.Resources.DiagramCommands_DiagramOptions_Name, CommandUtility.MakeResourcePath("/Images/Commands/Preferences32.png"), CommandUtility.MakeResourcePath("/Images/Commands/Preferences.png"));
            mCloseWithoutSave = new RibbonCommand("CloseWithoutSave", typeof(DiagramCommands), Properties.Resources.DiagramCommands_CloseWithoutSave_Name, CommandUtility.MakeResourcePath("/Images/Commands/Cancel32.png"), CommandUtility.MakeResourcePath("/Images/Commands/Cancel.png"));
            // Its image paths are built on Properties2, not Properties, in both sizes.
            mDiagramProperties = new RibbonCommand("DiagramProperties", typeof(DiagramCommands), Properties.Resources.DiagramCommands_DiagramProperties_Name, CommandUtility.MakeResourcePath("/Images/Commands/Properties232.png"), CommandUtility.MakeResourcePath("/Images/Commands/Properties2.png"));
            mSaveDiagram = new RibbonCommand("SaveDiagram", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SaveDiagram_Name, CommandUtility.MakeResourcePath("/Images/Commands/Save32.png"), CommandUtility.MakeResourcePath("/Images/Commands/Save.png"), Properties.Resources.DiagramCommands_SaveDiagram_Description);
            // From here through the distribute commands, null goes where the 32.png path would be
            // and only the plain .png path is given.
            mBringToFront = new RibbonCommand("BringToFront", typeof(DiagramCommands), Properties.Resources.DiagramCommands_BringToFront_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/BringToFront.png"));
            mBringForward = new RibbonCommand("BringForward", typeof(DiagramCommands), Properties.Resources.DiagramCommands_BringForward_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/BringForward.png"));
            mSendToBack = new RibbonCommand("SendToBack", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SendToBack_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SendToBack.png"));
            mSendBackward = new RibbonCommand("SendBackward", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SendBackward_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SendBackward.png"));
            // AlignContent points at AlignTableCellCenterMiddle.png, the one align icon whose file
            // name differs from its command name.
            mAlignContent = new RibbonCommand("AlignContent", typeof(DiagramCommands), Properties.Resources.DiagramCommands_AlignContent_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/AlignTableCellCenterMiddle.png"));
            mAlignLefts = new RibbonCommand("AlignLefts", typeof(DiagramCommands), Properties.Resources.DiagramCommands_AlignLefts_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/AlignLefts.png"));
            mAlignCenters = new RibbonCommand("AlignCenters", typeof(DiagramCommands), Properties.Resources.DiagramCommands_AlignCenters_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/AlignCenters.png"));
            mAlignRights = new RibbonCommand("AlignRights", typeof(DiagramCommands), Properties.Resources.DiagramCommands_AlignRights_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/AlignRights.png"));
            mAlignTops = new RibbonCommand("AlignTops", typeof(DiagramCommands), Properties.Resources.DiagramCommands_AlignTops_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/AlignTops.png"));
            mAlignMiddles = new RibbonCommand("AlignMiddles", typeof(DiagramCommands), Properties.Resources.DiagramCommands_AlignMiddles_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/AlignMiddles.png"));
            mAlignBottoms = new RibbonCommand("AlignBottoms", typeof(DiagramCommands), Properties.Resources.DiagramCommands_AlignBottoms_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/AlignBottoms.png"));
            // The resize commands follow the same small-only pattern, with icon files named after
            // their commands.
            mMakeSameWidth = new RibbonCommand("MakeSameWidth", typeof(DiagramCommands), Properties.Resources.DiagramCommands_MakeSameWidth_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/MakeSameWidth.png"));
            mMakeSameHeight = new RibbonCommand("MakeSameHeight", typeof(DiagramCommands), Properties.Resources.DiagramCommands_MakeSameHeight_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/MakeSameHeight.png"));
            mMakeSameSize = new RibbonCommand("MakeSameSize", typeof(DiagramCommands), Properties.Resources.DiagramCommands_MakeSameSize_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/MakeSameSize.png"));
            mDistributeHorizontally = new RibbonCommand("DistributeHorizontally", typeof(DiagramCommands), Properties.Resources.DiagramCommands_DistributeHorizontally_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/DistributeHorizontally.png"));
            mDistributeVertically = new RibbonCommand("DistributeVertically", typeof(DiagramCommands), Properties.Resources.DiagramCommands_DistributeVertically_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/DistributeVertically.png"));
            // Group and Ungroup go back to giving both the 32.png and the plain .png path.
            mGroup = new RibbonCommand("Group", typeof(DiagramCommands), Properties.Resources.DiagramCommands_Group_Name, CommandUtility.MakeResourcePath("/Images/Commands/Group32.png"), CommandUtility.MakeResourcePath("/Images/Commands/Group.png"));
            mUngroup = new RibbonCommand("Ungroup", typeof(DiagramCommands), Properties.Resources.DiagramCommands_Ungroup_Name, CommandUtility.MakeResourcePath("/Images/Commands/Ungroup32.png"), CommandUtility.MakeResourcePath("/Images/Commands/Ungroup.png"));
            // The grid and snapline toggles pass null for the large path and give a small icon
            // named after the command.
            mToggleGridlines = new RibbonCommand("ToggleGridlines", typeof(DiagramCommands), Properties.Resources.DiagramCommands_ToggleGridlines_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleGridlines.png"));
            mToggleSnapToGrid = new RibbonCommand("ToggleSnapToGrid", typeof(DiagramCommands), Properties.Resources.DiagramCommands_ToggleSnapToGrid_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleSnapToGrid.png"));
            mToggleSnaplines = new RibbonCommand("ToggleSnaplines", typeof(DiagramCommands), Properties.Resources.DiagramCommands_ToggleSnaplines_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleSnaplines.png"));
            // Null for both image paths, with the label and description taken from
            // DocumentCommands_SetFontFamily resources.
            mSetFontFamily = new RibbonCommand("SetFontFamily", typeof(DiagramCommands), Properties.Resources.DocumentCommands_SetFontFamily_Name, null, null, Properties.Resources.DocumentCommands_SetFontFamily_Description);
            // Same shape as the font-family command, with DocumentCommands_SetFontSize resources.
            mSetFontSize = new RibbonCommand("SetFontSize", typeof(DiagramCommands), Properties.Resources.DocumentCommands_SetFontSize_Name, null, null, Properties.Resources.DocumentCommands_SetFontSize_Description);
            // Seven arguments: the six of the long form, with null for the large path and the
            // description, followed by a starting brush. For text, that brush is black.
            mSetCurrentTextColor = new BrushCollectionCommand("SetCurrentTextColor", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetCurrentTextColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetCurrentTextColor.png"), null,
                new SolidColorBrush(Colors.Black));
            // Reuses the SetCurrentTextColor label resource and passes null for both image paths
            // and the description, so this command has no icon of its own.
            mSetSpecificTextColor = new RibbonCommand("SetSpecificTextColor", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetCurrentTextColor_Name, null, null, null);
            // Has its own label resource and a small ChooseTextColor.png icon; the Choose commands
            // for fill, outline and secondary colour reuse this icon.
            mChooseTextColor = new RibbonCommand("ChooseTextColor", typeof(DiagramCommands), Properties.Resources.DiagramCommands_ChooseTextColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ChooseTextColor.png"), null);
            // Built like the text-colour command, but its starting brush is white.
            mSetCurrentFillColor = new BrushCollectionCommand("SetCurrentFillColor", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetCurrentFillColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/BackgroundColor.png"), null,
                new SolidColorBrush(Colors.White));
            // Takes its label from SetCurrentFillColor, with no icons and no description.
            mSetSpecificFillColor = new RibbonCommand("SetSpecificFillColor", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetCurrentFillColor_Name, null, null, null);
            // Uses ChooseTextColor.png as its icon, not a fill-specific image.
            mChooseFillColor = new RibbonCommand("ChooseFillColor", typeof(DiagramCommands), Properties.Resources.DiagramCommands_ChooseFillColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ChooseTextColor.png"), null);
            // Starts with a black brush and uses OutlineColor.png as its small icon.
            mSetCurrentOutlineColor = new BrushCollectionCommand("SetCurrentOutlineColor", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetCurrentOutlineColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/OutlineColor.png"), null,
                new SolidColorBrush(Colors.Black));
            // Takes its label from SetCurrentOutlineColor, with no icons and no description.
            mSetSpecificOutlineColor = new RibbonCommand("SetSpecificOutlineColor", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetCurrentOutlineColor_Name, null, null, null);
            // Uses the ChooseTextColor.png icon, like the other Choose commands.
            mChooseOutlineColor = new RibbonCommand("ChooseOutlineColor", typeof(DiagramCommands), Properties.Resources.DiagramCommands_ChooseOutlineColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ChooseTextColor.png"), null);
            // The shape and line commands pass null for the large path and the description, and
            // give a plain .png path.
            mSetShape = new RibbonCommand("SetShape", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetShape_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ChangeShape.png"), null);
            mSetLineWeight = new RibbonCommand("SetLineWeight", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetLineWeight_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetLineWeight.png"), null);
            mSetLineStyle = new RibbonCommand("SetLineStyle", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetLineStyle_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetLineStyle.png"), null);
            // The command name is SetLineArrowheads, while its label resource is
            // DiagramCommands_SetLineArrows_Name.
            mSetLineArrowheads = new RibbonCommand("SetLineArrowheads", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetLineArrows_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetLineArrowheads.png"), null);
            mSetLineCurvature = new RibbonCommand("SetLineCurvature", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetLineCurvature_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetLineCurvature.png"), null);
            // Of the image commands, only this one gives both a 32.png and a plain .png path.
            mSetImage = new RibbonCommand("SetImage", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetImage_Name, CommandUtility.MakeResourcePath("/Images/Commands/SetImage32.png"), CommandUtility.MakeResourcePath("/Images/Commands/SetImage.png"), null);
            mChooseImage = new RibbonCommand("ChooseImage", typeof(DiagramCommands), Properties.Resources.DiagramCommands_ChooseImage_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ChooseImage.png"), null);
            // Three-argument form: only the name, owner type and label, with no image paths and no
            // description. SetOpacity, SetValue, Nudge and NudgeSize are built the same way.
            mSizeToImage = new RibbonCommand("SizeToImage", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SizeToImage_Name);
            mSetOpacity = new RibbonCommand("SetOpacity", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetOpacity_Name);
            // The misc commands from here to SetImagePlacement use the five-argument form with
            // null for the large path.
            mToggleSelected = new RibbonCommand("ToggleSelected", typeof(DiagramCommands), Properties.Resources.DiagramCommands_ToggleSelected_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleSelected.png"));
            mToggleEnabled = new RibbonCommand("ToggleEnabled", typeof(DiagramCommands), Properties.Resources.DiagramCommands_ToggleEnabled_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleEnabled.png"));
            mSetImageSize = new RibbonCommand("SetImageSize", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetImageSize_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetImageSize.png"));
            mSetImagePlacement = new RibbonCommand("SetImagePlacement", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetImagePlacement_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetImagePlacement.png"));
            // Same five-argument small-icon form as the toggles above.
            mToggleAutoSize = new RibbonCommand("ToggleAutoSize", typeof(DiagramCommands), Properties.Resources.DiagramCommands_ToggleAutoSize_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleAutoSize.png"));
            // No icons, so any ribbon control that shows this command has only its label to
            // display.
            mSetValue = new RibbonCommand("SetValue", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetValue_Name);
            mNudge = new RibbonCommand("Nudge", typeof(DiagramCommands), Properties.Resources.DiagramCommands_Nudge_Name);
            mNudgeSize = new RibbonCommand("NudgeSize", typeof(DiagramCommands), Properties.Resources.DiagramCommands_NudgeSize_Name);
            // Passes a black brush to the constructor. Even so, the CurrentBrush assignment at the
            // end of this constructor leaves the current brush at
            // DiagramUIElement.DefaultSecondaryColor.
            mSetCurrentSecondaryColor = new BrushCollectionCommand("SetCurrentSecondaryColor", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetCurrentSecondaryColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SecondaryColor.png"), null,
                new SolidColorBrush(Colors.Black));
            // Takes its label from SetCurrentSecondaryColor, with no icons and no description.
            mSetSpecificSecondaryColor = new RibbonCommand("SetSpecificSecondaryColor", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetCurrentSecondaryColor_Name, null, null, null);
            // Its label comes from DiagramCommands_ChooseHighlightColor_Name, and its icon is the
            // shared ChooseTextColor.png.
            mChooseSecondaryColor = new RibbonCommand("ChooseSecondaryColor", typeof(DiagramCommands), Properties.Resources.DiagramCommands_ChooseHighlightColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ChooseTextColor.png"), null);
            // The name string is "FormatPainter", which matches the property below; the field is
            // mFormatPaitner.
            mFormatPaitner = new RibbonCommand("FormatPainter", typeof(DiagramCommands), Properties.Resources.DiagramCommands_FormatPainter_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ShapeFormatPainter.png"), null);
            // Small icon only, with a null description, like the other image commands built in the
            // five- or six-argument form.
            mSetImageFromClipboard = new RibbonCommand("SetImageFromClipboard", typeof(DiagramCommands), Properties.Resources.DiagramCommands_SetImageFromClipboard_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetImageFromClipboard.png"), null);
            // These assignments go through the public properties, which read the fields, so each
            // must stay after its field is assigned. If one ran earlier, the property would return
            // null and the assignment would throw NullReferenceException.
            DiagramCommands.SetCurrentTextColor.CurrentBrush = new SolidColorBrush(Colors.Black);
            // Fill is set to white and outline to black, the same colours passed to their
            // constructors. Each gets a new SolidColorBrush rather than sharing one object.
            DiagramCommands.SetCurrentFillColor.CurrentBrush = new SolidColorBrush(Colors.White);
            DiagramCommands.SetCurrentOutlineColor.CurrentBrush = new SolidColorBrush(Colors.Black);
            // The secondary colour is the only default that comes from outside this class: a brush
            // of DiagramUIElement.DefaultSecondaryColor.
            DiagramCommands.SetCurrentSecondaryColor.CurrentBrush = new SolidColorBrush(DiagramUIElement.DefaultSecondaryColor);
        }

        /// <summary>
        /// Each getter returns the field built in the static constructor, so every read yields the
        /// same instance. Ribbon controls and handlers that use a command therefore all refer to
        /// one object.
        /// </summary>
        public static RibbonCommand CopyEntireDiagram { get { return DiagramCommands.mCopyEntireDiagram; } }
        public static RibbonCommand SendAsImage { get { return DiagramCommands.mSendAsImage; } }
        public static RibbonCommand DiagramOptions { get { return DiagramCommands.mDiagramOptions; } }
        public static RibbonCommand CloseWithoutSave { get { return DiagramCommands.mCloseWithoutSave; } }
        public static RibbonCommand DiagramProperties { get { return DiagramCommands.mDiagramProperties; } }
        public static RibbonCommand SaveDiagram { get { return DiagramCommands.mSaveDiagram; } }
        public static RibbonCommand BringToFront { get { return DiagramCommands.mBringToFront; } }
        public static RibbonCommand BringForward { get { return DiagramCommands.mBringForward; } }
        public static RibbonCommand SendToBack { get { return DiagramCommands.mSendToBack; } }
        public static RibbonCommand SendBackward { get { return DiagramCommands.mSendBackward; } }
        public static RibbonCommand AlignContent { get { return DiagramCommands.mAlignContent; } }
        public static RibbonCommand AlignLefts { get { return DiagramCommands.mAlignLefts; } }
        public static RibbonCommand AlignCenters { get { return DiagramCommands.mAlignCenters; } }
        public static RibbonCommand AlignRights { get { return DiagramCommands.mAlignRights; } }
        public static RibbonCommand AlignTops { get { return DiagramCommands.mAlignTops; } }
        public static RibbonCommand AlignMiddles { get { return DiagramCommands.mAlignMiddles; } }
        public static RibbonCommand AlignBottoms { get { return DiagramCommands.mAlignBottoms; } }
        public static RibbonCommand MakeSameWidth { get { return DiagramCommands.mMakeSameWidth; } }
        public static RibbonCommand MakeSameHeight { get { return DiagramCommands.mMakeSameHeight; } }
        public static RibbonCommand MakeSameSize { get { return DiagramCommands.mMakeSameSize; } }
        public static RibbonCommand DistributeHorizontally { get { return DiagramCommands.mDistributeHorizontally; } }
        public static RibbonCommand DistributeVertically { get { return DiagramCommands.mDistributeVertically; } }
        /// <summary>
        /// Group and Ungroup are separate instances, even though they act on the same selection.
        /// </summary>
        public static RibbonCommand Group { get { return DiagramCommands.mGroup; } }
        public static RibbonCommand Ungroup { get { return DiagramCommands.mUngroup; } }
        public static RibbonCommand ToggleGridlines { get { return DiagramCommands.mToggleGridlines; } }
        public static RibbonCommand ToggleSnapToGrid { get { return DiagramCommands.mToggleSnapToGrid; } }
        public static RibbonCommand ToggleSnaplines { get { return DiagramCommands.mToggleSnaplines; } }
        public static RibbonCommand SetFontFamily { get { return DiagramCommands.mSetFontFamily; } }
        public static RibbonCommand SetFontSize { get { return DiagramCommands.mSetFontSize; } }
        /// <summary>
        /// Typed as BrushCollectionCommand rather than RibbonCommand, so callers can read and set
        /// CurrentBrush without a cast; the static constructor relies on this.
        /// </summary>
        public static BrushCollectionCommand SetCurrentTextColor { get { return DiagramCommands.mSetCurrentTextColor; } }
        public static RibbonCommand SetSpecificTextColor { get { return DiagramCommands.mSetSpecificTextColor; } }
        public static RibbonCommand ChooseTextColor { get { return DiagramCommands.mChooseTextColor; } }
        /// <summary>
        /// Same typed getter for the fill command, whose CurrentBrush starts white.
        /// </summary>
        public static BrushCollectionCommand SetCurrentFillColor { get { return DiagramCommands.mSetCurrentFillColor; } }
        public static RibbonCommand SetSpecificFillColor { get { return DiagramCommands.mSetSpecificFillColor; } }
        public static RibbonCommand ChooseFillColor { get { return DiagramCommands.mChooseFillColor; } }
        /// <summary>
        /// Same typed getter for the outline command, whose CurrentBrush starts black.
        /// </summary>
        public static BrushCollectionCommand SetCurrentOutlineColor { get { return DiagramCommands.mSetCurrentOutlineColor; } }
        public static RibbonCommand SetSpecificOutlineColor { get { return DiagramCommands.mSetSpecificOutlineColor; } }
        public static RibbonCommand ChooseOutlineColor { get { return DiagramCommands.mChooseOutlineColor; } }
        public static RibbonCommand SetShape { get { return DiagramCommands.mSetShape; } }
        public static RibbonCommand SetLineWeight { get { return DiagramCommands.mSetLineWeight; } }
        public static RibbonCommand SetLineStyle { get { return DiagramCommands.mSetLineStyle; } }
        public static RibbonCommand SetLineArrowheads { get { return DiagramCommands.mSetLineArrowheads; } }
        public static RibbonCommand SetLineCurvature { get { return DiagramCommands.mSetLineCurvature; } }
        public static RibbonCommand SetImage { get { return DiagramCommands.mSetImage; } }
        public static RibbonCommand ChooseImage { get { return DiagramCommands.mChooseImage; } }
        public static RibbonCommand SizeToImage { get { return DiagramCommands.mSizeToImage; } }
        public static RibbonCommand SetOpacity { get { return DiagramCommands.mSetOpacity; } }
        public static RibbonCommand ToggleSelected { get { return DiagramCommands.mToggleSelected; } }
        public static RibbonCommand ToggleEnabled { get { return DiagramCommands.mToggleEnabled; } }
        public static RibbonCommand SetImageSize { get { return DiagramCommands.mSetImageSize; } }
        public static RibbonCommand SetImagePlacement { get { return DiagramCommands.mSetImagePlacement; } }
        public static RibbonCommand ToggleAutoSize { get { return DiagramCommands.mToggleAutoSize; } }
        /// <summary>
        /// SetValue, Nudge and NudgeSize return the icon-less three-argument commands.
        /// </summary>
        public static RibbonCommand SetValue { get { return DiagramCommands.mSetValue; } }
        public static RibbonCommand Nudge { get { return DiagramCommands.mNudge; } }
        public static RibbonCommand NudgeSize { get { return DiagramCommands.mNudgeSize; } }
        /// <summary>
        /// Typed like the other current-colour getters; its CurrentBrush starts at
        /// DiagramUIElement.DefaultSecondaryColor.
        /// </summary>
        public static BrushCollectionCommand SetCurrentSecondaryColor { get { return DiagramCommands.mSetCurrentSecondaryColor; } }
        public static RibbonCommand SetSpecificSecondaryColor { get { return DiagramCommands.mSetSpecificSecondaryColor; } }
        public static RibbonCommand ChooseSecondaryColor { get { return DiagramCommands.mChooseSecondaryColor; } }
        /// <summary>
        /// Returns mFormatPaitner; this property's name matches the command's name string.
        /// </summary>
        public static RibbonCommand FormatPainter { get { return DiagramCommands.mFormatPaitner; } }
        /// <summary>
        /// The last getter, for the image-from-clipboard command, which has a small icon and no
        /// description.
        /// </summary>
        public static RibbonCommand SetImageFromClipboard { get { return DiagramCommands.mSetImageFromClipboard; } }
    }
}
