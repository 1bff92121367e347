/*
 * Turns positions into dated profit entries and shapes them into chart series.
 * GetProfitsWithCommission asks the snapshot service for each position's FIFO lot profits, scaled
 * by a virtual account's quantity modifier. GetPnLCumulativeByDate maps those lots to dated
 * amounts and adds position offsets. The public builders then either sum the entries by calendar
 * day, optionally with cash transactions, or number them in order. Each public call runs inside a
 * calculation scope opened on the database calculation service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;
using PriraTor.View;

namespace PriraTor.Framework.Calculation.Reports
{
    public class PnLCumulative : IPnLCumulative
    {
        private IAccountDatabaseService _accountDatabaseService;
        private IPriceHistoryWorkingContext _priceHistoryWorkingContext;
        private IPositionSnapshotService _positionSnapshotService;
	    private readonly IDatabaseCalculationService _calculationService;

	    public PnLCumulative(IAccountDatabaseService accountDatabaseService, IPriceHistoryWorkingContext priceHistoryWorkingContext
            , IPositionSnapshotService positionSnapshotService, IDatabaseCalculationService databaseCalculationService)
        {
            this._accountDatabaseService = accountDatabaseService;
            this._priceHistoryWorkingContext = priceHistoryWorkingContext;
            this._positionSnapshotService = positionSnapshotService;
	        _calculationService = databaseCalculationService;
        }

        /// <summary>
        /// Pairs each position with every FIFO lot result from its snapshots. Only one snapshot
        /// date is requested per position: its end date if it is closed, otherwise the current
        /// time. ToDictionary throws on duplicate account IDs, and the lookup throws if a
        /// position's account is missing.
        /// </summary>
        private List<System.Tuple<PositionExt, ProfitInfo[]>> GetProfitsWithCommission(IEnumerable<PositionExt> positions, AccountExt virtualAccount)
        {
            var result = new List<System.Tuple<PositionExt, ProfitInfo[]>>();
            var accounts = _accountDatabaseService.GetAll();
            var dicAccounts = accounts.ToDictionary(e=>e.ID);

            IQuantityModifier quantityModifier = QuantityModifier.One;

            foreach (var position in positions)
            {
                var profits = new List<ProfitInfo>();
                var dates = new[] { position.IsClosed?position.EndDate.Value:DateTime.Now };

            // The modifier is set again for every position: it is fetched per opening trade for a
            // virtual account and otherwise reset to One, so one position's modifier never carries
            // over to the next.
            if (virtualAccount != null)
            {
                    quantityModifier = _accountDatabaseService.GetQuantityModifier(virtualAccount.ID, position.OpenTradeID);
            }
                else
            {
                    quantityModifier = QuantityModifier.One;
                }

                foreach (var snap in _positionSnapshotService.GetSnapshots(dicAccounts[position.AccountID], position, dates, true, quantityModifier))
                {
                    profits.AddRange(snap.FifoProfitInfoList);
                }

                result.Add(new System.Tuple<PositionExt, ProfitInfo[]>(position, profits.ToArray()));
            }

            return result;
        }

        public List<DateAndValue> CreateDailySeries(IEnumerable<PositionExt> positions, 
            IEnumerable<CashTransactionExt> cashTransactions, 
            bool useOpenDate, 
            bool useNetPnL, 
            bool inPips,
            bool addDividendsAndInterest,
            AccountExt virtualAccount,
            bool intraday)
        {
            // The scope is disposed when the method returns, including the early intraday return.
            using (_calculationService.StartCalculation())
            {
                List<DateAndValue> result;

                result = GetPnLCumulativeByDate(positions, useOpenDate, useNetPnL, inPips, virtualAccount);

                if (addDividendsAndInterest)
                {
                    // Units purchased and sold are excluded, and every other cash type is added at
                    // its own date and value. The lot entries and these are then sorted together.
                    result.AddRange(cashTransactions
                        .Where(e => e.Type != CashTransactionType.UnitsPurchased && e.Type!= CashTransactionType.UnitsSold)
                        .Select(e => new DateAndValue(e.Date, e.Value)));
                    result.Sort();
        }

            // Intraday keeps one entry per lot, offset and cash transaction, without summing by
            // day.
            if (intraday)
            {
                return result;
            }

            // Sums all entries of the same calendar day. For example, 30 and -10 on one Tuesday
            // become a single 20 dated Tuesday midnight.
            var arguments = result.GroupBy(e => e.Date.Date).Select(e => new DateAndValue(e.Key, e.Sum(x => x.Value))).ToList();

            //To fix chart time, we don't want to see weekends on the chart
            foreach (var argument in arguments)
            {
                // Saturday moves back to Friday and Sunday moves forward to Monday. This runs
                // after grouping, so a moved point can share its date with an existing Friday or
                // Monday point, and the two stay separate.
                if (argument.Date.DayOfWeek == DayOfWeek.Saturday)
                {
                    argument.Date = argument.Date.AddDays(-1);
                }

                if (argument.Date.DayOfWeek == DayOfWeek.Sunday)
                {
                    argument.Date = argument.Date.AddDays(1);
                }
            }

            return arguments;
            }
        }


        public List<ArgumentAndValue> CreateTradeNumberSeries(IEnumerable<PositionExt> positions,
            bool useOpenDate,
            bool useNetPnL,
            bool inPips, AccountExt virtualAccount)
        {
            using (_calculationService.StartCalculation())
            {
            var result = new List<ArgumentAndValue>();
                // Each entry, whether a lot or an offset, becomes one point numbered from 1 in
                // sorted order. Cash transactions are never part of this series.
                var cumulative = GetPnLCumulativeByDate(positions, useOpenDate, useNetPnL, inPips, virtualAccount);

            var tradeIndex = 0;
            foreach (var date in cumulative)
            {
                tradeIndex++;
                result.Add(new ArgumentAndValue { Argument = tradeIndex.ToString(), Value = date.Value });
            }

            return result;
        }
        }

        /// <summary>
        /// Produces one entry per FIFO lot, dated by the lot's entry date when useOpenDate is set
        /// and by its exit date otherwise. With useNetPnL the amount is profit plus commission.
        /// With inPips it is divided by the instrument's pip cost for the lot's shares, so 50 over
        /// a pip cost of 10 gives 5.
        /// </summary>
        private List<DateAndValue> GetPnLCumulativeByDate(
            IEnumerable<PositionExt> positions, 
            bool useOpenDate, 
            bool useNetPnL, 
            bool inPips, 
            AccountExt virtualAccount)
        {
            var profits = GetProfitsWithCommission(positions, virtualAccount);

            var dates = new List<DateAndValue>();

            if (useOpenDate)
            {
                if (useNetPnL)
                {
                    dates.AddRange(profits.SelectMany(e=>e.Item2, (tuple, info) => new DateAndValue(info.EntryDate, 
                        (info.ProfitInBase + info.CommissionInBase) / (inPips ? tuple.Item1.Instrument.PipCost(info.Shares) : 1))));
                }
                else
                {
                    dates.AddRange(profits.SelectMany(e=>e.Item2, (tuple, info) => new DateAndValue(info.EntryDate, 
                        info.ProfitInBase / (inPips ? tuple.Item1.Instrument.PipCost(info.Shares) : 1))));
                }
            }
            else
            {
                if (useNetPnL)
                {
                    dates.AddRange(profits.SelectMany(e=>e.Item2, (tuple, info) => new DateAndValue(info.ExitDate, 
                        (info.ProfitInBase + info.CommissionInBase) / (inPips ? tuple.Item1.Instrument.PipCost(info.Shares) : 1))));
                }
                else
                {
                    dates.AddRange(profits.SelectMany(e=>e.Item2, (tuple, info) => new DateAndValue(info.ExitDate, 
                        info.ProfitInBase / (inPips ? tuple.Item1.Instrument.PipCost(info.Shares) : 1))));
                }
            }

            // Offsets are added only for net PnL, one for each position with a nonzero offset.
            // They take the same date as the snapshot, whatever useOpenDate says, and with inPips
            // are divided by the instrument's pip cost for the position's shares.
            if(useNetPnL)
            {
            foreach (var position in positions)
            {
                if (position.OffsetInBase != 0)
                {
                    var date = position.IsClosed ? position.EndDate.Value : DateTime.Now;
                    dates.Add(new DateAndValue(date, position.OffsetInBase / (inPips ? position.Instrument.PipCost(position.Shares) : 1)));
                }
            }
            }

            // Uses DateAndValue's own ordering to merge lots and offsets from all positions into
            // one sequence.
            dates.Sort();

            return dates;
        }

        /// <summary>
        /// Labelled point of the trade-number series, where Argument holds the trade number as
        /// text.
        /// </summary>
        public class ArgumentAndValue
        {
            private string _argument;

            private decimal _value;

            public string Argument
            {
                get { return _argument; }
                set { _argument = value; }
            }

            public decimal Value
            {
                get { return _value; }
                set { _value = value; }
            }
        }
    }
}
