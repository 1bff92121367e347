/*
 * Compares instruments by ID alone, so two Instrument objects for the same ID count as equal in
 * sets and dictionaries; null equals only null and hashes to 0.
 */
using System.Collections.Generic;

namespace PriraTor.ObjectModel
{
    public class InstrumentComparer : IEqualityComparer<Instrument>
    {
        #region IEqualityComparer<Instrument> Members

        public bool Equals(Instrument x, Instrument y)
        {
            // Two items are equal if their keys are equal. 
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return x.ID == y.ID;
        }

        public int GetHashCode(Instrument instrument)
        {
            if (instrument == null)
                return 0;
            return instrument.ID.GetHashCode();
        }

        #endregion
    }
}
