using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Reactive;
namespace PriraTor.Framework.StrategyRecognition
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [GeneratedCode("System.Xml", "4.0.30319.18060")]
    [XmlRoot(Namespace = "", IsNullable = false)]
    [XmlType(AnonymousType = true)]
    [Serializable]
    [DebuggerStepThrough]
    public class Strategy : EntityBase<Strategy>
    {
        #region Instance Fields
        [EditorBrowsable(EditorBrowsableState.Never)]
        private string descriptionField;

        [EditorBrowsable(EditorBrowsableState.Never)]
        private List<CUP> cUPSField;

        [EditorBrowsable(EditorBrowsableState.Never)]
        private List<Condition> conditionsField;

        [EditorBrowsable(EditorBrowsableState.Never)]
        private string nameField;

        [EditorBrowsable(EditorBrowsableState.Never)]
        private long priorityField;

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool priorityFieldSpecified;

        [EditorBrowsable(EditorBrowsableState.Never)]
        private OptionStyle_Enum styleField;

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool styleFieldSpecified;
        #endregion

        #region Public Constructor
        public Strategy()
        {
            conditionsField = new List<Condition>();
            cUPSField = new List<CUP>();
        }
        #endregion

        #region Public Instance Properties
        [XmlElement(Order = 0)]
        public string Description
        {
            get
            {
                return descriptionField;
            }
            set
            {
                descriptionField = value;
            }
        }

        [XmlArray(Order = 1)]
        [XmlArrayItem("CUP", IsNullable = false)]
        public List<CUP> CUPS
        {
            get
            {
                return this.cUPSField;
            }
            set
            {
                cUPSField = value;
            }
        }

        [XmlArray(Order = 2)]
        [XmlArrayItem("Condition", IsNullable = false)]
        public List<Condition> Conditions
        {
            get
            {
                return conditionsField;
            }
            set
            {
                conditionsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute()]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute()]
        public long priority
        {
            get
            {
                return this.priorityField;
            }
            set
            {
                this.priorityField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool prioritySpecified
        {
            get
            {
                return this.priorityFieldSpecified;
            }
            set
            {
                this.priorityFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute()]
        public OptionStyle_Enum style
        {
            get
            {
                return this.styleField;
            }
            set
            {
                this.styleField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool styleSpecified
        {
            get
            {
                return this.styleFieldSpecified;
            }
            set
            {
                this.styleFieldSpecified = value;
            }
        }
        #endregion
    }
}
