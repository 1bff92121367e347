/*
 * Describes a strategy built from a fixed set of positions, writing each position as a signed
 * ticker and accepting any position as a fit. The array passed to the constructor is held as is
 * and read by every member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.StrategyRecognition
{
    public class HedgeStrategyHelper : IStrategyHelper
    {
        public string StrategyName
        {
            get { return "Custom"; }
        }

        public DateTime? StrategyStartDate
        {
            get
            {
                // Earliest StartDate among the positions; the default value when there are none.
                return positions.Select(e => e.StartDate).OrderBy(d => d).FirstOrDefault();
            }
        }

        public string CreateTicker(string underlying)
        {
            var sb = new StringBuilder();

            foreach (var p in positions)
            {
                // Shares above zero get '+' and zero or less get '-', so -100 shares of XYZ gives
                // "-XYZ ".
                if (p.Shares > 0)
                    sb.Append('+');
                else
                    sb.Append('-');
                sb.Append(p.Instrument.Ticker);
                sb.Append(' ');
            }

            // The result keeps a trailing space, and an empty array gives an empty string.
            return sb.ToString();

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
        /// Fresh StratCUP wrappers are built on each read, with CP unset.
        /// </summary>
        public StratCUP[] CUPS => GetPositions().Select(p => new StratCUP { Pos = p }).ToArray();

        public PositionExt[] GetPositions()
        {
            return positions;
        }

        PositionExt[] positions;

        public HedgeStrategyHelper(PositionExt[] positions)
        {
            this.positions = positions;
        }
    }
}
