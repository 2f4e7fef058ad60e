namespace Cyvovel.Player.Properties {
    
    
    /// <summary>
    /// The Player's settings: the date the .NET version popup was last shown (saved per user) and
    /// whether SAP screens are dumped to the log.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000-01-01")]
        public global::System.DateTime DotNetVersionPopupLastDisplayDate {
            get {
                return ((global::System.DateTime)(this["DotNetVersionPopupLastDisplayDate"]));
            }
            set {
                this["DotNetVersionPopupLastDisplayDate"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool dump_sap_screen {
            get {
                return ((bool)(this["dump_sap_screen"]));
            }
        }
    }
}
