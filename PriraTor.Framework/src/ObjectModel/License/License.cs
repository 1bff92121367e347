namespace PriraTor.ObjectModel.License {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://TelriRo.com/schemas")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://TelriRo.com/schemas", IsNullable=false)]
    public partial class License {
        
        private LicenseBody bodyField;
        
        private string signatureField;

        public License()
        {
        }

        /// <remarks/>
        public LicenseBody Body {
            get {
                return this.bodyField;
            }
            set {
                this.bodyField = value;
            }
        }
        
        /// <remarks/>
        public string Signature {
            get {
                return this.signatureField;
            }
            set {
                this.signatureField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://TelriRo.com/schemas")]
    public partial class LicenseBody {
        
        private string licensedToField;
        
        private string licenseTypeField;
        
        private System.DateTime subscriptionExpiryField;
        
        private string orderIDField;

        private bool isNodeLockedField;
        
        private string hardwareIDField;
        
        private string serialNumberField;
        
        private System.DateTime trialExpirityField;

        private bool trialExpirityFieldSpecified;

        public LicenseBody()
        {
            this.isNodeLockedField = true;
        }
        
        /// <remarks/>
        public string LicensedTo {
            get {
                return this.licensedToField;
            }
            set {
                this.licensedToField = value;
            }
        }
        
        /// <remarks/>
        public string LicenseType {
            get {
                return this.licenseTypeField;
            }
            set {
                this.licenseTypeField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime SubscriptionExpiry {
            get {
                return this.subscriptionExpiryField;
            }
            set {
                this.subscriptionExpiryField = value;
            }
        }
        
        /// <remarks/>
        public string OrderID {
            get {
                return this.orderIDField;
            }
            set {
                this.orderIDField = value;
            }
        }

        /// <remarks/>
        public bool IsNodeLocked {
            get {
                return this.isNodeLockedField;
            }
            set {
                this.isNodeLockedField = value;
            }
        }
        
        /// <remarks/>
        public string HardwareID {
            get {
                return this.hardwareIDField;
            }
            set {
                this.hardwareIDField = value;
            }
        }
        
        /// <remarks/>
        public string SerialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }

        /// <remarks/>
        public System.DateTime TrialExpirity {
            get {
                return this.trialExpirityField;
            }
            set {
                this.trialExpirityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TrialExpiritySpecified {
            get {
                return this.trialExpirityFieldSpecified;
            }
            set {
                this.trialExpirityFieldSpecified = value;
            }
        }
    }
}
