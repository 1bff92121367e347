/*
 * Pairs a historical instrument with a subscription state value.
 */
using PriraTor.Common;

namespace PriraTor.Plugin.Model
{
    public class SubscriptionChange
    {
        public IHistoricalInstrument Instrument { get; set; }

        public SubscriptionState State { get; set; }
    }
}
