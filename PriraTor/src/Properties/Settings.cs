// The program's user settings (stands in for the missing Settings.Designer.cs of the settings designer).

namespace PriraTor.Properties {
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized marks the single shared instance so that reads and writes of its values are
        /// done under a lock, and every access through Default reaches this same instance.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// Changes made through Default stay in memory; ApplicationSettingsBase writes them to the
        /// user's configuration only when Save is called.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// User-scoped, like every setting in this class: each user has their own stored value,
        /// which can be written at run time. Until a value is stored, the DefaultSettingValue
        /// string is converted to the property type.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("en-US")]
        public global::System.Globalization.CultureInfo Language {
            get {
                // The indexer key must equal the property name, because the settings base
                // registers each setting under the name of its property. The cast turns the stored
                // object back into the declared type.
                return ((global::System.Globalization.CultureInfo)(this["Language"]));
            }
            set {
                // Assigning through the indexer changes the value in memory and raises
                // PropertyChanged; nothing is persisted until Save.
                this["Language"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastDBLocation {
            get {
                // A cast to string passes null through, so a caller gets null back if null was
                // assigned.
                return ((string)(this["LastDBLocation"]));
            }
            set {
                this["LastDBLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastDB {
            get {
                return ((string)(this["LastDB"]));
            }
            set {
                this["LastDB"] = value;
            }
        }
        
        /// <summary>
        /// The default is the XML form of an empty string array, so a first read yields an empty
        /// StringCollection rather than null.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection RecentList {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["RecentList"]));
            }
            set {
                // A collection assigned here is stored in the same XML array form as its default.
                this["RecentList"] = value;
            }
        }
        
        /// <summary>
        /// The default string is parsed by the float type converter with the invariant culture, so
        /// its decimal separator is always a point.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("7.875")]
        public float FontSize {
            get {
                // This is an unboxing cast; the stored object is a float, so casting it to another
                // numeric type such as double would throw.
                return ((float)(this["FontSize"]));
            }
            set {
                this["FontSize"] = value;
            }
        }
        
        /// <summary>
        /// Boolean defaults are the strings True and False, which bool's converter parses without
        /// regard to case.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DirectXRendering {
            get {
                return ((bool)(this["DirectXRendering"]));
            }
            set {
                this["DirectXRendering"] = value;
            }
        }
        
        /// <summary>
        /// SkinName and Skin are independent settings of different types, and nothing in this class
        /// keeps them consistent with each other.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SkinName {
            get {
                return ((string)(this["SkinName"]));
            }
            set {
                this["SkinName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int Skin {
            get {
                return ((int)(this["Skin"]));
            }
            set {
                this["Skin"] = value;
            }
        }
        
        /// <summary>
        /// Size and Point defaults use the comma-separated form their type converters read, so here
        /// MainWindowSize starts at zero width and height and MainWindowPos at the origin.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Size MainWindowSize {
            get {
                return ((global::System.Drawing.Size)(this["MainWindowSize"]));
            }
            set {
                this["MainWindowSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point MainWindowPos {
            get {
                return ((global::System.Drawing.Point)(this["MainWindowPos"]));
            }
            set {
                this["MainWindowPos"] = value;
            }
        }
        
        /// <summary>
        /// The default is the member name Normal, which the enum converter turns into
        /// FormWindowState.Normal.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.Forms.FormWindowState MainWindowState {
            get {
                return ((global::System.Windows.Forms.FormWindowState)(this["MainWindowState"]));
            }
            set {
                this["MainWindowState"] = value;
            }
        }
        
        /// <summary>
        /// CallUpdate and PlaySound default to true; HideServices and WizardRunned default to
        /// false.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool CallUpdate {
            get {
                return ((bool)(this["CallUpdate"]));
            }
            set {
                this["CallUpdate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool HideServices {
            get {
                return ((bool)(this["HideServices"]));
            }
            set {
                this["HideServices"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WizardRunned {
            get {
                return ((bool)(this["WizardRunned"]));
            }
            set {
                this["WizardRunned"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PlaySound {
            get {
                return ((bool)(this["PlaySound"]));
            }
            set {
                this["PlaySound"] = value;
            }
        }
        
        /// <summary>
        /// Kept apart from the main window's size and position, with the same zero default in the
        /// same format.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Size OpenPositionsLastPriceWindowSize {
            get {
                return ((global::System.Drawing.Size)(this["OpenPositionsLastPriceWindowSize"]));
            }
            set {
                this["OpenPositionsLastPriceWindowSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point OpenPositionsLastPriceWindowPos {
            get {
                return ((global::System.Drawing.Point)(this["OpenPositionsLastPriceWindowPos"]));
            }
            set {
                this["OpenPositionsLastPriceWindowPos"] = value;
            }
        }
        
        /// <summary>
        /// Three separate decimal settings, each parsed from its default string with the invariant
        /// culture. Each getter and setter must use its own property name as the key, or two
        /// settings would read one value.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal LastPortfolioSetValue1 {
            get {
                return ((decimal)(this["LastPortfolioSetValue1"]));
            }
            set {
                this["LastPortfolioSetValue1"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal LastPortfolioSetValue2 {
            get {
                return ((decimal)(this["LastPortfolioSetValue2"]));
            }
            set {
                this["LastPortfolioSetValue2"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public decimal LastPortfolioSetValue3 {
            get {
                return ((decimal)(this["LastPortfolioSetValue3"]));
            }
            set {
                // A further value of this kind needs its own property, attributes and matching
                // key.
                this["LastPortfolioSetValue3"] = value;
            }
        }
    }
}
