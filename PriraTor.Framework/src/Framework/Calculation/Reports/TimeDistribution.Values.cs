/*
 * The part of TimeDistribution that ProfitDistribution shares: one dated value per FIFO lot of each position (or
 * one per position when merged), at the entry or exit time, gross or net of commission, in money or in pips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using PriraTor.View;

namespace PriraTor.Framework.Calculation.Reports
{
    public partial class TimeDistribution
    {
        /// <summary>
        /// Each position is evaluated at one date: its EndDate when closed, otherwise the current
        /// time. The FIFO lots of the snapshots at that date give the values.
        /// </summary>
        internal static List<DateAndValue> GetDateAndValueList(IAccountDatabaseService accountDatabaseService, IPriceHistoryWorkingContext priceHistoryWorkingContext,
            IPositionSnapshotService positionSnapshotService, IEnumerable<PositionExt> positions, bool useNetPL, bool mergeProfits, bool useEntryDate, bool inPips, AccountExt virtualAccount)
        {
            // Every position's AccountID must be a key here, or the lookup below throws; snapshots
            // are taken on the position's own account.
            var accounts = accountDatabaseService.GetAll().ToDictionary(e => e.ID);
            var result = new List<DateAndValue>();
            foreach (var position in positions)
            {
                // With a virtual account the snapshot is scaled by that account's modifier for the
                // position's open trade; otherwise it uses QuantityModifier.One.
                IQuantityModifier quantityModifier = virtualAccount != null
                    ? accountDatabaseService.GetQuantityModifier(virtualAccount.ID, position.OpenTradeID)
                    : QuantityModifier.One;
                var date = position.IsClosed ? position.EndDate.Value : DateTime.Now;
                var lots = positionSnapshotService.GetSnapshots(accounts[position.AccountID], position, new[] { date }, true, quantityModifier)
                    .SelectMany(s => s.FifoProfitInfoList).ToList();
                // Net adds CommissionInBase to ProfitInBase, so 200 with -10 gives 190. In pips
                // that sum is divided by the pip cost of the lot's shares, so a pip cost of 10
                // turns 190 into 19.
                Func<ProfitInfo, decimal> value = p => ((useNetPL ? p.ProfitInBase + p.CommissionInBase : p.ProfitInBase)
                    / (inPips ? position.Instrument.PipCost(p.Shares) : 1));

                // When merged, a position yields one summed value dated at its start or evaluation
                // date, and nothing if it has no lots; otherwise each lot gives its own value at
                // its entry or exit date.
                if (mergeProfits)
                {
                    if (lots.Count > 0)
                        result.Add(new DateAndValue(useEntryDate ? position.StartDate : date, lots.Sum(value)));
                }
                else
                {
                    result.AddRange(lots.Select(p => new DateAndValue(useEntryDate ? p.EntryDate : p.ExitDate, value(p))));
                }
            }
            return result;
        }
    }
}
