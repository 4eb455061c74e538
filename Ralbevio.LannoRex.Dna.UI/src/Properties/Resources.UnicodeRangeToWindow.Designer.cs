namespace Ralbevio.LannoRex.Dna.UI.Properties {
    internal partial class Resources {
        
        internal static string UnicodeRange_MiscellaneousMathematicalSymbolsB {
            get {
                return ResourceManager.GetString("UnicodeRange_MiscellaneousMathematicalSymbolsB", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_MiscellaneousSymbols {
            get {
                return ResourceManager.GetString("UnicodeRange_MiscellaneousSymbols", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_MiscellaneousSymbolsAndArrows {
            get {
                return ResourceManager.GetString("UnicodeRange_MiscellaneousSymbolsAndArrows", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_MiscellaneousTechnical {
            get {
                return ResourceManager.GetString("UnicodeRange_MiscellaneousTechnical", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_ModifierToneLetters {
            get {
                return ResourceManager.GetString("UnicodeRange_ModifierToneLetters", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Mongolian {
            get {
                return ResourceManager.GetString("UnicodeRange_Mongolian", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_MusicalSymbols {
            get {
                return ResourceManager.GetString("UnicodeRange_MusicalSymbols", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Myanmar {
            get {
                return ResourceManager.GetString("UnicodeRange_Myanmar", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_NewTaiLue {
            get {
                return ResourceManager.GetString("UnicodeRange_NewTaiLue", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_NKo {
            get {
                return ResourceManager.GetString("UnicodeRange_NKo", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_NumberForms {
            get {
                return ResourceManager.GetString("UnicodeRange_NumberForms", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Ogham {
            get {
                return ResourceManager.GetString("UnicodeRange_Ogham", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_OldItalic {
            get {
                return ResourceManager.GetString("UnicodeRange_OldItalic", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_OldPersian {
            get {
                return ResourceManager.GetString("UnicodeRange_OldPersian", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_OpticalCharacterRecognition {
            get {
                return ResourceManager.GetString("UnicodeRange_OpticalCharacterRecognition", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Oriya {
            get {
                return ResourceManager.GetString("UnicodeRange_Oriya", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Osmanya {
            get {
                return ResourceManager.GetString("UnicodeRange_Osmanya", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_PhagsPa {
            get {
                return ResourceManager.GetString("UnicodeRange_PhagsPa", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Phoenician {
            get {
                return ResourceManager.GetString("UnicodeRange_Phoenician", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_PhoneticExtensions {
            get {
                return ResourceManager.GetString("UnicodeRange_PhoneticExtensions", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_PhoneticExtensionsSupplement {
            get {
                return ResourceManager.GetString("UnicodeRange_PhoneticExtensionsSupplement", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_PrivateUsePlane0 {
            get {
                return ResourceManager.GetString("UnicodeRange_PrivateUsePlane0", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_PrivateUsePlane15 {
            get {
                return ResourceManager.GetString("UnicodeRange_PrivateUsePlane15", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_PrivateUsePlane16 {
            get {
                return ResourceManager.GetString("UnicodeRange_PrivateUsePlane16", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Runic {
            get {
                return ResourceManager.GetString("UnicodeRange_Runic", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Shavian {
            get {
                return ResourceManager.GetString("UnicodeRange_Shavian", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Sinhala {
            get {
                return ResourceManager.GetString("UnicodeRange_Sinhala", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_SmallFormVariants {
            get {
                return ResourceManager.GetString("UnicodeRange_SmallFormVariants", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_SpacingModifierLetters {
            get {
                return ResourceManager.GetString("UnicodeRange_SpacingModifierLetters", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Specials {
            get {
                return ResourceManager.GetString("UnicodeRange_Specials", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_SuperscriptsAndSubscripts {
            get {
                return ResourceManager.GetString("UnicodeRange_SuperscriptsAndSubscripts", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_SupplementalArrowsA {
            get {
                return ResourceManager.GetString("UnicodeRange_SupplementalArrowsA", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_SupplementalArrowsB {
            get {
                return ResourceManager.GetString("UnicodeRange_SupplementalArrowsB", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_SupplementalMathematicalOperators {
            get {
                return ResourceManager.GetString("UnicodeRange_SupplementalMathematicalOperators", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_SupplementalPunctuation {
            get {
                return ResourceManager.GetString("UnicodeRange_SupplementalPunctuation", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Surrogates {
            get {
                return ResourceManager.GetString("UnicodeRange_Surrogates", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_SylotiNagri {
            get {
                return ResourceManager.GetString("UnicodeRange_SylotiNagri", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Syriac {
            get {
                return ResourceManager.GetString("UnicodeRange_Syriac", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Tagalog {
            get {
                return ResourceManager.GetString("UnicodeRange_Tagalog", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Tagbanwa {
            get {
                return ResourceManager.GetString("UnicodeRange_Tagbanwa", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Tags {
            get {
                return ResourceManager.GetString("UnicodeRange_Tags", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_TaiLe {
            get {
                return ResourceManager.GetString("UnicodeRange_TaiLe", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_TaiXuanJingSymbols {
            get {
                return ResourceManager.GetString("UnicodeRange_TaiXuanJingSymbols", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Tamil {
            get {
                return ResourceManager.GetString("UnicodeRange_Tamil", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Telugu {
            get {
                return ResourceManager.GetString("UnicodeRange_Telugu", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Thaana {
            get {
                return ResourceManager.GetString("UnicodeRange_Thaana", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Thai {
            get {
                return ResourceManager.GetString("UnicodeRange_Thai", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Tibetan {
            get {
                return ResourceManager.GetString("UnicodeRange_Tibetan", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Tifinagh {
            get {
                return ResourceManager.GetString("UnicodeRange_Tifinagh", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_Ugaritic {
            get {
                return ResourceManager.GetString("UnicodeRange_Ugaritic", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_UnifiedCanadianAboriginalSyllabics {
            get {
                return ResourceManager.GetString("UnicodeRange_UnifiedCanadianAboriginalSyllabics", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_VariationSelectors {
            get {
                return ResourceManager.GetString("UnicodeRange_VariationSelectors", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_VariationSelectorsSupplement {
            get {
                return ResourceManager.GetString("UnicodeRange_VariationSelectorsSupplement", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_VerticalForms {
            get {
                return ResourceManager.GetString("UnicodeRange_VerticalForms", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_YijingHexagramSymbols {
            get {
                return ResourceManager.GetString("UnicodeRange_YijingHexagramSymbols", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_YiRadicals {
            get {
                return ResourceManager.GetString("UnicodeRange_YiRadicals", resourceCulture);
            }
        }
        
        internal static string UnicodeRange_YiSyllables {
            get {
                return ResourceManager.GetString("UnicodeRange_YiSyllables", resourceCulture);
            }
        }
        
        internal static string Update_Button_Pause {
            get {
                return ResourceManager.GetString("Update_Button_Pause", resourceCulture);
            }
        }
        
        internal static string Update_Button_Resume {
            get {
                return ResourceManager.GetString("Update_Button_Resume", resourceCulture);
            }
        }
        
        internal static string Update_Error_General {
            get {
                return ResourceManager.GetString("Update_Error_General", resourceCulture);
            }
        }
        
        internal static string Update_Error_InstanceShutdown {
            get {
                return ResourceManager.GetString("Update_Error_InstanceShutdown", resourceCulture);
            }
        }
        
        internal static string Update_Notification_Downloading {
            get {
                return ResourceManager.GetString("Update_Notification_Downloading", resourceCulture);
            }
        }
        
        internal static string Update_Notification_UpdateReady {
            get {
                return ResourceManager.GetString("Update_Notification_UpdateReady", resourceCulture);
            }
        }
        
        internal static string Update_NoUpdateSummary {
            get {
                return ResourceManager.GetString("Update_NoUpdateSummary", resourceCulture);
            }
        }
        
        internal static string Update_RemainingDownloadTimeFormat {
            get {
                return ResourceManager.GetString("Update_RemainingDownloadTimeFormat", resourceCulture);
            }
        }
        
        internal static string Update_UpdateSummaryTitleFormat {
            get {
                return ResourceManager.GetString("Update_UpdateSummaryTitleFormat", resourceCulture);
            }
        }
        
        internal static string Updater_Status_Checking {
            get {
                return ResourceManager.GetString("Updater_Status_Checking", resourceCulture);
            }
        }
        
        internal static string Updater_Status_Downloading {
            get {
                return ResourceManager.GetString("Updater_Status_Downloading", resourceCulture);
            }
        }
        
        internal static string Updater_Status_DownloadPaused {
            get {
                return ResourceManager.GetString("Updater_Status_DownloadPaused", resourceCulture);
            }
        }
        
        internal static string Updater_Status_Error {
            get {
                return ResourceManager.GetString("Updater_Status_Error", resourceCulture);
            }
        }
        
        internal static string Updater_Status_Idle {
            get {
                return ResourceManager.GetString("Updater_Status_Idle", resourceCulture);
            }
        }
        
        internal static string Updater_Status_NoUpdate {
            get {
                return ResourceManager.GetString("Updater_Status_NoUpdate", resourceCulture);
            }
        }
        
        internal static string Updater_Status_ReadyToApply {
            get {
                return ResourceManager.GetString("Updater_Status_ReadyToApply", resourceCulture);
            }
        }
        
        internal static string Updater_Status_UpdateAvailableForDownload {
            get {
                return ResourceManager.GetString("Updater_Status_UpdateAvailableForDownload", resourceCulture);
            }
        }
        
        internal static string Version_CannotDeleteLastVersion {
            get {
                return ResourceManager.GetString("Version_CannotDeleteLastVersion", resourceCulture);
            }
        }
        
        internal static string Version_ShippedDate_Format {
            get {
                return ResourceManager.GetString("Version_ShippedDate_Format", resourceCulture);
            }
        }
        
        internal static string Version_ShippedDate_Unshipped {
            get {
                return ResourceManager.GetString("Version_ShippedDate_Unshipped", resourceCulture);
            }
        }
        
        internal static string VersionAbstractDocument_TitleFormat {
            get {
                return ResourceManager.GetString("VersionAbstractDocument_TitleFormat", resourceCulture);
            }
        }
        
        internal static string VersionRequirementProvider_Description {
            get {
                return ResourceManager.GetString("VersionRequirementProvider_Description", resourceCulture);
            }
        }
        
        internal static string VersionRequirements_InheritedTooltip {
            get {
                return ResourceManager.GetString("VersionRequirements_InheritedTooltip", resourceCulture);
            }
        }
        
        internal static string Welcome_Error_CouldNotLaunchBrowser {
            get {
                return ResourceManager.GetString("Welcome_Error_CouldNotLaunchBrowser", resourceCulture);
            }
        }
        
        internal static string Welcome_TipTitle {
            get {
                return ResourceManager.GetString("Welcome_TipTitle", resourceCulture);
            }
        }
        
        internal static string WelcomeTip10 {
            get {
                return ResourceManager.GetString("WelcomeTip10", resourceCulture);
            }
        }
        
        internal static string WelcomeTip11 {
            get {
                return ResourceManager.GetString("WelcomeTip11", resourceCulture);
            }
        }
        
        internal static string WelcomeTip12 {
            get {
                return ResourceManager.GetString("WelcomeTip12", resourceCulture);
            }
        }
        
        internal static string WelcomeTip13 {
            get {
                return ResourceManager.GetString("WelcomeTip13", resourceCulture);
            }
        }
        
        internal static string WelcomeTip14 {
            get {
                return ResourceManager.GetString("WelcomeTip14", resourceCulture);
            }
        }
        
        internal static string WelcomeTip15 {
            get {
                return ResourceManager.GetString("WelcomeTip15", resourceCulture);
            }
        }
        
        internal static string WelcomeTip16 {
            get {
                return ResourceManager.GetString("WelcomeTip16", resourceCulture);
            }
        }
        
        internal static string WelcomeTip17 {
            get {
                return ResourceManager.GetString("WelcomeTip17", resourceCulture);
            }
        }
        
        internal static string WelcomeTip18 {
            get {
                return ResourceManager.GetString("WelcomeTip18", resourceCulture);
            }
        }
        
        internal static string WelcomeTip19 {
            get {
                return ResourceManager.GetString("WelcomeTip19", resourceCulture);
            }
        }
        
        internal static string WelcomeTip2 {
            get {
                return ResourceManager.GetString("WelcomeTip2", resourceCulture);
            }
        }
        
        internal static string WelcomeTip3 {
            get {
                return ResourceManager.GetString("WelcomeTip3", resourceCulture);
            }
        }
        
        internal static string WelcomeTip4 {
            get {
                return ResourceManager.GetString("WelcomeTip4", resourceCulture);
            }
        }
        
        internal static string WelcomeTip5 {
            get {
                return ResourceManager.GetString("WelcomeTip5", resourceCulture);
            }
        }
        
        internal static string WelcomeTip6 {
            get {
                return ResourceManager.GetString("WelcomeTip6", resourceCulture);
            }
        }
        
        internal static string WelcomeTip7 {
            get {
                return ResourceManager.GetString("WelcomeTip7", resourceCulture);
            }
        }
        
        internal static string WelcomeTip8 {
            get {
                return ResourceManager.GetString("WelcomeTip8", resourceCulture);
            }
        }
        
        internal static string WelcomeTip9 {
            get {
                return ResourceManager.GetString("WelcomeTip9", resourceCulture);
            }
        }
        
        internal static string Window_CloseAll {
            get {
                return ResourceManager.GetString("Window_CloseAll", resourceCulture);
            }
        }
        
        internal static string Window_CloseAllButThis {
            get {
                return ResourceManager.GetString("Window_CloseAllButThis", resourceCulture);
            }
        }
    }
}
