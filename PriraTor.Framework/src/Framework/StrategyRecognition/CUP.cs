using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace PriraTor.Framework.StrategyRecognition
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class CUP : EntityBase<CUP> {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.Collections.Generic.List<Moneyness> moneynessField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private BuySell_Enum bsField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string idField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private long quantityField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private CUP_Enum typeField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private bool leapsField;

        public CUP() {
            this.moneynessField = new System.Collections.Generic.List<Moneyness>();
        }

        [System.Xml.Serialization.XmlElementAttribute("Moneyness", Order=0)]
        public System.Collections.Generic.List<Moneyness> Moneyness {
            get {
                return this.moneynessField;
            }
            set {
                this.moneynessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BuySell_Enum bs {
            get {
                return this.bsField;
            }
            set {
                this.bsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="NCName")]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public long quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public CUP_Enum type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool leaps {
            get {
                return this.leapsField;
            }
            set {
                this.leapsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class CUPS : EntityBase<CUPS> {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.Collections.Generic.List<CUP> cUPField;

        public CUPS() {
            this.cUPField = new System.Collections.Generic.List<CUP>();
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CUP", Order=0)]
        public System.Collections.Generic.List<CUP> CUP {
            get {
                return this.cUPField;
            }
            set {
                this.cUPField = value;
            }
        }
    }
}
