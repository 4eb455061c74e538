/*
 * Builds one shared set of ribbon command objects for the rich-text editor. Each command is
 * created once in a static readonly field and handed out through a read-only static property of
 * the same name. A command gets a name, this class as its owner type, a label and description from
 * the Resources string table, and optional image paths passed through
 * CommandUtility.MakeResourcePath. A few commands also get a keyboard gesture. Field initializers
 * run first, then the static constructor sets the current brush of the text and highlight colour
 * commands. The border adopter command is the only one built lazily, on its first read, and it
 * starts out pointing at the bottom-border toggle.
 */
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Ralbevio.LannoRex.Dna.UI.Properties;

namespace Ralbevio.LannoRex.Dna.UI.Commands
{
    /// <summary>
    /// Provides document related commands.
    /// </summary>
    public static class DocumentCommands
    {
        /// <summary>
        /// Every field follows one argument pattern: command name, owning type, label, two image
        /// slots and then an optional description. In this file the fourth argument takes the image
        /// paths ending in 32 and the fifth takes the plain ones, and null leaves a slot empty. The
        /// fields are readonly, so each reference is fixed at type initialisation. The objects
        /// themselves can still change, so state set on a command is seen by everything that uses
        /// it.
        /// </summary>
        private static readonly RibbonCommand mFormatPainter = new RibbonCommand("FormatPainter", typeof(DocumentCommands), Resources.DocumentCommands_FormatPainter_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/FormatPainter.png"), Resources.DocumentCommands_FormatPainter_Description);
        /// <summary>
        /// Font family and font size pass null for both image slots, so each carries only a label
        /// and a description. Both strings come from their own Resources keys.
        /// </summary>
        private static readonly RibbonCommand mSetFontFamily = new RibbonCommand("FontFamily", typeof(DocumentCommands), Resources.DocumentCommands_SetFontFamily_Name, null, null, Resources.DocumentCommands_SetFontFamily_Description);
        private static readonly RibbonCommand mSetFontSize = new RibbonCommand("FontSize", typeof(DocumentCommands), Resources.DocumentCommands_SetFontSize_Name, null, null, Resources.DocumentCommands_SetFontSize_Description);
        /// <summary>
        /// Lowercase and ToggleCase pass null for both images and for the description, leaving only
        /// the label. Of the three case commands, only Uppercase below carries a keyboard gesture.
        /// </summary>
        private static readonly RibbonCommand mLowercase = new RibbonCommand("Lowercase", typeof(DocumentCommands), Resources.DocumentCommands_Lowercase_Name, null, null, null);
        /// <summary>
        /// Uppercase is bound to Ctrl+Shift+A. The KeyGesture is wrapped by CommandUtility.Gestures
        /// and passed as the seventh argument, after a null description. Every shortcut in this
        /// class uses this pattern, and only six commands have one: Uppercase,
        /// ToggleDefaultUnderline, ShowFontDialog, ManageStyles, InsertHyperlink and SpellCheck.
        /// </summary>
        private static readonly RibbonCommand mUppercase = new RibbonCommand("Uppercase", typeof(DocumentCommands), Resources.DocumentCommands_Uppercase_Name, null, null, null, CommandUtility.Gestures(new KeyGesture(Key.A, ModifierKeys.Control | ModifierKeys.Shift)));
        private static readonly RibbonCommand mToggleCase = new RibbonCommand("ToggleCase", typeof(DocumentCommands), Resources.DocumentCommands_ToggleCase_Name, null, null, null);
        /// <summary>
        /// ClearFormatting has only a small image and a description. It has no large image and no
        /// gesture.
        /// </summary>
        private static readonly RibbonCommand mClearFormatting = new RibbonCommand("ClearFormatting", typeof(DocumentCommands), Resources.DocumentCommands_ClearFormatting_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ClearFormatting.png"), Resources.DocumentCommands_ClearFormatting_Description);
        /// <summary>
        /// The highlight colour command is a BrushCommand rather than a plain RibbonCommand. Its
        /// last constructor argument is DynamicBrushes.Window, and the static constructor assigns
        /// that same brush as its CurrentBrush. The SetCurrentBackgroundColor field further down is
        /// built the same way with the same brush.
        /// </summary>
        private static readonly BrushCommand mSetCurrentHighlightColor = new BrushCommand("SetCurrentHighlightColor", typeof(DocumentCommands), Resources.DocumentCommands_SetCurrentHighlightColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetCurrentHighlightColor.png"), Resources.DocumentCommands_SetCurrentHighlightColor_Description, DynamicBrushes.Window);
        /// <summary>
        /// Text colour uses BrushCollectionCommand and starts from DynamicBrushes.WindowText. The
        /// static constructor assigns this brush again as CurrentBrush. The public property returns
        /// the BrushCollectionCommand type, so callers can reach CurrentBrush without a cast.
        /// </summary>
        private static readonly BrushCollectionCommand mSetCurrentTextColor = new BrushCollectionCommand("SetCurrentTextColor", typeof(DocumentCommands), Resources.DocumentCommands_SetCurrentTextColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetCurrentTextColor.png"), Resources.DocumentCommands_SetCurrentTextColor_Description, DynamicBrushes.WindowText);
        /// <summary>
        /// StopHighlighting and the two SetSpecific colour commands below have only a label. They
        /// have no images, no description and no gesture.
        /// </summary>
        private static readonly RibbonCommand mStopHighlighting = new RibbonCommand("StopHighlighting", typeof(DocumentCommands), Resources.DocumentCommands_StopHighlighting_Name, null, null, null);
        private static readonly RibbonCommand mSetSpecificHighlightColor = new RibbonCommand("SetSpecificHighlightColor", typeof(DocumentCommands), Resources.DocumentCommands_SetSpecificHighlightColor_Name, null, null, null);
        private static readonly RibbonCommand mSetSpecificTextColor = new RibbonCommand("SetSpecificTextColor", typeof(DocumentCommands), Resources.DocumentCommands_SetSpecificTextColor_Name, null, null, null);
        /// <summary>
        /// The Choose colour commands have a small image and a label but no description.
        /// ChooseTextColor and ChooseHighlightColor pass the same image path, so they show the same
        /// icon.
        /// </summary>
        private static readonly RibbonCommand mChooseTextColor = new RibbonCommand("ChooseTextColor", typeof(DocumentCommands), Resources.DocumentCommands_ChooseTextColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ChooseTextColor.png"), null);
        private static readonly RibbonCommand mChooseHighlightColor = new RibbonCommand("ChooseHighlightColor", typeof(DocumentCommands), Resources.DocumentCommands_ChooseHighlightColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ChooseTextColor.png"), null); 
        /// <summary>
        /// SetAutomaticTextColor has a label only. SetBlankHighlightColor below adds a small image,
        /// and SetBlankBackgroundColor later in the file passes that same image path.
        /// </summary>
        private static readonly RibbonCommand mSetAutomaticTextColor = new RibbonCommand("SetAutomaticTextColor", typeof(DocumentCommands), Resources.DocumentCommands_SetAutomaticTextColor_Name, null, null, null);
        private static readonly RibbonCommand mSetBlankHighlightColor = new RibbonCommand("SetBlankHighlightColor", typeof(DocumentCommands), Resources.DocumentCommands_SetBlankHighlightColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetBlankHighlightColor.png"), null);
        /// <summary>
        /// Ctrl+U toggles the default underline. This is one of the few commands that has a small
        /// image, a description and a gesture together.
        /// </summary>
        private static readonly RibbonCommand mToggleDefaultUnderline = new RibbonCommand("ToggleDefaultUnderline", typeof(DocumentCommands), Resources.DocumentCommands_ToggleDefaultUnderline_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/Underline.png"), Resources.DocumentCommands_ToggleDefaultUnderline_Description, CommandUtility.Gestures(new KeyGesture(Key.U, ModifierKeys.Control)));
        /// <summary>
        /// SetSpecificUnderline and ShowUnderlinesDialog have only labels. The default underline
        /// toggle above is the only underline command with an image or description.
        /// </summary>
        private static readonly RibbonCommand mSetSpecificUnderline = new RibbonCommand("SetSpecificUnderline", typeof(DocumentCommands), Resources.DocumentCommands_SetSpecificUnderline_Name, null, null, null);
        private static readonly RibbonCommand mShowUnderlinesDialog = new RibbonCommand("ShowUnderlinesDialog", typeof(DocumentCommands), Resources.DocumentCommands_ShowUnderlinesDialog_Name, null, null, null);
        /// <summary>
        /// Strikethrough mirrors the underline toggle with its own image and description but has no
        /// keyboard gesture. The specific strikethrough command after it has only a label.
        /// </summary>
        private static readonly RibbonCommand mToggleDefaultStrikethrough = new RibbonCommand("ToggleDefaultStrikethrough", typeof(DocumentCommands), Resources.DocumentCommands_ToggleDefaultStrikethrough_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/Strikethrough.png"), Resources.DocumentCommands_ToggleDefaultStrikethrough_Description);
        private static readonly RibbonCommand mSetSpecificStrikethrough = new RibbonCommand("SetSpecificStrikethrough", typeof(DocumentCommands), Resources.DocumentCommands_SetSpecificStrikethrough_Name, null, null, null);   
        /// <summary>
        /// ShowFontDialog has no images but does have a description, and it is bound to Ctrl+D
        /// through the same Gestures wrapper used for Uppercase.
        /// </summary>
        private static readonly RibbonCommand mShowFontDialog = new RibbonCommand("ShowFontDialog", typeof(DocumentCommands), Resources.DocumentCommands_ShowFontDialog_Name, null, null, Resources.DocumentCommands_ShowFontDialog_Description, CommandUtility.Gestures(new KeyGesture(Key.D, ModifierKeys.Control)));
        /// <summary>
        /// The bullet, numbering and multilevel list style commands are ListStyleToggleCommand
        /// instances. Each receives its own default from ListStyleInfo as the last argument:
        /// DefaultBullet here, then DefaultNumbering and DefaultMultilevel. Their properties return
        /// that subtype, not RibbonCommand.
        /// </summary>
        private static readonly ListStyleToggleCommand mSetSpecificBulletStyle = new ListStyleToggleCommand("SetSpecificBulletStyle", typeof(DocumentCommands), Resources.DocumentCommands_SetSpecificBulletStyle_Name, null, null, null, ListStyleInfo.DefaultBullet);
        /// <summary>
        /// EditBulletFormats and EditNumberingFormats below are plain RibbonCommands with a label
        /// only.
        /// </summary>
        private static readonly RibbonCommand mEditBulletFormats = new RibbonCommand("EditBulletFormats", typeof(DocumentCommands), Resources.DocumentCommands_EditBulletFormats_Name, null, null, null);
        private static readonly ListStyleToggleCommand mSetSpecificNumberingStyle = new ListStyleToggleCommand("SetSpecificNumberingStyle", typeof(DocumentCommands), Resources.DocumentCommands_SetSpecificNumberingStyle_Name, null, null, null, ListStyleInfo.DefaultNumbering);
        private static readonly RibbonCommand mEditNumberingFormats = new RibbonCommand("EditNumberingFormats", typeof(DocumentCommands), Resources.DocumentCommands_EditNumberingFormats_Name, null, null, null);
        /// <summary>
        /// Unlike the other commands, this label is a literal string in code rather than a
        /// Resources entry. The call also stops after the small image, so no description argument
        /// is passed.
        /// </summary>
        private static readonly RibbonCommand mToggleMultilevelList = new RibbonCommand("ToggleMultilevelList", typeof(DocumentCommands), "Start a multilevel list.", null, CommandUtility.MakeResourcePath("/Images/Commands/MultilevelList.png"));
        /// <summary>
        /// The multilevel list style command is seeded with ListStyleInfo.DefaultMultilevel. The
        /// edit command that follows it has a label only.
        /// </summary>
        private static readonly ListStyleToggleCommand mSetSpecificMultilevelListStyle = new ListStyleToggleCommand("SetSpecificMultilevelListStyle", typeof(DocumentCommands), Resources.DocumentCommands_SetSpecificMultilevelListStyle_Name, null, null, null, ListStyleInfo.DefaultMultilevel);
        private static readonly RibbonCommand mEditMultilevelListFormats = new RibbonCommand("EditMultilevelListFormats", typeof(DocumentCommands), Resources.DocumentCommands_EditMultilevelListFormats_Name, null, null, null);
        /// <summary>
        /// SetListLevel and EditListSetup have labels only. SetListNumbering, between them, has a
        /// small image and no description.
        /// </summary>
        private static readonly RibbonCommand mSetListLevel = new RibbonCommand("SetListLevel", typeof(DocumentCommands), Resources.DocumentCommands_SetListLevel_Name, null, null, null);
        private static readonly RibbonCommand mSetListNumbering = new RibbonCommand("SetListNumbering", typeof(DocumentCommands), Resources.DocumentCommands_SetListNumbering_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetListNumbering.png"), null);
        private static readonly RibbonCommand mEditListSetup = new RibbonCommand("EditListSetup", typeof(DocumentCommands), Resources.DocumentCommands_EditListSetup_Name, null, null, null);
        /// <summary>
        /// ToggleFormattingMarks has both a small image and a description, but no gesture.
        /// </summary>
        private static readonly RibbonCommand mToggleFormattingMarks = new RibbonCommand("ToggleFormattingMarks", typeof(DocumentCommands), Resources.DocumentCommands_ToggleFormattingMarks_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleFormattingMarks.png"), Resources.DocumentCommands_ToggleFormattingMarks_Description);
        /// <summary>
        /// The percentage line spacing and line spacing dialog commands have labels only, with null
        /// for both images and the description.
        /// </summary>
        private static readonly RibbonCommand mSetPercentageLineSpacing = new RibbonCommand("SetPercentageLineSpacing", typeof(DocumentCommands), Resources.DocumentCommands_SetPercentageLineSpacing_Name, null, null, null);
        private static readonly RibbonCommand mShowLineSpacingDialog = new RibbonCommand("ShowLineSpacingDialog", typeof(DocumentCommands), Resources.DocumentCommands_ShowLineSpacingDialog_Name, null, null, null);
        /// <summary>
        /// The space-before and space-after toggles load images whose file names start with Add
        /// rather than Toggle. They have a label and a small image, with no description.
        /// </summary>
        private static readonly RibbonCommand mToggleSpaceBeforeParagraph = new RibbonCommand("ToggleSpaceBeforeParagraph", typeof(DocumentCommands), Resources.DocumentCommands_ToggleSpaceBeforeParagraph_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/AddSpaceBeforeParagraph.png"), null);
        private static readonly RibbonCommand mToggleSpaceAfterParagraph = new RibbonCommand("ToggleSpaceAfterParagraph", typeof(DocumentCommands), Resources.DocumentCommands_ToggleSpaceAfterParagraph_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/AddSpaceAfterParagraph.png"), null);
        /// <summary>
        /// Each of the nine border toggles plus SetNoBorder has its own small image and no
        /// description. ToggleBottomBorder is also the command that ExecuteCurrentBorderCommand
        /// adopts when it is first created.
        /// </summary>
        private static readonly RibbonCommand mToggleBottomBorder = new RibbonCommand("ToggleBottomBorder", typeof(DocumentCommands), Resources.DocumentCommands_ToggleBottomBorder_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleBorderBottom.png"), null);
        private static readonly RibbonCommand mToggleTopBorder = new RibbonCommand("ToggleTopBorder", typeof(DocumentCommands), Resources.DocumentCommands_ToggleTopBorder_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleBorderTop.png"), null);
        private static readonly RibbonCommand mToggleLeftBorder = new RibbonCommand("ToggleLeftBorder", typeof(DocumentCommands), Resources.DocumentCommands_ToggleLeftBorder_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleBorderLeft.png"), null);
        private static readonly RibbonCommand mToggleRightBorder = new RibbonCommand("ToggleRightBorder", typeof(DocumentCommands), Resources.DocumentCommands_ToggleRightBorder_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleBorderRight.png"), null);
        private static readonly RibbonCommand mToggleInsideHorizontalBorder = new RibbonCommand("ToggleInsideHorizontalBorder", typeof(DocumentCommands), Resources.DocumentCommands_ToggleInsideHorizontalBorder_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleBorderInsideHorizontal.png"), null);
        private static readonly RibbonCommand mToggleInsideVerticalBorder = new RibbonCommand("ToggleInsideVerticalBorder", typeof(DocumentCommands), Resources.DocumentCommands_ToggleInsideVerticalBorder_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleBorderInsideVertical.png"), null);
        private static readonly RibbonCommand mSetNoBorder = new RibbonCommand("SetNoBorder", typeof(DocumentCommands), Resources.DocumentCommands_SetNoBorder_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetNoBorder.png"), null);
        /// <summary>
        /// ToggleOutsideBorders, ToggleInsideBorders, ToggleAllBorders and
        /// ToggleOutsideMergedBorders follow the same label plus small image pattern as the
        /// single-edge toggles above.
        /// </summary>
        private static readonly RibbonCommand mToggleOutsideBorders = new RibbonCommand("ToggleOutsideBorders", typeof(DocumentCommands), Resources.DocumentCommands_ToggleOutsideBorders_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleBorderOutside.png"), null);
        private static readonly RibbonCommand mToggleInsideBorders = new RibbonCommand("ToggleInsideBorders", typeof(DocumentCommands), Resources.DocumentCommands_ToggleInsideBorders_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleBorderInside.png"), null);
        private static readonly RibbonCommand mToggleAllBorders = new RibbonCommand("ToggleAllBorders", typeof(DocumentCommands), Resources.DocumentCommands_ToggleAllBorders_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleBorderAll.png"), null);
        private static readonly RibbonCommand mToggleOutsideMergedBorders = new RibbonCommand("ToggleOutsideMergedBorders", typeof(DocumentCommands), Resources.DocumentCommands_ToggleOutsideMergedBorders_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleBorderOutsideMerged.png"), null);
        /// <summary>
        /// ShowBordersDialog has a small image and a label but, unlike the paragraph dialog command
        /// below, no description.
        /// </summary>
        private static readonly RibbonCommand mShowBordersDialog = new RibbonCommand("ShowBordersDialog", typeof(DocumentCommands), Resources.DocumentCommands_ShowBordersDialog_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ShowBordersDialog.png"), null);
        /// <summary>
        /// ShowParagraphDialog has a description but no images. ManageStyles below adds the
        /// Ctrl+Shift+S gesture.
        /// </summary>
        private static readonly RibbonCommand mShowParagraphDialog = new RibbonCommand("ShowParagraphDialog", typeof(DocumentCommands), Resources.DocumentCommands_ShowParagraphDialog_Name, null, null, Resources.DocumentCommands_ShowParagraphDialog_Description);
        private static readonly RibbonCommand mManageStyles = new RibbonCommand("ManageStyles", typeof(DocumentCommands), Resources.DocumentCommands_ManageStyles_Name, null, null, Resources.DocumentCommands_ManageStyles_Description, CommandUtility.Gestures(new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift)));
        /// <summary>
        /// The paragraph spacing increase and decrease commands have their own small images and no
        /// description.
        /// </summary>
        private static readonly RibbonCommand mIncreaseParagraphSpacing = new RibbonCommand("IncreaseParagraphSpacing", typeof(DocumentCommands), Resources.DocumentCommands_IncreaseParagraphSpacing_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/IncreaseParagraphSpacing.png"), null);
        private static readonly RibbonCommand mDecreaseParagraphSpacing = new RibbonCommand("DecreaseParagraphSpacing", typeof(DocumentCommands), Resources.DocumentCommands_DecreaseParagraphSpacing_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/DecreaseParagraphSpacing.png"), null);
        /// <summary>
        /// SetSpecificStyle and SaveSelectionAsStyle have labels only.
        /// </summary>
        private static readonly RibbonCommand mSetSpecificStyle = new RibbonCommand("SetSpecificStyle", typeof(DocumentCommands), Resources.DocumentCommands_SetSpecificStyle_Name, null, null, null);
        private static readonly RibbonCommand mSaveSelectionAsStyle = new RibbonCommand("SaveSelectionAsStyle", typeof(DocumentCommands), Resources.DocumentCommands_SaveSelectionAsStyle_Name, null, null, null);
        /// <summary>
        /// The view layout and ruler commands use the five-argument form: name, owner, label, a
        /// null large image and a small image path, with no description.
        /// </summary>
        private static readonly RibbonCommand mViewPrintLayout = new RibbonCommand("ViewPrintLayout", typeof(DocumentCommands), Resources.DocumentCommands_ViewPrintLayout_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ViewPrintLayout.png"));
        private static readonly RibbonCommand mViewWebLayout = new RibbonCommand("ViewWebLayout", typeof(DocumentCommands), Resources.DocumentCommands_ViewWebLayout_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ViewWebLayout.png"));
        private static readonly RibbonCommand mViewDraftLayout = new RibbonCommand("ViewDraftLayout", typeof(DocumentCommands), Resources.DocumentCommands_ViewDraftLayout_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ViewDraftLayout.png"));
        private static readonly RibbonCommand mToggleRuler = new RibbonCommand("ToggleRuler", typeof(DocumentCommands), Resources.DocumentCommands_ToggleRuler_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ToggleRuler.png"));
        /// <summary>
        /// InsertTable is given both a large image and a small image, as well as a description.
        /// </summary>
        private static readonly RibbonCommand mInsertTable = new RibbonCommand("InsertTable", typeof(DocumentCommands), Resources.DocumentCommands_InsertTable_Name, CommandUtility.MakeResourcePath("/Images/Commands/InsertTable32.png"), CommandUtility.MakeResourcePath("/Images/Commands/InsertTable.png"), Resources.DocumentCommands_InsertTable_Description);
        /// <summary>
        /// InsertBlankPage, InsertPageBreak and InsertPicture have only the large image, with the
        /// small slot set to null, plus a description.
        /// </summary>
        private static readonly RibbonCommand mInsertBlankPage = new RibbonCommand("InsertBlankPage", typeof(DocumentCommands), Resources.DocumentCommands_InsertBlankPage_Name, CommandUtility.MakeResourcePath("/Images/Commands/InsertBlankPage32.png"), null, Resources.DocumentCommands_InsertBlankPage_Description);
        private static readonly RibbonCommand mInsertPageBreak = new RibbonCommand("InsertPageBreak", typeof(DocumentCommands), Resources.DocumentCommands_InsertPageBreak_Name, CommandUtility.MakeResourcePath("/Images/Commands/InsertPageBreak32.png"), null, Resources.DocumentCommands_InsertPageBreak_Description);
        private static readonly RibbonCommand mInsertPicture = new RibbonCommand("InsertPicture", typeof(DocumentCommands), Resources.DocumentCommands_InsertPicture_Name, CommandUtility.MakeResourcePath("/Images/Commands/InsertPicture32.png"), null, Resources.DocumentCommands_InsertPicture_Description);
        /// <summary>
        /// Ctrl+K inserts a hyperlink. This command has a small image and a description.
        /// </summary>
        private static readonly RibbonCommand mInsertHyperlink = new RibbonCommand("InsertHyperlink", typeof(DocumentCommands), Resources.DocumentCommands_InsertHyperlink_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/InsertHyperlink.png"), Resources.DocumentCommands_InsertHyperlink_Description, CommandUtility.Gestures(new KeyGesture(Key.K, ModifierKeys.Control)));
        /// <summary>
        /// InsertDateTime and InsertReplacement each have a small image and a description but no
        /// large image.
        /// </summary>
        private static readonly RibbonCommand mInsertDateTime = new RibbonCommand("InsertDateTime", typeof(DocumentCommands), Resources.DocumentCommands_InsertDateTime_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/InsertDateTime.png"), Resources.DocumentCommands_InsertDateTime_Description);
        private static readonly RibbonCommand mInsertReplacement = new RibbonCommand("InsertReplacement", typeof(DocumentCommands), Resources.DocumentCommands_InsertReplacement_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/InsertReplacement.png"), Resources.DocumentCommands_InsertReplacement_Description);
        /// <summary>
        /// The flowchart and mockup insert commands each get both image sizes and a description.
        /// </summary>
        private static readonly RibbonCommand mInsertFlowchart = new RibbonCommand("InsertFlowchart", typeof(DocumentCommands), Resources.DocumentCommands_InsertFlowchart_Name, CommandUtility.MakeResourcePath("/Images/Commands/InsertFlowchart32.png"), CommandUtility.MakeResourcePath("/Images/Commands/InsertFlowchart.png"), Resources.DocumentCommands_InsertFlowchart_Description);
        private static readonly RibbonCommand mInsertMockup = new RibbonCommand("InsertMockup", typeof(DocumentCommands), Resources.DocumentCommands_InsertMockup_Name, CommandUtility.MakeResourcePath("/Images/Commands/InsertMockup32.png"), CommandUtility.MakeResourcePath("/Images/Commands/InsertMockup.png"), Resources.DocumentCommands_InsertMockup_Description);
        /// <summary>
        /// InsertSymbol is a SymbolCollectionCommand, and its property returns that subtype.
        /// ShowInsertSymbolDialog below passes the same two image paths, so both commands show the
        /// same icons.
        /// </summary>
        private static readonly SymbolCollectionCommand mInsertSymbol = new SymbolCollectionCommand("InsertSymbol", typeof(DocumentCommands), Resources.DocumentCommands_InsertSymbol_Name, CommandUtility.MakeResourcePath("/Images/Commands/InsertSymbol32.png"), CommandUtility.MakeResourcePath("/Images/Commands/InsertSymbol.png"), Resources.DocumentCommands_InsertSymbol_Description);
        private static readonly RibbonCommand mShowInsertSymbolDialog = new RibbonCommand("ShowInsertSymbolDialog", typeof(DocumentCommands), Resources.DocumentCommands_ShowInsertSymbolDialog_Name, CommandUtility.MakeResourcePath("/Images/Commands/InsertSymbol32.png"), CommandUtility.MakeResourcePath("/Images/Commands/InsertSymbol.png"), Resources.DocumentCommands_ShowInsertSymbolDialog_Description);
        /// <summary>
        /// Background colour is a BrushCommand built with DynamicBrushes.Window and an image named
        /// SetCurrentFillColor. The static constructor assigns CurrentBrush only for the text and
        /// highlight colour commands, not for this one.
        /// </summary>
        private static readonly BrushCommand mSetCurrentBackgroundColor = new BrushCommand("SetCurrentBackgroundColor", typeof(DocumentCommands), Resources.DocumentCommands_SetCurrentBackgroundColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetCurrentFillColor.png"), Resources.DocumentCommands_SetCurrentBackgroundColor_Description, DynamicBrushes.Window);
        /// <summary>
        /// SetSpecificBackgroundColor has a label only. ChooseBackgroundColor and
        /// SetBlankBackgroundColor below pass the same image paths as their highlight-colour
        /// counterparts.
        /// </summary>
        private static readonly RibbonCommand mSetSpecificBackgroundColor = new RibbonCommand("SetSpecificBackgroundColor", typeof(DocumentCommands), Resources.DocumentCommands_SetSpecificBackgroundColor_Name, null, null, null);
        private static readonly RibbonCommand mChooseBackgroundColor = new RibbonCommand("ChooseBackgroundColor", typeof(DocumentCommands), Resources.DocumentCommands_ChooseBackgroundColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ChooseTextColor.png"), null);
        private static readonly RibbonCommand mSetBlankBackgroundColor = new RibbonCommand("SetBlankBackgroundColor", typeof(DocumentCommands), Resources.DocumentCommands_SetBlankBackgroundColor_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SetBlankHighlightColor.png"), null);
        /// <summary>
        /// The four table selection commands use the five-argument form with a small image and no
        /// description.
        /// </summary>
        private static readonly RibbonCommand mSelectTableCell = new RibbonCommand("SelectTableCell", typeof(DocumentCommands), Resources.DocumentCommands_SelectTableCell_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SelectTableCell.png"));
        private static readonly RibbonCommand mSelectTableColumn = new RibbonCommand("SelectTableColumn", typeof(DocumentCommands), Resources.DocumentCommands_SelectTableColumn_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SelectTableColumn.png"));
        private static readonly RibbonCommand mSelectTableRow = new RibbonCommand("SelectTableRow", typeof(DocumentCommands), Resources.DocumentCommands_SelectTableRow_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SelectTableRow.png"));
        private static readonly RibbonCommand mSelectTable = new RibbonCommand("SelectTable", typeof(DocumentCommands), Resources.DocumentCommands_SelectTable_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SelectTable.png"));
        /// <summary>
        /// ShowTableProperties has only a large image and no description.
        /// </summary>
        private static readonly RibbonCommand mShowTableProperties = new RibbonCommand("ShowTableProperties", typeof(DocumentCommands), Resources.DocumentCommands_ShowTableProperties_Name, CommandUtility.MakeResourcePath("/Images/Commands/ShowTableProperties32.png"), null);
        /// <summary>
        /// The four table deletion commands each have a small image and no large image or
        /// description.
        /// </summary>
        private static readonly RibbonCommand mDeleteTableCells = new RibbonCommand("DeleteTableCells", typeof(DocumentCommands), Resources.DocumentCommands_DeleteTableCells_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/DeleteTableCells.png"));
        private static readonly RibbonCommand mDeleteTableColumns = new RibbonCommand("DeleteTableColumns", typeof(DocumentCommands), Resources.DocumentCommands_DeleteTableColumns_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/DeleteTableColumns.png"));
        private static readonly RibbonCommand mDeleteTableRows = new RibbonCommand("DeleteTableRows", typeof(DocumentCommands), Resources.DocumentCommands_DeleteTableRows_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/DeleteTableRows.png"));
        private static readonly RibbonCommand mDeleteTable = new RibbonCommand("DeleteTable", typeof(DocumentCommands), Resources.DocumentCommands_DeleteTable_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/DeleteTable.png"));
        /// <summary>
        /// The four row and column insertion commands have only large images. The column-left and
        /// column-right entries pass image paths whose names contain Rows.
        /// </summary>
        private static readonly RibbonCommand mInsertTableRowsAbove = new RibbonCommand("InsertTableRowsAbove", typeof(DocumentCommands), Resources.DocumentCommands_InsertTableRowsAbove_Name, CommandUtility.MakeResourcePath("/Images/Commands/InsertTableRowsAbove32.png"), null);
        private static readonly RibbonCommand mInsertTableRowsBelow = new RibbonCommand("InsertTableRowsBelow", typeof(DocumentCommands), Resources.DocumentCommands_InsertTableRowsBelow_Name, CommandUtility.MakeResourcePath("/Images/Commands/InsertTableRowsBelow32.png"), null);
        private static readonly RibbonCommand mInsertTableColumnsLeft = new RibbonCommand("InsertTableColumnsLeft", typeof(DocumentCommands), Resources.DocumentCommands_InsertTableColumnsLeft_Name, CommandUtility.MakeResourcePath("/Images/Commands/InsertTableRowsLeft32.png"), null);
        private static readonly RibbonCommand mInsertTableColumnsRight = new RibbonCommand("InsertTableColumnsRight", typeof(DocumentCommands), Resources.DocumentCommands_InsertTableColumnsRight_Name, CommandUtility.MakeResourcePath("/Images/Commands/InsertTableRowsRight32.png"), null);
        /// <summary>
        /// SplitTable has both image sizes. SplitTableCells and MergeTableCells below have only a
        /// small image.
        /// </summary>
        private static readonly RibbonCommand mSplitTable = new RibbonCommand("SplitTable", typeof(DocumentCommands), Resources.DocumentCommands_SplitTable_Name, CommandUtility.MakeResourcePath("/Images/Commands/SplitTable32.png"), CommandUtility.MakeResourcePath("/Images/Commands/SplitTable.png"));
        private static readonly RibbonCommand mSplitTableCells = new RibbonCommand("SplitTableCells", typeof(DocumentCommands), Resources.DocumentCommands_SplitTableCells_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/SplitTableCells.png"));
        private static readonly RibbonCommand mMergeTableCells = new RibbonCommand("MergeTableCells", typeof(DocumentCommands), Resources.DocumentCommands_MergeTableCells_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/MergeTableCells.png"));
        /// <summary>
        /// DistributeTableColumns and ShowTableCellMargins have only a large image.
        /// SetTableCellAlignment, between them, passes null for both images.
        /// </summary>
        private static readonly RibbonCommand mDistributeTableColumns = new RibbonCommand("DistributeTableColumns", typeof(DocumentCommands), Resources.DocumentCommands_DistributeTableColumns_Name, CommandUtility.MakeResourcePath("/Images/Commands/DistributeTableColumns32.png"), null);
        private static readonly RibbonCommand mSetTableCellAlignment = new RibbonCommand("SetTableCellAlignment", typeof(DocumentCommands), Resources.DocumentCommands_SetTableCellAlignment_Name, null, null);
        private static readonly RibbonCommand mShowTableCellMargins = new RibbonCommand("ShowTableCellMargins", typeof(DocumentCommands), Resources.DocumentCommands_ShowTableCellMargins_Name, CommandUtility.MakeResourcePath("/Images/Commands/ShowTableCellMargins32.png"), null);
        /// <summary>
        /// ToggleTableGridLines has both image sizes. The field below passes the same two paths
        /// with a label from a different Resources key.
        /// </summary>
        private static readonly RibbonCommand mToggleTableGridLines = new RibbonCommand("ToggleTableGridLines", typeof(DocumentCommands), Resources.DocumentCommands_ToggleTableGridLines_Name, CommandUtility.MakeResourcePath("/Images/Commands/ToggleTableGridlines32.png"), CommandUtility.MakeResourcePath("/Images/Commands/ToggleTableGridlines.png"));
        private static readonly RibbonCommand mToggleTableGridLinesFromBorder = new RibbonCommand("ToggleTableGridLinesFromBorder", typeof(DocumentCommands), Resources.DocumentCommands_ToggleTableGridLinesFromBorder_Name, CommandUtility.MakeResourcePath("/Images/Commands/ToggleTableGridlines32.png"), CommandUtility.MakeResourcePath("/Images/Commands/ToggleTableGridlines.png"));
        /// <summary>
        /// ShowPictureProperties and EditDiagram have a small image only and no description.
        /// </summary>
        private static readonly RibbonCommand mShowPictureProperties = new RibbonCommand("ShowPictureProperties", typeof(DocumentCommands), Resources.DocumentCommands_ShowPictureProperties_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/ShowPictureProperties.png"));
        private static readonly RibbonCommand mEditDiagram = new RibbonCommand("EditDiagram", typeof(DocumentCommands), Resources.DocumentCommands_EditDiagram_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/EditDiagram.png"));
        /// <summary>
        /// PageSetup and RequirementReportPageSetup pass the same image path and differ only in
        /// label and description. RequirementReportOptions below has no image.
        /// </summary>
        private static readonly RibbonCommand mPageSetup = new RibbonCommand("PageSetup", typeof(DocumentCommands), Resources.DocumentCommands_PageSetup_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/PageSetup.png"), Resources.DocumentCommands_PageSetup_Description);
        private static readonly RibbonCommand mRequirementReportPageSetup = new RibbonCommand("RequirementReportPageSetup", typeof(DocumentCommands), Resources.DocumentCommands_RequirementReportPageSetup_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/PageSetup.png"), Resources.DocumentCommands_RequirementReportPageSetup_Description);
        private static readonly RibbonCommand mRequirementReportOptions = new RibbonCommand("RequirementReportOptions", typeof(DocumentCommands), Resources.DocumentCommands_RequirementReportOptions_Name, null, null, Resources.DocumentCommands_RequirementReportOptions_Description);
        /// <summary>
        /// SpellCheck is bound to F7 alone, with no modifier keys. It also has both image sizes and
        /// a description.
        /// </summary>
        private static readonly RibbonCommand mSpellCheck = new RibbonCommand("SpellCheck", typeof(DocumentCommands), Resources.DocumentCommands_SpellCheck_Name, CommandUtility.MakeResourcePath("/Images/Commands/SpellCheck32.png"), CommandUtility.MakeResourcePath("/Images/Commands/SpellCheck.png"), Resources.DocumentCommands_SpellCheck_Description, CommandUtility.Gestures(new KeyGesture(Key.F7)));
        /// <summary>
        /// This field is not readonly and starts null. It is filled on the first read of the
        /// ExecuteCurrentBorderCommand property rather than alongside the other fields, so code
        /// that reads this field directly before that first read sees null.
        /// </summary>
        private static AdopterCommand mExecuteCurrentBorderCommand = null;
        /// <summary>
        /// Undo and Redo take their labels and descriptions from ApplicationCommands resource keys,
        /// but they are owned by this class and use document-specific image paths.
        /// </summary>
        private static readonly RibbonCommand mUndo = new RibbonCommand("Undo", typeof(DocumentCommands), Resources.ApplicationCommands_Undo_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/DocumentUndo.png"), Resources.ApplicationCommands_Undo_Description);
        private static readonly RibbonCommand mRedo = new RibbonCommand("Redo", typeof(DocumentCommands), Resources.ApplicationCommands_Redo_Name, null, CommandUtility.MakeResourcePath("/Images/Commands/DocumentRedo.png"), Resources.ApplicationCommands_Redo_Description);

        /// <summary>
        /// Initializes the <see cref="DocumentCommands"/> class.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static DocumentCommands()
        {
            // Initialize dynamic commands
            SetCurrentTextColor.CurrentBrush = DynamicBrushes.WindowText;
            // C# runs all static field initializers before the static constructor body, so both
            // commands already exist when these properties are read. Because the type has an
            // explicit static constructor, which is what the CA1810 suppression relates to,
            // initialisation happens at the first access to any static member of the class.
            SetCurrentHighlightColor.CurrentBrush = DynamicBrushes.Window;
        }

        /// <summary>
        /// Gets the FormatPainter command.
        /// </summary>
        public static RibbonCommand FormatPainter
        {
            // Every property in this class returns a field set during type initialisation, so
            // repeated reads yield the same instance. Anything attached to that instance is shared
            // by all its users.
            get { return mFormatPainter; }
        }

        /// <summary>
        /// Gets the SetFontFamily command.
        /// </summary>
        public static RibbonCommand SetFontFamily
        {
            get { return mSetFontFamily; }
        }

        /// <summary>
        /// Gets the SetFontSize command.
        /// </summary>
        public static RibbonCommand SetFontSize
        {
            get { return mSetFontSize; }
        }

        /// <summary>
        /// Gets the Lowercase command.
        /// </summary>
        public static RibbonCommand Lowercase
        {
            get { return mLowercase; }
        }

        /// <summary>
        /// Gets the Uppercase command.
        /// </summary>
        public static RibbonCommand Uppercase
        {
            get { return mUppercase; }
        }

        /// <summary>
        /// Gets the ToggleCase command.
        /// </summary>
        public static RibbonCommand ToggleCase
        {
            get { return mToggleCase; }
        }

        /// <summary>
        /// Gets the ClearFormatting command.
        /// </summary>
        public static RibbonCommand ClearFormatting
        {
            get { return mClearFormatting; }
        }

        /// <summary>
        /// Gets the SetCurrentHighlightColor command.
        /// </summary>
        public static BrushCommand SetCurrentHighlightColor
        {
            // The property returns the BrushCommand subtype, not RibbonCommand. This lets the
            // static constructor and other callers set CurrentBrush directly.
            get { return mSetCurrentHighlightColor; }
        }

        /// <summary>
        /// Gets the SetCurrentTextColor command.
        /// </summary>
        public static BrushCollectionCommand SetCurrentTextColor
        {
            // Returns BrushCollectionCommand so its CurrentBrush, set to DynamicBrushes.WindowText
            // in the static constructor, can be reached without a cast.
            get { return mSetCurrentTextColor; }
        }

        /// <summary>
        /// Gets the StopHighlighting command.
        /// </summary>
        public static RibbonCommand StopHighlighting
        {
            get { return mStopHighlighting; }
        }

        /// <summary>
        /// Gets the SetSpecificHighlightColor command.
        /// </summary>
        public static RibbonCommand SetSpecificHighlightColor
        {
            get { return mSetSpecificHighlightColor; }
        }

        /// <summary>
        /// Gets the SetSpecificTextColor command.
        /// </summary>
        public static RibbonCommand SetSpecificTextColor
        {
            get { return mSetSpecificTextColor; }
        }

        /// <summary>
        /// Gets the ChooseTextColor command.
        /// </summary>
        public static RibbonCommand ChooseTextColor
        {
            get { return mChooseTextColor; }
        }
        
        /// <summary>
        /// Gets the ChooseHighlightColor command.
        /// </summary>
        public static RibbonCommand ChooseHighlightColor
        {
            get { return mChooseHighlightColor; }
        }

        /// <summary>
        /// Gets the ShowFontDialog command.
        /// </summary>
        public static RibbonCommand ShowFontDialog
        {
            get { return mShowFontDialog; }
        }

        /// <summary>
        /// Gets the ToggleDefaultUnderline command.
        /// </summary>
        public static RibbonCommand ToggleDefaultUnderline
        {
            get { return mToggleDefaultUnderline; }
        }

        /// <summary>
        /// Gets the SetSpecificUnderline command.
        /// </summary>
        public static RibbonCommand SetSpecificUnderline
        {
            get { return mSetSpecificUnderline; }
        }

        /// <summary>
        /// Gets the ShowUnderlinesDialog command.
        /// </summary>
        public static RibbonCommand ShowUnderlinesDialog
        {
            get { return mShowUnderlinesDialog; }
        }

        /// <summary>
        /// Gets the ToggleDefaultStrikethrough command.
        /// </summary>
        public static RibbonCommand ToggleDefaultStrikethrough
        {
            get { return mToggleDefaultStrikethrough; }
        }

        /// <summary>
        /// Gets the SetSpecificStrikethrough command.
        /// </summary>
        public static RibbonCommand SetSpecificStrikethrough
        {
            get { return mSetSpecificStrikethrough; }
        }

        /// <summary>
        /// Gets the SetAutomaticTextColor command.
        /// </summary>
        public static RibbonCommand SetAutomaticTextColor
        {
            get { return mSetAutomaticTextColor; }
        }

        /// <summary>
        /// Gets the SetBlankHighlightColor command.
        /// </summary>
        public static RibbonCommand SetBlankHighlightColor
        {
            get { return mSetBlankHighlightColor; }
        }

        /// <summary>
        /// Gets the SetSpecificBulletStyle command.
        /// </summary>
        public static ListStyleToggleCommand SetSpecificBulletStyle
        {
            // Typed as ListStyleToggleCommand so callers get the command that carries
            // ListStyleInfo.DefaultBullet, not just the base RibbonCommand.
            get { return mSetSpecificBulletStyle; }
        }

        /// <summary>
        /// Gets the EditBulletFormats command.
        /// </summary>
        public static RibbonCommand EditBulletFormats
        {
            get { return mEditBulletFormats; }
        }

        /// <summary>
        /// Gets the SetSpecificNumberingStyle command.
        /// </summary>
        public static ListStyleToggleCommand SetSpecificNumberingStyle
        {
            // Returns the numbering list command, which was seeded with
            // ListStyleInfo.DefaultNumbering.
            get { return mSetSpecificNumberingStyle; }
        }

        /// <summary>
        /// Gets the EditNumberingFormats command.
        /// </summary>
        public static RibbonCommand EditNumberingFormats
        {
            get { return mEditNumberingFormats; }
        }

        /// <summary>
        /// Gets the ToggleMultilevelList command.
        /// </summary>
        public static RibbonCommand ToggleMultilevelList
        {
            get { return mToggleMultilevelList; }
        }

        /// <summary>
        /// Gets the SetSpecificMultilevelListStyle command.
        /// </summary>
        public static ListStyleToggleCommand SetSpecificMultilevelListStyle
        {
            // Returns the multilevel style command, which was seeded with
            // ListStyleInfo.DefaultMultilevel. It is separate from the plain ToggleMultilevelList
            // command above.
            get { return mSetSpecificMultilevelListStyle; }
        }

        /// <summary>
        /// Gets the EditMultilevelListFormats command.
        /// </summary>
        public static RibbonCommand EditMultilevelListFormats
        {
            get { return mEditMultilevelListFormats; }
        }

        /// <summary>
        /// Gets the SetListLevel command.
        /// </summary>
        public static RibbonCommand SetListLevel
        {
            get { return mSetListLevel; }
        }

        /// <summary>
        /// Gets the SetListNumbering command.
        /// </summary>
        public static RibbonCommand SetListNumbering
        {
            get { return mSetListNumbering; }
        }

        /// <summary>
        /// Gets the EditListSetup command.
        /// </summary>
        public static RibbonCommand EditListSetup
        {
            get { return mEditListSetup; }
        }

        /// <summary>
        /// Gets the ToggleFormattingMarks command.
        /// </summary>
        public static RibbonCommand ToggleFormattingMarks
        {
            get { return mToggleFormattingMarks; }
        }

        /// <summary>
        /// Gets the SetPercentageLineSpacing command.
        /// </summary>
        public static RibbonCommand SetPercentageLineSpacing
        {
            get { return mSetPercentageLineSpacing; }
        }

        /// <summary>
        /// Gets the ShowLineSpacingDialog command.
        /// </summary>
        public static RibbonCommand ShowLineSpacingDialog
        {
            get { return mShowLineSpacingDialog; }
        }

        /// <summary>
        /// Gets the ToggleSpaceBeforeParagraph command.
        /// </summary>
        public static RibbonCommand ToggleSpaceBeforeParagraph
        {
            get { return mToggleSpaceBeforeParagraph; }
        }

        /// <summary>
        /// Gets the ToggleSpaceAfterParagraph command.
        /// </summary>
        public static RibbonCommand ToggleSpaceAfterParagraph
        {
            get { return mToggleSpaceAfterParagraph; }
        }

        /// <summary>
        /// Gets the ExecuteCurrentBorderCommand command.
        /// </summary>
        public static AdopterCommand ExecuteCurrentBorderCommand
        {
            get
            {
                // The first read finds the field null and builds the command. Later reads skip
                // this block and return the stored instance.
                if (mExecuteCurrentBorderCommand == null)
                {
                    // The adopter is created with only a name and the owning type, with no label,
                    // images, description or gesture arguments.
                    mExecuteCurrentBorderCommand = new AdopterCommand("ExecuteCurrentBorderCommand", typeof(DocumentCommands));
                    // The bottom-border toggle is the initial adopted command, and it is read
                    // through its property, whose field is already initialised. AdoptedCommand is
                    // writable here, and this property always returns the one stored instance. Any
                    // later reassignment is therefore seen by every reader.
                    mExecuteCurrentBorderCommand.AdoptedCommand = ToggleBottomBorder;
                }
                // Whether the instance was just built or already existed, the same object is
                // returned.
                return mExecuteCurrentBorderCommand;
            }
        }

        /// <summary>
        /// Gets the ToggleBottomBorder command.
        /// </summary>
        public static RibbonCommand ToggleBottomBorder
        {
            // This same instance is what ExecuteCurrentBorderCommand adopts when that property is
            // first read.
            get { return mToggleBottomBorder; }
        }

        /// <summary>
        /// Gets the ToggleTopBorder command.
        /// </summary>
        public static RibbonCommand ToggleTopBorder
        {
            get { return mToggleTopBorder; }
        }

        /// <summary>
        /// Gets the ToggleLeftBorder command.
        /// </summary>
        public static RibbonCommand ToggleLeftBorder
        {
            get { return mToggleLeftBorder; }
        }

        /// <summary>
        /// Gets the ToggleRightBorder command.
        /// </summary>
        public static RibbonCommand ToggleRightBorder
        {
            get { return mToggleRightBorder; }
        }

        /// <summary>
        /// Gets the ToggleInsideHorizontalBorder command.
        /// </summary>
        public static RibbonCommand ToggleInsideHorizontalBorder
        {
            get { return mToggleInsideHorizontalBorder; }
        }

        /// <summary>
        /// Gets the ToggleInsideVerticalBorder command.
        /// </summary>
        public static RibbonCommand ToggleInsideVerticalBorder
        {
            get { return mToggleInsideVerticalBorder; }
        }

        /// <summary>
        /// Gets the SetNoBorder command.
        /// </summary>
        public static RibbonCommand SetNoBorder
        {
            get { return mSetNoBorder; }
        }

        /// <summary>
        /// Gets the ToggleOutsideBorders command.
        /// </summary>
        public static RibbonCommand ToggleOutsideBorders
        {
            get { return mToggleOutsideBorders; }
        }

        /// <summary>
        /// Gets the ToggleInsideBorders command.
        /// </summary>
        public static RibbonCommand ToggleInsideBorders
        {
            get { return mToggleInsideBorders; }
        }

        /// <summary>
        /// Gets the ToggleAllBorders command.
        /// </summary>
        public static RibbonCommand ToggleAllBorders
        {
            get { return mToggleAllBorders; }
        }

        /// <summary>
        /// Gets the ToggleOutsideMergedBorders command.
        /// </summary>
        public static RibbonCommand ToggleOutsideMergedBorders
        {
            get { return mToggleOutsideMergedBorders; }
        }

        /// <summary>
        /// Gets the ShowBordersDialog command.
        /// </summary>
        public static RibbonCommand ShowBordersDialog
        {
            get { return mShowBordersDialog; }
        }

        /// <summary>
        /// Gets the ShowParagraphDialog command.
        /// </summary>
        public static RibbonCommand ShowParagraphDialog
        {
            get { return mShowParagraphDialog; }
        }

        /// <summary>
        /// Gets the ManageStyles command.
        /// </summary>
        public static RibbonCommand ManageStyles
        {
            get { return mManageStyles; }
        }

        /// <summary>
        /// Gets the IncreaseParagraphSpacing command.
        /// </summary>
        public static RibbonCommand IncreaseParagraphSpacing
        {
            get { return mIncreaseParagraphSpacing; }
        }

        /// <summary>
        /// Gets the DecreaseParagraphSpacing command.
        /// </summary>
        public static RibbonCommand DecreaseParagraphSpacing
        {
            get { return mDecreaseParagraphSpacing; }
        }

        /// <summary>
        /// Gets the SetSpecificStyle command.
        /// </summary>
        public static RibbonCommand SetSpecificStyle
        {
            get { return mSetSpecificStyle; }
        }

        /// <summary>
        /// Gets the SaveSelectionAsStyle command.
        /// </summary>
        public static RibbonCommand SaveSelectionAsStyle
        {
            get { return mSaveSelectionAsStyle; }
        }

        /// <summary>
        /// Gets the ViewPrintLayout command.
        /// </summary>
        public static RibbonCommand ViewPrintLayout
        {
            get { return mViewPrintLayout; }
        }

        /// <summary>
        /// Gets the ViewWebLayout command.
        /// </summary>
        public static RibbonCommand ViewWebLayout
        {
            get { return mViewWebLayout; }
        }

        /// <summary>
        /// Gets the ViewDraftLayout command.
        /// </summary>
        public static RibbonCommand ViewDraftLayout
        {
            get { return mViewDraftLayout; }
        }

        /// <summary>
        /// Gets the ToggleRuler command.
        /// </summary>
        public static RibbonCommand ToggleRuler
        {
            get { return mToggleRuler; }
        }

        /// <summary>
        /// Gets the InsertTable command.
        /// </summary>
        public static RibbonCommand InsertTable
        {
            get { return mInsertTable; }
        }

        /// <summary>
        /// Gets the InsertBlankPage command.
        /// </summary>
        public static RibbonCommand InsertBlankPage
        {
            get { return mInsertBlankPage; }
        }

        /// <summary>
        /// Gets the InsertPageBreak command.
        /// </summary>
        public static RibbonCommand InsertPageBreak
        {
            get { return mInsertPageBreak; }
        }

        /// <summary>
        /// Gets the InsertPicture command.
        /// </summary>
        public static RibbonCommand InsertPicture
        {
            get { return mInsertPicture; }
        }

        /// <summary>
        /// Gets the InsertHyperlink command.
        /// </summary>
        public static RibbonCommand InsertHyperlink
        {
            get { return mInsertHyperlink; }
        }

        /// <summary>
        /// Gets the InsertDateTime command.
        /// </summary>
        public static RibbonCommand InsertDateTime
        {
            get { return mInsertDateTime; }
        }

        /// <summary>
        /// Gets the InsertReplacement command.
        /// </summary>
        public static RibbonCommand InsertReplacement
        {
            get { return mInsertReplacement; }
        }

        /// <summary>
        /// Gets the InsertFlowchart command.
        /// </summary>
        public static RibbonCommand InsertFlowchart
        {
            get { return mInsertFlowchart; }
        }

        /// <summary>
        /// Gets the InsertMockup command.
        /// </summary>
        public static RibbonCommand InsertMockup
        {
            get { return mInsertMockup; }
        }

        /// <summary>
        /// Gets the InsertSymbol command.
        /// </summary>
        public static SymbolCollectionCommand InsertSymbol
        {
            // Typed as SymbolCollectionCommand. The separate ShowInsertSymbolDialog command shares
            // its images but is a plain RibbonCommand.
            get { return mInsertSymbol; }
        }

        /// <summary>
        /// Gets the ShowInsertSymbolDialog command.
        /// </summary>
        public static RibbonCommand ShowInsertSymbolDialog
        {
            get { return mShowInsertSymbolDialog; }
        }

        /// <summary>
        /// Gets the SetCurrentBackgroundColor command.
        /// </summary>
        public static BrushCommand SetCurrentBackgroundColor
        {
            // Typed as BrushCommand, like SetCurrentHighlightColor, and created with
            // DynamicBrushes.Window.
            get { return mSetCurrentBackgroundColor; }
        }

        /// <summary>
        /// Gets the SetSpecificBackgroundColor command.
        /// </summary>
        public static RibbonCommand SetSpecificBackgroundColor
        {
            get { return mSetSpecificBackgroundColor; }
        }

        /// <summary>
        /// Gets the ChooseBackgroundColor command.
        /// </summary>
        public static RibbonCommand ChooseBackgroundColor
        {
            get { return mChooseBackgroundColor; }
        }

        /// <summary>
        /// Gets the SetBlankBackgroundColor command.
        /// </summary>
        public static RibbonCommand SetBlankBackgroundColor
        {
            get { return mSetBlankBackgroundColor; }
        }

        /// <summary>
        /// Gets the SelectTableCell command.
        /// </summary>
        public static RibbonCommand SelectTableCell
        {
            get { return mSelectTableCell; }
        }

        /// <summary>
        /// Gets the SelectTableColumn command.
        /// </summary>
        public static RibbonCommand SelectTableColumn
        {
            get { return mSelectTableColumn; }
        }

        /// <summary>
        /// Gets the SelectTableRow command.
        /// </summary>
        public static RibbonCommand SelectTableRow
        {
            get { return mSelectTableRow; }
        }

        /// <summary>
        /// Gets the SelectTable command.
        /// </summary>
        public static RibbonCommand SelectTable
        {
            get { return mSelectTable; }
        }

        /// <summary>
        /// Gets the ShowTableProperties command.
        /// </summary>
        public static RibbonCommand ShowTableProperties
        {
            get { return mShowTableProperties; }
        }

        /// <summary>
        /// Gets the DeleteTableCells command.
        /// </summary>
        public static RibbonCommand DeleteTableCells
        {
            get { return mDeleteTableCells; }
        }

        /// <summary>
        /// Gets the DeleteTableColumns command.
        /// </summary>
        public static RibbonCommand DeleteTableColumns
        {
            get { return mDeleteTableColumns; }
        }

        /// <summary>
        /// Gets the DeleteTableRows command.
        /// </summary>
        public static RibbonCommand DeleteTableRows
        {
            get { return mDeleteTableRows; }
        }

        /// <summary>
        /// Gets the DeleteTable command.
        /// </summary>
        public static RibbonCommand DeleteTable
        {
            get { return mDeleteTable; }
        }

        /// <summary>
        /// Gets the InsertTableRowsAbove command.
        /// </summary>
        public static RibbonCommand InsertTableRowsAbove
        {
            get { return mInsertTableRowsAbove; }
        }

        /// <summary>
        /// Gets the InsertTableRowsBelow command.
        /// </summary>
        public static RibbonCommand InsertTableRowsBelow
        {
            get { return mInsertTableRowsBelow; }
        }

        /// <summary>
        /// Gets the InsertTableColumnsLeft command.
        /// </summary>
        public static RibbonCommand InsertTableColumnsLeft
        {
            get { return mInsertTableColumnsLeft; }
        }

        /// <summary>
        /// Gets the InsertTableColumnsRight command.
        /// </summary>
        public static RibbonCommand InsertTableColumnsRight
        {
            get { return mInsertTableColumnsRight; }
        }

        /// <summary>
        /// Gets the SplitTable command.
        /// </summary>
        public static RibbonCommand SplitTable
        {
            get { return mSplitTable; }
        }

        /// <summary>
        /// Gets the SplitTableCells command.
        /// </summary>
        public static RibbonCommand SplitTableCells
        {
            get { return mSplitTableCells; }
        }

        /// <summary>
        /// Gets the MergeTableCells command.
        /// </summary>
        public static RibbonCommand MergeTableCells
        {
            get { return mMergeTableCells; }
        }

        /// <summary>
        /// Gets the DistributeTableColumns command.
        /// </summary>
        public static RibbonCommand DistributeTableColumns
        {
            get { return mDistributeTableColumns; }
        }

        /// <summary>
        /// Gets the SetTableCellAlignment command.
        /// </summary>
        public static RibbonCommand SetTableCellAlignment
        {
            get { return mSetTableCellAlignment; }
        }

        /// <summary>
        /// Gets the ShowTableCellMargins command.
        /// </summary>
        public static RibbonCommand ShowTableCellMargins
        {
            get { return mShowTableCellMargins; }
        }

        /// <summary>
        /// Gets the ToggleTableGridLines command.
        /// </summary>
        public static RibbonCommand ToggleTableGridLines
        {
            get { return mToggleTableGridLines; }
        }

        /// <summary>
        /// Gets the ToggleTableGridLinesFromBorder command.
        /// </summary>
        public static RibbonCommand ToggleTableGridLinesFromBorder
        {
            get { return mToggleTableGridLinesFromBorder; }
        }

        /// <summary>
        /// Gets the ShowPictureProperties command.
        /// </summary>
        public static RibbonCommand ShowPictureProperties
        {
            get { return mShowPictureProperties; }
        }

        /// <summary>
        /// Gets the EditDiagram command.
        /// </summary>
        public static RibbonCommand EditDiagram
        {
            get { return mEditDiagram; }
        }

        /// <summary>
        /// Gets the PageSetup command.
        /// </summary>
        public static RibbonCommand PageSetup
        {
            get { return mPageSetup; }
        }

        /// <summary>
        /// Gets the RequirementReportPageSetup command.
        /// </summary>
        public static RibbonCommand RequirementReportPageSetup
        {
            get { return mRequirementReportPageSetup; }
        }

        /// <summary>
        /// Gets the RequirementReportOptions command.
        /// </summary>
        public static RibbonCommand RequirementReportOptions
        {
            get { return mRequirementReportOptions; }
        }

        /// <summary>
        /// Gets the SpellCheck command.
        /// </summary>
        public static RibbonCommand SpellCheck
        {
            get { return mSpellCheck; }
        }

        /// <summary>
        /// Gets the Undo command.
        /// </summary>
        public static RibbonCommand Undo
        {
            // Undo and Redo here are this class's own RibbonCommand instances with the names Undo
            // and Redo. Their label text comes from the ApplicationCommands resource keys.
            get { return mUndo; }
        }

        /// <summary>
        /// Gets the Redo command.
        /// </summary>
        public static RibbonCommand Redo
        {
            // Returns the Redo instance created with the DocumentRedo image.
            get { return mRedo; }
        }
    }
}
