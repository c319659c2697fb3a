namespace Bririvia.KeyboardEditor.Properties {
    /// <summary>
    ///   The editor's user settings: the folder that the import dialog opened last.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get { return defaultInstance; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ImportFolder {
            get { return ((string)(this["ImportFolder"])); }
            set { this["ImportFolder"] = value; }
        }
    }
}
