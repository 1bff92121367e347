/*
 * Event data naming the changed position ids and the reason they changed.
 */
namespace PriraTor.ServiceModel
{
    using System;
    using System.Collections.Generic;

    public class PositionsChangedEventArgs : EventArgs
    {
        public PositionChangeReason Type { get; set; }

        public HashSet<Int64> PositionIds { get; set; }
    }
}
