/*
 * The strings FlatGridPane.xaml reads through {x:Static Properties:Resources.*} that no other part
 * declares: the grid ribbon's captions, tooltips and descriptions. Same pattern as the other parts.
 */
namespace Ralbevio.LannoRex.Dna.UI.Properties {
    internal partial class Resources {
        
        internal static string Grid_HighlightIncompleteRequirementsCaption {
            get {
                return ResourceManager.GetString("Grid_HighlightIncompleteRequirementsCaption", resourceCulture);
            }
        }
        
        internal static string Grid_HighlightIncompleteRequirementsDescription {
            get {
                return ResourceManager.GetString("Grid_HighlightIncompleteRequirementsDescription", resourceCulture);
            }
        }
        
        internal static string Grid_ResetDefaultView_Caption {
            get {
                return ResourceManager.GetString("Grid_ResetDefaultView_Caption", resourceCulture);
            }
        }
        
        internal static string Grid_SelectGridSetup_Description {
            get {
                return ResourceManager.GetString("Grid_SelectGridSetup_Description", resourceCulture);
            }
        }
        
        internal static string Grid_ViewSettingsToolTip {
            get {
                return ResourceManager.GetString("Grid_ViewSettingsToolTip", resourceCulture);
            }
        }
        
        internal static string ModuleName_Grid {
            get {
                return ResourceManager.GetString("ModuleName_Grid", resourceCulture);
            }
        }
        
        internal static string RibbonCaption_Clipboard {
            get {
                return ResourceManager.GetString("RibbonCaption_Clipboard", resourceCulture);
            }
        }
        
        internal static string RibbonCaption_DataGrid {
            get {
                return ResourceManager.GetString("RibbonCaption_DataGrid", resourceCulture);
            }
        }
        
        internal static string RibbonCaption_GridTasks {
            get {
                return ResourceManager.GetString("RibbonCaption_GridTasks", resourceCulture);
            }
        }
        
        internal static string RibbonCaption_Requirements {
            get {
                return ResourceManager.GetString("RibbonCaption_Requirements", resourceCulture);
            }
        }
        
        internal static string RibbonCaption_ViewSettings {
            get {
                return ResourceManager.GetString("RibbonCaption_ViewSettings", resourceCulture);
            }
        }
    }
}
