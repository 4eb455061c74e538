/*
 * The program's user settings (Settings.settings): window sizes and placement, ribbon state, editor
 * defaults, proxy and online-review credentials, updater switches. Every setting the code reads is
 * a typed property here, including the ones other code reaches only through the indexer with a
 * key built at run time (DiagramWindow_/MockupWindow_*, PrintPreviewDialog_Placement and the
 * GridExpanderManager widths), so Settings.Default[key] and Properties[key] find them.
 */
namespace Ralbevio.LannoRex.Dna.UI.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int Behavior_AutoSaveInterval {
            get {
                return ((int)(this["Behavior_AutoSaveInterval"]));
            }
            set {
                this["Behavior_AutoSaveInterval"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Behavior_EnableAutoSave {
            get {
                return ((bool)(this["Behavior_EnableAutoSave"]));
            }
            set {
                this["Behavior_EnableAutoSave"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int Behavior_MaxUndoOperations {
            get {
                return ((int)(this["Behavior_MaxUndoOperations"]));
            }
            set {
                this["Behavior_MaxUndoOperations"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Behavior_OpenLastProjectOnStartup {
            get {
                return ((bool)(this["Behavior_OpenLastProjectOnStartup"]));
            }
            set {
                this["Behavior_OpenLastProjectOnStartup"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("400")]
        public double CategorySelector_WindowHeight {
            get {
                return ((double)(this["CategorySelector_WindowHeight"]));
            }
            set {
                this["CategorySelector_WindowHeight"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("350")]
        public double CategorySelector_WindowWidth {
            get {
                return ((double)(this["CategorySelector_WindowWidth"]));
            }
            set {
                this["CategorySelector_WindowWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("d")]
        public string DocumentEditor_DefaultDateTimeFormat {
            get {
                return ((string)(this["DocumentEditor_DefaultDateTimeFormat"]));
            }
            set {
                this["DocumentEditor_DefaultDateTimeFormat"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int DocumentEditor_NewGridColumnCount {
            get {
                return ((int)(this["DocumentEditor_NewGridColumnCount"]));
            }
            set {
                this["DocumentEditor_NewGridColumnCount"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int DocumentEditor_NewGridRowCount {
            get {
                return ((int)(this["DocumentEditor_NewGridRowCount"]));
            }
            set {
                this["DocumentEditor_NewGridRowCount"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DocumentEditor_RulerIsVisible {
            get {
                return ((bool)(this["DocumentEditor_RulerIsVisible"]));
            }
            set {
                this["DocumentEditor_RulerIsVisible"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DocumentEditor_ViewMode {
            get {
                return ((int)(this["DocumentEditor_ViewMode"]));
            }
            set {
                this["DocumentEditor_ViewMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public float DocumentEditor_ZoomAmount {
            get {
                return ((float)(this["DocumentEditor_ZoomAmount"]));
            }
            set {
                this["DocumentEditor_ZoomAmount"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Percentage")]
        public global::Ralbevio.LannoRex.Dna.UI.ZoomMode DocumentEditor_ZoomMode {
            get {
                return ((global::Ralbevio.LannoRex.Dna.UI.ZoomMode)(this["DocumentEditor_ZoomMode"]));
            }
            set {
                this["DocumentEditor_ZoomMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("And")]
        public global::Xceed.Wpf.DataGrid.AutoFilterMode FlatGrid_ToggleAutoFilterAndOr {
            get {
                return ((global::Xceed.Wpf.DataGrid.AutoFilterMode)(this["FlatGrid_ToggleAutoFilterAndOr"]));
            }
            set {
                this["FlatGrid_ToggleAutoFilterAndOr"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double GridSetupsDialog_Height {
            get {
                return ((double)(this["GridSetupsDialog_Height"]));
            }
            set {
                this["GridSetupsDialog_Height"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double GridSetupsDialog_Width {
            get {
                return ((double)(this["GridSetupsDialog_Width"]));
            }
            set {
                this["GridSetupsDialog_Width"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Ralbevio.LannoRex.Dna.UI.Importing.Importer LastUsedImporter {
            get {
                return ((global::Ralbevio.LannoRex.Dna.UI.Importing.Importer)(this["LastUsedImporter"]));
            }
            set {
                this["LastUsedImporter"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MainWindow_IsQatBelowRibbon {
            get {
                return ((bool)(this["MainWindow_IsQatBelowRibbon"]));
            }
            set {
                this["MainWindow_IsQatBelowRibbon"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MainWindow_IsRibbonMinimized {
            get {
                return ((bool)(this["MainWindow_IsRibbonMinimized"]));
            }
            set {
                this["MainWindow_IsRibbonMinimized"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int MainWindow_MaxRecentDocuments {
            get {
                return ((int)(this["MainWindow_MaxRecentDocuments"]));
            }
            set {
                this["MainWindow_MaxRecentDocuments"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MainWindow_Placement {
            get {
                return ((string)(this["MainWindow_Placement"]));
            }
            set {
                this["MainWindow_Placement"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MainWindow_QatItems {
            get {
                return ((string)(this["MainWindow_QatItems"]));
            }
            set {
                this["MainWindow_QatItems"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MainWindow_RecentDocuments {
            get {
                return ((string)(this["MainWindow_RecentDocuments"]));
            }
            set {
                this["MainWindow_RecentDocuments"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("480")]
        public double Options_WindowHeight {
            get {
                return ((double)(this["Options_WindowHeight"]));
            }
            set {
                this["Options_WindowHeight"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("640")]
        public double Options_WindowWidth {
            get {
                return ((double)(this["Options_WindowWidth"]));
            }
            set {
                this["Options_WindowWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OrsPassword {
            get {
                return ((string)(this["OrsPassword"]));
            }
            set {
                this["OrsPassword"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OrsTrialKey {
            get {
                return ((string)(this["OrsTrialKey"]));
            }
            set {
                this["OrsTrialKey"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PreviousLicenseKey {
            get {
                return ((string)(this["PreviousLicenseKey"]));
            }
            set {
                this["PreviousLicenseKey"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Proxy_Address {
            get {
                return ((string)(this["Proxy_Address"]));
            }
            set {
                this["Proxy_Address"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Proxy_AutoDetect {
            get {
                return ((bool)(this["Proxy_AutoDetect"]));
            }
            set {
                this["Proxy_AutoDetect"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Proxy_BypassLocal {
            get {
                return ((bool)(this["Proxy_BypassLocal"]));
            }
            set {
                this["Proxy_BypassLocal"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Proxy_Domain {
            get {
                return ((string)(this["Proxy_Domain"]));
            }
            set {
                this["Proxy_Domain"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Proxy_Password {
            get {
                return ((string)(this["Proxy_Password"]));
            }
            set {
                this["Proxy_Password"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Proxy_UseDefaultCredentials {
            get {
                return ((bool)(this["Proxy_UseDefaultCredentials"]));
            }
            set {
                this["Proxy_UseDefaultCredentials"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Proxy_UserName {
            get {
                return ((string)(this["Proxy_UserName"]));
            }
            set {
                this["Proxy_UserName"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:18081/ProductActivation/ProductActivation.asmx")]
        public string RalbevioWeb_ActivationServer {
            get {
                return ((string)(this["RalbevioWeb_ActivationServer"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double RequirementDialog_Height {
            get {
                return ((double)(this["RequirementDialog_Height"]));
            }
            set {
                this["RequirementDialog_Height"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double RequirementDialog_Width {
            get {
                return ((double)(this["RequirementDialog_Width"]));
            }
            set {
                this["RequirementDialog_Width"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200")]
        public double SectionEditorPane_SecondEditorHeight {
            get {
                return ((double)(this["SectionEditorPane_SecondEditorHeight"]));
            }
            set {
                this["SectionEditorPane_SecondEditorHeight"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("450")]
        public double SectionPropertiesDialog_WindowHeight {
            get {
                return ((double)(this["SectionPropertiesDialog_WindowHeight"]));
            }
            set {
                this["SectionPropertiesDialog_WindowHeight"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public double SectionPropertiesDialog_WindowWidth {
            get {
                return ((double)(this["SectionPropertiesDialog_WindowWidth"]));
            }
            set {
                this["SectionPropertiesDialog_WindowWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("450")]
        public double SectionSelector_WindowHeight {
            get {
                return ((double)(this["SectionSelector_WindowHeight"]));
            }
            set {
                this["SectionSelector_WindowHeight"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600")]
        public double SectionSelector_WindowWidth {
            get {
                return ((double)(this["SectionSelector_WindowWidth"]));
            }
            set {
                this["SectionSelector_WindowWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Ralbevio.LannoRex.Dna.UI.GridSortInfoCollection SelectRequirement_Sorts {
            get {
                return ((global::Ralbevio.LannoRex.Dna.UI.GridSortInfoCollection)(this["SelectRequirement_Sorts"]));
            }
            set {
                this["SelectRequirement_Sorts"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("450")]
        public double SelectRequirement_WindowHeight {
            get {
                return ((double)(this["SelectRequirement_WindowHeight"]));
            }
            set {
                this["SelectRequirement_WindowHeight"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600")]
        public double SelectRequirement_WindowWidth {
            get {
                return ((double)(this["SelectRequirement_WindowWidth"]));
            }
            set {
                this["SelectRequirement_WindowWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowWelcomeOnStartup {
            get {
                return ((bool)(this["ShowWelcomeOnStartup"]));
            }
            set {
                this["ShowWelcomeOnStartup"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Ralbevio.LannoRex.Dna.UI.SpellCheckSettings SpellCheck_Settings {
            get {
                return ((global::Ralbevio.LannoRex.Dna.UI.SpellCheckSettings)(this["SpellCheck_Settings"]));
            }
            set {
                this["SpellCheck_Settings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Updater_CheckOnStartup {
            get {
                return ((bool)(this["Updater_CheckOnStartup"]));
            }
            set {
                this["Updater_CheckOnStartup"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool Updater_UpgradeSettings {
            get {
                return ((bool)(this["Updater_UpgradeSettings"]));
            }
            set {
                this["Updater_UpgradeSettings"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DiagramWindow_QatItems {
            get {
                return ((string)(this["DiagramWindow_QatItems"]));
            }
            set {
                this["DiagramWindow_QatItems"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DiagramWindow_IsQatBelowRibbon {
            get {
                return ((bool)(this["DiagramWindow_IsQatBelowRibbon"]));
            }
            set {
                this["DiagramWindow_IsQatBelowRibbon"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DiagramWindow_IsRibbonMinimized {
            get {
                return ((bool)(this["DiagramWindow_IsRibbonMinimized"]));
            }
            set {
                this["DiagramWindow_IsRibbonMinimized"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DiagramWindow_Placement {
            get {
                return ((string)(this["DiagramWindow_Placement"]));
            }
            set {
                this["DiagramWindow_Placement"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200")]
        public double DiagramWindow_PaletteWidth {
            get {
                return ((double)(this["DiagramWindow_PaletteWidth"]));
            }
            set {
                this["DiagramWindow_PaletteWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MockupWindow_QatItems {
            get {
                return ((string)(this["MockupWindow_QatItems"]));
            }
            set {
                this["MockupWindow_QatItems"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MockupWindow_IsQatBelowRibbon {
            get {
                return ((bool)(this["MockupWindow_IsQatBelowRibbon"]));
            }
            set {
                this["MockupWindow_IsQatBelowRibbon"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MockupWindow_IsRibbonMinimized {
            get {
                return ((bool)(this["MockupWindow_IsRibbonMinimized"]));
            }
            set {
                this["MockupWindow_IsRibbonMinimized"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MockupWindow_Placement {
            get {
                return ((string)(this["MockupWindow_Placement"]));
            }
            set {
                this["MockupWindow_Placement"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200")]
        public double MockupWindow_PaletteWidth {
            get {
                return ((double)(this["MockupWindow_PaletteWidth"]));
            }
            set {
                this["MockupWindow_PaletteWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PrintPreviewDialog_Placement {
            get {
                return ((string)(this["PrintPreviewDialog_Placement"]));
            }
            set {
                this["PrintPreviewDialog_Placement"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200")]
        public double RequirementEditor_SectionListWidth {
            get {
                return ((double)(this["RequirementEditor_SectionListWidth"]));
            }
            set {
                this["RequirementEditor_SectionListWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("250")]
        public double RelatedRequirements_RequirementListWidth {
            get {
                return ((double)(this["RelatedRequirements_RequirementListWidth"]));
            }
            set {
                this["RelatedRequirements_RequirementListWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("250")]
        public double SectionSelectorDialog_TreeWidth {
            get {
                return ((double)(this["SectionSelectorDialog_TreeWidth"]));
            }
            set {
                this["SectionSelectorDialog_TreeWidth"] = value;
            }
        }
    }
}
