// The user settings that the Util classes of 026 compiled into the framework read (stands in for the missing Settings.Designer.cs).

namespace PriraTor.Winforms.Util.Properties {
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the one instance so that reads and writes from several threads go
        /// through a lock. It is made once, when the class is first used, and every reader of
        /// Default shares it.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// Setters change only the in-memory values; they persist for the user only after Save,
        /// inherited from ApplicationSettingsBase, is called on this instance.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// User-scoped: each user gets their own stored value, and the empty-string default applies
        /// until one is saved.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string NetworkSettingsProxyName {
            get {
                // The indexer key must equal the property name, since the base class finds each
                // setting's metadata by that name; renaming the property means changing both key
                // strings.
                return ((string)(this["NetworkSettingsProxyName"]));
            }
            set {
                // Assigning through the indexer raises SettingChanging, whose handlers may cancel
                // the change, and then PropertyChanged.
                this["NetworkSettingsProxyName"] = value;
            }
        }
        
        /// <summary>
        /// The default is written as the text 8080 and converted to int by the settings base class.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8080")]
        public int NetworkSettingsProxyPort {
            get {
                // The cast unboxes the stored int; the value is whatever was saved, with no range
                // check for a port.
                return ((int)(this["NetworkSettingsProxyPort"]));
            }
            set {
                this["NetworkSettingsProxyPort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string NetworkSettingsUserName {
            get {
                return ((string)(this["NetworkSettingsUserName"]));
            }
            set {
                this["NetworkSettingsUserName"] = value;
            }
        }
        
        /// <summary>
        /// Empty by default, like the user name; both are plain strings stored with the other user
        /// settings.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string NetworkSettingsPassword {
            get {
                return ((string)(this["NetworkSettingsPassword"]));
            }
            set {
                this["NetworkSettingsPassword"] = value;
            }
        }
        
        /// <summary>
        /// Default False: this and NetworkSettingsUseAuth start off, and the text default is
        /// converted to bool.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool NetworkSettingsUseProxy {
            get {
                return ((bool)(this["NetworkSettingsUseProxy"]));
            }
            set {
                this["NetworkSettingsUseProxy"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool NetworkSettingsUseAuth {
            get {
                return ((bool)(this["NetworkSettingsUseAuth"]));
            }
            set {
                this["NetworkSettingsUseAuth"] = value;
            }
        }
        
        /// <summary>
        /// Default True: the only flag in this class that starts on.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool NetworkSettingsChekUpdatesOnStartup {
            get {
                return ((bool)(this["NetworkSettingsChekUpdatesOnStartup"]));
            }
            set {
                this["NetworkSettingsChekUpdatesOnStartup"] = value;
            }
        }
        
        /// <summary>
        /// Default False, as is ShowSpecialImportModules below.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UpdateToBeta {
            get {
                return ((bool)(this["UpdateToBeta"]));
            }
            set {
                this["UpdateToBeta"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowSpecialImportModules {
            get {
                return ((bool)(this["ShowSpecialImportModules"]));
            }
            set {
                this["ShowSpecialImportModules"] = value;
            }
        }
        
        /// <summary>
        /// Kept as a string, empty by default, so parsing it and handling the empty value fall to
        /// the code that reads it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ExpirationDate {
            get {
                return ((string)(this["ExpirationDate"]));
            }
            set {
                this["ExpirationDate"] = value;
            }
        }
        
        /// <summary>
        /// Same string form as ExpirationDate, empty until first saved.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastValidationDate {
            get {
                return ((string)(this["LastValidationDate"]));
            }
            set {
                this["LastValidationDate"] = value;
            }
        }
        
        /// <summary>
        /// A free string, empty by default; the settings class puts no limit on its values.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastMode {
            get {
                return ((string)(this["LastMode"]));
            }
            set {
                this["LastMode"] = value;
            }
        }
    }
}
