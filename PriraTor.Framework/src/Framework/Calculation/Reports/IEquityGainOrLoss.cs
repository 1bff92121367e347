/*
 * Computes per-account gain or loss series from equity values and cash transactions, returned as
 * date and value lists.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation.Reports
{
    public interface IEquityGainOrLoss
    {
        Dictionary<AccountExt, List<DateAndValue>> Calculate(IEnumerable<IEquity> equities, IEnumerable<ICashTransaction> cashTransactions);
    }
}
