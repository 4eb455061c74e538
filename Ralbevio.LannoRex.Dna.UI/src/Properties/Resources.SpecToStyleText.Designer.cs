namespace Ralbevio.LannoRex.Dna.UI.Properties {
    internal partial class Resources {
        
        internal static string Spec_DeletedPlaceholderStyleName_FallbackFormat {
            get {
                return ResourceManager.GetString("Spec_DeletedPlaceholderStyleName_FallbackFormat", resourceCulture);
            }
        }
        
        internal static string Spec_DeletedSectionsTocHeader {
            get {
                return ResourceManager.GetString("Spec_DeletedSectionsTocHeader", resourceCulture);
            }
        }
        
        internal static string Spec_DeletedTextPlaceholder {
            get {
                return ResourceManager.GetString("Spec_DeletedTextPlaceholder", resourceCulture);
            }
        }
        
        internal static string Spec_DeletedTocItemStyleName_Default {
            get {
                return ResourceManager.GetString("Spec_DeletedTocItemStyleName_Default", resourceCulture);
            }
        }
        
        internal static string Spec_DeletedTocItemStyleName_FallbackFormat {
            get {
                return ResourceManager.GetString("Spec_DeletedTocItemStyleName_FallbackFormat", resourceCulture);
            }
        }
        
        internal static string Spec_DraftWatermarkText {
            get {
                return ResourceManager.GetString("Spec_DraftWatermarkText", resourceCulture);
            }
        }
        
        internal static string Spec_LinkStyleName_Default {
            get {
                return ResourceManager.GetString("Spec_LinkStyleName_Default", resourceCulture);
            }
        }
        
        internal static string Spec_LinkStyleName_FallbackFormat {
            get {
                return ResourceManager.GetString("Spec_LinkStyleName_FallbackFormat", resourceCulture);
            }
        }
        
        internal static string Spec_LiveSpecSubtitleWithNameFormat {
            get {
                return ResourceManager.GetString("Spec_LiveSpecSubtitleWithNameFormat", resourceCulture);
            }
        }
        
        internal static string Spec_LiveSpecSubtitleWithoutName {
            get {
                return ResourceManager.GetString("Spec_LiveSpecSubtitleWithoutName", resourceCulture);
            }
        }
        
        internal static string Spec_MarkupLegend_AddedSectionText {
            get {
                return ResourceManager.GetString("Spec_MarkupLegend_AddedSectionText", resourceCulture);
            }
        }
        
        internal static string Spec_MarkupLegend_AddedText {
            get {
                return ResourceManager.GetString("Spec_MarkupLegend_AddedText", resourceCulture);
            }
        }
        
        internal static string Spec_MarkupLegend_DeletedText {
            get {
                return ResourceManager.GetString("Spec_MarkupLegend_DeletedText", resourceCulture);
            }
        }
        
        internal static string Spec_MarkupLegend_DeletedTextPlaceholder {
            get {
                return ResourceManager.GetString("Spec_MarkupLegend_DeletedTextPlaceholder", resourceCulture);
            }
        }
        
        internal static string Spec_MarkupLegend_Title {
            get {
                return ResourceManager.GetString("Spec_MarkupLegend_Title", resourceCulture);
            }
        }
        
        internal static string Spec_ProgressStatus {
            get {
                return ResourceManager.GetString("Spec_ProgressStatus", resourceCulture);
            }
        }
        
        internal static string Spec_ProjectSourceName {
            get {
                return ResourceManager.GetString("Spec_ProjectSourceName", resourceCulture);
            }
        }
        
        internal static string Spec_ProjectTitle {
            get {
                return ResourceManager.GetString("Spec_ProjectTitle", resourceCulture);
            }
        }
        
        internal static string Spec_RelatedSections_Heading {
            get {
                return ResourceManager.GetString("Spec_RelatedSections_Heading", resourceCulture);
            }
        }
        
        internal static string Spec_RelatedSections_NumberFormat {
            get {
                return ResourceManager.GetString("Spec_RelatedSections_NumberFormat", resourceCulture);
            }
        }
        
        internal static string Spec_RelatedSections_SectionFormat {
            get {
                return ResourceManager.GetString("Spec_RelatedSections_SectionFormat", resourceCulture);
            }
        }
        
        internal static string Spec_RelatedSections_UnlinkedSectionFormat {
            get {
                return ResourceManager.GetString("Spec_RelatedSections_UnlinkedSectionFormat", resourceCulture);
            }
        }
        
        internal static string Spec_RelatedSectionWithoutPageFormat {
            get {
                return ResourceManager.GetString("Spec_RelatedSectionWithoutPageFormat", resourceCulture);
            }
        }
        
        internal static string Spec_RelatedSectionWithPageFormat {
            get {
                return ResourceManager.GetString("Spec_RelatedSectionWithPageFormat", resourceCulture);
            }
        }
        
        internal static string Spec_RequirementFormat {
            get {
                return ResourceManager.GetString("Spec_RequirementFormat", resourceCulture);
            }
        }
        
        internal static string Spec_RequirementIdFormat {
            get {
                return ResourceManager.GetString("Spec_RequirementIdFormat", resourceCulture);
            }
        }
        
        internal static string Spec_SmallHeadingStyleName_Default {
            get {
                return ResourceManager.GetString("Spec_SmallHeadingStyleName_Default", resourceCulture);
            }
        }
        
        internal static string Spec_SmallHeadingStyleName_FallbackFormat {
            get {
                return ResourceManager.GetString("Spec_SmallHeadingStyleName_FallbackFormat", resourceCulture);
            }
        }
        
        internal static string Spec_SnapshotTitleFormat {
            get {
                return ResourceManager.GetString("Spec_SnapshotTitleFormat", resourceCulture);
            }
        }
        
        internal static string Spec_StructuredNumberTitleFormat {
            get {
                return ResourceManager.GetString("Spec_StructuredNumberTitleFormat", resourceCulture);
            }
        }
        
        internal static string Spec_TableOfContents {
            get {
                return ResourceManager.GetString("Spec_TableOfContents", resourceCulture);
            }
        }
        
        internal static string Spec_Title {
            get {
                return ResourceManager.GetString("Spec_Title", resourceCulture);
            }
        }
        
        internal static string Spec_TocPageNumberFormat {
            get {
                return ResourceManager.GetString("Spec_TocPageNumberFormat", resourceCulture);
            }
        }
        
        internal static string Spec_UntitledDocumentTitle {
            get {
                return ResourceManager.GetString("Spec_UntitledDocumentTitle", resourceCulture);
            }
        }
        
        internal static string Spec_VersionChangedFormat {
            get {
                return ResourceManager.GetString("Spec_VersionChangedFormat", resourceCulture);
            }
        }
        
        internal static string Spec_VersionChangesOnlyFormat {
            get {
                return ResourceManager.GetString("Spec_VersionChangesOnlyFormat", resourceCulture);
            }
        }
        
        internal static string SpecCommands_CloseDocument_Name {
            get {
                return ResourceManager.GetString("SpecCommands_CloseDocument_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ComparisonMode_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ComparisonMode_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_CreateSnapshot_Name {
            get {
                return ResourceManager.GetString("SpecCommands_CreateSnapshot_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_CustomizeText_Description {
            get {
                return ResourceManager.GetString("SpecCommands_CustomizeText_Description", resourceCulture);
            }
        }
        
        internal static string SpecCommands_CustomizeText_Name {
            get {
                return ResourceManager.GetString("SpecCommands_CustomizeText_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_EditSnapshots_Name {
            get {
                return ResourceManager.GetString("SpecCommands_EditSnapshots_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_Export_Name {
            get {
                return ResourceManager.GetString("SpecCommands_Export_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ExportAsDoc_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ExportAsDoc_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ExportAsDocx_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ExportAsDocx_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ExportAsHtm_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ExportAsHtm_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ExportAsPdf_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ExportAsPdf_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ExportAsRtf_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ExportAsRtf_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_Generate_Description {
            get {
                return ResourceManager.GetString("SpecCommands_Generate_Description", resourceCulture);
            }
        }
        
        internal static string SpecCommands_Generate_Name {
            get {
                return ResourceManager.GetString("SpecCommands_Generate_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_GenerateComparison_Description {
            get {
                return ResourceManager.GetString("SpecCommands_GenerateComparison_Description", resourceCulture);
            }
        }
        
        internal static string SpecCommands_GenerateComparison_Name {
            get {
                return ResourceManager.GetString("SpecCommands_GenerateComparison_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_GenerateComparisonFromDocument_Description {
            get {
                return ResourceManager.GetString("SpecCommands_GenerateComparisonFromDocument_Description", resourceCulture);
            }
        }
        
        internal static string SpecCommands_GenerateComparisonFromDocument_Name {
            get {
                return ResourceManager.GetString("SpecCommands_GenerateComparisonFromDocument_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_NavigateBack_Name {
            get {
                return ResourceManager.GetString("SpecCommands_NavigateBack_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_NavigateForward_Name {
            get {
                return ResourceManager.GetString("SpecCommands_NavigateForward_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_NextChange_Description {
            get {
                return ResourceManager.GetString("SpecCommands_NextChange_Description", resourceCulture);
            }
        }
        
        internal static string SpecCommands_NextChange_Name {
            get {
                return ResourceManager.GetString("SpecCommands_NextChange_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_PreviousChange_Description {
            get {
                return ResourceManager.GetString("SpecCommands_PreviousChange_Description", resourceCulture);
            }
        }
        
        internal static string SpecCommands_PreviousChange_Name {
            get {
                return ResourceManager.GetString("SpecCommands_PreviousChange_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_Print_Name {
            get {
                return ResourceManager.GetString("SpecCommands_Print_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_PrintPreview_Name {
            get {
                return ResourceManager.GetString("SpecCommands_PrintPreview_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_PublishToOrs_Name {
            get {
                return ResourceManager.GetString("SpecCommands_PublishToOrs_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_Save_Name {
            get {
                return ResourceManager.GetString("SpecCommands_Save_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_SendAsDoc_Name {
            get {
                return ResourceManager.GetString("SpecCommands_SendAsDoc_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_SendAsPdf_Name {
            get {
                return ResourceManager.GetString("SpecCommands_SendAsPdf_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_SendEmailError {
            get {
                return ResourceManager.GetString("SpecCommands_SendEmailError", resourceCulture);
            }
        }
        
        internal static string SpecCommands_SetComparisonBaseline_Name {
            get {
                return ResourceManager.GetString("SpecCommands_SetComparisonBaseline_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_SetDifferencesOnlyComparison_Name {
            get {
                return ResourceManager.GetString("SpecCommands_SetDifferencesOnlyComparison_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_SetFullComparison_Name {
            get {
                return ResourceManager.GetString("SpecCommands_SetFullComparison_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_SetSpecSource_Name {
            get {
                return ResourceManager.GetString("SpecCommands_SetSpecSource_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_SpecOptions_Description {
            get {
                return ResourceManager.GetString("SpecCommands_SpecOptions_Description", resourceCulture);
            }
        }
        
        internal static string SpecCommands_SpecOptions_Name {
            get {
                return ResourceManager.GetString("SpecCommands_SpecOptions_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_TakeSnapshot_Description {
            get {
                return ResourceManager.GetString("SpecCommands_TakeSnapshot_Description", resourceCulture);
            }
        }
        
        internal static string SpecCommands_TakeSnapshot_Name {
            get {
                return ResourceManager.GetString("SpecCommands_TakeSnapshot_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ToggleChangedRequirementsInComparison_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ToggleChangedRequirementsInComparison_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ToggleDefinedRequirements_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ToggleDefinedRequirements_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ToggleDraftWatermark_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ToggleDraftWatermark_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ToggleIncludeComparisonChangeLog_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ToggleIncludeComparisonChangeLog_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ToggleIncludeDeletedTextInComparison_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ToggleIncludeDeletedTextInComparison_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ToggleRelatedSections_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ToggleRelatedSections_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ToggleSectionPageBreaks_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ToggleSectionPageBreaks_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ToggleSnapshot_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ToggleSnapshot_Name", resourceCulture);
            }
        }
        
        internal static string SpecCommands_ToggleStructuredNumbering_Name {
            get {
                return ResourceManager.GetString("SpecCommands_ToggleStructuredNumbering_Name", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Button_AddToDictionary {
            get {
                return ResourceManager.GetString("SpellCheck_Button_AddToDictionary", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Button_Change {
            get {
                return ResourceManager.GetString("SpellCheck_Button_Change", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Button_ChangeAll {
            get {
                return ResourceManager.GetString("SpellCheck_Button_ChangeAll", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Button_Delete {
            get {
                return ResourceManager.GetString("SpellCheck_Button_Delete", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Button_DeleteAll {
            get {
                return ResourceManager.GetString("SpellCheck_Button_DeleteAll", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Button_Ignore {
            get {
                return ResourceManager.GetString("SpellCheck_Button_Ignore", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Button_IgnoreAll {
            get {
                return ResourceManager.GetString("SpellCheck_Button_IgnoreAll", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Button_MakeAutomatic {
            get {
                return ResourceManager.GetString("SpellCheck_Button_MakeAutomatic", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Button_Options {
            get {
                return ResourceManager.GetString("SpellCheck_Button_Options", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Button_Resume {
            get {
                return ResourceManager.GetString("SpellCheck_Button_Resume", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Button_Undo {
            get {
                return ResourceManager.GetString("SpellCheck_Button_Undo", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Button_UndoEdit {
            get {
                return ResourceManager.GetString("SpellCheck_Button_UndoEdit", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Complete {
            get {
                return ResourceManager.GetString("SpellCheck_Complete", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_DaDa {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_DaDa", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_DeCh {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_DeCh", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_DeDe {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_DeDe", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_ElGr {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_ElGr", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_EnAu {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_EnAu", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_EnCa {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_EnCa", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_EnGb {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_EnGb", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_EnUs {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_EnUs", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_EnUsGb {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_EnUsGb", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_EsEs {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_EsEs", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_FrFr {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_FrFr", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_ItIt {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_ItIt", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_NlNl {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_NlNl", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_NoNo {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_NoNo", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_PtBr {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_PtBr", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Dictionary_PtPt {
            get {
                return ResourceManager.GetString("SpellCheck_Dictionary_PtPt", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Menu_AddToDictionary {
            get {
                return ResourceManager.GetString("SpellCheck_Menu_AddToDictionary", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Menu_IgnoreAll {
            get {
                return ResourceManager.GetString("SpellCheck_Menu_IgnoreAll", resourceCulture);
            }
        }
        
        internal static string SpellCheck_Menu_RemoveRepeat {
            get {
                return ResourceManager.GetString("SpellCheck_Menu_RemoveRepeat", resourceCulture);
            }
        }
        
        internal static string SpellCheck_NoSuggestions {
            get {
                return ResourceManager.GetString("SpellCheck_NoSuggestions", resourceCulture);
            }
        }
        
        internal static string SpellCheck_SentenceDelimiters {
            get {
                return ResourceManager.GetString("SpellCheck_SentenceDelimiters", resourceCulture);
            }
        }
        
        internal static string Strikethrough_Double {
            get {
                return ResourceManager.GetString("Strikethrough_Double", resourceCulture);
            }
        }
        
        internal static string Strikethrough_None {
            get {
                return ResourceManager.GetString("Strikethrough_None", resourceCulture);
            }
        }
        
        internal static string Strikethrough_Single {
            get {
                return ResourceManager.GetString("Strikethrough_Single", resourceCulture);
            }
        }
        
        internal static string Style_AddStyleAction {
            get {
                return ResourceManager.GetString("Style_AddStyleAction", resourceCulture);
            }
        }
        
        internal static string Style_ConfirmDelete {
            get {
                return ResourceManager.GetString("Style_ConfirmDelete", resourceCulture);
            }
        }
        
        internal static string StyleEditor_ChangeToCharacterStyle {
            get {
                return ResourceManager.GetString("StyleEditor_ChangeToCharacterStyle", resourceCulture);
            }
        }
        
        internal static string StyleEditor_ChangeToParagraphStyle {
            get {
                return ResourceManager.GetString("StyleEditor_ChangeToParagraphStyle", resourceCulture);
            }
        }
        
        internal static string StyleText_AlignCenter {
            get {
                return ResourceManager.GetString("StyleText_AlignCenter", resourceCulture);
            }
        }
        
        internal static string StyleText_AlignJustify {
            get {
                return ResourceManager.GetString("StyleText_AlignJustify", resourceCulture);
            }
        }
        
        internal static string StyleText_AlignLeft {
            get {
                return ResourceManager.GetString("StyleText_AlignLeft", resourceCulture);
            }
        }
        
        internal static string StyleText_AlignRight {
            get {
                return ResourceManager.GetString("StyleText_AlignRight", resourceCulture);
            }
        }
        
        internal static string StyleText_AllCaps {
            get {
                return ResourceManager.GetString("StyleText_AllCaps", resourceCulture);
            }
        }
        
        internal static string StyleText_AllowHypenation {
            get {
                return ResourceManager.GetString("StyleText_AllowHypenation", resourceCulture);
            }
        }
        
        internal static string StyleText_AllowLineNumbers {
            get {
                return ResourceManager.GetString("StyleText_AllowLineNumbers", resourceCulture);
            }
        }
        
        internal static string StyleText_BackgroundColor_Auto {
            get {
                return ResourceManager.GetString("StyleText_BackgroundColor_Auto", resourceCulture);
            }
        }
        
        internal static string StyleText_Bold {
            get {
                return ResourceManager.GetString("StyleText_Bold", resourceCulture);
            }
        }
        
        internal static string StyleText_Border_All {
            get {
                return ResourceManager.GetString("StyleText_Border_All", resourceCulture);
            }
        }
        
        internal static string StyleText_Border_AllMerged {
            get {
                return ResourceManager.GetString("StyleText_Border_AllMerged", resourceCulture);
            }
        }
        
        internal static string StyleText_Border_Bottom {
            get {
                return ResourceManager.GetString("StyleText_Border_Bottom", resourceCulture);
            }
        }
        
        internal static string StyleText_Border_Left {
            get {
                return ResourceManager.GetString("StyleText_Border_Left", resourceCulture);
            }
        }
        
        internal static string StyleText_Border_None {
            get {
                return ResourceManager.GetString("StyleText_Border_None", resourceCulture);
            }
        }
        
        internal static string StyleText_Border_Right {
            get {
                return ResourceManager.GetString("StyleText_Border_Right", resourceCulture);
            }
        }
        
        internal static string StyleText_Border_Top {
            get {
                return ResourceManager.GetString("StyleText_Border_Top", resourceCulture);
            }
        }
        
        internal static string StyleText_BorderStyle_DoubleLine {
            get {
                return ResourceManager.GetString("StyleText_BorderStyle_DoubleLine", resourceCulture);
            }
        }
        
        internal static string StyleText_BorderStyle_SingleLine {
            get {
                return ResourceManager.GetString("StyleText_BorderStyle_SingleLine", resourceCulture);
            }
        }
        
        internal static string StyleText_BorderThicknessFormat {
            get {
                return ResourceManager.GetString("StyleText_BorderThicknessFormat", resourceCulture);
            }
        }
        
        internal static string StyleText_Color_Format {
            get {
                return ResourceManager.GetString("StyleText_Color_Format", resourceCulture);
            }
        }
        
        internal static string StyleText_ContinueListNumbering {
            get {
                return ResourceManager.GetString("StyleText_ContinueListNumbering", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_BackgroundColor {
            get {
                return ResourceManager.GetString("StyleText_Header_BackgroundColor", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_Baseline {
            get {
                return ResourceManager.GetString("StyleText_Header_Baseline", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_Border {
            get {
                return ResourceManager.GetString("StyleText_Header_Border", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_BorderDistance {
            get {
                return ResourceManager.GetString("StyleText_Header_BorderDistance", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_BottomSpacing {
            get {
                return ResourceManager.GetString("StyleText_Header_BottomSpacing", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_BottomSpacing_Light {
            get {
                return ResourceManager.GetString("StyleText_Header_BottomSpacing_Light", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_FirstLineIndent {
            get {
                return ResourceManager.GetString("StyleText_Header_FirstLineIndent", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_FirstListNumber {
            get {
                return ResourceManager.GetString("StyleText_Header_FirstListNumber", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_FollowingStyle {
            get {
                return ResourceManager.GetString("StyleText_Header_FollowingStyle", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_Font {
            get {
                return ResourceManager.GetString("StyleText_Header_Font", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_HangingIndent {
            get {
                return ResourceManager.GetString("StyleText_Header_HangingIndent", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_Hyphenation {
            get {
                return ResourceManager.GetString("StyleText_Header_Hyphenation", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_Indent {
            get {
                return ResourceManager.GetString("StyleText_Header_Indent", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_LeftIndent {
            get {
                return ResourceManager.GetString("StyleText_Header_LeftIndent", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_LineNumbering {
            get {
                return ResourceManager.GetString("StyleText_Header_LineNumbering", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_LineSpacing {
            get {
                return ResourceManager.GetString("StyleText_Header_LineSpacing", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_ListBulletIndent {
            get {
                return ResourceManager.GetString("StyleText_Header_ListBulletIndent", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_ListItemIndent {
            get {
                return ResourceManager.GetString("StyleText_Header_ListItemIndent", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_ListItemTotalIndent {
            get {
                return ResourceManager.GetString("StyleText_Header_ListItemTotalIndent", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_ListLevel {
            get {
                return ResourceManager.GetString("StyleText_Header_ListLevel", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_NumberingStyle {
            get {
                return ResourceManager.GetString("StyleText_Header_NumberingStyle", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_ParentStyle {
            get {
                return ResourceManager.GetString("StyleText_Header_ParentStyle", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_RightIndent {
            get {
                return ResourceManager.GetString("StyleText_Header_RightIndent", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_TabStops {
            get {
                return ResourceManager.GetString("StyleText_Header_TabStops", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_TextColor {
            get {
                return ResourceManager.GetString("StyleText_Header_TextColor", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_TopSpacing {
            get {
                return ResourceManager.GetString("StyleText_Header_TopSpacing", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_UnderlineColor {
            get {
                return ResourceManager.GetString("StyleText_Header_UnderlineColor", resourceCulture);
            }
        }
        
        internal static string StyleText_Header_WidowOrphanControl {
            get {
                return ResourceManager.GetString("StyleText_Header_WidowOrphanControl", resourceCulture);
            }
        }
        
        internal static string StyleText_HeaderFormat {
            get {
                return ResourceManager.GetString("StyleText_HeaderFormat", resourceCulture);
            }
        }
        
        internal static string StyleText_IsHidden {
            get {
                return ResourceManager.GetString("StyleText_IsHidden", resourceCulture);
            }
        }
        
        internal static string StyleText_IsKeptOnSamePage {
            get {
                return ResourceManager.GetString("StyleText_IsKeptOnSamePage", resourceCulture);
            }
        }
        
        internal static string StyleText_IsKeptWithNextParagraph {
            get {
                return ResourceManager.GetString("StyleText_IsKeptWithNextParagraph", resourceCulture);
            }
        }
        
        internal static string StyleText_IsOnTopOfPage {
            get {
                return ResourceManager.GetString("StyleText_IsOnTopOfPage", resourceCulture);
            }
        }
        
        internal static string StyleText_Italic {
            get {
                return ResourceManager.GetString("StyleText_Italic", resourceCulture);
            }
        }
        
        internal static string StyleText_ItemSeparator {
            get {
                return ResourceManager.GetString("StyleText_ItemSeparator", resourceCulture);
            }
        }
        
        internal static string StyleText_LineSpacing_AtLeastFormat {
            get {
                return ResourceManager.GetString("StyleText_LineSpacing_AtLeastFormat", resourceCulture);
            }
        }
        
        internal static string StyleText_LineSpacing_Double {
            get {
                return ResourceManager.GetString("StyleText_LineSpacing_Double", resourceCulture);
            }
        }
        
        internal static string StyleText_LineSpacing_ExactlyFormat {
            get {
                return ResourceManager.GetString("StyleText_LineSpacing_ExactlyFormat", resourceCulture);
            }
        }
        
        internal static string StyleText_LineSpacing_MultipleFormat {
            get {
                return ResourceManager.GetString("StyleText_LineSpacing_MultipleFormat", resourceCulture);
            }
        }
        
        internal static string StyleText_LineSpacing_OnePointFive {
            get {
                return ResourceManager.GetString("StyleText_LineSpacing_OnePointFive", resourceCulture);
            }
        }
        
        internal static string StyleText_LineSpacing_Single {
            get {
                return ResourceManager.GetString("StyleText_LineSpacing_Single", resourceCulture);
            }
        }
    }
}
