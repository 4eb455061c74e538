namespace Ralbevio.LannoRex.Dna.UI.Properties {
    internal partial class Resources {
        
        internal static string Import_ReadProgressPageHeader {
            get {
                return ResourceManager.GetString("Import_ReadProgressPageHeader", resourceCulture);
            }
        }
        
        internal static string Import_ResultSummary_AddedFormat {
            get {
                return ResourceManager.GetString("Import_ResultSummary_AddedFormat", resourceCulture);
            }
        }
        
        internal static string Import_ResultSummary_ConvertedFormat {
            get {
                return ResourceManager.GetString("Import_ResultSummary_ConvertedFormat", resourceCulture);
            }
        }
        
        internal static string Import_ResultSummary_FallbackCountFormat {
            get {
                return ResourceManager.GetString("Import_ResultSummary_FallbackCountFormat", resourceCulture);
            }
        }
        
        internal static string Import_ResultSummary_FilteredFormat {
            get {
                return ResourceManager.GetString("Import_ResultSummary_FilteredFormat", resourceCulture);
            }
        }
        
        internal static string Import_ResultSummary_SkippedFormat {
            get {
                return ResourceManager.GetString("Import_ResultSummary_SkippedFormat", resourceCulture);
            }
        }
        
        internal static string Import_ResultSummary_UpdatedFormat {
            get {
                return ResourceManager.GetString("Import_ResultSummary_UpdatedFormat", resourceCulture);
            }
        }
        
        internal static string Import_SharepointMultiChoiceSeparator {
            get {
                return ResourceManager.GetString("Import_SharepointMultiChoiceSeparator", resourceCulture);
            }
        }
        
        internal static string Import_SharepointSource_AnalyzingStatus {
            get {
                return ResourceManager.GetString("Import_SharepointSource_AnalyzingStatus", resourceCulture);
            }
        }
        
        internal static string Import_SharepointSource_DownloadingStatus {
            get {
                return ResourceManager.GetString("Import_SharepointSource_DownloadingStatus", resourceCulture);
            }
        }
        
        internal static string Import_SharepointSource_ProcessingStatus {
            get {
                return ResourceManager.GetString("Import_SharepointSource_ProcessingStatus", resourceCulture);
            }
        }
        
        internal static string Import_TransactionName {
            get {
                return ResourceManager.GetString("Import_TransactionName", resourceCulture);
            }
        }
        
        internal static string Import_WizardTitle {
            get {
                return ResourceManager.GetString("Import_WizardTitle", resourceCulture);
            }
        }
        
        internal static string ImportColumn_CustomBoolean_Name {
            get {
                return ResourceManager.GetString("ImportColumn_CustomBoolean_Name", resourceCulture);
            }
        }
        
        internal static string ImportColumn_CustomNumber_Name {
            get {
                return ResourceManager.GetString("ImportColumn_CustomNumber_Name", resourceCulture);
            }
        }
        
        internal static string ImportColumn_CustomText_Name {
            get {
                return ResourceManager.GetString("ImportColumn_CustomText_Name", resourceCulture);
            }
        }
        
        internal static string ImportColumn_CustomWholeNumber_Name {
            get {
                return ResourceManager.GetString("ImportColumn_CustomWholeNumber_Name", resourceCulture);
            }
        }
        
        internal static string ImportColumn_Description_Name {
            get {
                return ResourceManager.GetString("ImportColumn_Description_Name", resourceCulture);
            }
        }
        
        internal static string ImportColumn_Effort_Name {
            get {
                return ResourceManager.GetString("ImportColumn_Effort_Name", resourceCulture);
            }
        }
        
        internal static string ImportColumn_IsDefined_Name {
            get {
                return ResourceManager.GetString("ImportColumn_IsDefined_Name", resourceCulture);
            }
        }
        
        internal static string ImportColumn_Name_Name {
            get {
                return ResourceManager.GetString("ImportColumn_Name_Name", resourceCulture);
            }
        }
        
        internal static string ImportColumn_None_Name {
            get {
                return ResourceManager.GetString("ImportColumn_None_Name", resourceCulture);
            }
        }
        
        internal static string ImportColumn_Priority_Name {
            get {
                return ResourceManager.GetString("ImportColumn_Priority_Name", resourceCulture);
            }
        }
        
        internal static string ImportColumn_RequirementType_Name {
            get {
                return ResourceManager.GetString("ImportColumn_RequirementType_Name", resourceCulture);
            }
        }
        
        internal static string ImportColumn_Risk_Name {
            get {
                return ResourceManager.GetString("ImportColumn_Risk_Name", resourceCulture);
            }
        }
        
        internal static string ImportColumnFilterOperator_AtLeast {
            get {
                return ResourceManager.GetString("ImportColumnFilterOperator_AtLeast", resourceCulture);
            }
        }
        
        internal static string ImportColumnFilterOperator_AtMost {
            get {
                return ResourceManager.GetString("ImportColumnFilterOperator_AtMost", resourceCulture);
            }
        }
        
        internal static string ImportColumnFilterOperator_Between {
            get {
                return ResourceManager.GetString("ImportColumnFilterOperator_Between", resourceCulture);
            }
        }
        
        internal static string ImportColumnFilterOperator_Contains {
            get {
                return ResourceManager.GetString("ImportColumnFilterOperator_Contains", resourceCulture);
            }
        }
        
        internal static string ImportColumnFilterOperator_EndsWith {
            get {
                return ResourceManager.GetString("ImportColumnFilterOperator_EndsWith", resourceCulture);
            }
        }
        
        internal static string ImportColumnFilterOperator_Equals {
            get {
                return ResourceManager.GetString("ImportColumnFilterOperator_Equals", resourceCulture);
            }
        }
        
        internal static string ImportColumnFilterOperator_GreaterThan {
            get {
                return ResourceManager.GetString("ImportColumnFilterOperator_GreaterThan", resourceCulture);
            }
        }
        
        internal static string ImportColumnFilterOperator_LessThan {
            get {
                return ResourceManager.GetString("ImportColumnFilterOperator_LessThan", resourceCulture);
            }
        }
        
        internal static string ImportColumnFilterOperator_None {
            get {
                return ResourceManager.GetString("ImportColumnFilterOperator_None", resourceCulture);
            }
        }
        
        internal static string ImportColumnFilterOperator_StartsWith {
            get {
                return ResourceManager.GetString("ImportColumnFilterOperator_StartsWith", resourceCulture);
            }
        }
        
        internal static string ImportColumnFilterType_DateTime {
            get {
                return ResourceManager.GetString("ImportColumnFilterType_DateTime", resourceCulture);
            }
        }
        
        internal static string ImportColumnFilterType_Decimal {
            get {
                return ResourceManager.GetString("ImportColumnFilterType_Decimal", resourceCulture);
            }
        }
        
        internal static string ImportColumnFilterType_None {
            get {
                return ResourceManager.GetString("ImportColumnFilterType_None", resourceCulture);
            }
        }
        
        internal static string ImportColumnFilterType_Text {
            get {
                return ResourceManager.GetString("ImportColumnFilterType_Text", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotChangeParentOfActiveStyle {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotChangeParentOfActiveStyle", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotConvertDefaultColorInfo {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotConvertDefaultColorInfo", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotConvertSystemColorToInfo {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotConvertSystemColorToInfo", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotEnumerateChangedCollection {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotEnumerateChangedCollection", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotReplacePresetGridSetup {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotReplacePresetGridSetup", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotResetOperationInProgress {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotResetOperationInProgress", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotSearchWithoutResetting {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotSearchWithoutResetting", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotSetBothStyleAndFacade {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotSetBothStyleAndFacade", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotSetTextAndFormattedText {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotSetTextAndFormattedText", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ContextMissingProject {
            get {
                return ResourceManager.GetString("InvalidOperationException_ContextMissingProject", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_IllegalNavigation {
            get {
                return ResourceManager.GetString("InvalidOperationException_IllegalNavigation", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ImportCannotAccessFogBugzApi {
            get {
                return ResourceManager.GetString("InvalidOperationException_ImportCannotAccessFogBugzApi", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ImportCannotLogOnToFogBugz {
            get {
                return ResourceManager.GetString("InvalidOperationException_ImportCannotLogOnToFogBugz", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ImportCannotLogOnToSharepoint {
            get {
                return ResourceManager.GetString("InvalidOperationException_ImportCannotLogOnToSharepoint", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ImportCannotLogOnToSharepoint_BadPassword {
            get {
                return ResourceManager.GetString("InvalidOperationException_ImportCannotLogOnToSharepoint_BadPassword", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ImportCannotLogOnToSharepoint_NotUsingForms {
            get {
                return ResourceManager.GetString("InvalidOperationException_ImportCannotLogOnToSharepoint_NotUsingForms", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ImportCannotReadFogBugzProjectList {
            get {
                return ResourceManager.GetString("InvalidOperationException_ImportCannotReadFogBugzProjectList", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ImportFoundIncompatibleFogBugz {
            get {
                return ResourceManager.GetString("InvalidOperationException_ImportFoundIncompatibleFogBugz", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InternalizeStyleNameProjectMismatch {
            get {
                return ResourceManager.GetString("InvalidOperationException_InternalizeStyleNameProjectMismatch", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InvalidContextForColumnFixWizard {
            get {
                return ResourceManager.GetString("InvalidOperationException_InvalidContextForColumnFixWizard", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InvalidDefaultForImportedColumn {
            get {
                return ResourceManager.GetString("InvalidOperationException_InvalidDefaultForImportedColumn", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InvalidIndexForRequirement {
            get {
                return ResourceManager.GetString("InvalidOperationException_InvalidIndexForRequirement", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InvalidRequirementProperty {
            get {
                return ResourceManager.GetString("InvalidOperationException_InvalidRequirementProperty", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InvalidVersion {
            get {
                return ResourceManager.GetString("InvalidOperationException_InvalidVersion", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ItemIsLocked {
            get {
                return ResourceManager.GetString("InvalidOperationException_ItemIsLocked", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_MissingDocumentTargetName {
            get {
                return ResourceManager.GetString("InvalidOperationException_MissingDocumentTargetName", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_MovedItemNotFound {
            get {
                return ResourceManager.GetString("InvalidOperationException_MovedItemNotFound", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_NoPaneCreatedByCreator {
            get {
                return ResourceManager.GetString("InvalidOperationException_NoPaneCreatedByCreator", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ProjectMismatch {
            get {
                return ResourceManager.GetString("InvalidOperationException_ProjectMismatch", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_RemovedItemNotFound {
            get {
                return ResourceManager.GetString("InvalidOperationException_RemovedItemNotFound", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ReplacedItemNotFound {
            get {
                return ResourceManager.GetString("InvalidOperationException_ReplacedItemNotFound", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_SerialDocumentViewClosed {
            get {
                return ResourceManager.GetString("InvalidOperationException_SerialDocumentViewClosed", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_TextControlMissingFromAnnotator {
            get {
                return ResourceManager.GetString("InvalidOperationException_TextControlMissingFromAnnotator", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_VersionProjectDoesNotMatchGeneratorProject {
            get {
                return ResourceManager.GetString("InvalidOperationException_VersionProjectDoesNotMatchGeneratorProject", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_WrapperLocked {
            get {
                return ResourceManager.GetString("InvalidOperationException_WrapperLocked", resourceCulture);
            }
        }
        
        internal static string License_TrialExpired {
            get {
                return ResourceManager.GetString("License_TrialExpired", resourceCulture);
            }
        }
        
        internal static string Licensing_UnlicensedFormat {
            get {
                return ResourceManager.GetString("Licensing_UnlicensedFormat", resourceCulture);
            }
        }
        
        internal static string Licensing_Unsuccessful {
            get {
                return ResourceManager.GetString("Licensing_Unsuccessful", resourceCulture);
            }
        }
        
        internal static string List_ChangeLevel {
            get {
                return ResourceManager.GetString("List_ChangeLevel", resourceCulture);
            }
        }
        
        internal static string List_LevelFormat {
            get {
                return ResourceManager.GetString("List_LevelFormat", resourceCulture);
            }
        }
        
        internal static string ListGallery_ListStyleCategory {
            get {
                return ResourceManager.GetString("ListGallery_ListStyleCategory", resourceCulture);
            }
        }
        
        internal static string MeasureUpDown_InchesFormatFormat {
            get {
                return ResourceManager.GetString("MeasureUpDown_InchesFormatFormat", resourceCulture);
            }
        }
        
        internal static string MeasureUpDown_InchesRegexFormat {
            get {
                return ResourceManager.GetString("MeasureUpDown_InchesRegexFormat", resourceCulture);
            }
        }
        
        internal static string MeasureUpDown_NoFormatFormat {
            get {
                return ResourceManager.GetString("MeasureUpDown_NoFormatFormat", resourceCulture);
            }
        }
        
        internal static string MeasureUpDown_NumberRegexFormat {
            get {
                return ResourceManager.GetString("MeasureUpDown_NumberRegexFormat", resourceCulture);
            }
        }
        
        internal static string MeasureUpDown_NumberRegexPart {
            get {
                return ResourceManager.GetString("MeasureUpDown_NumberRegexPart", resourceCulture);
            }
        }
        
        internal static string MeasureUpDown_PointsFormatFormat {
            get {
                return ResourceManager.GetString("MeasureUpDown_PointsFormatFormat", resourceCulture);
            }
        }
        
        internal static string MeasureUpDown_PointsRegexFormat {
            get {
                return ResourceManager.GetString("MeasureUpDown_PointsRegexFormat", resourceCulture);
            }
        }
        
        internal static string MeasureUpDown_TwipsFormatFormat {
            get {
                return ResourceManager.GetString("MeasureUpDown_TwipsFormatFormat", resourceCulture);
            }
        }
        
        internal static string MeasureUpDown_TwipsRegexFormat {
            get {
                return ResourceManager.GetString("MeasureUpDown_TwipsRegexFormat", resourceCulture);
            }
        }
        
        internal static string MeasureUpDown_ValueFormatFormat {
            get {
                return ResourceManager.GetString("MeasureUpDown_ValueFormatFormat", resourceCulture);
            }
        }
        
        internal static string Message_SavePrompt {
            get {
                return ResourceManager.GetString("Message_SavePrompt", resourceCulture);
            }
        }
        
        internal static string Navigation_CategorizedCategory {
            get {
                return ResourceManager.GetString("Navigation_CategorizedCategory", resourceCulture);
            }
        }
        
        internal static string Navigation_CategorizedEmpty {
            get {
                return ResourceManager.GetString("Navigation_CategorizedEmpty", resourceCulture);
            }
        }
        
        internal static string Navigation_CategorizedRequirement {
            get {
                return ResourceManager.GetString("Navigation_CategorizedRequirement", resourceCulture);
            }
        }
        
        internal static string Navigation_CategorizedSection {
            get {
                return ResourceManager.GetString("Navigation_CategorizedSection", resourceCulture);
            }
        }
        
        internal static string Navigation_CategorizedSectionCategory {
            get {
                return ResourceManager.GetString("Navigation_CategorizedSectionCategory", resourceCulture);
            }
        }
        
        internal static string Navigation_EditVersion {
            get {
                return ResourceManager.GetString("Navigation_EditVersion", resourceCulture);
            }
        }
        
        internal static string Navigation_FlatEmpty {
            get {
                return ResourceManager.GetString("Navigation_FlatEmpty", resourceCulture);
            }
        }
        
        internal static string Navigation_GlobalRequirementSearch {
            get {
                return ResourceManager.GetString("Navigation_GlobalRequirementSearch", resourceCulture);
            }
        }
        
        internal static string Navigation_Requirement {
            get {
                return ResourceManager.GetString("Navigation_Requirement", resourceCulture);
            }
        }
        
        internal static string Navigation_SectionEditorVersion {
            get {
                return ResourceManager.GetString("Navigation_SectionEditorVersion", resourceCulture);
            }
        }
        
        internal static string Navigation_SectionRevision {
            get {
                return ResourceManager.GetString("Navigation_SectionRevision", resourceCulture);
            }
        }
        
        internal static string Navigation_VersionAbstract {
            get {
                return ResourceManager.GetString("Navigation_VersionAbstract", resourceCulture);
            }
        }
        
        internal static string NavigationCommands_Back_Description {
            get {
                return ResourceManager.GetString("NavigationCommands_Back_Description", resourceCulture);
            }
        }
        
        internal static string NavigationCommands_Back_Name {
            get {
                return ResourceManager.GetString("NavigationCommands_Back_Name", resourceCulture);
            }
        }
        
        internal static string NavigationCommands_Forward_Description {
            get {
                return ResourceManager.GetString("NavigationCommands_Forward_Description", resourceCulture);
            }
        }
        
        internal static string NavigationCommands_Forward_Name {
            get {
                return ResourceManager.GetString("NavigationCommands_Forward_Name", resourceCulture);
            }
        }
        
        internal static string NumberedListFirstItem_CardinalText {
            get {
                return ResourceManager.GetString("NumberedListFirstItem_CardinalText", resourceCulture);
            }
        }
        
        internal static string NumberedListFirstItem_Decimal {
            get {
                return ResourceManager.GetString("NumberedListFirstItem_Decimal", resourceCulture);
            }
        }
        
        internal static string NumberedListFirstItem_DecimalWithLeadingZero {
            get {
                return ResourceManager.GetString("NumberedListFirstItem_DecimalWithLeadingZero", resourceCulture);
            }
        }
        
        internal static string NumberedListFirstItem_DefaultOrUnknown {
            get {
                return ResourceManager.GetString("NumberedListFirstItem_DefaultOrUnknown", resourceCulture);
            }
        }
        
        internal static string NumberedListFirstItem_Hexadecimal {
            get {
                return ResourceManager.GetString("NumberedListFirstItem_Hexadecimal", resourceCulture);
            }
        }
        
        internal static string NumberedListFirstItem_LowerCyrillic {
            get {
                return ResourceManager.GetString("NumberedListFirstItem_LowerCyrillic", resourceCulture);
            }
        }
        
        internal static string NumberedListFirstItem_LowerLetter {
            get {
                return ResourceManager.GetString("NumberedListFirstItem_LowerLetter", resourceCulture);
            }
        }
        
        internal static string NumberedListFirstItem_LowerRomanNumeral {
            get {
                return ResourceManager.GetString("NumberedListFirstItem_LowerRomanNumeral", resourceCulture);
            }
        }
        
        internal static string NumberedListFirstItem_Ordinal {
            get {
                return ResourceManager.GetString("NumberedListFirstItem_Ordinal", resourceCulture);
            }
        }
        
        internal static string NumberedListFirstItem_OrdinalText {
            get {
                return ResourceManager.GetString("NumberedListFirstItem_OrdinalText", resourceCulture);
            }
        }
        
        internal static string NumberedListFirstItem_UpperCyrillic {
            get {
                return ResourceManager.GetString("NumberedListFirstItem_UpperCyrillic", resourceCulture);
            }
        }
        
        internal static string NumberedListFirstItem_UpperLetter {
            get {
                return ResourceManager.GetString("NumberedListFirstItem_UpperLetter", resourceCulture);
            }
        }
        
        internal static string NumberedListFirstItem_UpperRomanNumeral {
            get {
                return ResourceManager.GetString("NumberedListFirstItem_UpperRomanNumeral", resourceCulture);
            }
        }
        
        internal static string NumberingGallery_LibraryCategory {
            get {
                return ResourceManager.GetString("NumberingGallery_LibraryCategory", resourceCulture);
            }
        }
        
        internal static string NumberingGallery_None {
            get {
                return ResourceManager.GetString("NumberingGallery_None", resourceCulture);
            }
        }
        
        internal static string NumberingGallery_RecentCategory {
            get {
                return ResourceManager.GetString("NumberingGallery_RecentCategory", resourceCulture);
            }
        }
        
        internal static string OnlineReviewCommands_Config_Description {
            get {
                return ResourceManager.GetString("OnlineReviewCommands_Config_Description", resourceCulture);
            }
        }
        
        internal static string OnlineReviewCommands_Config_Name {
            get {
                return ResourceManager.GetString("OnlineReviewCommands_Config_Name", resourceCulture);
            }
        }
        
        internal static string OnlineReviewCommands_End_Description {
            get {
                return ResourceManager.GetString("OnlineReviewCommands_End_Description", resourceCulture);
            }
        }
        
        internal static string OnlineReviewCommands_End_Name {
            get {
                return ResourceManager.GetString("OnlineReviewCommands_End_Name", resourceCulture);
            }
        }
        
        internal static string OnlineReviewCommands_Extend_Description {
            get {
                return ResourceManager.GetString("OnlineReviewCommands_Extend_Description", resourceCulture);
            }
        }
        
        internal static string OnlineReviewCommands_Extend_Name {
            get {
                return ResourceManager.GetString("OnlineReviewCommands_Extend_Name", resourceCulture);
            }
        }
        
        internal static string OnlineReviewCommands_Invite_Description {
            get {
                return ResourceManager.GetString("OnlineReviewCommands_Invite_Description", resourceCulture);
            }
        }
        
        internal static string OnlineReviewCommands_Invite_Name {
            get {
                return ResourceManager.GetString("OnlineReviewCommands_Invite_Name", resourceCulture);
            }
        }
        
        internal static string PaperSize_BusinessCard {
            get {
                return ResourceManager.GetString("PaperSize_BusinessCard", resourceCulture);
            }
        }
        
        internal static string PaperSize_CreditCard {
            get {
                return ResourceManager.GetString("PaperSize_CreditCard", resourceCulture);
            }
        }
        
        internal static string PaperSize_Custom {
            get {
                return ResourceManager.GetString("PaperSize_Custom", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA0 {
            get {
                return ResourceManager.GetString("PaperSize_ISOA0", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA1 {
            get {
                return ResourceManager.GetString("PaperSize_ISOA1", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA10 {
            get {
                return ResourceManager.GetString("PaperSize_ISOA10", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA2 {
            get {
                return ResourceManager.GetString("PaperSize_ISOA2", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA3 {
            get {
                return ResourceManager.GetString("PaperSize_ISOA3", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA3Extra {
            get {
                return ResourceManager.GetString("PaperSize_ISOA3Extra", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA3Rotated {
            get {
                return ResourceManager.GetString("PaperSize_ISOA3Rotated", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA4 {
            get {
                return ResourceManager.GetString("PaperSize_ISOA4", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA4Extra {
            get {
                return ResourceManager.GetString("PaperSize_ISOA4Extra", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA4Rotated {
            get {
                return ResourceManager.GetString("PaperSize_ISOA4Rotated", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA5 {
            get {
                return ResourceManager.GetString("PaperSize_ISOA5", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA5Extra {
            get {
                return ResourceManager.GetString("PaperSize_ISOA5Extra", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA5Rotated {
            get {
                return ResourceManager.GetString("PaperSize_ISOA5Rotated", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA6 {
            get {
                return ResourceManager.GetString("PaperSize_ISOA6", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA6Rotated {
            get {
                return ResourceManager.GetString("PaperSize_ISOA6Rotated", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA7 {
            get {
                return ResourceManager.GetString("PaperSize_ISOA7", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA8 {
            get {
                return ResourceManager.GetString("PaperSize_ISOA8", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOA9 {
            get {
                return ResourceManager.GetString("PaperSize_ISOA9", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOB0 {
            get {
                return ResourceManager.GetString("PaperSize_ISOB0", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOB1 {
            get {
                return ResourceManager.GetString("PaperSize_ISOB1", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOB10 {
            get {
                return ResourceManager.GetString("PaperSize_ISOB10", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOB2 {
            get {
                return ResourceManager.GetString("PaperSize_ISOB2", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOB3 {
            get {
                return ResourceManager.GetString("PaperSize_ISOB3", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOB4 {
            get {
                return ResourceManager.GetString("PaperSize_ISOB4", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOB4Envelope {
            get {
                return ResourceManager.GetString("PaperSize_ISOB4Envelope", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOB5Envelope {
            get {
                return ResourceManager.GetString("PaperSize_ISOB5Envelope", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOB5Extra {
            get {
                return ResourceManager.GetString("PaperSize_ISOB5Extra", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOB7 {
            get {
                return ResourceManager.GetString("PaperSize_ISOB7", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOB8 {
            get {
                return ResourceManager.GetString("PaperSize_ISOB8", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOB9 {
            get {
                return ResourceManager.GetString("PaperSize_ISOB9", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC0 {
            get {
                return ResourceManager.GetString("PaperSize_ISOC0", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC1 {
            get {
                return ResourceManager.GetString("PaperSize_ISOC1", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC10 {
            get {
                return ResourceManager.GetString("PaperSize_ISOC10", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC2 {
            get {
                return ResourceManager.GetString("PaperSize_ISOC2", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC3 {
            get {
                return ResourceManager.GetString("PaperSize_ISOC3", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC3Envelope {
            get {
                return ResourceManager.GetString("PaperSize_ISOC3Envelope", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC4 {
            get {
                return ResourceManager.GetString("PaperSize_ISOC4", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC4Envelope {
            get {
                return ResourceManager.GetString("PaperSize_ISOC4Envelope", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC5 {
            get {
                return ResourceManager.GetString("PaperSize_ISOC5", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC5Envelope {
            get {
                return ResourceManager.GetString("PaperSize_ISOC5Envelope", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC6 {
            get {
                return ResourceManager.GetString("PaperSize_ISOC6", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC6C5Envelope {
            get {
                return ResourceManager.GetString("PaperSize_ISOC6C5Envelope", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC6Envelope {
            get {
                return ResourceManager.GetString("PaperSize_ISOC6Envelope", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC7 {
            get {
                return ResourceManager.GetString("PaperSize_ISOC7", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC8 {
            get {
                return ResourceManager.GetString("PaperSize_ISOC8", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOC9 {
            get {
                return ResourceManager.GetString("PaperSize_ISOC9", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISODLEnvelope {
            get {
                return ResourceManager.GetString("PaperSize_ISODLEnvelope", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISODLEnvelopeRotated {
            get {
                return ResourceManager.GetString("PaperSize_ISODLEnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string PaperSize_ISOSRA3 {
            get {
                return ResourceManager.GetString("PaperSize_ISOSRA3", resourceCulture);
            }
        }
        
        internal static string PaperSize_Japan2LPhoto {
            get {
                return ResourceManager.GetString("PaperSize_Japan2LPhoto", resourceCulture);
            }
        }
        
        internal static string PaperSize_JapanChou3Envelope {
            get {
                return ResourceManager.GetString("PaperSize_JapanChou3Envelope", resourceCulture);
            }
        }
    }
}
