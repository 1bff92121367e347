/*
 * Turns account equity history and benchmark prices into series of MeasurementUnitSimple values on
 * one shared date grid, and wraps each series in a PortfolioSpecificCalculations. Calculate builds
 * the grid with GenerateDates from the constructor's range and period and the settings' market
 * close time. For each account, it merges equities and cash transactions into dated values with
 * deposit and withdrawal offsets. For each benchmark, it merges daily close prices in the same
 * way. Each measurement is linked to the one before it, and the results collect in two
 * dictionaries exposed through TotalEquityPortfolio and BenchmarkPortfolios.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;

namespace PriraTor.Calculations
{
    public class PMPT
    {
        private DateTime startDate;
        private DateTime endDate;
        private InstrumentExt[] benchmarks;
        private decimal riskFreeRate;
        private decimal minimumAcceptableReturn;
        private CalculationPeriod period;

        private readonly ICashTransactionDatabaseService cashTransactionDatabaseService;
        private readonly IEquityDatabaseService equityDatabaseService;
        private readonly IPriceHistoryDatabaseService priceHistoryDatabaseService;
        private readonly ISettingsService settingsService;

        /// <summary>
        /// Results per account. Calculate assigns entries through the indexer, so calculating an
        /// account again replaces its earlier entry.
        /// </summary>
        private Dictionary<AccountExt, PortfolioSpecificCalculations> totalEquityPortfolio = new Dictionary<AccountExt, PortfolioSpecificCalculations>();

        /// <summary>
        /// Results per benchmark instrument. Entries are filled with Add, so an instrument listed
        /// twice in benchmarks, or a second Calculate on the same instance, raises
        /// ArgumentException on the repeated key.
        /// </summary>
        private Dictionary<InstrumentExt, PortfolioSpecificCalculations> benchmarkPortfolios = new Dictionary<InstrumentExt, PortfolioSpecificCalculations>();

        public PMPT(ICashTransactionDatabaseService cashTransactionDatabaseService,
            IEquityDatabaseService equityDatabaseService,
            IPriceHistoryDatabaseService priceHistoryDatabaseService,
            ISettingsService settingsService,
            DateTime startDate,
            DateTime endDate,
            InstrumentExt[] benchmarks,
            decimal riskFreeRate,
            decimal minimumAcceptableReturn,
            CalculationPeriod period)
        {
            this.cashTransactionDatabaseService = cashTransactionDatabaseService;
            this.equityDatabaseService = equityDatabaseService;
            this.priceHistoryDatabaseService = priceHistoryDatabaseService;
            this.settingsService = settingsService;

            this.startDate = startDate;
            this.endDate = endDate;
            this.riskFreeRate = riskFreeRate;
            this.minimumAcceptableReturn = minimumAcceptableReturn;
            this.benchmarks = benchmarks;
            this.period = period;
        }

        /// <summary>
        /// Year and Y1 share the value of Yearly, and Month shares the value of Monthly, so they
        /// take the same branch in GenerateDates. Quarter has no branch there, so GenerateDates
        /// throws NotSupportedException for it.
        /// </summary>
        public enum CalculationPeriod
        {
            Daily,
            Monthly,
            Weekly,
            Yearly,
            Year = Yearly,
            Y1 = Yearly,
            Month = Monthly,
            Quarter
        }

        public Dictionary<AccountExt, PortfolioSpecificCalculations> TotalEquityPortfolio
        {
            get
            {
                return totalEquityPortfolio;
            }
        }

        public Dictionary<InstrumentExt, PortfolioSpecificCalculations> BenchmarkPortfolios
        {
            get
            {
                return benchmarkPortfolios;
            }
        }

        public bool CheckMeasurementValues()
        {
            return true;
        }

        /// <summary>
        /// Accounts and benchmarks use the same date grid, so their series line up date for date.
        /// </summary>
        public void Calculate(AccountExt[] accounts)
        {
            List<DateTime> dates = GenerateDates(startDate, endDate, period, settingsService.GeneralSettings.MarketCloseTime);

            // Both merge routines walk the dates and the data forward together, so they need the
            // dates in ascending order.
            dates.Sort();

            foreach (AccountExt acc in accounts)
            {
                // Accounts with fewer than three entries in EquityList are left out of
                // TotalEquityPortfolio entirely.
                if (acc.EquityList.Count() > 2)
                {
                    MeasurementUnitSimple prevMeasurement = null;

                    List<MeasurementUnitSimple> measurements = new List<MeasurementUnitSimple>();

                    List<IEquity> accountEquities = equityDatabaseService.GetByAccountIDOnDate(startDate, endDate, acc.ID).ToList();

                    IEquity firstEquity= accountEquities.Find(x=>x!=null);

                    // An account whose query returns no non-null equity is skipped here. This also
                    // keeps an empty equity list away from GetDateAndValuesAccount, which would
                    // throw on it.
                    if (firstEquity == null)
                    {
                        continue;
                    }

                    // Cash transactions are fetched from the first equity's date rather than from
                    // startDate. Flows dated before that first valuation are therefore not
                    // counted.
                    IEnumerable<CashTransactionExt> ctList = cashTransactionDatabaseService.GetByAccountIDOnDate(firstEquity.Date, endDate, acc.ID);

                    foreach (DateAndValueOffset dtp in GetDateAndValuesAccount(accountEquities.GetEnumerator(), dates.GetEnumerator(), ctList.GetEnumerator()))
                    {
                        // Each unit receives its predecessor, so units must be built in the date
                        // order of the merged list. The first unit gets null as its predecessor.
                        MeasurementUnitSimple mu = new MeasurementUnitSimple(dtp.Date, dtp.Value, prevMeasurement, dtp.Offset, riskFreeRate, minimumAcceptableReturn);
                        prevMeasurement = mu;
                        measurements.Add(mu);
                    }
                    totalEquityPortfolio[acc] = new PortfolioSpecificCalculations(measurements, riskFreeRate, minimumAcceptableReturn, period);
                }
            }

            if (benchmarks.Count() > 0)
            {
                IncludeInstruments(dates);
            }
        }

        private void IncludeInstruments(List<DateTime> dates)
        {
            foreach (InstrumentExt instrument in benchmarks)
            {
                MeasurementUnitSimple prevMeasurement = null;
                List<MeasurementUnitSimple> measurements = new List<MeasurementUnitSimple>();

                IEnumerable<IDbPriceHistory> prices = priceHistoryDatabaseService.GetByInstrumentIDOnDateRangeDailyOnly(instrument.ID, this.startDate, endDate);

                // A null result means the instrument had no usable close prices for the range. The
                // instrument is then left out of BenchmarkPortfolios.
                var dtpList = GetDateAndValuesInstruments(prices.GetEnumerator(), dates.GetEnumerator());

                if (dtpList != null)
                {
                    foreach (DateAndValueOffset dtp in dtpList)
                    {
                        // Benchmarks have no cash flows, so every unit here gets an offset of 0.
                        MeasurementUnitSimple mu = new MeasurementUnitSimple(dtp.Date, dtp.Value, prevMeasurement, 0, riskFreeRate, minimumAcceptableReturn);
                        prevMeasurement = mu;
                        measurements.Add(mu);
                    }

                    benchmarkPortfolios.Add(instrument, new PortfolioSpecificCalculations(measurements, riskFreeRate, minimumAcceptableReturn, period));
                }
            }
        }

        /// <summary>
        /// Merge-joins the ascending date grid with the account's equities, which must also be
        /// ascending by date, and produces one entry per grid date. A grid date that matches an
        /// equity's day takes that equity's value. A grid date before the next equity takes that
        /// later equity's value. Once the equities run out, grid dates take the value of the last
        /// equity passed. Example: grid Mon, Tue, Wed with a single equity Tue=110 gives Mon=110,
        /// Tue=110, Wed=110.
        /// </summary>
        private List<DateAndValueOffset> GetDateAndValuesAccount(IEnumerator<IEquity> equityEnumerator, IEnumerator<DateTime> datesEnumerator, IEnumerator<CashTransactionExt> cashEnum)
        {
            // Holds the net cash flow attributed to the current grid date. It is reset to 0 after
            // every iteration, and consumed transactions are not revisited, so each flow is
            // counted on exactly one date.
            decimal offset = 0;
            List<DateAndValueOffset> list = new List<DateAndValueOffset>();

            bool dateMove = datesEnumerator.MoveNext();
            bool equityMove = equityEnumerator.MoveNext();
            bool cashMove = cashEnum.MoveNext();

            if (!equityMove)
                throw new Exception("Empty equity list was added");

            //Bandana that fill some hole in between the days when we dont have equity
            IEquity prevEquity = null;
            while (dateMove)
            {
                if (equityMove)
                {
                    if (datesEnumerator.Current == equityEnumerator.Current.FixDate(settingsService.GeneralSettings.MarketCloseTime))
                    {
                        // Consumes every cash transaction dated on or before this grid date,
                        // including any on days that were skipped earlier, and sums them into this
                        // date's offset.
                        if (cashMove)
                            offset = OffestAmmountRecursive(0, ref cashMove, datesEnumerator, cashEnum);

                        list.Add(DateAndValueOffset.CreateFromEquity(equityEnumerator.Current, offset));
                        prevEquity = equityEnumerator.Current;
                        dateMove = datesEnumerator.MoveNext();
                        equityMove = equityEnumerator.MoveNext();
                    }
                    else if (datesEnumerator.Current > equityEnumerator.Current.FixDate(settingsService.GeneralSettings.MarketCloseTime))
                    {
                        // The equity lies before the current grid date, so it is passed over
                        // without output and remembered for use once the equities run out. The
                        // grid date does not advance.
                        prevEquity = equityEnumerator.Current;
                        equityMove = equityEnumerator.MoveNext();
                    }
                    else if (datesEnumerator.Current < equityEnumerator.Current.FixDate(settingsService.GeneralSettings.MarketCloseTime))
                    {
                        // The grid date falls in a gap before the next equity, so it borrows that
                        // later equity's value but keeps its own date.
                        if (cashMove)
                        {

                            offset = OffestAmmountRecursive(0, ref cashMove, datesEnumerator, cashEnum);
                        }

                        DateAndValueOffset newDateAndValueOffset = new DateAndValueOffset()
                        {
                            Date = datesEnumerator.Current.Date,
                            Value = equityEnumerator.Current.Value,
                            Offset = offset
                        };

                        list.Add(newDateAndValueOffset);

                        dateMove = datesEnumerator.MoveNext();
                    }
                }
                else
                {
                    // The equities are exhausted. prevEquity is non-null here because equityMove
                    // can only turn false in the two branches that set prevEquity first.
                    if (cashMove)
                    {
                        offset = OffestAmmountRecursive(0, ref cashMove, datesEnumerator, cashEnum);
                    }

                    DateAndValueOffset prevDateAndValueOffset = new DateAndValueOffset()
                    {
                        Date = datesEnumerator.Current.Date,
                        Value = prevEquity.Value,
                        Offset = offset
                    };

                    list.Add(prevDateAndValueOffset);

                    dateMove = datesEnumerator.MoveNext();
                }
                offset = 0;
            }
            return list;
        }

        /// <summary>
        /// Each date normally carries marketCloseTime as its time of day, so it can be compared
        /// with FixDate results using ==. The Yearly final entry is the exception, since it is
        /// endDate itself. The Daily and Weekly loops test date &lt;= endDate, so endDate's own day
        /// is included only when endDate's time of day is at or after marketCloseTime.
        /// </summary>
        public static List<DateTime> GenerateDates(DateTime startDate, DateTime endDate, CalculationPeriod period, TimeSpan marketCloseTime)
        {
            DateTime date = startDate.Date + marketCloseTime;

            List<DateTime> dateList = new List<DateTime>();

            switch (period)
            {
                case PMPT.CalculationPeriod.Daily:
                    // A do-while loop, so the start day is tested once even when it lies after
                    // endDate. It is still added only if it falls on a weekday.
                    do
                    {
                        if (date.DayOfWeek != DayOfWeek.Sunday && date.DayOfWeek != DayOfWeek.Saturday)
                        {
                            dateList.Add(date);
                        }
                        date = date.AddDays(1);
                    }
                    while (date <= endDate);

                    break;
                case PMPT.CalculationPeriod.Weekly:
                    do
                    {
                        // Only Fridays are kept, so a range that contains no Friday produces an
                        // empty grid.
                        if (date.DayOfWeek == DayOfWeek.Friday)
                        {
                            dateList.Add(date);
                        }
                        date = date.AddDays(1);
                    }
                    while (date <= endDate);

                    break;
                case PMPT.CalculationPeriod.Monthly:
                    // The start day is added unconditionally, even when it falls on a weekend.
                    dateList.Add(date);

                    // prevDate tracks the last weekday seen in the current month, or the month's
                    // first day until a weekday appears.
                    DateTime prevDate = date;
                    do
                    {
                        date = date.AddDays(1);
                        // On a month change, the previous month's last weekday is added. For
                        // example, a month ending on a Saturday contributes the Friday before it.
                        if (date.Month != prevDate.Month)
                        {
                            if (!dateList.Contains(prevDate))
                            {
                                dateList.Add(prevDate);
                            }
                            prevDate = date;
                        }
                        if (date.DayOfWeek != DayOfWeek.Sunday && date.DayOfWeek != DayOfWeek.Saturday)
                        {
                            prevDate = date;
                        }
                    }
                    while (date <= endDate);

                    // The end day at close time is always appended, because the last month's
                    // change is never reached inside the loop.
                    DateTime end = endDate.Date + marketCloseTime;

                    if (!dateList.Contains(end))
                    {
                        dateList.Add(end);
                    }

                    break;
                case PMPT.CalculationPeriod.Yearly:
                    // Adds the start, then December 31 at close time for each year whose year-end
                    // comes before the end day's close, then endDate itself. Year-ends are kept
                    // even when they fall on a weekend. Example: a start on December 31 yields
                    // that year-end only once, because Contains skips the repeat.
                    dateList.Add(date);

                    while (true)
                    {
                        date = new DateTime(date.Year, 12, 31) + marketCloseTime;
                        if (date < endDate.Date + marketCloseTime)
                        {
                            if (!dateList.Contains(date))
                            {
                                dateList.Add(date);
                            }
                        }
                        else
                        {
                            dateList.Add(endDate);
                            break;
                        }
                        date = date.AddYears(1);
                    }

                    break;
                // Reached by Quarter, which has no branch of its own.
                default: throw new NotSupportedException("Unkown period");
            }

            return dateList;
        }

        /// <summary>
        /// Requires cashEnum to be positioned on a transaction. Starting from offset, it adds
        /// deposits and subtracts withdrawals, each by absolute ValueInBase so the stored sign does
        /// not matter, for every transaction whose day is on or before the current grid date. It
        /// stops at the first later transaction and leaves the enumerator on it for the next grid
        /// date. Other transaction types are consumed without changing the total. Example: a
        /// deposit of 100 and a withdrawal of -30 give 70.
        /// </summary>
        private decimal OffestAmmountRecursive(decimal offset, ref bool nextCashExistence, IEnumerator<DateTime> datesEnumerator, IEnumerator<CashTransactionExt> cashEnum)
        {
            if (datesEnumerator.Current >= cashEnum.Current.FixDate(settingsService.GeneralSettings.MarketCloseTime))
            {
                if (cashEnum.Current.Type == CashTransactionType.WithDraw)
                {
                    offset -= Math.Abs(cashEnum.Current.ValueInBase);
                }
                else if (cashEnum.Current.Type == CashTransactionType.Deposit)
                {
                    offset += Math.Abs(cashEnum.Current.ValueInBase);
                }

                // This writes back to the caller's flag, so exhausting the transactions here
                // prevents any later call.
                nextCashExistence = cashEnum.MoveNext();

                if (nextCashExistence)
                {
                    return OffestAmmountRecursive(offset, ref nextCashExistence, datesEnumerator, cashEnum);
                }
                else
                {
                    return offset;
                }
            }
            else
            {
                return offset;
            }
        }


        /// <summary>
        /// Same alignment rules as the account merge, using Close prices. Rows without a Close are
        /// skipped in the enumerator.
        /// </summary>
        private List<DateAndValueOffset> GetDateAndValuesInstruments(IEnumerator<IDbPriceHistory> priceHistories, IEnumerator<DateTime> datesEnumerator)
        {
            // Returns null in two cases: there are no price rows at all, or the rows run out
            // before any row with a Close has been matched or passed. Entries built here leave
            // Offset unset.
            List<DateAndValueOffset> list = new List<DateAndValueOffset>();

            bool dateMove = datesEnumerator.MoveNext();
            bool equityMove = priceHistories.MoveNext();

            //In case no match, ex day when only RT data is present
            if (!equityMove)
                return null;

            IDbPriceHistory prevPriceHistory = null;
            while (dateMove)
            {
                // Rows without a Close are dropped before the branches below, so prevPriceHistory
                // only ever holds a row whose Close has a value.
                if (equityMove && !priceHistories.Current.Close.HasValue)
                {
                    equityMove = priceHistories.MoveNext();
                    continue;
                }
                if (equityMove && priceHistories.Current.Close.HasValue)
                {
                    if (datesEnumerator.Current == priceHistories.Current.FixDate(settingsService.GeneralSettings.MarketCloseTime))
                    {
                        list.Add(DateAndValueOffset.CreateFromPriceHistory(priceHistories.Current));
                        prevPriceHistory = priceHistories.Current;
                        dateMove = datesEnumerator.MoveNext();
                        equityMove = priceHistories.MoveNext();
                    }
                    else if (datesEnumerator.Current > priceHistories.Current.FixDate(settingsService.GeneralSettings.MarketCloseTime))
                    {
                        prevPriceHistory = priceHistories.Current;
                        equityMove = priceHistories.MoveNext();
                    }
                    else if (datesEnumerator.Current < priceHistories.Current.FixDate(settingsService.GeneralSettings.MarketCloseTime))
                    {
                        // As with accounts, a grid date in a gap borrows the next row's close.
                        DateAndValueOffset newDateAndValueOffset = new DateAndValueOffset()
                        {
                            Date = datesEnumerator.Current.Date,
                            Value = priceHistories.Current.Close.Value
                        };

                        list.Add(newDateAndValueOffset);

                        dateMove = datesEnumerator.MoveNext();
                    }
                    continue;
                }
                // Reached when prices are exhausted, and uses the previous row's close.
                if (prevPriceHistory == null)
                    return null;
                // Each remaining grid date repeats the close of the last row passed.
                DateAndValueOffset newDateAndValuePrice = new DateAndValueOffset()
                {
                    Date = datesEnumerator.Current.Date,
                    Value = prevPriceHistory.Close.Value
                };

                list.Add(newDateAndValuePrice);

                dateMove = datesEnumerator.MoveNext();
            }
            return list;
        }

    }     
}
