/*
 * Builds cumulative profit and loss series indexed either by day or by trade number. Flags choose
 * the open date, net P&L, pips and, for the daily series only, dividends, interest and intraday
 * points.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation.Reports
{
    public interface IPnLCumulative
    {
        List<DateAndValue> CreateDailySeries(
           IEnumerable<PositionExt> positions,
           IEnumerable<CashTransactionExt> cashTransactions,
           bool useOpenDate, bool useNetPnL, bool inPips, 
           bool addDividendsAndInterest, 
           AccountExt virtualAccount, bool intraday);
        /// <summary>
        /// This series takes no cash transactions, so it cannot add dividends or interest the way
        /// the daily series can.
        /// </summary>
        List<PnLCumulative.ArgumentAndValue> CreateTradeNumberSeries(
           IEnumerable<PositionExt> positions,
           bool useOpenDate, bool useNetPnL, bool inPips, AccountExt virtualAccount);
    }
}
