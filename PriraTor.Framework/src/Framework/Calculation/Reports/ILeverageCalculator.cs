/*
 * Computes per-account leverage series, as date and value lists, from positions, the total equity
 * series and a virtual account.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation.Reports
{
    public interface ILeverageCalculator
    {
        Dictionary<AccountExt, List<DateAndValue>> Calculate(
            IEnumerable<PositionExt> positionList, 
            IEquity[] totalEquityList, AccountExt virtualAccount);
    }
}
