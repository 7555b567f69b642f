namespace Sony.MemoryCardManagementUtility.SxS.Information.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 142, 254")]
        public global::System.Drawing.Color NormalChartColor {
            get {
                return ((global::System.Drawing.Color)(this["NormalChartColor"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255, 60, 60")]
        public global::System.Drawing.Color ErrorChartColor {
            get {
                return ((global::System.Drawing.Color)(this["ErrorChartColor"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("220, 220, 0")]
        public global::System.Drawing.Color WarningChartColor {
            get {
                return ((global::System.Drawing.Color)(this["WarningChartColor"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Image")]
        public string AnnotationIdOfImage {
            get {
                return ((string)(this["AnnotationIdOfImage"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Text")]
        public string AnnotationIdOfText {
            get {
                return ((string)(this["AnnotationIdOfText"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Sony.MemoryCardManagementUtility.SxS.Information.Resources.error.png")]
        public string ErrorImagePath {
            get {
                return ((string)(this["ErrorImagePath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Sony.MemoryCardManagementUtility.SxS.Information.Resources.warning.png")]
        public string WarningImagePath {
            get {
                return ((string)(this["WarningImagePath"]));
            }
        }
    }
}
