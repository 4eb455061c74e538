namespace Ralbevio.LannoRex.Dna.UI.Properties {
    internal partial class Resources {
        
        internal static string DocumentCommands_ToggleCase_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleCase_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleDefaultStrikethrough_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleDefaultStrikethrough_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleDefaultStrikethrough_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleDefaultStrikethrough_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleDefaultUnderline_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleDefaultUnderline_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleDefaultUnderline_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleDefaultUnderline_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleFormattingMarks_Description {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleFormattingMarks_Description", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleFormattingMarks_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleFormattingMarks_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleInsideBorders_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleInsideBorders_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleInsideHorizontalBorder_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleInsideHorizontalBorder_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleInsideVerticalBorder_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleInsideVerticalBorder_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleLeftBorder_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleLeftBorder_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleOutsideBorders_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleOutsideBorders_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleOutsideMergedBorders_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleOutsideMergedBorders_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleRightBorder_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleRightBorder_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleRuler_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleRuler_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleSpaceAfterParagraph_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleSpaceAfterParagraph_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleSpaceBeforeParagraph_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleSpaceBeforeParagraph_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleTableGridLines_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleTableGridLines_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleTableGridLinesFromBorder_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleTableGridLinesFromBorder_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ToggleTopBorder_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ToggleTopBorder_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_Uppercase_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_Uppercase_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ViewDraftLayout_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ViewDraftLayout_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ViewPrintLayout_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ViewPrintLayout_Name", resourceCulture);
            }
        }
        
        internal static string DocumentCommands_ViewWebLayout_Name {
            get {
                return ResourceManager.GetString("DocumentCommands_ViewWebLayout_Name", resourceCulture);
            }
        }
        
        internal static string DocumentEditor_AddSpaceAfterParagraph {
            get {
                return ResourceManager.GetString("DocumentEditor_AddSpaceAfterParagraph", resourceCulture);
            }
        }
        
        internal static string DocumentEditor_AddSpaceBeforeParagraph {
            get {
                return ResourceManager.GetString("DocumentEditor_AddSpaceBeforeParagraph", resourceCulture);
            }
        }
        
        internal static string DocumentEditor_AllFormatsFilterFormat {
            get {
                return ResourceManager.GetString("DocumentEditor_AllFormatsFilterFormat", resourceCulture);
            }
        }
        
        internal static string DocumentEditor_InvalidImage {
            get {
                return ResourceManager.GetString("DocumentEditor_InvalidImage", resourceCulture);
            }
        }
        
        internal static string DocumentEditor_PagePositionFormat {
            get {
                return ResourceManager.GetString("DocumentEditor_PagePositionFormat", resourceCulture);
            }
        }
        
        internal static string DocumentEditor_RemoveSpaceAfterParagraph {
            get {
                return ResourceManager.GetString("DocumentEditor_RemoveSpaceAfterParagraph", resourceCulture);
            }
        }
        
        internal static string DocumentEditor_RemoveSpaceBeforeParagraph {
            get {
                return ResourceManager.GetString("DocumentEditor_RemoveSpaceBeforeParagraph", resourceCulture);
            }
        }
        
        internal static string DocumentEditor_SearchFinished {
            get {
                return ResourceManager.GetString("DocumentEditor_SearchFinished", resourceCulture);
            }
        }
        
        internal static string DocumentExport_InvalidFormatError {
            get {
                return ResourceManager.GetString("DocumentExport_InvalidFormatError", resourceCulture);
            }
        }
        
        internal static string DocumentExport_SaveFilter {
            get {
                return ResourceManager.GetString("DocumentExport_SaveFilter", resourceCulture);
            }
        }
        
        internal static string DocumentStyle_NewNameFormat {
            get {
                return ResourceManager.GetString("DocumentStyle_NewNameFormat", resourceCulture);
            }
        }
        
        internal static string DocumentViewer_DocFilter {
            get {
                return ResourceManager.GetString("DocumentViewer_DocFilter", resourceCulture);
            }
        }
        
        internal static string DocumentViewer_DocxFilter {
            get {
                return ResourceManager.GetString("DocumentViewer_DocxFilter", resourceCulture);
            }
        }
        
        internal static string DocumentViewer_HtmlFilter {
            get {
                return ResourceManager.GetString("DocumentViewer_HtmlFilter", resourceCulture);
            }
        }
        
        internal static string DocumentViewer_PdfFilter {
            get {
                return ResourceManager.GetString("DocumentViewer_PdfFilter", resourceCulture);
            }
        }
        
        internal static string DocumentViewer_RegeneratingDocument {
            get {
                return ResourceManager.GetString("DocumentViewer_RegeneratingDocument", resourceCulture);
            }
        }
        
        internal static string DocumentViewer_RtfFilter {
            get {
                return ResourceManager.GetString("DocumentViewer_RtfFilter", resourceCulture);
            }
        }
        
        internal static string EditingCommands_AlignCenter_Description {
            get {
                return ResourceManager.GetString("EditingCommands_AlignCenter_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_AlignCenter_Name {
            get {
                return ResourceManager.GetString("EditingCommands_AlignCenter_Name", resourceCulture);
            }
        }
        
        internal static string EditingCommands_AlignJustify_Description {
            get {
                return ResourceManager.GetString("EditingCommands_AlignJustify_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_AlignJustify_Name {
            get {
                return ResourceManager.GetString("EditingCommands_AlignJustify_Name", resourceCulture);
            }
        }
        
        internal static string EditingCommands_AlignLeft_Description {
            get {
                return ResourceManager.GetString("EditingCommands_AlignLeft_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_AlignLeft_Name {
            get {
                return ResourceManager.GetString("EditingCommands_AlignLeft_Name", resourceCulture);
            }
        }
        
        internal static string EditingCommands_AlignRight_Description {
            get {
                return ResourceManager.GetString("EditingCommands_AlignRight_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_AlignRight_Name {
            get {
                return ResourceManager.GetString("EditingCommands_AlignRight_Name", resourceCulture);
            }
        }
        
        internal static string EditingCommands_DecreaseFontSize_Description {
            get {
                return ResourceManager.GetString("EditingCommands_DecreaseFontSize_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_DecreaseFontSize_Name {
            get {
                return ResourceManager.GetString("EditingCommands_DecreaseFontSize_Name", resourceCulture);
            }
        }
        
        internal static string EditingCommands_DecreaseIndentation_Description {
            get {
                return ResourceManager.GetString("EditingCommands_DecreaseIndentation_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_DecreaseIndentation_Name {
            get {
                return ResourceManager.GetString("EditingCommands_DecreaseIndentation_Name", resourceCulture);
            }
        }
        
        internal static string EditingCommands_IncreaseFontSize_Description {
            get {
                return ResourceManager.GetString("EditingCommands_IncreaseFontSize_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_IncreaseFontSize_Name {
            get {
                return ResourceManager.GetString("EditingCommands_IncreaseFontSize_Name", resourceCulture);
            }
        }
        
        internal static string EditingCommands_IncreaseIndentation_Description {
            get {
                return ResourceManager.GetString("EditingCommands_IncreaseIndentation_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_IncreaseIndentation_Name {
            get {
                return ResourceManager.GetString("EditingCommands_IncreaseIndentation_Name", resourceCulture);
            }
        }
        
        internal static string EditingCommands_ToggleBold_Description {
            get {
                return ResourceManager.GetString("EditingCommands_ToggleBold_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_ToggleBold_Name {
            get {
                return ResourceManager.GetString("EditingCommands_ToggleBold_Name", resourceCulture);
            }
        }
        
        internal static string EditingCommands_ToggleBullets_Description {
            get {
                return ResourceManager.GetString("EditingCommands_ToggleBullets_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_ToggleBullets_Name {
            get {
                return ResourceManager.GetString("EditingCommands_ToggleBullets_Name", resourceCulture);
            }
        }
        
        internal static string EditingCommands_ToggleItalic_Description {
            get {
                return ResourceManager.GetString("EditingCommands_ToggleItalic_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_ToggleItalic_Name {
            get {
                return ResourceManager.GetString("EditingCommands_ToggleItalic_Name", resourceCulture);
            }
        }
        
        internal static string EditingCommands_ToggleNumbering_Description {
            get {
                return ResourceManager.GetString("EditingCommands_ToggleNumbering_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_ToggleNumbering_Name {
            get {
                return ResourceManager.GetString("EditingCommands_ToggleNumbering_Name", resourceCulture);
            }
        }
        
        internal static string EditingCommands_ToggleSubscript_Description {
            get {
                return ResourceManager.GetString("EditingCommands_ToggleSubscript_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_ToggleSubscript_Name {
            get {
                return ResourceManager.GetString("EditingCommands_ToggleSubscript_Name", resourceCulture);
            }
        }
        
        internal static string EditingCommands_ToggleSuperscript_Description {
            get {
                return ResourceManager.GetString("EditingCommands_ToggleSuperscript_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_ToggleSuperscript_Name {
            get {
                return ResourceManager.GetString("EditingCommands_ToggleSuperscript_Name", resourceCulture);
            }
        }
        
        internal static string EditingCommands_ToggleUnderline_Description {
            get {
                return ResourceManager.GetString("EditingCommands_ToggleUnderline_Description", resourceCulture);
            }
        }
        
        internal static string EditingCommands_ToggleUnderline_Name {
            get {
                return ResourceManager.GetString("EditingCommands_ToggleUnderline_Name", resourceCulture);
            }
        }
        
        internal static string EditRequirementPane_Description {
            get {
                return ResourceManager.GetString("EditRequirementPane_Description", resourceCulture);
            }
        }
        
        internal static string EditRequirementPane_Title {
            get {
                return ResourceManager.GetString("EditRequirementPane_Title", resourceCulture);
            }
        }
        
        internal static string EditVersionDialog_NewVersionTitle {
            get {
                return ResourceManager.GetString("EditVersionDialog_NewVersionTitle", resourceCulture);
            }
        }
        
        internal static byte[] Example_Project {
            get {
                object obj = ResourceManager.GetObject("Example_Project", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string File_ProjectDialogFilter {
            get {
                return ResourceManager.GetString("File_ProjectDialogFilter", resourceCulture);
            }
        }
        
        internal static string FileNotFoundException_TemplateNotFound {
            get {
                return ResourceManager.GetString("FileNotFoundException_TemplateNotFound", resourceCulture);
            }
        }
        
        internal static string Find_NotFound {
            get {
                return ResourceManager.GetString("Find_NotFound", resourceCulture);
            }
        }
        
        internal static string FlatGridPane_DropRequirements {
            get {
                return ResourceManager.GetString("FlatGridPane_DropRequirements", resourceCulture);
            }
        }
        
        internal static string FontList_AllFontsHeader {
            get {
                return ResourceManager.GetString("FontList_AllFontsHeader", resourceCulture);
            }
        }
        
        internal static string FontList_RecentFontsHeader {
            get {
                return ResourceManager.GetString("FontList_RecentFontsHeader", resourceCulture);
            }
        }
        
        internal static string FontList_SymbolFontPreview {
            get {
                return ResourceManager.GetString("FontList_SymbolFontPreview", resourceCulture);
            }
        }
        
        internal static string FontList_TypefaceMultiFormat {
            get {
                return ResourceManager.GetString("FontList_TypefaceMultiFormat", resourceCulture);
            }
        }
        
        internal static byte[] FormatPainterCursor {
            get {
                object obj = ResourceManager.GetObject("FormatPainterCursor", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string GlobalSearchRequirementProvider_DescriptionFormat {
            get {
                return ResourceManager.GetString("GlobalSearchRequirementProvider_DescriptionFormat", resourceCulture);
            }
        }
        
        internal static string GlobalSearchRequirementProvider_NoSearchTerm {
            get {
                return ResourceManager.GetString("GlobalSearchRequirementProvider_NoSearchTerm", resourceCulture);
            }
        }
        
        internal static string GlobalSearchRequirementProvider_TitleFormat {
            get {
                return ResourceManager.GetString("GlobalSearchRequirementProvider_TitleFormat", resourceCulture);
            }
        }
        
        internal static string Grid_CustomColumnSelectionHeader {
            get {
                return ResourceManager.GetString("Grid_CustomColumnSelectionHeader", resourceCulture);
            }
        }
        
        internal static string Grid_ExportErrorFormat {
            get {
                return ResourceManager.GetString("Grid_ExportErrorFormat", resourceCulture);
            }
        }
        
        internal static string Grid_ExportFilter {
            get {
                return ResourceManager.GetString("Grid_ExportFilter", resourceCulture);
            }
        }
        
        internal static string Grid_FixedColumnSelectionHeader {
            get {
                return ResourceManager.GetString("Grid_FixedColumnSelectionHeader", resourceCulture);
            }
        }
        
        internal static string Grid_ItemPaneHeader_Category {
            get {
                return ResourceManager.GetString("Grid_ItemPaneHeader_Category", resourceCulture);
            }
        }
        
        internal static string Grid_ItemPaneHeader_Requirement {
            get {
                return ResourceManager.GetString("Grid_ItemPaneHeader_Requirement", resourceCulture);
            }
        }
        
        internal static string Grid_Status_Empty {
            get {
                return ResourceManager.GetString("Grid_Status_Empty", resourceCulture);
            }
        }
        
        internal static string Grid_Status_FilteredFormat {
            get {
                return ResourceManager.GetString("Grid_Status_FilteredFormat", resourceCulture);
            }
        }
        
        internal static string Grid_Status_UnfilteredFormat {
            get {
                return ResourceManager.GetString("Grid_Status_UnfilteredFormat", resourceCulture);
            }
        }
        
        internal static string Grid_UnfilterToNavigateToHiddenRequirementPrompt {
            get {
                return ResourceManager.GetString("Grid_UnfilterToNavigateToHiddenRequirementPrompt", resourceCulture);
            }
        }
        
        internal static string GridCommands_ClearFilters_Name {
            get {
                return ResourceManager.GetString("GridCommands_ClearFilters_Name", resourceCulture);
            }
        }
        
        internal static string GridCommands_Collapse_Name {
            get {
                return ResourceManager.GetString("GridCommands_Collapse_Name", resourceCulture);
            }
        }
        
        internal static string GridCommands_CollapseAll_Name {
            get {
                return ResourceManager.GetString("GridCommands_CollapseAll_Name", resourceCulture);
            }
        }
        
        internal static string GridCommands_Expand_Name {
            get {
                return ResourceManager.GetString("GridCommands_Expand_Name", resourceCulture);
            }
        }
        
        internal static string GridCommands_ExpandAll_Name {
            get {
                return ResourceManager.GetString("GridCommands_ExpandAll_Name", resourceCulture);
            }
        }
        
        internal static string GridCommands_ExpandToLevel_Name {
            get {
                return ResourceManager.GetString("GridCommands_ExpandToLevel_Name", resourceCulture);
            }
        }
        
        internal static string GridCommands_ExportToExcel_Name {
            get {
                return ResourceManager.GetString("GridCommands_ExportToExcel_Name", resourceCulture);
            }
        }
        
        internal static string GridCommands_HideColumn_Name {
            get {
                return ResourceManager.GetString("GridCommands_HideColumn_Name", resourceCulture);
            }
        }
        
        internal static string GridCommands_SaveGridView_Description {
            get {
                return ResourceManager.GetString("GridCommands_SaveGridView_Description", resourceCulture);
            }
        }
        
        internal static string GridCommands_SaveGridView_Name {
            get {
                return ResourceManager.GetString("GridCommands_SaveGridView_Name", resourceCulture);
            }
        }
        
        internal static string GridCommands_SelectGridView_Name {
            get {
                return ResourceManager.GetString("GridCommands_SelectGridView_Name", resourceCulture);
            }
        }
        
        internal static string GridCommands_ShowColumn_Name {
            get {
                return ResourceManager.GetString("GridCommands_ShowColumn_Name", resourceCulture);
            }
        }
        
        internal static string GridCommands_ToggleAutoFilterAndOr_Description {
            get {
                return ResourceManager.GetString("GridCommands_ToggleAutoFilterAndOr_Description", resourceCulture);
            }
        }
        
        internal static string GridCommands_ToggleAutoFilterAndOr_Name {
            get {
                return ResourceManager.GetString("GridCommands_ToggleAutoFilterAndOr_Name", resourceCulture);
            }
        }
        
        internal static string GridCommands_ToggleColumnVisibility_Name {
            get {
                return ResourceManager.GetString("GridCommands_ToggleColumnVisibility_Name", resourceCulture);
            }
        }
        
        internal static string GridCommands_ToggleCustomColumnVisibility_Name {
            get {
                return ResourceManager.GetString("GridCommands_ToggleCustomColumnVisibility_Name", resourceCulture);
            }
        }
        
        internal static string GridSetup_Defining_Name {
            get {
                return ResourceManager.GetString("GridSetup_Defining_Name", resourceCulture);
            }
        }
        
        internal static string GridSetup_Defining_ScreenTipDescription {
            get {
                return ResourceManager.GetString("GridSetup_Defining_ScreenTipDescription", resourceCulture);
            }
        }
        
        internal static string GridSetup_Normal_Name {
            get {
                return ResourceManager.GetString("GridSetup_Normal_Name", resourceCulture);
            }
        }
        
        internal static string GridSetup_Normal_ScreenTipDescription {
            get {
                return ResourceManager.GetString("GridSetup_Normal_ScreenTipDescription", resourceCulture);
            }
        }
        
        internal static string GridSetup_Ranking_Name {
            get {
                return ResourceManager.GetString("GridSetup_Ranking_Name", resourceCulture);
            }
        }
        
        internal static string GridSetup_Ranking_ScreenTipDescription {
            get {
                return ResourceManager.GetString("GridSetup_Ranking_ScreenTipDescription", resourceCulture);
            }
        }
        
        internal static string GridSetupHeader_Custom_Name {
            get {
                return ResourceManager.GetString("GridSetupHeader_Custom_Name", resourceCulture);
            }
        }
        
        internal static string GridSetupHeader_Management_Name {
            get {
                return ResourceManager.GetString("GridSetupHeader_Management_Name", resourceCulture);
            }
        }
        
        internal static string GridSetupHeader_Standard_Name {
            get {
                return ResourceManager.GetString("GridSetupHeader_Standard_Name", resourceCulture);
            }
        }
        
        internal static string HighlightColor_Blank {
            get {
                return ResourceManager.GetString("HighlightColor_Blank", resourceCulture);
            }
        }
        
        internal static byte[] HighlightTextCursor {
            get {
                object obj = ResourceManager.GetObject("HighlightTextCursor", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string ImageDialog_OriginalSizeFormat {
            get {
                return ResourceManager.GetString("ImageDialog_OriginalSizeFormat", resourceCulture);
            }
        }
        
        internal static string ImageDialog_XAlignmentAbsolute {
            get {
                return ResourceManager.GetString("ImageDialog_XAlignmentAbsolute", resourceCulture);
            }
        }
        
        internal static string ImageDialog_XAlignmentRelative {
            get {
                return ResourceManager.GetString("ImageDialog_XAlignmentRelative", resourceCulture);
            }
        }
        
        internal static string ImageDialog_XPositionAbsolute {
            get {
                return ResourceManager.GetString("ImageDialog_XPositionAbsolute", resourceCulture);
            }
        }
        
        internal static string ImageDialog_XPositionRelative {
            get {
                return ResourceManager.GetString("ImageDialog_XPositionRelative", resourceCulture);
            }
        }
        
        internal static string ImageDialog_YPositionAbsolute {
            get {
                return ResourceManager.GetString("ImageDialog_YPositionAbsolute", resourceCulture);
            }
        }
        
        internal static string ImageDialog_YPositionRelative {
            get {
                return ResourceManager.GetString("ImageDialog_YPositionRelative", resourceCulture);
            }
        }
        
        internal static string Import_ColumnDescription_ConvertedLine {
            get {
                return ResourceManager.GetString("Import_ColumnDescription_ConvertedLine", resourceCulture);
            }
        }
        
        internal static string Import_ColumnDescription_FilteredLine {
            get {
                return ResourceManager.GetString("Import_ColumnDescription_FilteredLine", resourceCulture);
            }
        }
        
        internal static string Import_ColumnDescription_OriginalNameFormat {
            get {
                return ResourceManager.GetString("Import_ColumnDescription_OriginalNameFormat", resourceCulture);
            }
        }
        
        internal static string Import_ColumnMismatchWarning {
            get {
                return ResourceManager.GetString("Import_ColumnMismatchWarning", resourceCulture);
            }
        }
        
        internal static string Import_DefaultColumnNameFormat {
            get {
                return ResourceManager.GetString("Import_DefaultColumnNameFormat", resourceCulture);
            }
        }
        
        internal static string Import_Error_MessageFormat {
            get {
                return ResourceManager.GetString("Import_Error_MessageFormat", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_dtClosed {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_dtClosed", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_dtDue {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_dtDue", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_dtFixFor {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_dtFixFor", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_dtLastUpdated {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_dtLastUpdated", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_dtOpened {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_dtOpened", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_dtResolved {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_dtResolved", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_fOpen {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_fOpen", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_fSubscribed {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_fSubscribed", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_hrsCurrEst {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_hrsCurrEst", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_hrsElapsed {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_hrsElapsed", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_hrsOrigEst {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_hrsOrigEst", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_ixArea {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_ixArea", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_ixBug {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_ixBug", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_ixCategory {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_ixCategory", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_ixFixFor {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_ixFixFor", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_ixPersonAssignedTo {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_ixPersonAssignedTo", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_ixPriority {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_ixPriority", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_ixProject {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_ixProject", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_ixRelatedBugs {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_ixRelatedBugs", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_ixStatus {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_ixStatus", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_sArea {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_sArea", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_sCategory {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_sCategory", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_sCustomerEmail {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_sCustomerEmail", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_sEmailAssignedTo {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_sEmailAssignedTo", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_sFixFor {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_sFixFor", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_sPersonAssignedTo {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_sPersonAssignedTo", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_sPriority {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_sPriority", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_sProject {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_sProject", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_sReleaseNotes {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_sReleaseNotes", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_sStatus {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_sStatus", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzColumn_sTitle {
            get {
                return ResourceManager.GetString("Import_FogBugzColumn_sTitle", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzSource_DownloadingStatus {
            get {
                return ResourceManager.GetString("Import_FogBugzSource_DownloadingStatus", resourceCulture);
            }
        }
        
        internal static string Import_FogBugzSource_ProcessingStatus {
            get {
                return ResourceManager.GetString("Import_FogBugzSource_ProcessingStatus", resourceCulture);
            }
        }
        
        internal static string Import_ImportingStatus {
            get {
                return ResourceManager.GetString("Import_ImportingStatus", resourceCulture);
            }
        }
        
        internal static string Import_NamedPropertyColumn_BooleanFormat {
            get {
                return ResourceManager.GetString("Import_NamedPropertyColumn_BooleanFormat", resourceCulture);
            }
        }
        
        internal static string Import_NamedPropertyColumn_NumberFormat {
            get {
                return ResourceManager.GetString("Import_NamedPropertyColumn_NumberFormat", resourceCulture);
            }
        }
        
        internal static string Import_NamedPropertyColumn_TextFormat {
            get {
                return ResourceManager.GetString("Import_NamedPropertyColumn_TextFormat", resourceCulture);
            }
        }
        
        internal static string Import_NamedPropertyColumn_WholeNumberFormat {
            get {
                return ResourceManager.GetString("Import_NamedPropertyColumn_WholeNumberFormat", resourceCulture);
            }
        }
        
        internal static string Import_NewCustomPropertyName {
            get {
                return ResourceManager.GetString("Import_NewCustomPropertyName", resourceCulture);
            }
        }
        
        internal static string Import_ProgressDialog_Title {
            get {
                return ResourceManager.GetString("Import_ProgressDialog_Title", resourceCulture);
            }
        }
        
        internal static string Import_ReadProgressPageDescription {
            get {
                return ResourceManager.GetString("Import_ReadProgressPageDescription", resourceCulture);
            }
        }
    }
}
