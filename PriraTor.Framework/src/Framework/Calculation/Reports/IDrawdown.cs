/*
 * Computes per-account drawdown series, as date and value lists, from positions, equity and cash
 * transactions within a date window. accountLookup maps account IDs to accounts, and the two flags
 * select a closed-position basis and intraday data.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation.Reports
{
    public interface IDrawdown
    {
        Dictionary<AccountExt, List<DateAndValue>> Calculate(IEnumerable<PositionExt> positions, 
            IEnumerable<IEquity> equities, IEnumerable<CashTransactionExt> cashTransactions, 
            Dictionary<long, AccountExt> accountLookup, bool basedOnClosedPositions, 
            System.DateTime filterDateStart, System.DateTime filterDateEnd, bool intraday);
    }
}
