/*
 * Builds ticker text and position accessors for a strategy made of whatever positions it is given,
 * and accepts every position as fitting. The constructor keeps the caller's array, and all members
 * read that array directly, so later changes to it show up in their results. CreateTicker chooses
 * between two formats depending on whether any position is a call or a put.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PriraTor.Framework;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.StrategyRecognition
{
    public class CustomStrategyHelper : IStrategyHelper
    {
        public string StrategyName
        {
            get { return "Custom"; }
        }

        public DateTime? StrategyStartDate
        {
            get
            {
                // Earliest StartDate among the positions; an empty array yields the default value.
                return positions.Select(e => e.StartDate).OrderBy(d => d).FirstOrDefault();
            }
        }
        
        public string CreateTicker(string underlyingSymbol)
        {

            // The option-leg format is used when at least one position is a Call or a Put;
            // otherwise the distinct tickers are joined by spaces.
            if (positions.Select(e => e.Instrument.Type).Distinct().Contains(PriraTor.Common.InstrumentType.Call) || positions.Select(e => e.Instrument.Type).Distinct().Contains(PriraTor.Common.InstrumentType.Put))
            {
                var txt = new StringBuilder();
                txt.Append(underlyingSymbol);
                txt.Append(' ');
                foreach (var p in positions)
                    if (p.Instrument.Type == PriraTor.Common.InstrumentType.Call || p.Instrument.Type == PriraTor.Common.InstrumentType.Put || p.Instrument.Type == PriraTor.Common.InstrumentType.Option)
                    {
                        // Positive share counts get '+', and zero or negative counts get '-'.
                        if (p.Shares > 0)
                            txt.Append('+');
                        else
                            txt.Append('-');
                        // Absolute size with at most two decimals, so 2 gives "2" and 1.333 gives
                        // "1.33".
                        txt.Append(string.Format("{0:0.##})", Math.Abs(p.Shares)));
                        // Each option leg needs an expiration date, because Value throws when it
                        // is null.
                        txt.Append(p.Instrument.ExpirationDate.Value.ToString("yyMMdd"));
                        // Any OptType other than Call is written as "P".
                        txt.Append(p.Instrument.OptType == PriraTor.Common.OptionType.Call ? "C" : "P");
                        txt.Append(p.Instrument.Strike.ToString("G29"));
                        txt.Append(' ');
                    }

                // The result ends with a trailing space after the last leg.
                return txt.ToString();

            }
            else
                return string.Join
                    (
                        " ",
                        positions
                            .Select(e => e.Instrument.Ticker)
                            .Distinct()
                            .ToArray()
                    );
        }

        public bool DoesFitAll()
        {
            return true;
        }

        public bool FitPosition(PositionExt pos)
        {
            return true;
        }

        public IEnumerable<long> GetInstrumentIDs()
        {
            foreach (var pos in positions)
                yield return pos.Instrument.ID;
        }

        /// <summary>
        /// New StratCUP wrappers are built on every read, with CP left unset.
        /// </summary>
        public StratCUP[] CUPS => GetPositions().Select(p => new StratCUP { Pos = p }).ToArray();

        public PositionExt[] GetPositions()
        {
            return positions;
        }

        PositionExt[] positions;

        /// <summary>
        /// Stores the given array without copying it.
        /// </summary>
        public CustomStrategyHelper(PositionExt[] positions)
        {
            this.positions = positions;
        }
    }
}
