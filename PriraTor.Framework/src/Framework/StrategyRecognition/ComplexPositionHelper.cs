/*
 * Builds combined figures for a group of positions on one underlying and account, all computed
 * once in the constructor. The earliest start and the latest end are found, and the end becomes
 * null if any position is still open. Commissions and profits are summed. Average open and close
 * prices are weighted by shares and rescaled to the largest contract multiplier. Later changes to
 * the positions are not picked up.
 */
using System.Collections.Generic;
using System;
using System.Linq;

using DateTime = System.DateTime;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.StrategyRecognition
{
    public class ComplexPositionHelper
    {
        public ComplexPositionHelper(IStrategyHelper strategyHelper, string  underlyingSymbol, long accountID)
        {
            this.SimilarStrategies = new List<ComplexPositionHelper>();
            this.StrategyHelper = strategyHelper;
            this.UnderlyingSymbol = underlyingSymbol;
            this.AccountID = accountID;
            this.Convert = true;

            // GetPositions must return at least one position, because First throws on an empty
            // list; the currency is taken from that first position only.
            this.Currency = strategyHelper.GetPositions().First().Instrument.ISOCurrencySymbol;
            this.Init();
        }

        public IStrategyHelper StrategyHelper { get; private set; }

        public string UnderlyingSymbol { get; private set; }

        public long AccountID { get; private set; }

        public bool Convert { get; set; }

        public decimal Commission { get; private set; }

        public decimal CommissionInBase { get; private set; }

        public decimal Profit { get; private set; }

        public decimal ProfitInBase { get; private set; }

        public DateTime StartDate { get; private set; }

        public DateTime? EndDate { get; private set; }

        public decimal AverageOpenPrice { get; private set; }

        public decimal? AverageClosePrice { get; private set; }

        public string Ticker
        {
            get { return this.StrategyHelper.CreateTicker(this.UnderlyingSymbol); }
        }

        public List<ComplexPositionHelper> SimilarStrategies { get; private set; }

        public string Currency { get; set; }

        public StrategyType Type { get; set; }

        private void Init()
        {
            var positions = this.StrategyHelper.GetPositions();
            bool isClosed = true;

            // These sentinels make the first real start date and the first real end date always
            // replace them.
            this.StartDate = DateTime.MaxValue;
            this.EndDate   = DateTime.MinValue;

            foreach (PositionExt position in positions)
            {
                if (this.StartDate > position.StartDate)
                {
                    this.StartDate = position.StartDate;
                }

                if (!position.IsClosed)
                {
                    isClosed = false;
                    // Open positions skip the end-date check below, which reads EndDate with
                    // .Value.
                    continue;
                }

                if (this.EndDate < position.EndDate.Value)
                {
                    this.EndDate = position.EndDate;
                }
            }

            this.Commission = positions.Sum(e => e.Commission);
            this.CommissionInBase = positions.Sum(e => e.CommissionInBase);
            this.Profit = positions.Sum(e => e.Profit);
            this.ProfitInBase = positions.Sum(e => e.ProfitInBase);

            // A single open position leaves the whole combination without an end date.
            if (!isClosed)
                this.EndDate = null;

            this.AverageOpenPrice  = 0;

            // The close price stays null while any position is open, and it is only accumulated
            // when all positions are closed.
            if (isClosed)
                this.AverageClosePrice = 0;

            // Each leg is scaled to the largest multiplier. For example, 2 shares at 3.00 with
            // multiplier 100 give 600/100 = 6, and 50 shares at 10 with multiplier 1 give 500/100
            // = 5, so the average is 11.
            var maxMultiplier = positions.Max(e => e.Instrument.Multiplier);

            foreach (var position in positions)
            {
                this.AverageOpenPrice = this.AverageOpenPrice + (position.Shares * position.AverageOpenPrice * position.Instrument.Multiplier) / maxMultiplier;

                if (isClosed)
                {
                    this.AverageClosePrice = this.AverageClosePrice + (position.Shares * position.AverageClosePrice * position.Instrument.Multiplier) / maxMultiplier;
                }
            }
        }

        public enum StrategyType
        {
            OptionsSpread = 0,
            Hedge = 1,
        }
    }
}
