/*
 * Immutable record of one trade's profit and commission, each held in both the base and the
 * original currency, along with its entry and exit dates and its share count; the constructor sets
 * every field once.
 */
using System;

namespace PriraTor.Framework.ServiceModel
{
    public class ProfitInfo
    {
        public readonly decimal ProfitInBase;

        public readonly decimal ProfitInOriginal;

        public readonly decimal CommissionInBase;

        public readonly decimal CommissionInOriginal;

        public readonly DateTime EntryDate;

        public readonly DateTime ExitDate;

        public readonly decimal Shares;

        /// <summary>
        /// The commission arguments come original first, then base, which is the reverse of the
        /// profit arguments, so callers must pass them in this order.
        /// </summary>
        public ProfitInfo(decimal profitInBase, decimal profitInOriginal, decimal commissionInOriginal, decimal commissionInBase, DateTime entryDate, DateTime exitDate, decimal shares)
        {
            this.ProfitInBase      = profitInBase;
            this.ProfitInOriginal  = profitInOriginal;
            this.EntryDate         = entryDate;
            this.CommissionInBase  = commissionInBase;
            this.CommissionInOriginal  = commissionInOriginal;
            this.ExitDate          = exitDate;
            this.Shares            = shares;
        }
    }
}
