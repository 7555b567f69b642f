namespace Sony.MemoryCardManagementUtility.PSZ.Library.Properties {
    
    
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
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
        [global::System.Configuration.DefaultSettingValueAttribute("Resources/MediaImage/icon_SxS1.png")]
        public string SxS1ImagePath {
            get {
                return ((string)(this["SxS1ImagePath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
        [global::System.Configuration.DefaultSettingValueAttribute("Resources/MediaImage/icon_SxSPro.png")]
        public string SxSProImagePath {
            get {
                return ((string)(this["SxSProImagePath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
        [global::System.Configuration.DefaultSettingValueAttribute("Sony.MemoryCardManagementUtility.PSZ.Library.Resources.MediaImage.icon_error.png" +
            "")]
        public string ErrorImagePath {
            get {
                return ((string)(this["ErrorImagePath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public ulong NotSelectedNumber {
            get {
                return ((ulong)(this["NotSelectedNumber"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 142, 254")]
        public global::System.Drawing.Color NormalChartColor {
            get {
                return ((global::System.Drawing.Color)(this["NormalChartColor"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
        [global::System.Configuration.DefaultSettingValueAttribute("255, 60, 60")]
        public global::System.Drawing.Color ErrorChartColor {
            get {
                return ((global::System.Drawing.Color)(this["ErrorChartColor"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
        [global::System.Configuration.DefaultSettingValueAttribute("220, 220, 0")]
        public global::System.Drawing.Color WarningChartColor {
            get {
                return ((global::System.Drawing.Color)(this["WarningChartColor"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
        [global::System.Configuration.DefaultSettingValueAttribute("Sony.MemoryCardManagementUtility.PSZ.Library.Resources.MediaImage.icon_caution.pn" +
            "g")]
        public string WarningImagePath {
            get {
                return ((string)(this["WarningImagePath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
        [global::System.Configuration.DefaultSettingValueAttribute("Text")]
        public string AnnotationIdOfText {
            get {
                return ((string)(this["AnnotationIdOfText"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
        [global::System.Configuration.DefaultSettingValueAttribute("Image")]
        public string AnnotationIdOfImage {
            get {
                return ((string)(this["AnnotationIdOfImage"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.14.0.0")]
        [global::System.Configuration.DefaultSettingValueAttribute("Resources/MediaImage/icon_SxSProPlus.png")]
        public string SxSProPlusImagePath {
            get {
                return ((string)(this["SxSProPlusImagePath"]));
            }
        }
    }
}
