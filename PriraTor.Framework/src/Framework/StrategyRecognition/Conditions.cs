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
    public class Conditions : EntityBase<Conditions> {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.Collections.Generic.List<Condition> conditionField;

        public Conditions() {
            this.conditionField = new System.Collections.Generic.List<Condition>();
        }

        [System.Xml.Serialization.XmlElementAttribute("Condition", Order=0)]    
        public System.Collections.Generic.List<Condition> Condition {
            get {
                return this.conditionField;
            }
            set {
                this.conditionField = value;
            }
        }
    }
}
