/*
 * Immutable key that pairs a bar size with a date for looking up cached price history. Two keys
 * are equal only when both fields match, and the hash mixes both fields so that equal keys hash
 * alike.
 */
using System;

namespace PriraTor.Framework.ServiceModel
{
    public class PriceHistoryKey
    {
        public readonly PriraTor.Common.BarSize BarSize;

        public readonly DateTime Date;

        public PriceHistoryKey(PriraTor.Common.BarSize barsize, DateTime datetime)
        {
            this.BarSize = barsize;
            this.Date    = datetime;
        }

        public override bool Equals(object obj)
        {
            PriceHistoryKey historyKey = obj as PriceHistoryKey;

            if (historyKey == null)
                return (object) this == obj;

            if (this.BarSize == historyKey.BarSize)
                return this.Date == historyKey.Date;

            return false;
        }

        public override int GetHashCode()
        {
            var barSize  = this.BarSize.GetHashCode();
            var date     = this.Date.GetHashCode();
            return barSize ^ date;
        }
    }      
}
