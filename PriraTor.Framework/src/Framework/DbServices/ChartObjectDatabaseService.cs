/*
 * Stores saved chart drawings per instrument by forwarding each call unchanged to the ChartObject
 * class, with no mapping or checks in between. Drawings are created from raw content bytes, listed
 * by instrument, and written back whole by Update.
 */
using System.Collections.Generic;

using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;

namespace PriraTor.Framework.DbServices
{
    public class ChartObjectDatabaseService : IChartObjectDatabaseService
    {
        /// <summary>
        /// When barSize is omitted it takes default(BarSize).
        /// </summary>
        public IChartObject Create(long instrumentID, byte[] content, BarSize barSize = default(BarSize))
        {
            return ChartObject.Create(instrumentID, content, barSize);
        }

        public void Delete(IChartObject entity)
        {
            ChartObject.Delete(entity);
        }
        
        public IEnumerable<IChartObject> LoadByInstrumentID(long instrumentID)
        {
            return ChartObject.SelectByInstrumentID(instrumentID);
        }

        public void Update(IChartObject entity)
        {
            ChartObject.Update(entity.ID, entity.InstrumentID, entity.Content, entity.BarSize);
        }
    }
}
