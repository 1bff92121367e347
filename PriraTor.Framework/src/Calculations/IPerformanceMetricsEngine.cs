/*
 * Performance statistics over positions, equity series and cash transactions. Calculate builds one
 * combined result for a date window and a virtual account. The other members each return a single
 * figure, such as expectation, payoff ratio, profit factor, annualized gain, deposits, holding
 * times or streaks.
 */
using System;
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;
using PriraTor.View;

namespace PriraTor.Calculations
{
    public interface IPerformanceMetricsEngine
    {
        PerformanceMetricsEngine.Result Calculate(PositionExt[] positions, IEquity[] equities, 
            CashTransactionExt[] cashTransactions, AccountExt virtualAccount, DateTime filterDateStart, 
            DateTime filterDateEnd, bool allDateSelected);
        decimal Expectation(IEnumerable<IPositionView> positions);
        decimal ExpectationPercentage(IEnumerable<IPositionView> positions);
        /// <summary>
        /// The result is nullable, so callers must handle the case where no annualized gain is
        /// returned.
        /// </summary>
        Decimal? GetAnnualizedGain(decimal gain, DateTime startDate, DateTime endDate);
        /// <summary>
        /// This overload works from the equity series itself plus a deposit and withdrawal
        /// correction, instead of a precomputed gain and two dates.
        /// </summary>
        Decimal? GetAnnualizedGain(IEquity[] totalEquityList, decimal depositAndWithdrawCorrection);
        /// <summary>
        /// Results come back through four out parameters, split into all, long, short and spread
        /// positions; the longest holding time and consecutive-streak methods use the same split.
        /// </summary>
        void GetAveragePositionHoldingTime(out TimeSpan all, out TimeSpan longT, out TimeSpan shortT, out TimeSpan spreadT, IEnumerable<IPositionView> positions, bool isAllDateSelected, DateTime to);
        decimal GetDeposits(IEnumerable<CashTransactionExt> cashTransactions, IEquity firstElement);
        void GetLongestPositionHoldingTime(out TimeSpan all, out TimeSpan longT, out TimeSpan shortT, out TimeSpan spreadT, IEnumerable<IPositionView> positions, bool isAllDateSelected, DateTime to);
        void MaxConsecutiveWins(out Int32 maxConsecutive, out Int32 maxLongConsecutive,
            out Int32 maxShortConsecutive, out Int32 maxSpreadConsecutive,
            IEnumerable<IPositionView> positions, bool wins);
        decimal PayoffRatio(IEnumerable<IPositionView> positions);
        decimal ProfitFactor(IEnumerable<IPositionView> positions);
    }
}
