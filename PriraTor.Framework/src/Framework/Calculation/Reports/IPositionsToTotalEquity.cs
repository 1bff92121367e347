/*
 * Converts open positions into total equity results up to an end date, optionally combining all
 * accounts.
 */
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation.Reports
{
    public interface IPositionsToTotalEquity
    {
        PositionsToTotalEquity.Result[] Calculate(PositionExt[] openPositions, System.DateTime endDate,
          AccountExt virtualAccount, bool combineAccounts = false);
    }
}
