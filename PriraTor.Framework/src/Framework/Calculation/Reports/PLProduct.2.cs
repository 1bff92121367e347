/*
 * Accumulates profit and loss for one product over its positions, keeping positive results and
 * non-positive results in separate totals. The constructor takes the instrument, share count and
 * options from the first position and adds its result at once; each later position goes through
 * AddPL. Amounts are gross or net by option, and in pip mode each amount is divided by the
 * instrument's price factor. A static helper cuts futures contract suffixes off a ticker.
 */
using System;
using System.Text.RegularExpressions;
using PriraTor.Framework.ModelExtension;
using PriraTor.Common;

namespace PriraTor.Framework.Calculation.Reports
{
    public class PLProduct
    {
        private decimal _profit;
        private decimal _loss;

        private readonly string _ticker;
        private readonly string _key;
        private readonly InstrumentExt _instrument;
        private readonly bool _useNetPL;
        private readonly bool _inPips;
        /// <summary>
        /// Share count of the first position only; GetFactor uses it for every position added later
        /// too.
        /// </summary>
        private readonly decimal _sharesOfPosition;

        public PLProduct(string ticker, string identifier, PositionExt pos, bool useNetPL, bool inPips)
        {
            _useNetPL = useNetPL;
            _ticker = ticker;
            _key = identifier;
            _instrument = pos.Instrument;
            _inPips = inPips;
            _sharesOfPosition = pos.Shares;
            AddPL(pos);

        }
        /// <summary>
        /// Captures the shortest prefix followed by a month-code letter and a digit, e.g. ESZ4
        /// gives ES; the match is unanchored, so it can start anywhere in the ticker.
        /// </summary>
        private static Regex patternTickerCodeIfix = new Regex(@"(?<ticker>.*?)[F,f,G,g,H,h,J,j,K,k,M,m,N,n,Q,q,U,u,V,v,X,x,Z,z][0-9]");
        /// <summary>
        /// Captures the prefix before whitespace, an upper-case month abbreviation, a space and two
        /// digits, e.g. "CL DEC 24" gives CL.
        /// </summary>
        private static Regex patternTickerCodeIBKR1 = new Regex(@"(?<ticker>.*?)\s+(JAN|FEB|MAR|APR|MAY|JUN|JUL|AUG|SEP|OCT|OKT|NOV|DEC)\s\d{2}");

        public void AddPL(PositionExt pos)
        {
            if (_useNetPL)
            {
                // A result of exactly zero goes into the loss total, not the profit total.
                if (pos.NetProfitInBase > 0)
                {

                    _profit = _profit + pos.NetProfitInBase / GetFactor();
                }
                else
                {
                    _loss = _loss + pos.NetProfitInBase / GetFactor();
                }
            }
            else
            {
                if (pos.ProfitInBase > 0)
                {
                    _profit = _profit + pos.ProfitInBase / GetFactor();
                }
                else
                {
                    _loss = _loss + pos.ProfitInBase / GetFactor();
                }
            }
            
        }

        /// <summary>
        /// Returns 1 unless pip output was chosen, so amounts stay unscaled.
        /// </summary>
        private decimal GetFactor()
        {
            if (_inPips)
            {
                return _instrument.GetPriceFactor(_sharesOfPosition);
            }
            return 1;

        }

        public string Ticker
        {
            get { return _ticker; }
        }

        /// <summary>
        /// Plain sum, because _loss only ever holds zero or negative amounts.
        /// </summary>
        public decimal PnL
        {
            get { return _profit + _loss; }
        }

        public decimal Profit
        {
            get { return _profit; }
        }

        /// <summary>
        /// Loss as a positive figure, e.g. a _loss of -250 gives 250.
        /// </summary>
        public decimal LossAbs
        {
            get { return Math.Abs(_loss); }
        }

        public InstrumentType Type { get { return _instrument.Type; } }

        public string ISOCurrencySymbol
        {
            get { return _instrument.ISOCurrencySymbol; }
        }

        internal string GetKey()
        {
            return _key;
        }

        /// <summary>
        /// Tries the month-code pattern first, then the spelled-out month pattern, and returns the
        /// ticker unchanged if neither matches.
        /// </summary>
        public static string GetFuturesTicker(string ticker)
        {
            var match = patternTickerCodeIfix.Match(ticker);

            if (match.Success)
            {
                return match.Groups["ticker"].Value;
            }
            else
            {
                match = patternTickerCodeIBKR1.Match(ticker);
                if (match.Success)
                {
                    return match.Groups["ticker"].Value;
                }
            }

            return ticker;
        }
    }
}
