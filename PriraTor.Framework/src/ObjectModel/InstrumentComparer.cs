/*
 * Compares Instruments by ID, so separate objects for one instrument act as one key in sets and
 * dictionaries; null hashes to zero and equals only null.
 */
using System.Collections.Generic;

namespace PriraTor.ObjectModel
{
   public class InstrumentComparer : IEqualityComparer<Instrument>
   {
      public bool Equals(Instrument x, Instrument y)
      {
         if (x == y)
            return true;
         if (x == null || y == null)
            return false;
         return x.ID == y.ID;
      }

      public int GetHashCode(Instrument instrument)
      {
         if (instrument == null)
            return default(int);
         return instrument.ID.GetHashCode();
      }
   }
}
