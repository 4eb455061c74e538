namespace Ralbevio.LannoRex.Dna.UI.Properties {
    
    
    internal partial class Resources {
        
        internal static string DiagramPalette_Category_Lines {
            get {
                return ResourceManager.GetString("DiagramPalette_Category_Lines", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Category_Shapes {
            get {
                return ResourceManager.GetString("DiagramPalette_Category_Shapes", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Category_UIContainers {
            get {
                return ResourceManager.GetString("DiagramPalette_Category_UIContainers", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Category_UseCase {
            get {
                return ResourceManager.GetString("DiagramPalette_Category_UseCase", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Actor {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Actor", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Annotation {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Annotation", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Button {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Button", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Circle {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Circle", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Connector {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Connector", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_CurvedLine {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_CurvedLine", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Database {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Database", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Decision {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Decision", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Delay {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Delay", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_DirectLine {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_DirectLine", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_DiskStorage {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_DiskStorage", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Display {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Display", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Document {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Document", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Ellipse {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Ellipse", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Image {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Image", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_InputOutput {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_InputOutput", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_InternalStorage {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_InternalStorage", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_LoopLimit {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_LoopLimit", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_ManualOperation {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_ManualOperation", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_MultiDocument {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_MultiDocument", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Note {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Note", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Preparation {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Preparation", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Process {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Process", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Rectangle {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Rectangle", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_RoundedRectangle {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_RoundedRectangle", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_RoutedLine {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_RoutedLine", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_RoutedRoundedLine {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_RoutedRoundedLine", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Square {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Square", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_StartEnd {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_StartEnd", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_StoredData {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_StoredData", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_Subroutine {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_Subroutine", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_SummingJunction {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_SummingJunction", resourceCulture);
            }
        }
        
        internal static string DiagramPalette_Item_UseCase {
            get {
                return ResourceManager.GetString("DiagramPalette_Item_UseCase", resourceCulture);
            }
        }
        
        internal static string DiagramWindow_SaveBeforeClosingPrompt {
            get {
                return ResourceManager.GetString("DiagramWindow_SaveBeforeClosingPrompt", resourceCulture);
            }
        }
        
        internal static string Dialog_AllFilesFilter {
            get {
                return ResourceManager.GetString("Dialog_AllFilesFilter", resourceCulture);
            }
        }
        
        internal static string Dialog_Cancel {
            get {
                return ResourceManager.GetString("Dialog_Cancel", resourceCulture);
            }
        }
        
        internal static string Dialog_Close {
            get {
                return ResourceManager.GetString("Dialog_Close", resourceCulture);
            }
        }
        
        internal static string DialogTitle {
            get {
                return ResourceManager.GetString("DialogTitle", resourceCulture);
            }
        }
        
        internal static string DirectProjectSettings_FooterPageNumberFormatAction {
            get {
                return ResourceManager.GetString("DirectProjectSettings_FooterPageNumberFormatAction", resourceCulture);
            }
        }
        
        internal static string DirectProjectSettings_RequirementReportTitleAction {
            get {
                return ResourceManager.GetString("DirectProjectSettings_RequirementReportTitleAction", resourceCulture);
            }
        }
        
        internal static string DirectProjectSettings_SaveSnapshotWhenSharingAction {
            get {
                return ResourceManager.GetString("DirectProjectSettings_SaveSnapshotWhenSharingAction", resourceCulture);
            }
        }
        
        internal static string DirectProjectSettings_TreatFirstSectionAsTitlePageAction {
            get {
                return ResourceManager.GetString("DirectProjectSettings_TreatFirstSectionAsTitlePageAction", resourceCulture);
            }
        }
        
        internal static string Document_AutoSnapshotNameFormat {
            get {
                return ResourceManager.GetString("Document_AutoSnapshotNameFormat", resourceCulture);
            }
        }
        
        internal static string Document_DefaultBullet {
            get {
                return ResourceManager.GetString("Document_DefaultBullet", resourceCulture);
            }
        }
        
        internal static string Document_DefualtFileNameWithVersionFormat {
            get {
                return ResourceManager.GetString("Document_DefualtFileNameWithVersionFormat", resourceCulture);
            }
        }
        
        internal static string Document_Diagram {
            get {
                return ResourceManager.GetString("Document_Diagram", resourceCulture);
            }
        }
        
        internal static string Document_ErrorInsertingDiagramFormat {
            get {
                return ResourceManager.GetString("Document_ErrorInsertingDiagramFormat", resourceCulture);
            }
        }
        
        internal static string Document_ExportError {
            get {
                return ResourceManager.GetString("Document_ExportError", resourceCulture);
            }
        }
        
        internal static string Document_Footer_PageFormat {
            get {
                return ResourceManager.GetString("Document_Footer_PageFormat", resourceCulture);
            }
        }
        
        internal static string Document_Footer_TotalPagesFormat {
            get {
                return ResourceManager.GetString("Document_Footer_TotalPagesFormat", resourceCulture);
            }
        }
        
        internal static string Document_FooterPageNumberFormat {
            get {
                return ResourceManager.GetString("Document_FooterPageNumberFormat", resourceCulture);
            }
        }
        
        internal static string Document_FooterStyleName_Default {
            get {
                return ResourceManager.GetString("Document_FooterStyleName_Default", resourceCulture);
            }
        }
        
        internal static string Document_FooterStyleName_FallbackFormat {
            get {
                return ResourceManager.GetString("Document_FooterStyleName_FallbackFormat", resourceCulture);
            }
        }
        
        internal static string Document_HeaderStyleName_Default {
            get {
                return ResourceManager.GetString("Document_HeaderStyleName_Default", resourceCulture);
            }
        }
        
        internal static string Document_HeaderStyleName_FallbackFormat {
            get {
                return ResourceManager.GetString("Document_HeaderStyleName_FallbackFormat", resourceCulture);
            }
        }
        
        internal static string Document_ProgressDialogTitle {
            get {
                return ResourceManager.GetString("Document_ProgressDialogTitle", resourceCulture);
            }
        }
        
        internal static string Document_TitlePageStyleName_Default {
            get {
                return ResourceManager.GetString("Document_TitlePageStyleName_Default", resourceCulture);
            }
        }
        
        internal static string Document_TitlePageStyleName_FallbackFormat {
            get {
                return ResourceManager.GetString("Document_TitlePageStyleName_FallbackFormat", resourceCulture);
            }
        }
        
        internal static string Document_UIMockup {
            get {
                return ResourceManager.GetString("Document_UIMockup", resourceCulture);
            }
        }
        
        internal static string Document_UnlicensedBanner {
            get {
                return ResourceManager.GetString("Document_UnlicensedBanner", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_CapitalizeEachWord_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_CapitalizeEachWord_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ChooseBackgroundColor_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ChooseBackgroundColor_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ChooseHighlightColor_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ChooseHighlightColor_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ChooseTextColor_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ChooseTextColor_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ClearFormatting_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_ClearFormatting_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ClearFormatting_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ClearFormatting_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_DecreaseParagraphSpacing_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_DecreaseParagraphSpacing_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_DefineBulletFormat_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_DefineBulletFormat_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_DefineListFormat_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_DefineListFormat_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_DefineNumberingFormat_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_DefineNumberingFormat_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_DeleteTable_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_DeleteTable_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_DeleteTableCells_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_DeleteTableCells_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_DeleteTableColumns_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_DeleteTableColumns_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_DeleteTableRows_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_DeleteTableRows_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_DistributeTableColumns_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_DistributeTableColumns_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_EditBulletFormats_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_EditBulletFormats_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_EditDiagram_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_EditDiagram_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_EditListSetup_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_EditListSetup_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_EditMultilevelListFormats_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_EditMultilevelListFormats_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_EditNumberingFormats_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_EditNumberingFormats_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_FormatPainter_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_FormatPainter_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_FormatPainter_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_FormatPainter_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_IncreaseParagraphSpacing_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_IncreaseParagraphSpacing_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertBlankPage_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertBlankPage_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertBlankPage_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertBlankPage_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertDateTime_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertDateTime_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertDateTime_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertDateTime_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertFlowchart_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertFlowchart_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertFlowchart_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertFlowchart_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertHyperlink_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertHyperlink_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertHyperlink_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertHyperlink_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertMockup_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertMockup_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertMockup_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertMockup_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertPageBreak_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertPageBreak_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertPageBreak_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertPageBreak_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertPicture_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertPicture_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertPicture_Filter {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertPicture_Filter", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertPicture_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertPicture_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertReplacement_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertReplacement_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertReplacement_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertReplacement_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertSymbol_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertSymbol_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertSymbol_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertSymbol_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertTable_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertTable_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertTable_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertTable_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertTableColumnsLeft_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertTableColumnsLeft_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertTableColumnsRight_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertTableColumnsRight_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertTableRowsAbove_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertTableRowsAbove_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_InsertTableRowsBelow_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_InsertTableRowsBelow_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_Lowercase_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_Lowercase_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ManageStyles_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_ManageStyles_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ManageStyles_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ManageStyles_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_MergeTableCells_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_MergeTableCells_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_PageSetup_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_PageSetup_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_PageSetup_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_PageSetup_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_RequirementReportOptions_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_RequirementReportOptions_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_RequirementReportOptions_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_RequirementReportOptions_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_RequirementReportPageSetup_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_RequirementReportPageSetup_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_RequirementReportPageSetup_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_RequirementReportPageSetup_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SaveSelectionAsStyle_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SaveSelectionAsStyle_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SelectTable_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SelectTable_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SelectTableCell_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SelectTableCell_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SelectTableColumn_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SelectTableColumn_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SelectTableRow_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SelectTableRow_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetAutomaticTextColor_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetAutomaticTextColor_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetBlankBackgroundColor_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetBlankBackgroundColor_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetBlankHighlightColor_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetBlankHighlightColor_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetCurrentBackgroundColor_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_SetCurrentBackgroundColor_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetCurrentBackgroundColor_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetCurrentBackgroundColor_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetCurrentHighlightColor_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_SetCurrentHighlightColor_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetCurrentHighlightColor_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetCurrentHighlightColor_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetCurrentTextColor_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_SetCurrentTextColor_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetCurrentTextColor_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetCurrentTextColor_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetFontFamily_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_SetFontFamily_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetFontFamily_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetFontFamily_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetFontSize_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_SetFontSize_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetFontSize_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetFontSize_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetListLevel_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetListLevel_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetListNumbering_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetListNumbering_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetNoBorder_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetNoBorder_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetPercentageLineSpacing_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetPercentageLineSpacing_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetSpecificBackgroundColor_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetSpecificBackgroundColor_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetSpecificBulletStyle_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetSpecificBulletStyle_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetSpecificHighlightColor_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetSpecificHighlightColor_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetSpecificMultilevelListStyle_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetSpecificMultilevelListStyle_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetSpecificNumberingStyle_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetSpecificNumberingStyle_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetSpecificStrikethrough_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetSpecificStrikethrough_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetSpecificStyle_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetSpecificStyle_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetSpecificTextColor_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetSpecificTextColor_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetSpecificUnderline_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetSpecificUnderline_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SetTableCellAlignment_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SetTableCellAlignment_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ShowBordersDialog_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ShowBordersDialog_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ShowFontDialog_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_ShowFontDialog_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ShowFontDialog_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ShowFontDialog_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ShowInsertSymbolDialog_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_ShowInsertSymbolDialog_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ShowInsertSymbolDialog_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ShowInsertSymbolDialog_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ShowLineSpacingDialog_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ShowLineSpacingDialog_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ShowParagraphDialog_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_ShowParagraphDialog_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ShowParagraphDialog_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ShowParagraphDialog_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ShowPictureProperties_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ShowPictureProperties_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ShowStrikethroughDialog_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ShowStrikethroughDialog_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ShowTableCellMargins_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ShowTableCellMargins_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ShowTableProperties_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ShowTableProperties_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ShowUnderlinesDialog_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ShowUnderlinesDialog_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SpellCheck_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_SpellCheck_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SpellCheck_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SpellCheck_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SplitTable_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SplitTable_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_SplitTableCells_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_SplitTableCells_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_StopHighlighting_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_StopHighlighting_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_TableOptions_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_TableOptions_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleAllBorders_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleAllBorders_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleBottomBorder_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleBottomBorder_Name", resourceCulture);
            }
        }
    }
}
