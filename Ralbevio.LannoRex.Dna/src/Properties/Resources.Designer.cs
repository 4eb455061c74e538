#define CODE_ANALYSIS
#pragma warning disable 1591

namespace Ralbevio.LannoRex.Dna.Properties {
    /// <summary>
    ///   一個強型別資源類別，用於查詢當地語系化的字串等等。
    /// </summary>
    // 這個類別是藉由 StronglyTypedResourceBuilder
    // 類別透過類似 ResGen 或 Visual Studio 的工具自動產生。
    // 若要加入或移除成員，請編輯您的 .ResX 檔，然後重新執行 ResGen
    // (利用 /str 選項)，或重建您的 VS 專案。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   傳回這個類別使用的快取 ResourceManager 執行個體。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Ralbevio.LannoRex.Dna.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   覆寫這個類別的目前執行緒的 CurrentUICulture 屬性，對
        ///   所有資源查閱均覆寫為目前執行緒。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ActivationPublicKey {
            get {
                return ResourceManager.GetString("ActivationPublicKey", resourceCulture);
            }
        }
        
        internal static string AddFromImageAction_CategorizedItems {
            get {
                return ResourceManager.GetString("AddFromImageAction_CategorizedItems", resourceCulture);
            }
        }
        
        internal static string ArgumentException_ActionCannotBeMerged {
            get {
                return ResourceManager.GetString("ArgumentException_ActionCannotBeMerged", resourceCulture);
            }
        }
        
        internal static string ArgumentException_ArrayMustBeSingleDimensional {
            get {
                return ResourceManager.GetString("ArgumentException_ArrayMustBeSingleDimensional", resourceCulture);
            }
        }
        
        internal static string ArgumentException_BlankAnnotationKey {
            get {
                return ResourceManager.GetString("ArgumentException_BlankAnnotationKey", resourceCulture);
            }
        }
        
        internal static string ArgumentException_BlankSlotName {
            get {
                return ResourceManager.GetString("ArgumentException_BlankSlotName", resourceCulture);
            }
        }
        
        internal static string ArgumentException_CannotParentDocumentStyleToItself {
            get {
                return ResourceManager.GetString("ArgumentException_CannotParentDocumentStyleToItself", resourceCulture);
            }
        }
        
        internal static string ArgumentException_CannotRedoTo {
            get {
                return ResourceManager.GetString("ArgumentException_CannotRedoTo", resourceCulture);
            }
        }
        
        internal static string ArgumentException_CannotSetIncompleteListStyleFormat {
            get {
                return ResourceManager.GetString("ArgumentException_CannotSetIncompleteListStyleFormat", resourceCulture);
            }
        }
        
        internal static string ArgumentException_CannotUndoTo {
            get {
                return ResourceManager.GetString("ArgumentException_CannotUndoTo", resourceCulture);
            }
        }
        
        internal static string ArgumentException_CircularParentStyle {
            get {
                return ResourceManager.GetString("ArgumentException_CircularParentStyle", resourceCulture);
            }
        }
        
        internal static string ArgumentException_DocumentStyleHasDifferentProject {
            get {
                return ResourceManager.GetString("ArgumentException_DocumentStyleHasDifferentProject", resourceCulture);
            }
        }
        
        internal static string ArgumentException_DuplicateDocumentStyle {
            get {
                return ResourceManager.GetString("ArgumentException_DuplicateDocumentStyle", resourceCulture);
            }
        }
        
        internal static string ArgumentException_DuplicateDocumentStyleName {
            get {
                return ResourceManager.GetString("ArgumentException_DuplicateDocumentStyleName", resourceCulture);
            }
        }
        
        internal static string ArgumentException_DuplicateSectionName {
            get {
                return ResourceManager.GetString("ArgumentException_DuplicateSectionName", resourceCulture);
            }
        }
        
        internal static string ArgumentException_DuplicateTabStopOffset {
            get {
                return ResourceManager.GetString("ArgumentException_DuplicateTabStopOffset", resourceCulture);
            }
        }
        
        internal static string ArgumentException_IncompatibleXmlVersion {
            get {
                return ResourceManager.GetString("ArgumentException_IncompatibleXmlVersion", resourceCulture);
            }
        }
        
        internal static string ArgumentException_IndirectFacadeAccessActionMethodNotFound {
            get {
                return ResourceManager.GetString("ArgumentException_IndirectFacadeAccessActionMethodNotFound", resourceCulture);
            }
        }
        
        internal static string ArgumentException_IndirectFacadeAccessInvalidActiomMethodSignature {
            get {
                return ResourceManager.GetString("ArgumentException_IndirectFacadeAccessInvalidActiomMethodSignature", resourceCulture);
            }
        }
        
        internal static string ArgumentException_IndirectFacadeAccessInvalidMethodReturnType {
            get {
                return ResourceManager.GetString("ArgumentException_IndirectFacadeAccessInvalidMethodReturnType", resourceCulture);
            }
        }
        
        internal static string ArgumentException_IndirectFacadeAccessWithoutActionMethod {
            get {
                return ResourceManager.GetString("ArgumentException_IndirectFacadeAccessWithoutActionMethod", resourceCulture);
            }
        }
        
        internal static string ArgumentException_IndirectFacadeAccessWithoutActionType {
            get {
                return ResourceManager.GetString("ArgumentException_IndirectFacadeAccessWithoutActionType", resourceCulture);
            }
        }
        
        internal static string ArgumentException_InvalidCustomProperty {
            get {
                return ResourceManager.GetString("ArgumentException_InvalidCustomProperty", resourceCulture);
            }
        }
        
        internal static string ArgumentException_InvalidDefaultTabSize {
            get {
                return ResourceManager.GetString("ArgumentException_InvalidDefaultTabSize", resourceCulture);
            }
        }
        
        internal static string ArgumentException_InvalidPageSetup {
            get {
                return ResourceManager.GetString("ArgumentException_InvalidPageSetup", resourceCulture);
            }
        }
        
        internal static string ArgumentException_InvalidParentStyle {
            get {
                return ResourceManager.GetString("ArgumentException_InvalidParentStyle", resourceCulture);
            }
        }
        
        internal static string ArgumentException_InvalidPropertyId {
            get {
                return ResourceManager.GetString("ArgumentException_InvalidPropertyId", resourceCulture);
            }
        }
        
        internal static string ArgumentException_InvalidSerializedXml {
            get {
                return ResourceManager.GetString("ArgumentException_InvalidSerializedXml", resourceCulture);
            }
        }
        
        internal static string ArgumentException_InvalidStandardStyleId {
            get {
                return ResourceManager.GetString("ArgumentException_InvalidStandardStyleId", resourceCulture);
            }
        }
        
        internal static string ArgumentException_InvalidStandardStyleText {
            get {
                return ResourceManager.GetString("ArgumentException_InvalidStandardStyleText", resourceCulture);
            }
        }
        
        internal static string ArgumentException_InvalidStyleName {
            get {
                return ResourceManager.GetString("ArgumentException_InvalidStyleName", resourceCulture);
            }
        }
        
        internal static string ArgumentException_ItemIsNotSerializable {
            get {
                return ResourceManager.GetString("ArgumentException_ItemIsNotSerializable", resourceCulture);
            }
        }
        
        internal static string ArgumentException_NotEnoughSpaceFromIndexInArray {
            get {
                return ResourceManager.GetString("ArgumentException_NotEnoughSpaceFromIndexInArray", resourceCulture);
            }
        }
        
        internal static string ArgumentException_StreamMustSeek {
            get {
                return ResourceManager.GetString("ArgumentException_StreamMustSeek", resourceCulture);
            }
        }
        
        internal static string ArgumentException_VersionHasDifferentProject {
            get {
                return ResourceManager.GetString("ArgumentException_VersionHasDifferentProject", resourceCulture);
            }
        }
        
        internal static string ArgumentException_ZipStoreMustHaveName {
            get {
                return ResourceManager.GetString("ArgumentException_ZipStoreMustHaveName", resourceCulture);
            }
        }
        
        internal static string ArgumentOutOfRangeException_IndexOutOfRange {
            get {
                return ResourceManager.GetString("ArgumentOutOfRangeException_IndexOutOfRange", resourceCulture);
            }
        }
        
        internal static string ArgumentOutOfRangeException_JournalChangeCountMustBePositive {
            get {
                return ResourceManager.GetString("ArgumentOutOfRangeException_JournalChangeCountMustBePositive", resourceCulture);
            }
        }
        
        internal static string ArgumentOutOfRangeException_KeyStrengthMustBeAtleastSeven {
            get {
                return ResourceManager.GetString("ArgumentOutOfRangeException_KeyStrengthMustBeAtleastSeven", resourceCulture);
            }
        }
        
        internal static string ArgumentOutOfRangeException_MinMax {
            get {
                return ResourceManager.GetString("ArgumentOutOfRangeException_MinMax", resourceCulture);
            }
        }
        
        internal static string ArgumentOutOfRangeException_MustBeNonNegative {
            get {
                return ResourceManager.GetString("ArgumentOutOfRangeException_MustBeNonNegative", resourceCulture);
            }
        }
        
        internal static string ArgumentOutOfRangeException_MustBePositive {
            get {
                return ResourceManager.GetString("ArgumentOutOfRangeException_MustBePositive", resourceCulture);
            }
        }
        
        internal static string ArgumentOutOfRangeException_SerialNo {
            get {
                return ResourceManager.GetString("ArgumentOutOfRangeException_SerialNo", resourceCulture);
            }
        }
        
        internal static string BooleanPropertyDefinition_AddNewAction {
            get {
                return ResourceManager.GetString("BooleanPropertyDefinition_AddNewAction", resourceCulture);
            }
        }
        
        internal static string CategorizedSection_AddNewAction {
            get {
                return ResourceManager.GetString("CategorizedSection_AddNewAction", resourceCulture);
            }
        }
        
        internal static string CategorizedSection_MoveAction {
            get {
                return ResourceManager.GetString("CategorizedSection_MoveAction", resourceCulture);
            }
        }
        
        internal static string CategorizedSection_RecategorizeAction {
            get {
                return ResourceManager.GetString("CategorizedSection_RecategorizeAction", resourceCulture);
            }
        }
        
        internal static string CategorizedSection_RemoveAction {
            get {
                return ResourceManager.GetString("CategorizedSection_RemoveAction", resourceCulture);
            }
        }
        
        internal static string Category_AddNewAction {
            get {
                return ResourceManager.GetString("Category_AddNewAction", resourceCulture);
            }
        }
        
        internal static string Category_ChangeNameAction {
            get {
                return ResourceManager.GetString("Category_ChangeNameAction", resourceCulture);
            }
        }
        
        internal static string Category_MoveAction {
            get {
                return ResourceManager.GetString("Category_MoveAction", resourceCulture);
            }
        }
        
        internal static string Category_RecategorizeAction {
            get {
                return ResourceManager.GetString("Category_RecategorizeAction", resourceCulture);
            }
        }
        
        internal static string Category_RemoveAction {
            get {
                return ResourceManager.GetString("Category_RemoveAction", resourceCulture);
            }
        }
        
        internal static string CharacterStyle_AddNewAction {
            get {
                return ResourceManager.GetString("CharacterStyle_AddNewAction", resourceCulture);
            }
        }
        
        internal static string CharacterStyle_RemoveAction {
            get {
                return ResourceManager.GetString("CharacterStyle_RemoveAction", resourceCulture);
            }
        }
        
        internal static string CustomPropertyDefinition_ChangeNameAction {
            get {
                return ResourceManager.GetString("CustomPropertyDefinition_ChangeNameAction", resourceCulture);
            }
        }
        
        internal static string CustomPropertyDefinition_MoveAction {
            get {
                return ResourceManager.GetString("CustomPropertyDefinition_MoveAction", resourceCulture);
            }
        }
        
        internal static string CustomPropertyDefinition_RemoveAction {
            get {
                return ResourceManager.GetString("CustomPropertyDefinition_RemoveAction", resourceCulture);
            }
        }
        
        internal static byte[] DefaultDocument {
            get {
                object obj = ResourceManager.GetObject("DefaultDocument", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string DocumentListStyle_AddAction {
            get {
                return ResourceManager.GetString("DocumentListStyle_AddAction", resourceCulture);
            }
        }
        
        internal static string DocumentListStyle_MoveAction {
            get {
                return ResourceManager.GetString("DocumentListStyle_MoveAction", resourceCulture);
            }
        }
        
        internal static string DocumentListStyle_RemoveAction {
            get {
                return ResourceManager.GetString("DocumentListStyle_RemoveAction", resourceCulture);
            }
        }
        
        internal static string DocumentStyle_ChangeCharacterFormattingAction {
            get {
                return ResourceManager.GetString("DocumentStyle_ChangeCharacterFormattingAction", resourceCulture);
            }
        }
        
        internal static string DocumentStyle_ChangeNameAction {
            get {
                return ResourceManager.GetString("DocumentStyle_ChangeNameAction", resourceCulture);
            }
        }
        
        internal static string DocumentStyle_ChangeParentStyleAction {
            get {
                return ResourceManager.GetString("DocumentStyle_ChangeParentStyleAction", resourceCulture);
            }
        }
        
        internal static string DocumentStyle_NewNameFormat {
            get {
                return ResourceManager.GetString("DocumentStyle_NewNameFormat", resourceCulture);
            }
        }
        
        internal static string FormatException_InvalidHexString {
            get {
                return ResourceManager.GetString("FormatException_InvalidHexString", resourceCulture);
            }
        }
        
        internal static string FormatException_InvalidIdFormat {
            get {
                return ResourceManager.GetString("FormatException_InvalidIdFormat", resourceCulture);
            }
        }
        
        internal static string InvalidDataException_CannotRetrievePropertyValue {
            get {
                return ResourceManager.GetString("InvalidDataException_CannotRetrievePropertyValue", resourceCulture);
            }
        }
        
        internal static string InvalidDataException_FileAlreadyExists {
            get {
                return ResourceManager.GetString("InvalidDataException_FileAlreadyExists", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ActionHasExecuted {
            get {
                return ResourceManager.GetString("InvalidOperationException_ActionHasExecuted", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ActionIsSealed {
            get {
                return ResourceManager.GetString("InvalidOperationException_ActionIsSealed", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ActionTargetNotFound {
            get {
                return ResourceManager.GetString("InvalidOperationException_ActionTargetNotFound", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_BindableCannotSetDirect {
            get {
                return ResourceManager.GetString("InvalidOperationException_BindableCannotSetDirect", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_BindableDirectSetterInvalid {
            get {
                return ResourceManager.GetString("InvalidOperationException_BindableDirectSetterInvalid", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_BindableDirectSetterNotFound {
            get {
                return ResourceManager.GetString("InvalidOperationException_BindableDirectSetterNotFound", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_BindablePropertyReadOnly {
            get {
                return ResourceManager.GetString("InvalidOperationException_BindablePropertyReadOnly", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotChangeStandardStyleNames {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotChangeStandardStyleNames", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotChangeStandardStyleParents {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotChangeStandardStyleParents", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotConstructSerializedObject {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotConstructSerializedObject", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotCreateDeserializer {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotCreateDeserializer", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotDeserializeDataAfterItem {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotDeserializeDataAfterItem", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotDeserializeTwoRoots {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotDeserializeTwoRoots", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotDeserializeWithOpenDataStream {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotDeserializeWithOpenDataStream", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotEnumerateChangedCollection {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotEnumerateChangedCollection", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotInferSerializedObjectType {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotInferSerializedObjectType", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotLinkExplicitlyLinkedRequirement {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotLinkExplicitlyLinkedRequirement", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotLinkImplicitlyLinkedRequirement {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotLinkImplicitlyLinkedRequirement", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotLoadInitializedTabStop {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotLoadInitializedTabStop", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotLoadMissingMemoryData {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotLoadMissingMemoryData", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotLoadMissingProject {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotLoadMissingProject", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotModifyLockedInfo {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotModifyLockedInfo", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotModifyLockedStyle {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotModifyLockedStyle", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotMoveLinkedVersion {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotMoveLinkedVersion", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotRedo {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotRedo", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotRemoveAbsentRequirement {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotRemoveAbsentRequirement", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotRemoveLinkedRequirement {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotRemoveLinkedRequirement", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotRemoveRemovedRequirement {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotRemoveRemovedRequirement", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotRemoveStandardStyles {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotRemoveStandardStyles", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotResaveIncompleteProjectWithMissingData {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotResaveIncompleteProjectWithMissingData", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotResetControllerIsChangedWhileWorking {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotResetControllerIsChangedWhileWorking", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotResetStateIsChangedWhileWorking {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotResetStateIsChangedWhileWorking", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotSaveFromNullProject {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotSaveFromNullProject", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotSaveMemoryDataTwice {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotSaveMemoryDataTwice", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotSerializeDataAfterItem {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotSerializeDataAfterItem", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotSerializeTwoRoots {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotSerializeTwoRoots", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CannotUndo {
            get {
                return ResourceManager.GetString("InvalidOperationException_CannotUndo", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_CategorizedItemHasNoSubitems {
            get {
                return ResourceManager.GetString("InvalidOperationException_CategorizedItemHasNoSubitems", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ControllerProjectCollected {
            get {
                return ResourceManager.GetString("InvalidOperationException_ControllerProjectCollected", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_DocumentIsNotInline {
            get {
                return ResourceManager.GetString("InvalidOperationException_DocumentIsNotInline", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_FailedToCreateSetterAction {
            get {
                return ResourceManager.GetString("InvalidOperationException_FailedToCreateSetterAction", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_IllegalIdRemap {
            get {
                return ResourceManager.GetString("InvalidOperationException_IllegalIdRemap", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ImageLibraryDispatcherAlreadySet {
            get {
                return ResourceManager.GetString("InvalidOperationException_ImageLibraryDispatcherAlreadySet", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InlineDocumentsCannotBeSaved {
            get {
                return ResourceManager.GetString("InvalidOperationException_InlineDocumentsCannotBeSaved", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InvalidCharacterStyleId {
            get {
                return ResourceManager.GetString("InvalidOperationException_InvalidCharacterStyleId", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InvalidCollectionChange {
            get {
                return ResourceManager.GetString("InvalidOperationException_InvalidCollectionChange", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InvalidDocumentFormat {
            get {
                return ResourceManager.GetString("InvalidOperationException_InvalidDocumentFormat", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InvalidImageLibraryThread {
            get {
                return ResourceManager.GetString("InvalidOperationException_InvalidImageLibraryThread", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InvalidListStyleId {
            get {
                return ResourceManager.GetString("InvalidOperationException_InvalidListStyleId", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InvalidParagraphStyleId {
            get {
                return ResourceManager.GetString("InvalidOperationException_InvalidParagraphStyleId", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InvalidStandardStyleId {
            get {
                return ResourceManager.GetString("InvalidOperationException_InvalidStandardStyleId", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InvalidTransaction {
            get {
                return ResourceManager.GetString("InvalidOperationException_InvalidTransaction", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_InvalidVersionForVersionSnapshot {
            get {
                return ResourceManager.GetString("InvalidOperationException_InvalidVersionForVersionSnapshot", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_MismatchedStandardStyleCharacter {
            get {
                return ResourceManager.GetString("InvalidOperationException_MismatchedStandardStyleCharacter", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_MismatchedStandardStyleParagraph {
            get {
                return ResourceManager.GetString("InvalidOperationException_MismatchedStandardStyleParagraph", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_MissingId {
            get {
                return ResourceManager.GetString("InvalidOperationException_MissingId", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_MoveIndexOutOfRange {
            get {
                return ResourceManager.GetString("InvalidOperationException_MoveIndexOutOfRange", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_MustCallSetParameters {
            get {
                return ResourceManager.GetString("InvalidOperationException_MustCallSetParameters", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_MustCloseDataStreamBeforeWriting {
            get {
                return ResourceManager.GetString("InvalidOperationException_MustCloseDataStreamBeforeWriting", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_NewItemActionNoNewItemCreated {
            get {
                return ResourceManager.GetString("InvalidOperationException_NewItemActionNoNewItemCreated", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_NoImageLibraryDispatcher {
            get {
                return ResourceManager.GetString("InvalidOperationException_NoImageLibraryDispatcher", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_NoKnownProjectToCheck {
            get {
                return ResourceManager.GetString("InvalidOperationException_NoKnownProjectToCheck", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_NoSourceForPartiallyLoadedProject {
            get {
                return ResourceManager.GetString("InvalidOperationException_NoSourceForPartiallyLoadedProject", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ParentOrVersionRequired {
            get {
                return ResourceManager.GetString("InvalidOperationException_ParentOrVersionRequired", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ProjectMismatch {
            get {
                return ResourceManager.GetString("InvalidOperationException_ProjectMismatch", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ReadBeforeNextItem {
            get {
                return ResourceManager.GetString("InvalidOperationException_ReadBeforeNextItem", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_ReentrantDoUndoRedo {
            get {
                return ResourceManager.GetString("InvalidOperationException_ReentrantDoUndoRedo", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_RootMissing {
            get {
                return ResourceManager.GetString("InvalidOperationException_RootMissing", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_SectionAlreadyCategorized {
            get {
                return ResourceManager.GetString("InvalidOperationException_SectionAlreadyCategorized", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_StorageProjectMismatch {
            get {
                return ResourceManager.GetString("InvalidOperationException_StorageProjectMismatch", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_TabCollectionFull {
            get {
                return ResourceManager.GetString("InvalidOperationException_TabCollectionFull", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_TransactionAlreadyComplete {
            get {
                return ResourceManager.GetString("InvalidOperationException_TransactionAlreadyComplete", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_TypeIsNotDeserializable {
            get {
                return ResourceManager.GetString("InvalidOperationException_TypeIsNotDeserializable", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_UndoBeforeExecute {
            get {
                return ResourceManager.GetString("InvalidOperationException_UndoBeforeExecute", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_UnknownCapturedData {
            get {
                return ResourceManager.GetString("InvalidOperationException_UnknownCapturedData", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_UnknownCaptureType {
            get {
                return ResourceManager.GetString("InvalidOperationException_UnknownCaptureType", resourceCulture);
            }
        }
        
        internal static string InvalidOperationException_VersionNotFound {
            get {
                return ResourceManager.GetString("InvalidOperationException_VersionNotFound", resourceCulture);
            }
        }
        
        internal static string InvalidPreviousXmlDocVersion {
            get {
                return ResourceManager.GetString("InvalidPreviousXmlDocVersion", resourceCulture);
            }
        }
        
        internal static string LPath {
            get {
                return ResourceManager.GetString("LPath", resourceCulture);
            }
        }
        
        internal static string NumberPropertyDefinition_AddNewAction {
            get {
                return ResourceManager.GetString("NumberPropertyDefinition_AddNewAction", resourceCulture);
            }
        }
        
        internal static string NumberPropertyDefinition_ChangeHasMaxValue {
            get {
                return ResourceManager.GetString("NumberPropertyDefinition_ChangeHasMaxValue", resourceCulture);
            }
        }
        
        internal static string NumberPropertyDefinition_ChangeHasMinValue {
            get {
                return ResourceManager.GetString("NumberPropertyDefinition_ChangeHasMinValue", resourceCulture);
            }
        }
        
        internal static string NumberPropertyDefinition_ChangeMaxValue {
            get {
                return ResourceManager.GetString("NumberPropertyDefinition_ChangeMaxValue", resourceCulture);
            }
        }
        
        internal static string NumberPropertyDefinition_ChangeMinValue {
            get {
                return ResourceManager.GetString("NumberPropertyDefinition_ChangeMinValue", resourceCulture);
            }
        }
        
        internal static string OnlineReview_ChangeTitleAction {
            get {
                return ResourceManager.GetString("OnlineReview_ChangeTitleAction", resourceCulture);
            }
        }
        
        internal static string ParagraphStyle_AddNewAction {
            get {
                return ResourceManager.GetString("ParagraphStyle_AddNewAction", resourceCulture);
            }
        }
        
        internal static string ParagraphStyle_ChangeFollowingStyleAction {
            get {
                return ResourceManager.GetString("ParagraphStyle_ChangeFollowingStyleAction", resourceCulture);
            }
        }
        
        internal static string ParagraphStyle_ChangeParagraphFormattingAction {
            get {
                return ResourceManager.GetString("ParagraphStyle_ChangeParagraphFormattingAction", resourceCulture);
            }
        }
        
        internal static string ParagraphStyle_RemoveAction {
            get {
                return ResourceManager.GetString("ParagraphStyle_RemoveAction", resourceCulture);
            }
        }
        
        internal static string Project_DefaultTabSizeAction {
            get {
                return ResourceManager.GetString("Project_DefaultTabSizeAction", resourceCulture);
            }
        }
        
        internal static string Project_SetAuthorNameAction {
            get {
                return ResourceManager.GetString("Project_SetAuthorNameAction", resourceCulture);
            }
        }
        
        internal static string Project_SetCompanyNameAction {
            get {
                return ResourceManager.GetString("Project_SetCompanyNameAction", resourceCulture);
            }
        }
        
        internal static string Project_SetEffortWeightAction {
            get {
                return ResourceManager.GetString("Project_SetEffortWeightAction", resourceCulture);
            }
        }
        
        internal static string Project_SetLastDefinedVersionAction {
            get {
                return ResourceManager.GetString("Project_SetLastDefinedVersionAction", resourceCulture);
            }
        }
        
        internal static string Project_SetNameAction {
            get {
                return ResourceManager.GetString("Project_SetNameAction", resourceCulture);
            }
        }
        
        internal static string Project_SetPageSetupAction {
            get {
                return ResourceManager.GetString("Project_SetPageSetupAction", resourceCulture);
            }
        }
        
        internal static string Project_SetPriorityWeightAction {
            get {
                return ResourceManager.GetString("Project_SetPriorityWeightAction", resourceCulture);
            }
        }
        
        internal static string Project_SetReportPageSetupAction {
            get {
                return ResourceManager.GetString("Project_SetReportPageSetupAction", resourceCulture);
            }
        }
        
        internal static string Project_SetRiskWeightAction {
            get {
                return ResourceManager.GetString("Project_SetRiskWeightAction", resourceCulture);
            }
        }
        
        internal static string ProjectVersion_AddNewAction {
            get {
                return ResourceManager.GetString("ProjectVersion_AddNewAction", resourceCulture);
            }
        }
        
        internal static string ProjectVersion_ChangeAbstractAction {
            get {
                return ResourceManager.GetString("ProjectVersion_ChangeAbstractAction", resourceCulture);
            }
        }
        
        internal static string ProjectVersion_ChangeDescriptionAction {
            get {
                return ResourceManager.GetString("ProjectVersion_ChangeDescriptionAction", resourceCulture);
            }
        }
        
        internal static string ProjectVersion_ChangeNameAction {
            get {
                return ResourceManager.GetString("ProjectVersion_ChangeNameAction", resourceCulture);
            }
        }
        
        internal static string ProjectVersion_ChangeVersionAction {
            get {
                return ResourceManager.GetString("ProjectVersion_ChangeVersionAction", resourceCulture);
            }
        }
        
        internal static string ProjectVersion_LinkRequirementToVersionAction {
            get {
                return ResourceManager.GetString("ProjectVersion_LinkRequirementToVersionAction", resourceCulture);
            }
        }
        
        internal static string ProjectVersion_RemoveAction {
            get {
                return ResourceManager.GetString("ProjectVersion_RemoveAction", resourceCulture);
            }
        }
        
        internal static string ProjectVersion_RemoveRequirementFromVersionAction {
            get {
                return ResourceManager.GetString("ProjectVersion_RemoveRequirementFromVersionAction", resourceCulture);
            }
        }
        
        internal static string ProjectVersion_ShipAction {
            get {
                return ResourceManager.GetString("ProjectVersion_ShipAction", resourceCulture);
            }
        }
        
        internal static string ProjectVersion_UnlinkRequirementFromVersionAction {
            get {
                return ResourceManager.GetString("ProjectVersion_UnlinkRequirementFromVersionAction", resourceCulture);
            }
        }
        
        internal static string ProjectVersion_UnremoveRequirementFromVersionAction {
            get {
                return ResourceManager.GetString("ProjectVersion_UnremoveRequirementFromVersionAction", resourceCulture);
            }
        }
        
        internal static string ProjectVersion_UnshipAction {
            get {
                return ResourceManager.GetString("ProjectVersion_UnshipAction", resourceCulture);
            }
        }
        
        internal static string Requirement_AddNewAction {
            get {
                return ResourceManager.GetString("Requirement_AddNewAction", resourceCulture);
            }
        }
        
        internal static string Requirement_ChangeCategoryAction {
            get {
                return ResourceManager.GetString("Requirement_ChangeCategoryAction", resourceCulture);
            }
        }
        
        internal static string Requirement_ChangeCustomPropertyAction {
            get {
                return ResourceManager.GetString("Requirement_ChangeCustomPropertyAction", resourceCulture);
            }
        }
        
        internal static string Requirement_ChangeDescriptionAction {
            get {
                return ResourceManager.GetString("Requirement_ChangeDescriptionAction", resourceCulture);
            }
        }
        
        internal static string Requirement_ChangeEffortAction {
            get {
                return ResourceManager.GetString("Requirement_ChangeEffortAction", resourceCulture);
            }
        }
        
        internal static string Requirement_ChangeIsDefinedAction {
            get {
                return ResourceManager.GetString("Requirement_ChangeIsDefinedAction", resourceCulture);
            }
        }
        
        internal static string Requirement_ChangeNameAction {
            get {
                return ResourceManager.GetString("Requirement_ChangeNameAction", resourceCulture);
            }
        }
        
        internal static string Requirement_ChangePriorityAction {
            get {
                return ResourceManager.GetString("Requirement_ChangePriorityAction", resourceCulture);
            }
        }
        
        internal static string Requirement_ChangeRiskAction {
            get {
                return ResourceManager.GetString("Requirement_ChangeRiskAction", resourceCulture);
            }
        }
        
        internal static string Requirement_ChangeTypeAction {
            get {
                return ResourceManager.GetString("Requirement_ChangeTypeAction", resourceCulture);
            }
        }
        
        internal static string Requirement_ClearCustomPropertyAction {
            get {
                return ResourceManager.GetString("Requirement_ClearCustomPropertyAction", resourceCulture);
            }
        }
        
        internal static string Requirement_MoveAction {
            get {
                return ResourceManager.GetString("Requirement_MoveAction", resourceCulture);
            }
        }
        
        internal static string Requirement_RecategorizeAction {
            get {
                return ResourceManager.GetString("Requirement_RecategorizeAction", resourceCulture);
            }
        }
        
        internal static string Requirement_RemoveAction {
            get {
                return ResourceManager.GetString("Requirement_RemoveAction", resourceCulture);
            }
        }
        
        internal static string Requirement_SetCustomPropertyAction {
            get {
                return ResourceManager.GetString("Requirement_SetCustomPropertyAction", resourceCulture);
            }
        }
        
        internal static string RollbackFailedException_Message {
            get {
                return ResourceManager.GetString("RollbackFailedException_Message", resourceCulture);
            }
        }
        
        internal static string Section_AddNewAction {
            get {
                return ResourceManager.GetString("Section_AddNewAction", resourceCulture);
            }
        }
        
        internal static string Section_ChangeCombineChildSectionRelationsAction {
            get {
                return ResourceManager.GetString("Section_ChangeCombineChildSectionRelationsAction", resourceCulture);
            }
        }
        
        internal static string Section_ChangeIsHiddenAction {
            get {
                return ResourceManager.GetString("Section_ChangeIsHiddenAction", resourceCulture);
            }
        }
        
        internal static string Section_ChangeNameAction {
            get {
                return ResourceManager.GetString("Section_ChangeNameAction", resourceCulture);
            }
        }
        
        internal static string Section_ChangeStartOnNewPageAction {
            get {
                return ResourceManager.GetString("Section_ChangeStartOnNewPageAction", resourceCulture);
            }
        }
        
        internal static string Section_DefineRequirementInSectionAction {
            get {
                return ResourceManager.GetString("Section_DefineRequirementInSectionAction", resourceCulture);
            }
        }
        
        internal static string Section_MoveAction {
            get {
                return ResourceManager.GetString("Section_MoveAction", resourceCulture);
            }
        }
        
        internal static string Section_NewNameFormat {
            get {
                return ResourceManager.GetString("Section_NewNameFormat", resourceCulture);
            }
        }
        
        internal static string Section_RecategorizeAction {
            get {
                return ResourceManager.GetString("Section_RecategorizeAction", resourceCulture);
            }
        }
        
        internal static string Section_RemoveAction {
            get {
                return ResourceManager.GetString("Section_RemoveAction", resourceCulture);
            }
        }
        
        internal static string SectionCategory_AddNewAction {
            get {
                return ResourceManager.GetString("SectionCategory_AddNewAction", resourceCulture);
            }
        }
        
        internal static string SectionCategory_ChangeNameAction {
            get {
                return ResourceManager.GetString("SectionCategory_ChangeNameAction", resourceCulture);
            }
        }
        
        internal static string SectionCategory_MoveAction {
            get {
                return ResourceManager.GetString("SectionCategory_MoveAction", resourceCulture);
            }
        }
        
        internal static string SectionCategory_RecategorizeAction {
            get {
                return ResourceManager.GetString("SectionCategory_RecategorizeAction", resourceCulture);
            }
        }
        
        internal static string SectionCategory_RemoveAction {
            get {
                return ResourceManager.GetString("SectionCategory_RemoveAction", resourceCulture);
            }
        }
        
        internal static string SectionRevision_AddNewAction {
            get {
                return ResourceManager.GetString("SectionRevision_AddNewAction", resourceCulture);
            }
        }
        
        internal static string SectionRevision_ChangeBodyAction {
            get {
                return ResourceManager.GetString("SectionRevision_ChangeBodyAction", resourceCulture);
            }
        }
        
        internal static string SectionRevision_ChangeIsHiddenInVersionAction {
            get {
                return ResourceManager.GetString("SectionRevision_ChangeIsHiddenInVersionAction", resourceCulture);
            }
        }
        
        internal static string SectionRevision_ChangeVersionIndentationAction {
            get {
                return ResourceManager.GetString("SectionRevision_ChangeVersionIndentationAction", resourceCulture);
            }
        }
        
        internal static string SectionRevision_MoveAction {
            get {
                return ResourceManager.GetString("SectionRevision_MoveAction", resourceCulture);
            }
        }
        
        internal static string SectionRevision_RemoveAction {
            get {
                return ResourceManager.GetString("SectionRevision_RemoveAction", resourceCulture);
            }
        }
        
        internal static string SectionRevision_ResetOrderAction {
            get {
                return ResourceManager.GetString("SectionRevision_ResetOrderAction", resourceCulture);
            }
        }
        
        internal static string Snapshot_ChangeCommentAction {
            get {
                return ResourceManager.GetString("Snapshot_ChangeCommentAction", resourceCulture);
            }
        }
        
        internal static string Snapshot_ChangeNameAction {
            get {
                return ResourceManager.GetString("Snapshot_ChangeNameAction", resourceCulture);
            }
        }
        
        internal static string StandardStyleName_BulletedList {
            get {
                return ResourceManager.GetString("StandardStyleName_BulletedList", resourceCulture);
            }
        }
        
        internal static string StandardStyleName_Emphasis {
            get {
                return ResourceManager.GetString("StandardStyleName_Emphasis", resourceCulture);
            }
        }
        
        internal static string StandardStyleName_Heading1 {
            get {
                return ResourceManager.GetString("StandardStyleName_Heading1", resourceCulture);
            }
        }
        
        internal static string StandardStyleName_Heading2 {
            get {
                return ResourceManager.GetString("StandardStyleName_Heading2", resourceCulture);
            }
        }
        
        internal static string StandardStyleName_Heading3 {
            get {
                return ResourceManager.GetString("StandardStyleName_Heading3", resourceCulture);
            }
        }
        
        internal static string StandardStyleName_Heading4 {
            get {
                return ResourceManager.GetString("StandardStyleName_Heading4", resourceCulture);
            }
        }
        
        internal static string StandardStyleName_Heading5 {
            get {
                return ResourceManager.GetString("StandardStyleName_Heading5", resourceCulture);
            }
        }
        
        internal static string StandardStyleName_Hyperlink {
            get {
                return ResourceManager.GetString("StandardStyleName_Hyperlink", resourceCulture);
            }
        }
        
        internal static string StandardStyleName_Normal {
            get {
                return ResourceManager.GetString("StandardStyleName_Normal", resourceCulture);
            }
        }
        
        internal static string StandardStyleName_NumberedList {
            get {
                return ResourceManager.GetString("StandardStyleName_NumberedList", resourceCulture);
            }
        }
        
        internal static string StandardStyleName_OutlineList {
            get {
                return ResourceManager.GetString("StandardStyleName_OutlineList", resourceCulture);
            }
        }
        
        internal static string StandardStyleName_Strong {
            get {
                return ResourceManager.GetString("StandardStyleName_Strong", resourceCulture);
            }
        }
        
        internal static string StandardStyleName_TocEntry {
            get {
                return ResourceManager.GetString("StandardStyleName_TocEntry", resourceCulture);
            }
        }
        
        internal static string StandardStyleName_TocNumber {
            get {
                return ResourceManager.GetString("StandardStyleName_TocNumber", resourceCulture);
            }
        }
        
        internal static string StorageSlotMissingException_Default {
            get {
                return ResourceManager.GetString("StorageSlotMissingException_Default", resourceCulture);
            }
        }
        
        internal static string TextPropertyDefinition_AddNewAction {
            get {
                return ResourceManager.GetString("TextPropertyDefinition_AddNewAction", resourceCulture);
            }
        }
        
        internal static string TextPropertyDefinition_ChangeMaxLengthAction {
            get {
                return ResourceManager.GetString("TextPropertyDefinition_ChangeMaxLengthAction", resourceCulture);
            }
        }
        
        internal static string Validation_NotANumber {
            get {
                return ResourceManager.GetString("Validation_NotANumber", resourceCulture);
            }
        }
        
        internal static string Validation_NotAString {
            get {
                return ResourceManager.GetString("Validation_NotAString", resourceCulture);
            }
        }
        
        internal static string Validation_NotAWholeNumber {
            get {
                return ResourceManager.GetString("Validation_NotAWholeNumber", resourceCulture);
            }
        }
        
        internal static string Validation_NumberOutOfRange {
            get {
                return ResourceManager.GetString("Validation_NumberOutOfRange", resourceCulture);
            }
        }
        
        internal static string Validation_TextTooLong {
            get {
                return ResourceManager.GetString("Validation_TextTooLong", resourceCulture);
            }
        }
        
        internal static string WholeNumberPropertyDefinition_AddNewAction {
            get {
                return ResourceManager.GetString("WholeNumberPropertyDefinition_AddNewAction", resourceCulture);
            }
        }
        
        internal static string WholeNumberPropertyDefinition_ChangeHasMaxValue {
            get {
                return ResourceManager.GetString("WholeNumberPropertyDefinition_ChangeHasMaxValue", resourceCulture);
            }
        }
        
        internal static string WholeNumberPropertyDefinition_ChangeHasMinValue {
            get {
                return ResourceManager.GetString("WholeNumberPropertyDefinition_ChangeHasMinValue", resourceCulture);
            }
        }
        
        internal static string WholeNumberPropertyDefinition_ChangeMaxValue {
            get {
                return ResourceManager.GetString("WholeNumberPropertyDefinition_ChangeMaxValue", resourceCulture);
            }
        }
        
        internal static string WholeNumberPropertyDefinition_ChangeMinValue {
            get {
                return ResourceManager.GetString("WholeNumberPropertyDefinition_ChangeMinValue", resourceCulture);
            }
        }
    }
}
