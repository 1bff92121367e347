/*
 * Event data naming a change reason and the ids of the positions it affects.
 */
using System;
using System.Collections.Generic;
using PriraTor.Common;

namespace PriraTor.ServiceModel
{
  
  public class PositionsChangedEventArgs : EventArgs
  {
    public PositionChangeReason Type { get; set; }
    public HashSet<long> PositionIds { get; set; }
  }
}
