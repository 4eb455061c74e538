namespace Ralbevio.LannoRex.Dna.UI.Properties {
    internal partial class Resources {
        
        internal static string ProjectCommands_GenerateRequirementReport_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_GenerateRequirementReport_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_GenerateRequirementReport_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_GenerateRequirementReport_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_GlobalRequirementSearch_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_GlobalRequirementSearch_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_GlobalRequirementSearch_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_GlobalRequirementSearch_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_GoToRequirement_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_GoToRequirement_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_GoToRequirement_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_GoToRequirement_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_Import_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_Import_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_Import_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_Import_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_ImportSetup_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_ImportSetup_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_ImportSetup_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_ImportSetup_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_ManageGridSetups_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_ManageGridSetups_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_NavigateTo_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_NavigateTo_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_OpenSelectedItem_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_OpenSelectedItem_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_Properties_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_Properties_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_Properties_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_Properties_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_Redo_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_Redo_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_RedoTo_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_RedoTo_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_RemoveRequirementFromSection_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_RemoveRequirementFromSection_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_RemoveRequirementFromSection_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_RemoveRequirementFromSection_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_RemoveSection_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_RemoveSection_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_RemoveSection_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_RemoveSection_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_SaveCurrentGridSetup_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_SaveCurrentGridSetup_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_SaveCurrentGridSetupAs_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_SaveCurrentGridSetupAs_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_SectionEditor_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_SectionEditor_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_SectionEditor_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_SectionEditor_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_SectionProperties_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_SectionProperties_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_SectionProperties_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_SectionProperties_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_SelectCategory_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_SelectCategory_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_SelectedItemProperties_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_SelectedItemProperties_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_SelectedItemProperties_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_SelectedItemProperties_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_SetSpecificGridSetup_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_SetSpecificGridSetup_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_ToggleHideShippedVersions_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_ToggleHideShippedVersions_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_ToggleRequirementIsDefined {
            get {
                return ResourceManager.GetString("ProjectCommands_ToggleRequirementIsDefined", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_ToggleShowingAllSections_Description {
            get {
                return ResourceManager.GetString("ProjectCommands_ToggleShowingAllSections_Description", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_ToggleShowingAllSections_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_ToggleShowingAllSections_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_Undo_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_Undo_Name", resourceCulture);
            }
        }
        
        internal static string ProjectCommands_UndoTo_Name {
            get {
                return ResourceManager.GetString("ProjectCommands_UndoTo_Name", resourceCulture);
            }
        }
        
        internal static string ProjectExplorerTree_CategoryToolTip_CompletedCountFormat {
            get {
                return ResourceManager.GetString("ProjectExplorerTree_CategoryToolTip_CompletedCountFormat", resourceCulture);
            }
        }
        
        internal static string ProjectExplorerTree_CategoryToolTip_Header {
            get {
                return ResourceManager.GetString("ProjectExplorerTree_CategoryToolTip_Header", resourceCulture);
            }
        }
        
        internal static string ProjectExplorerTree_CategoryToolTip_RequirementCountFormat {
            get {
                return ResourceManager.GetString("ProjectExplorerTree_CategoryToolTip_RequirementCountFormat", resourceCulture);
            }
        }
        
        internal static string ProjectExplorerTree_DeleteSnapshotWarning {
            get {
                return ResourceManager.GetString("ProjectExplorerTree_DeleteSnapshotWarning", resourceCulture);
            }
        }
        
        internal static string ProjectExplorerTree_DropCategories {
            get {
                return ResourceManager.GetString("ProjectExplorerTree_DropCategories", resourceCulture);
            }
        }
        
        internal static string ProjectExplorerTree_DropRequirementsOntoCategory {
            get {
                return ResourceManager.GetString("ProjectExplorerTree_DropRequirementsOntoCategory", resourceCulture);
            }
        }
        
        internal static string ProjectExplorerTree_DropRequirementsOntoSection {
            get {
                return ResourceManager.GetString("ProjectExplorerTree_DropRequirementsOntoSection", resourceCulture);
            }
        }
        
        internal static string ProjectExplorerTree_DropSections {
            get {
                return ResourceManager.GetString("ProjectExplorerTree_DropSections", resourceCulture);
            }
        }
        
        internal static string ProjectExplorerTree_GenerateComparisonFromItemFormat {
            get {
                return ResourceManager.GetString("ProjectExplorerTree_GenerateComparisonFromItemFormat", resourceCulture);
            }
        }
        
        internal static string ProjectExplorerTree_GenerateComparisonFromProject {
            get {
                return ResourceManager.GetString("ProjectExplorerTree_GenerateComparisonFromProject", resourceCulture);
            }
        }
        
        internal static string ProjectExplorerTree_GenerateSpec {
            get {
                return ResourceManager.GetString("ProjectExplorerTree_GenerateSpec", resourceCulture);
            }
        }
        
        internal static string ProjectExplorerTree_GenerateSpecForSnapshotFormat {
            get {
                return ResourceManager.GetString("ProjectExplorerTree_GenerateSpecForSnapshotFormat", resourceCulture);
            }
        }
        
        internal static string ProjectExplorerTree_Title {
            get {
                return ResourceManager.GetString("ProjectExplorerTree_Title", resourceCulture);
            }
        }
        
        internal static string ProjectVersion_DefaultFormat {
            get {
                return ResourceManager.GetString("ProjectVersion_DefaultFormat", resourceCulture);
            }
        }
        
        internal static string Redo_ActionCountFormat {
            get {
                return ResourceManager.GetString("Redo_ActionCountFormat", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap RedX {
            get {
                object obj = ResourceManager.GetObject("RedX", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string RelatedRequirementList_DefiningRequirementDescription {
            get {
                return ResourceManager.GetString("RelatedRequirementList_DefiningRequirementDescription", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementList_DefiningRequirementNotInSectionAnnotation {
            get {
                return ResourceManager.GetString("RelatedRequirementList_DefiningRequirementNotInSectionAnnotation", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementList_NoDefiningRequirementDescription {
            get {
                return ResourceManager.GetString("RelatedRequirementList_NoDefiningRequirementDescription", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementList_NoRequirement {
            get {
                return ResourceManager.GetString("RelatedRequirementList_NoRequirement", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementList_RequirementIsExplicit {
            get {
                return ResourceManager.GetString("RelatedRequirementList_RequirementIsExplicit", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementList_RequirementIsImplicit {
            get {
                return ResourceManager.GetString("RelatedRequirementList_RequirementIsImplicit", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementList_RequirementIsRemoved {
            get {
                return ResourceManager.GetString("RelatedRequirementList_RequirementIsRemoved", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementList_RequirementNotInVersion {
            get {
                return ResourceManager.GetString("RelatedRequirementList_RequirementNotInVersion", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementsCommands_ClearDefining_Description {
            get {
                return ResourceManager.GetString("RelatedRequirementsCommands_ClearDefining_Description", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementsCommands_ClearDefining_Name {
            get {
                return ResourceManager.GetString("RelatedRequirementsCommands_ClearDefining_Name", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementsCommands_MarkAsDefined_Description {
            get {
                return ResourceManager.GetString("RelatedRequirementsCommands_MarkAsDefined_Description", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementsCommands_MarkAsDefined_Description_Clear {
            get {
                return ResourceManager.GetString("RelatedRequirementsCommands_MarkAsDefined_Description_Clear", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementsCommands_MarkAsDefined_Name {
            get {
                return ResourceManager.GetString("RelatedRequirementsCommands_MarkAsDefined_Name", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementsCommands_MarkAsDefined_Name_Clear {
            get {
                return ResourceManager.GetString("RelatedRequirementsCommands_MarkAsDefined_Name_Clear", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementsCommands_RemoveRequirement_Description {
            get {
                return ResourceManager.GetString("RelatedRequirementsCommands_RemoveRequirement_Description", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementsCommands_RemoveRequirement_Name {
            get {
                return ResourceManager.GetString("RelatedRequirementsCommands_RemoveRequirement_Name", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementsCommands_SwitchDefining_Description {
            get {
                return ResourceManager.GetString("RelatedRequirementsCommands_SwitchDefining_Description", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementsCommands_SwitchDefining_Name {
            get {
                return ResourceManager.GetString("RelatedRequirementsCommands_SwitchDefining_Name", resourceCulture);
            }
        }
        
        internal static string RelatedRequirementsPane_Title {
            get {
                return ResourceManager.GetString("RelatedRequirementsPane_Title", resourceCulture);
            }
        }
        
        internal static string ReplaceAll_CountFormat {
            get {
                return ResourceManager.GetString("ReplaceAll_CountFormat", resourceCulture);
            }
        }
        
        internal static string ReplaceAll_NoneFound {
            get {
                return ResourceManager.GetString("ReplaceAll_NoneFound", resourceCulture);
            }
        }
        
        internal static string Replacement_AuthorName {
            get {
                return ResourceManager.GetString("Replacement_AuthorName", resourceCulture);
            }
        }
        
        internal static string Replacement_AuthorName_Description {
            get {
                return ResourceManager.GetString("Replacement_AuthorName_Description", resourceCulture);
            }
        }
        
        internal static string Replacement_ComparisonName {
            get {
                return ResourceManager.GetString("Replacement_ComparisonName", resourceCulture);
            }
        }
        
        internal static string Replacement_ComparisonName_Description {
            get {
                return ResourceManager.GetString("Replacement_ComparisonName_Description", resourceCulture);
            }
        }
        
        internal static string Replacement_ConditionalComparison {
            get {
                return ResourceManager.GetString("Replacement_ConditionalComparison", resourceCulture);
            }
        }
        
        internal static string Replacement_ConditionalSingle {
            get {
                return ResourceManager.GetString("Replacement_ConditionalSingle", resourceCulture);
            }
        }
        
        internal static string Replacement_DateLong {
            get {
                return ResourceManager.GetString("Replacement_DateLong", resourceCulture);
            }
        }
        
        internal static string Replacement_DateLong_Description {
            get {
                return ResourceManager.GetString("Replacement_DateLong_Description", resourceCulture);
            }
        }
        
        internal static string Replacement_DateShort {
            get {
                return ResourceManager.GetString("Replacement_DateShort", resourceCulture);
            }
        }
        
        internal static string Replacement_DateShort_Description {
            get {
                return ResourceManager.GetString("Replacement_DateShort_Description", resourceCulture);
            }
        }
        
        internal static string Replacement_FileName {
            get {
                return ResourceManager.GetString("Replacement_FileName", resourceCulture);
            }
        }
        
        internal static string Replacement_FileName_Description {
            get {
                return ResourceManager.GetString("Replacement_FileName_Description", resourceCulture);
            }
        }
        
        internal static string Replacement_Organization {
            get {
                return ResourceManager.GetString("Replacement_Organization", resourceCulture);
            }
        }
        
        internal static string Replacement_Organization_Description {
            get {
                return ResourceManager.GetString("Replacement_Organization_Description", resourceCulture);
            }
        }
        
        internal static string Replacement_PageCount {
            get {
                return ResourceManager.GetString("Replacement_PageCount", resourceCulture);
            }
        }
        
        internal static string Replacement_PageNumber {
            get {
                return ResourceManager.GetString("Replacement_PageNumber", resourceCulture);
            }
        }
        
        internal static string Replacement_PageNumber_Description {
            get {
                return ResourceManager.GetString("Replacement_PageNumber_Description", resourceCulture);
            }
        }
        
        internal static string Replacement_ProjectName {
            get {
                return ResourceManager.GetString("Replacement_ProjectName", resourceCulture);
            }
        }
        
        internal static string Replacement_ProjectName_Description {
            get {
                return ResourceManager.GetString("Replacement_ProjectName_Description", resourceCulture);
            }
        }
        
        internal static string Replacement_RelatedSection_Page {
            get {
                return ResourceManager.GetString("Replacement_RelatedSection_Page", resourceCulture);
            }
        }
        
        internal static string Replacement_RelatedSection_Section {
            get {
                return ResourceManager.GetString("Replacement_RelatedSection_Section", resourceCulture);
            }
        }
        
        internal static string Replacement_SourceName {
            get {
                return ResourceManager.GetString("Replacement_SourceName", resourceCulture);
            }
        }
        
        internal static string Replacement_SourceName_Description {
            get {
                return ResourceManager.GetString("Replacement_SourceName_Description", resourceCulture);
            }
        }
        
        internal static string Replacement_SourceSnapshot {
            get {
                return ResourceManager.GetString("Replacement_SourceSnapshot", resourceCulture);
            }
        }
        
        internal static string Replacement_SourceSnapshot_Description {
            get {
                return ResourceManager.GetString("Replacement_SourceSnapshot_Description", resourceCulture);
            }
        }
        
        internal static string Replacement_TableOfContents {
            get {
                return ResourceManager.GetString("Replacement_TableOfContents", resourceCulture);
            }
        }
        
        internal static string Replacement_TableOfContents_Description {
            get {
                return ResourceManager.GetString("Replacement_TableOfContents_Description", resourceCulture);
            }
        }
        
        internal static string Replacement_Time {
            get {
                return ResourceManager.GetString("Replacement_Time", resourceCulture);
            }
        }
        
        internal static string Replacement_Time_Description {
            get {
                return ResourceManager.GetString("Replacement_Time_Description", resourceCulture);
            }
        }
        
        internal static string Replacement_TotalPages_Description {
            get {
                return ResourceManager.GetString("Replacement_TotalPages_Description", resourceCulture);
            }
        }
        
        internal static string Requirement_ClearShippedVersionPrompt {
            get {
                return ResourceManager.GetString("Requirement_ClearShippedVersionPrompt", resourceCulture);
            }
        }
        
        internal static string Requirement_DeleteSectionsListSeparator {
            get {
                return ResourceManager.GetString("Requirement_DeleteSectionsListSeparator", resourceCulture);
            }
        }
        
        internal static string Requirement_DeleteSectionsPromptFormat {
            get {
                return ResourceManager.GetString("Requirement_DeleteSectionsPromptFormat", resourceCulture);
            }
        }
        
        internal static string Requirement_DetailsTooltip_CategoryFormat {
            get {
                return ResourceManager.GetString("Requirement_DetailsTooltip_CategoryFormat", resourceCulture);
            }
        }
        
        internal static string Requirement_DetailsTooltip_DescriptionFormat {
            get {
                return ResourceManager.GetString("Requirement_DetailsTooltip_DescriptionFormat", resourceCulture);
            }
        }
        
        internal static string Requirement_IdAndNameFormat {
            get {
                return ResourceManager.GetString("Requirement_IdAndNameFormat", resourceCulture);
            }
        }
        
        internal static string RequirementComparisonTitle_Format {
            get {
                return ResourceManager.GetString("RequirementComparisonTitle_Format", resourceCulture);
            }
        }
        
        internal static string RequirementReport_DeletedItemsHeading {
            get {
                return ResourceManager.GetString("RequirementReport_DeletedItemsHeading", resourceCulture);
            }
        }
        
        internal static string RequirementReport_GroupHeaderFormat {
            get {
                return ResourceManager.GetString("RequirementReport_GroupHeaderFormat", resourceCulture);
            }
        }
        
        internal static string RequirementReport_RequirementIdPrefixFormat {
            get {
                return ResourceManager.GetString("RequirementReport_RequirementIdPrefixFormat", resourceCulture);
            }
        }
        
        internal static string RequirementReport_Title {
            get {
                return ResourceManager.GetString("RequirementReport_Title", resourceCulture);
            }
        }
        
        internal static string RoadMap_DragVersionRequirementsAction {
            get {
                return ResourceManager.GetString("RoadMap_DragVersionRequirementsAction", resourceCulture);
            }
        }
        
        internal static string SaveGridSetup_OverwritePromptFormat {
            get {
                return ResourceManager.GetString("SaveGridSetup_OverwritePromptFormat", resourceCulture);
            }
        }
        
        internal static string Search_Or {
            get {
                return ResourceManager.GetString("Search_Or", resourceCulture);
            }
        }
        
        internal static string Section_EditProperties {
            get {
                return ResourceManager.GetString("Section_EditProperties", resourceCulture);
            }
        }
        
        internal static string Section_NewSectionName {
            get {
                return ResourceManager.GetString("Section_NewSectionName", resourceCulture);
            }
        }
        
        internal static string SectionEditor_CreateRevision {
            get {
                return ResourceManager.GetString("SectionEditor_CreateRevision", resourceCulture);
            }
        }
        
        internal static string SectionEditor_DeleteShippedRevisionPrompt {
            get {
                return ResourceManager.GetString("SectionEditor_DeleteShippedRevisionPrompt", resourceCulture);
            }
        }
        
        internal static string SectionEditorPane_DropRequirements {
            get {
                return ResourceManager.GetString("SectionEditorPane_DropRequirements", resourceCulture);
            }
        }
        
        internal static string SectionEditorPane_EmptyTitle {
            get {
                return ResourceManager.GetString("SectionEditorPane_EmptyTitle", resourceCulture);
            }
        }
        
        internal static string SectionList_DefaultName {
            get {
                return ResourceManager.GetString("SectionList_DefaultName", resourceCulture);
            }
        }
        
        internal static string SectionList_Defined {
            get {
                return ResourceManager.GetString("SectionList_Defined", resourceCulture);
            }
        }
        
        internal static string SectionList_ExcludedAnnotation {
            get {
                return ResourceManager.GetString("SectionList_ExcludedAnnotation", resourceCulture);
            }
        }
        
        internal static string SectionList_GlobalAnnotation {
            get {
                return ResourceManager.GetString("SectionList_GlobalAnnotation", resourceCulture);
            }
        }
        
        internal static string SectionList_GlobalExcludedAnnotation {
            get {
                return ResourceManager.GetString("SectionList_GlobalExcludedAnnotation", resourceCulture);
            }
        }
        
        internal static string SectionList_Move {
            get {
                return ResourceManager.GetString("SectionList_Move", resourceCulture);
            }
        }
        
        internal static string SectionList_Undefined {
            get {
                return ResourceManager.GetString("SectionList_Undefined", resourceCulture);
            }
        }
        
        internal static string SectionPropertiesDialog_AddRequirement {
            get {
                return ResourceManager.GetString("SectionPropertiesDialog_AddRequirement", resourceCulture);
            }
        }
        
        internal static string SectionPropertiesDialog_RemoveRequirement {
            get {
                return ResourceManager.GetString("SectionPropertiesDialog_RemoveRequirement", resourceCulture);
            }
        }
        
        internal static byte[] ShapeFormatPainterCursor {
            get {
                object obj = ResourceManager.GetObject("ShapeFormatPainterCursor", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string Snapshot_DefaultNameFormat {
            get {
                return ResourceManager.GetString("Snapshot_DefaultNameFormat", resourceCulture);
            }
        }
        
        internal static string Snapshot_NamePartSeparator {
            get {
                return ResourceManager.GetString("Snapshot_NamePartSeparator", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_Close_Description {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_Close_Description", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_Close_Name {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_Close_Name", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_NextChange_Description {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_NextChange_Description", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_NextChange_Name {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_NextChange_Name", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_PreviousChange_Description {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_PreviousChange_Description", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_PreviousChange_Name {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_PreviousChange_Name", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_Print_Description {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_Print_Description", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_Print_Name {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_Print_Name", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_RefreshDocument_Description {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_RefreshDocument_Description", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_RefreshDocument_Name {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_RefreshDocument_Name", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_SetSpecificSnapshot_Description {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_SetSpecificSnapshot_Description", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_SetSpecificSnapshot_Name {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_SetSpecificSnapshot_Name", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_ToggleCompareMode_Description {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_ToggleCompareMode_Description", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_ToggleCompareMode_Name {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_ToggleCompareMode_Name", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_ToggleViewMode_Description {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_ToggleViewMode_Description", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonCommands_ToggleViewMode_Name {
            get {
                return ResourceManager.GetString("SnapshotComparisonCommands_ToggleViewMode_Name", resourceCulture);
            }
        }
        
        internal static string SnapshotComparisonPane_ComparisonPrintJobFormat {
            get {
                return ResourceManager.GetString("SnapshotComparisonPane_ComparisonPrintJobFormat", resourceCulture);
            }
        }
        
        internal static string SourceToMappingColumnMismatchException_Default {
            get {
                return ResourceManager.GetString("SourceToMappingColumnMismatchException_Default", resourceCulture);
            }
        }
        
        internal static string Spec_AbstractTitle {
            get {
                return ResourceManager.GetString("Spec_AbstractTitle", resourceCulture);
            }
        }
        
        internal static string Spec_AddedAnnotation_Title {
            get {
                return ResourceManager.GetString("Spec_AddedAnnotation_Title", resourceCulture);
            }
        }
        
        internal static string Spec_AddedAnnotationStyleName_Default {
            get {
                return ResourceManager.GetString("Spec_AddedAnnotationStyleName_Default", resourceCulture);
            }
        }
        
        internal static string Spec_AddedAnnotationStyleName_FallbackFormat {
            get {
                return ResourceManager.GetString("Spec_AddedAnnotationStyleName_FallbackFormat", resourceCulture);
            }
        }
        
        internal static string Spec_AuthorNameFormat {
            get {
                return ResourceManager.GetString("Spec_AuthorNameFormat", resourceCulture);
            }
        }
        
        internal static string Spec_BaselineSnapshotFormat {
            get {
                return ResourceManager.GetString("Spec_BaselineSnapshotFormat", resourceCulture);
            }
        }
        
        internal static string Spec_BaselineSnapshotNameAndDateWithNameFormat {
            get {
                return ResourceManager.GetString("Spec_BaselineSnapshotNameAndDateWithNameFormat", resourceCulture);
            }
        }
        
        internal static string Spec_BaselineSnapshotNameAndDateWithoutNameFormat {
            get {
                return ResourceManager.GetString("Spec_BaselineSnapshotNameAndDateWithoutNameFormat", resourceCulture);
            }
        }
        
        internal static string Spec_BaselineVersionChangedFormat {
            get {
                return ResourceManager.GetString("Spec_BaselineVersionChangedFormat", resourceCulture);
            }
        }
        
        internal static string Spec_BaselineVersionFormat {
            get {
                return ResourceManager.GetString("Spec_BaselineVersionFormat", resourceCulture);
            }
        }
        
        internal static string Spec_ChangedAnnotation_Title {
            get {
                return ResourceManager.GetString("Spec_ChangedAnnotation_Title", resourceCulture);
            }
        }
        
        internal static string Spec_ChangedAnnotationStyleName_Default {
            get {
                return ResourceManager.GetString("Spec_ChangedAnnotationStyleName_Default", resourceCulture);
            }
        }
        
        internal static string Spec_ChangedAnnotationStyleName_FallbackFormat {
            get {
                return ResourceManager.GetString("Spec_ChangedAnnotationStyleName_FallbackFormat", resourceCulture);
            }
        }
        
        internal static string Spec_CompanyNameFormat {
            get {
                return ResourceManager.GetString("Spec_CompanyNameFormat", resourceCulture);
            }
        }
        
        internal static string Spec_ComparisonSource_None {
            get {
                return ResourceManager.GetString("Spec_ComparisonSource_None", resourceCulture);
            }
        }
        
        internal static string Spec_ComparisonTitle {
            get {
                return ResourceManager.GetString("Spec_ComparisonTitle", resourceCulture);
            }
        }
        
        internal static string Spec_DateFormat {
            get {
                return ResourceManager.GetString("Spec_DateFormat", resourceCulture);
            }
        }
        
        internal static string Spec_DefinedRequirements_Heading {
            get {
                return ResourceManager.GetString("Spec_DefinedRequirements_Heading", resourceCulture);
            }
        }
        
        internal static string Spec_DeletedAnnotation_Requirement {
            get {
                return ResourceManager.GetString("Spec_DeletedAnnotation_Requirement", resourceCulture);
            }
        }
        
        internal static string Spec_DeletedAnnotation_Title {
            get {
                return ResourceManager.GetString("Spec_DeletedAnnotation_Title", resourceCulture);
            }
        }
        
        internal static string Spec_DeletedAnnotationStyleName_Default {
            get {
                return ResourceManager.GetString("Spec_DeletedAnnotationStyleName_Default", resourceCulture);
            }
        }
        
        internal static string Spec_DeletedAnnotationStyleName_FallbackFormat {
            get {
                return ResourceManager.GetString("Spec_DeletedAnnotationStyleName_FallbackFormat", resourceCulture);
            }
        }
        
        internal static string Spec_DeletedPlaceholderStyleName_Default {
            get {
                return ResourceManager.GetString("Spec_DeletedPlaceholderStyleName_Default", resourceCulture);
            }
        }
    }
}
