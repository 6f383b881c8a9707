namespace Client.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFile" +
        "Generator", "11.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("manage.portalhost.example")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string PORTAL_DOMAIN_NAME {
            get {
                return ((string)(this["PORTAL_DOMAIN_NAME"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("80")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public int PORTAL_PORT {
            get {
                return ((int)(this["PORTAL_PORT"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("www.portalhost.example")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string WEB_DOMAIN_NAME {
            get {
                return ((string)(this["WEB_DOMAIN_NAME"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("80")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public int WEB_PORT {
            get {
                return ((int)(this["WEB_PORT"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("127.0.0.1")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string LOCALHOST_IP {
            get {
                return ((string)(this["LOCALHOST_IP"]));
            }
        }
    }
}
