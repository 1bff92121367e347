/*
 * Loads every last assigned closing trade once, at construction, into a dictionary keyed by
 * account ID and then instrument ID, and answers lookups from it without reloading.
 */
using System.Collections.Generic;
using System.Linq;
using PriraTor.ObjectModel;

namespace PriraTor.ServiceModel
{
    public class LastAssignedCloseTradeWorkingContext
    {
        private readonly Dictionary<long, Dictionary<long, LastAssignedCloseTrade>> cache;

        public LastAssignedCloseTradeWorkingContext()
        {
            // The inner ToDictionary throws if one account has two entries for the same
            // instrument.
            this.cache = LastAssignedCloseTrade.GetAll()
                               .GroupBy(e => e.AccountID)
                               .ToDictionary(e => e.Key,
                                    e => e.ToDictionary(k => k.InstrumentID));
        }

        public LastAssignedCloseTrade Get(long accountID, long instrumentID)
        {
            if (this.cache.ContainsKey(accountID))
            {
                if (this.cache[accountID].ContainsKey(instrumentID))
                {
                    return this.cache[accountID][instrumentID];
                }
            }

            // Null covers both an unknown account and an unknown instrument.
            return null;
        }
    }
}
