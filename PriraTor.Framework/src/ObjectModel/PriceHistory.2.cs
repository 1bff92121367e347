/*
 * Compares stored price bars so that daily bars match by calendar day and all other bar sizes
 * match by exact timestamp, together with instrument and bar size. It also lets an instrument's
 * bar collection be filled by loading bars for that instrument's ID.
 */
namespace PriraTor.ObjectModel
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;
    using PriraTor.Common;
    using PriraTor.Database.Extensibility.Model;

    public class PriceHistoryCollection : EntityCollection<Instrument, IDbPriceHistory>
    {
        public PriceHistoryCollection(Instrument owner) : base(owner) { }

        protected override IDbPriceHistory[] GetCollection()
        {
            // Fills the collection from the store using the ID of the instrument that owns it.
            return PriceHistory.GetByInstrumentID(this._Owner.ID);
        }
    }

    public class PriceHistoryComparer : IEqualityComparer<IDbPriceHistory>
    {
        /// <summary>
        /// Daily comparations only by date. Others by date and timespan.
        /// </summary>
        public bool Equals(IDbPriceHistory x, IDbPriceHistory y)
        {

            // The bar size of x picks the rule, and bar size is also compared, so a daily bar
            // never equals an intraday bar. For example, two daily bars stamped 09:30 and 16:00 on
            // the same day are equal.
            if (x.BarSize == BarSize.Day)
                return x.Date.Date == y.Date.Date && x.InstrumentID == y.InstrumentID && x.BarSize == y.BarSize;
            else
                return x.Date == y.Date && x.InstrumentID == y.InstrumentID && x.BarSize == y.BarSize;
        }

        public int GetHashCode(IDbPriceHistory obj)
        {
            // Daily bars hash the day with the time stripped, matching Equals, so equal bars
            // always give equal hashes.
            if (obj.BarSize == BarSize.Day)
                return obj.Date.Date.GetHashCode() ^ obj.InstrumentID.GetHashCode() ^ obj.BarSize.GetHashCode();
            else
                return obj.Date.GetHashCode() ^ obj.InstrumentID.GetHashCode() ^ obj.BarSize.GetHashCode();
        }
    }
}
