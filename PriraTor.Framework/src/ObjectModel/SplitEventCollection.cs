using System.Data.Common;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Represents a collection of split events for instrument
    /// </summary>
    public class SplitEventCollection : EntityCollection<Instrument, SplitEvent>
    {
        protected override SplitEvent[] GetCollection()
        {
            return SplitEvent.GetByInstrumentID(_Owner.ID);
        }
    }
}
