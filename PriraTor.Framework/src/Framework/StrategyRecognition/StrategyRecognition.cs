namespace PriraTor.Framework.StrategyRecognition
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;
    using ModelExtension;
    using PriraTor.Common;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Strategy : EntityBase<Strategy>
    {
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

        public Strategy()
        {
            this.conditionsField = new List<Condition>();
            this.cUPSField = new List<CUP>();
        }

        /// <remarks/>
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

        /// <remarks/>
        [XmlArray(Order = 1)]
        [XmlArrayItem("CUP", IsNullable = false)]
        public List<CUP> CUPS
        {
            get
            {
                return cUPSField;
            }
            set
            {
                cUPSField = value;
            }
        }

        /// <remarks/>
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

        /// <remarks/>
        [XmlAttribute()]
        public string name
        {
            get
            {
                return nameField;
            }
            set
            {
                nameField = value;
            }
        }

        /// <remarks/>
        [XmlAttribute()]
        public long priority
        {
            get
            {
                return priorityField;
            }
            set
            {
                priorityField = value;
            }
        }

        /// <remarks/>
        [XmlIgnore()]
        public bool prioritySpecified
        {
            get
            {
                return priorityFieldSpecified;
            }
            set
            {
                priorityFieldSpecified = value;
            }
        }

        /// <remarks/>
        [XmlAttribute()]
        public OptionStyle_Enum style
        {
            get
            {
                return styleField;
            }
            set
            {
                styleField = value;
            }
        }

        /// <remarks/>
        [XmlIgnore()]
        public bool styleSpecified
        {
            get
            {
                return styleFieldSpecified;
            }
            set
            {
                styleFieldSpecified = value;
            }
        }
    }

    public class StrategyHelper : IStrategyHelper
    {
        private readonly Dictionary<string, StratCUP> _cups = new Dictionary<string, StratCUP>();

        DateTime? _strategyStartDate;
        Strategy _strategy;

        public StrategyHelper(Strategy strategy)
        {
            _strategyStartDate = null;

            this._strategy = strategy;

            foreach (CUP cup in strategy.CUPS)
            {
                _cups[cup.id] = new StratCUP
                {
                    CP = cup,
                    Pos = null
                };
            }
        }

        public DateTime? StrategyStartDate => _strategyStartDate;

        public PositionExt[] GetPositions()
        {
            return _cups.Values.Select(e => e.Pos).ToArray();
        }

        public bool FitPosition(PositionExt pos)
        {
            foreach (var cup in _strategy.CUPS)
            {
                if (GetPositionBS(pos) != cup.bs) continue;

                if (DoesMatch(pos, cup) && _cups[cup.id].Pos == null)
                {
                    if (null == _strategyStartDate)
                    {
                        _strategyStartDate = pos.StartDate;
                    }

                    _cups[cup.id].Pos = pos;

                    return true;
                }
            }

            return false;
        }

        public string StrategyName => _strategy.name;

        public bool DoesFitAll()
        {
            StratCUP previousCup = null;
            foreach (var item in _cups.Values)
            {
                if (item.Pos == null)
                {
                    return false;
                }

                if (previousCup != null && Math.Abs(previousCup.Pos.Shares * previousCup.Pos.Instrument.Multiplier / previousCup.CP.quantity) != Math.Abs(item.Pos.Shares * item.Pos.Instrument.Multiplier / item.CP.quantity))
                {
                    return false;
                }

                previousCup = item;
            }

            if (_strategy.Conditions != null)
            {
                foreach (Condition cond in _strategy.Conditions)
                {
                    var instX = _cups[cond.x].Pos;
                    var instY = _cups[cond.y].Pos;

                    if (cond.relation == Relation_Enum.Strike
                        && MathOperation(cond.operation, cond.relation, instX.Instrument.Strike, instY.Instrument.Strike) == false)
                    {
                        return false;
                    }

                    if (cond.relation == Relation_Enum.ExpirationDate
                        && MathOperation(cond.operation, cond.relation, instX.Instrument.ExpirationDate, instY.Instrument.ExpirationDate) == false)
                    {
                        return false;
                    }
                }
            }


            return true;
        }

        private static bool MathOperation(Operation_Enum operation, Relation_Enum relation, object parameterX, object parameterY)
        {
            if (parameterX == null || parameterY == null)
            {
                return false;
            }

            if (relation == Relation_Enum.Strike)
            {
                decimal x = (decimal)parameterX;
                decimal y = (decimal)parameterY;

                switch (operation)
                {
                    case Operation_Enum.Equal: return x == y;
                    case Operation_Enum.Greater: return x > y;
                    case Operation_Enum.GreaterOrEqual: return x >= y;
                    case Operation_Enum.Smaller: return x < y;
                    case Operation_Enum.SmallerOrEqual: return x <= y;
                    default: throw new NotSupportedException();
                }
            }
            else if (relation == Relation_Enum.ExpirationDate)
            {
                DateTime x = (DateTime)parameterX;
                DateTime y = (DateTime)parameterY;

                switch (operation)
                {
                    case Operation_Enum.Equal: return x == y;
                    case Operation_Enum.Greater: return x > y;
                    case Operation_Enum.GreaterOrEqual: return x >= y;
                    case Operation_Enum.Smaller: return x < y;
                    case Operation_Enum.SmallerOrEqual: return x <= y;
                    default: throw new NotSupportedException();
                }
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        private static bool DoesMatch(PositionExt position, CUP cup)
        {
            if (position.Instrument.Type == InstrumentType.Stock)
            {
                if (cup.type == CUP_Enum.Stock)
                {
                    return true;
                }
            }

            if (position.Instrument.Type == InstrumentType.Call || position.Instrument.Type == InstrumentType.ETFOption)
            {
                if (position.Instrument.OptType == OptionType.Call && cup.type == CUP_Enum.Call)
                {
                    return true;
                }
            }

            if (position.Instrument.Type == InstrumentType.Call || position.Instrument.Type == InstrumentType.ETFOption)
            {
                if (position.Instrument.OptType == OptionType.Put && cup.type == CUP_Enum.Put)
                {
                    return true;
                }
            }

            return false;
        }

        public IEnumerable<long> GetInstrumentIDs()
        {
            foreach (var item in _cups.Values)
            {
                yield return item.Pos.Instrument.ID;
            }
        }

        public string CreateTicker(string underlyingSymbol)
        {
            StringBuilder ret = new StringBuilder();
            ret.Append(underlyingSymbol);
            ret.Append(' ');
            foreach (var item in _cups.Values)
            {
                if (item.Pos.Instrument.Type != InstrumentType.Call && item.Pos.Instrument.Type != InstrumentType.ETFOption)
                {
                    continue;
                }

                ret.Append(item.CP.bs == BuySell_Enum.Buy ? '+' : '-');
                if (item.CP.quantity > 1)
                {
                    ret.Append(string.Format("{0})", item.CP.quantity));
                }

                ret.Append(item.Pos.Instrument.ExpirationDate.Value.ToString("yyMMdd"));

                ret.Append(item.Pos.Instrument.OptType == OptionType.Call ? "C" : "P");

                ret.Append(item.Pos.Instrument.Strike.ToString("G29"));
                ret.Append(' ');
            }

            return ret.ToString();
        }

        public StratCUP[] CUPS => _cups.Values.ToArray();

        private static BuySell_Enum GetPositionBS(PositionExt ext)
        {
            if (ext.Shares > 0)
            {
                return BuySell_Enum.Buy;
            }
            else
            {
                return BuySell_Enum.Sell;
            }
        }
    }
}
