/*
 * Applies instrument split events and merges two instruments given by ID as copy and target,
 * optionally including price history.
 */
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.ServiceModel
{
    public interface IInstrumentMaintenanceServices
    {
        void Split(ISplitEvent splitEvent);
        void Merge(long copy, long target, bool copyPriceHistory);
    }
}
