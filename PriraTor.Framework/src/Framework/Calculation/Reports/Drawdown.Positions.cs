/*
 * The part of Drawdown that builds the value series from closed positions (Calculate's positions mode): the
 * account's first equity value plus the FIFO results of the closed positions, summed at their exit times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.View;

namespace PriraTor.Framework.Calculation.Reports
{
    public partial class Drawdown
    {
        private IEnumerable<DateAndValue> GetDrawdown(AccountExt account, IEquity startEquity, PositionExt[] positions,
            DateTime filterDateStart, DateTime filterDateEnd, bool intraday)
        {
            var profits = new List<ProfitInfo>();
            foreach (var position in positions.Where(p => p.IsClosed))
                foreach (var snapshot in _positionSnapshotService.GetSnapshots(account, position, new[] { position.EndDate.Value }, true, QuantityModifier.One))
                    profits.AddRange(snapshot.FifoProfitInfoList);
            profits.Sort(CompareByEntryDate);

            decimal value = startEquity.Value;
            var result = new List<DateAndValue> { new DateAndValue(startEquity.Date, value) };
            foreach (var group in profits.GroupBy(p => intraday ? p.ExitDate : p.ExitDate.Date).OrderBy(g => g.Key))
            {
                value += group.Sum(p => p.ProfitInBase + p.CommissionInBase);
                if (group.Key >= filterDateStart && group.Key <= filterDateEnd)
                    result.Add(new DateAndValue(group.Key, value));
            }
            return result;
        }
    }
}
