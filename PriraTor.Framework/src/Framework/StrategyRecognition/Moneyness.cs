using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.StrategyRecognition
{

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.18060")]
    [XmlRoot(Namespace = "", IsNullable = false)]
    [DebuggerStepThrough]
    [XmlType(AnonymousType = true)]
    public class Moneyness : EntityBase<Moneyness>
    {

        [EditorBrowsable(EditorBrowsableState.Never)]
        Moneyness_Enum _Type;
        [XmlAttribute]
        public Moneyness_Enum type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }
    }
    public class StratCUP
    {
        public PositionExt Pos
        {
            get
            {
                return pos;
            }
            set
            {
                pos = value;
            }
        }

        public CUP CP
        {
            get
            {
                return cp;
            }
            set
            {
                cp = value;
            }
        }

        PositionExt pos;
        CUP cp;
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.0.30319.18060")]
    public class Strategies : EntityBase<Strategies>
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        List<Strategy> _Strategy;

        public Strategies()
        {
            _Strategy = new List<Strategy>();
        }
        [XmlElement("Strategy", Order = 0)]
        public List<Strategy> Strategy
        {
            get
            {
                return _Strategy;
            }
            set
            {
                _Strategy = value;
            }
        }
    }
}
