/*
 * Event data naming the instrument ids that were updated or deleted, or flagging that all
 * instruments changed.
 */
namespace PriraTor.ServiceModel
{
    using System;
    using System.Collections.Generic;

    public class InstrumentChangedEventArgs : EventArgs
    {
        public Boolean All { get; set; }

        public HashSet<Int64> UpdatedIds { get; set; }
        public HashSet<Int64> DeletedIds { get; set; }
    }
}
