namespace Questrade {
    using System.Globalization;
    using System.Resources;
    
    /// <summary>
    ///   Localized resources.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class SR {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SR() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Questrade.SR", typeof(SR).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Access Token - Demo
        /// </summary>
        internal static string AT_Demo {
            get {
                return ResourceManager.GetString("AT_Demo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Access Token - Live
        /// </summary>
        internal static string AT_Live {
            get {
                return ResourceManager.GetString("AT_Live", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Access Token - Manual
        /// </summary>
        internal static string AT_Manual {
            get {
                return ResourceManager.GetString("AT_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Access Token - use authentication
        /// </summary>
        internal static string AT_OAuth {
            get {
                return ResourceManager.GetString("AT_OAuth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Authorization Failed.
        /// </summary>
        internal static string AuthorizationFailed {
            get {
                return ResourceManager.GetString("AuthorizationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Check the Token expiration date and get a new one from Questrade if needed.
        /// </summary>
        internal static string CheckToken {
            get {
                return ResourceManager.GetString("CheckToken", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Done
        /// </summary>
        internal static string Done {
            get {
                return ResourceManager.GetString("Done", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Downloading
        /// </summary>
        internal static string Downloading {
            get {
                return ResourceManager.GetString("Downloading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Downloading Data
        /// </summary>
        internal static string DownloadingData {
            get {
                return ResourceManager.GetString("DownloadingData", resourceCulture);
            }
        }
        
        internal static string FailedToUpdateTicker {
            get {
                return ResourceManager.GetString("FailedToUpdateTicker", resourceCulture);
            }
        }
        
        internal static string NotInitialized {
            get {
                return ResourceManager.GetString("NotInitialized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Unable to parse time
        /// </summary>
        internal static string UnableToParseTime {
            get {
                return ResourceManager.GetString("UnableToParseTime", resourceCulture);
            }
        }
    }
}
