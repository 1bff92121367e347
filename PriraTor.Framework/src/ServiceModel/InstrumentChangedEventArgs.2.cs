/*
 * Event data for instrument changes, holding an All flag plus sets of updated and deleted ids.
 */
using System;
using System.Collections.Generic;

namespace PriraTor.ServiceModel
{
  public class InstrumentChangedEventArgs : EventArgs
  {
    public bool All { get; set; }
    public HashSet<long> UpdatedIds { get; set; }
    public HashSet<long> DeletedIds { get; set; }
  }
}
