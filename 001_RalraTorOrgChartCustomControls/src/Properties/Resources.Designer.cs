// Strongly typed access to Resources.resx.
namespace RalraTor.OrgChart.CustomControls.Properties {
    
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("RalraTor.OrgChart.CustomControls.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string GetText_BoxFormatToolbar_Margins {
            get { return ResourceManager.GetString("GetText_BoxFormatToolbar_Margins", resourceCulture); }
        }

        internal static string GetText_BoxFormatToolbar_Photo {
            get { return ResourceManager.GetString("GetText_BoxFormatToolbar_Photo", resourceCulture); }
        }

        internal static string GetText_BoxFormatToolbar_ShowGrid {
            get { return ResourceManager.GetString("GetText_BoxFormatToolbar_ShowGrid", resourceCulture); }
        }

        internal static string GetText_ColorDropDown_Transparent {
            get { return ResourceManager.GetString("GetText_ColorDropDown_Transparent", resourceCulture); }
        }

        internal static string GetText_StandardColorPalette_ThemeColors {
            get { return ResourceManager.GetString("GetText_StandardColorPalette_ThemeColors", resourceCulture); }
        }

        internal static string GetText_StandardColorPalette_StandardColors {
            get { return ResourceManager.GetString("GetText_StandardColorPalette_StandardColors", resourceCulture); }
        }
    }
}
