/*
 * Totals a position snapshot's profit in base currency under the chosen FIFO or LIFO accounting
 * method.
 */
using System;
using PriraTor.Configuration.AppSettings;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.Utils
{
    public static class SnapshotExtensions
    {
        public static decimal TotalProfit(this PositionSnapshot snapshot, General.ProfitCalculationMethod method)
        {
            switch (method)
            {
                case General.ProfitCalculationMethod.Fifo:
                    // Commission is added as stored, together with the realized and unrealized
                    // profit of the same method.
                    return snapshot.CommissionInBase + snapshot.FifoProfitInBase + snapshot.FifoUnrealizedProfitInBase;
                case General.ProfitCalculationMethod.Lifo:
                    return snapshot.CommissionInBase + snapshot.LifoProfitInBase + snapshot.LifoUnrealizedProfitInBase;
                default:
                    // Any other method value throws rather than returning a partial total.
                    throw new NotSupportedException("Not supported accounting method");
            }
        }
    }
}
