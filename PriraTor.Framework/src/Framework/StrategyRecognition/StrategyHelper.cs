/*
 * Matches a set of held positions against one Strategy template, whose legs are called CUPs. The
 * constructor makes one empty slot per CUP, keyed by CUP id. Callers feed positions one at a time
 * to FitPosition, which fills slots. DoesFitAll then checks that every slot is filled, that the
 * leg sizes are in proportion and that the strike and expiry conditions hold. After it returns
 * true, GetInstrumentIDs and CreateTicker can read every slot's position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PriraTor.Database.Extensibility;
using System.Reactive;
using PriraTor.Framework.ModelExtension;
using PriraTor.Common;
using PriraTor.Framework;

namespace PriraTor.Framework.StrategyRecognition
{
    public class StrategyHelper : IStrategyHelper
    {
        DateTime? _stratStart;
        /// <summary>
        /// Maps each CUP id to its slot. CUPs that share an id collapse into one slot, and the
        /// later CUP replaces the earlier one.
        /// </summary>
        Dictionary<string, StratCUP> _cupPositionDico = new Dictionary<string, StratCUP>();
        Strategy _strategy;

        public StrategyHelper(Strategy strategy)
        {
            // Stays null until the first position is accepted.
            _stratStart = null;
            _strategy = strategy;
            foreach (var cup in strategy.CUPS)
                _cupPositionDico[cup.id] = new StratCUP { CP = cup, Pos = null };
        }

        public DateTime? StrategyStartDate { get { return _stratStart; } }


        public PositionExt[] GetPositions()
        {
            return _cupPositionDico.Values.Select(x => x.Pos).ToArray();
        }

        /// <summary>
        /// Puts the position in the first CUP, in the strategy's declared order, that matches the
        /// position's side and instrument kind and whose slot is still empty; returns false if
        /// there is none. A second matching position therefore goes to the next free matching CUP,
        /// not over the first.
        /// </summary>
        public bool FitPosition(PositionExt pos)
        {
            foreach (var cup in _strategy.CUPS)
            {
                if (GetPosSide(pos) != cup.bs)
                    continue;

                if (!DoesPositionFitCup(pos, cup))
                    continue;

                if (_cupPositionDico[cup.id].Pos != null)
                    continue;

                // Only the first accepted position sets the start date; later fits leave it alone.
                if (_stratStart == null)
                    _stratStart = pos.StartDate;

                _cupPositionDico[cup.id].Pos = pos;
                return true;
            }

            return false;
        }

        private static bool DoesPositionFitCup(PositionExt pos, CUP cup)
        {
            // Futures are matched like options: a future whose OptType is Call fits a Call CUP.
            if (pos.Instrument.Type == InstrumentType.Stock && cup.type == CUP_Enum.Stock)
                return true;
            else if ((pos.Instrument.Type == InstrumentType.Option || pos.Instrument.Type == InstrumentType.Future) && pos.Instrument.OptType == OptionType.Call
                     && cup.type == CUP_Enum.Call)
                return true;
            else if ((pos.Instrument.Type == InstrumentType.Option || pos.Instrument.Type == InstrumentType.Future) && pos.Instrument.OptType == OptionType.Put
                     && cup.type == CUP_Enum.Put)
                return true;
            else
                return false;
        }

        public string StrategyName { get { return _strategy.name; } }

        /// <summary>
        /// Proportion rule: for each filled slot, |Shares × Multiplier / CUP quantity| must be the
        /// same value. For example, a leg of 2 shares with multiplier 100 and quantity 1 gives 200.
        /// A leg of -4 shares with multiplier 100 and quantity 2 also gives 200, so the two legs
        /// fit together.
        /// </summary>
        public bool DoesFitAll()
        {
            StratCUP current = null;
            bool retVal = true;
            StratCUP prev = null;
            foreach (StratCUP cup in _cupPositionDico.Values)
            {
                current = cup;

                // Any empty slot fails the whole match at once, before the sizes or conditions are
                // looked at.
                if (current.Pos == null)
                {
                    retVal = false;
                    break;
                }

                if (prev != null && Math.Abs(prev.Pos.Shares * prev.Pos.Instrument.Multiplier / prev.CP.quantity)
                                 != Math.Abs(current.Pos.Shares * current.Pos.Instrument.Multiplier / current.CP.quantity))
                {
                    retVal = false;
                    break;
                }

                prev = current;
            }

            if (!retVal)
                return retVal;

            if (_strategy.Conditions != null)
            {
                foreach (var cdtn in _strategy.Conditions)
                {
                    // The condition's x and y must be CUP ids of this strategy; any other id makes
                    // the dictionary lookup throw KeyNotFoundException.
                    PositionExt px = _cupPositionDico[cdtn.x].Pos;
                    PositionExt py = _cupPositionDico[cdtn.y].Pos;
                    if (cdtn.relation == Relation_Enum.Strike &&
                        !CompareValues(cdtn.operation, cdtn.relation, px.Instrument.Strike, py.Instrument.Strike))
                    {
                        retVal = false;
                        break;
                    }

                    if (cdtn.relation == Relation_Enum.ExpirationDate &&
                        !CompareValues(cdtn.operation, cdtn.relation, px.Instrument.ExpirationDate,
                            py.Instrument.ExpirationDate))
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Expects every slot to be filled, as DoesFitAll checks; it is read lazily, so the slots
        /// are read during enumeration.
        /// </summary>
        public IEnumerable<long> GetInstrumentIDs()
        {
            foreach (StratCUP cup in _cupPositionDico.Values)
                yield return cup.Pos.Instrument.ID;
        }


        /// <summary>
        /// Builds the underlying symbol, then one token per option or future leg: a sign, the
        /// quantity when it is above 1, the yyMMdd expiry, C or P, and the strike. Stock legs are
        /// skipped, and the result ends with a space.
        /// </summary>
        public string CreateTicker(string underlyingSymbol)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(underlyingSymbol);
            sb.Append(' ');

            foreach (StratCUP cup in _cupPositionDico.Values)
            {
                if (cup.Pos.Instrument.Type != InstrumentType.Option && cup.Pos.Instrument.Type != InstrumentType.Future)
                    continue;

                char posSide = cup.CP.bs == BuySell_Enum.Buy ? '+' : '-';
                sb.Append(posSide);

                if (cup.CP.quantity > 1)
                    sb.Append(string.Format("{0})", cup.CP.quantity));

                sb.Append(cup.Pos.Instrument.ExpirationDate.Value.ToString("yyMMdd"));

                sb.Append(cup.Pos.Instrument.OptType == OptionType.Call ? "C" : "P");
                // G29 drops trailing zeros from the decimal strike, so 105.50 is written as 105.5.
                sb.Append(cup.Pos.Instrument.Strike.ToString("G29"));
                sb.Append(' ');
            }

            return sb.ToString();
        }

        private static bool CompareValues(Operation_Enum op, Relation_Enum rel, object o1, object o2)
        {
            // A null expiration date boxes to null, so the condition fails instead of throwing.
            if (o1 == null || o2 == null)
                return false;

            if (rel == Relation_Enum.Strike)
            {
                // These are unboxing casts, so the values must be exactly decimal here and
                // DateTime below, or an InvalidCastException is thrown.
                decimal d1 = (decimal)o1;
                decimal d2 = (decimal)o2;

                switch (op)
                {
                    case Operation_Enum.Equal:
                        return d1 == d2;
                    case Operation_Enum.Greater:
                        return d1 > d2;
                    case Operation_Enum.GreaterOrEqual:
                        return d1 >= d2;
                    case Operation_Enum.Smaller:
                        return d1 < d2;
                    case Operation_Enum.SmallerOrEqual:
                        return d1 <= d2;
                    default:
                        throw new NotSupportedException();
                }
            }
            else if (rel == Relation_Enum.ExpirationDate)
            {
                DateTime d1 = (DateTime)o1;
                DateTime d2 = (DateTime)o2;

                switch (op)
                {
                    case Operation_Enum.Equal:
                        return d1 == d2;
                    case Operation_Enum.Greater:
                        return d1 > d2;
                    case Operation_Enum.GreaterOrEqual:
                        return d1 >= d2;
                    case Operation_Enum.Smaller:
                        return d1 < d2;
                    case Operation_Enum.SmallerOrEqual:
                        return d1 <= d2;
                    default:
                        throw new NotSupportedException();
                }
            }

            throw new NotSupportedException();
        }


        public StratCUP[] CUPS { get { return _cupPositionDico.Values.ToArray(); } }

        /// <summary>
        /// Zero shares counts as Sell.
        /// </summary>
        private static BuySell_Enum GetPosSide(PositionExt pos) { return pos.Shares > 0 ? BuySell_Enum.Buy : BuySell_Enum.Sell; }


    }
}
