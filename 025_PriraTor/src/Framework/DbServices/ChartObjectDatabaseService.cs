/*
 * Passes chart-object calls straight to the ChartObject data class, with no caching or mapping.
 * Delete hands over the whole entity, whereas Update sends its ID and fields separately.
 */
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
    public class ChartObjectDatabaseService : IChartObjectDatabaseService, IEntityDatabaseService<IChartObject>
    {
        /// <summary>
        /// If barSize is left out, it takes BarSize's default value.
        /// </summary>
        public IChartObject Create(long instrumentID, byte[] content, BarSize barSize = default(BarSize))
        { return ChartObject.Create(instrumentID, content, barSize); }

        public void Delete(IChartObject entity)
        { ChartObject.Delete(entity); }

        public IEnumerable<IChartObject> LoadByInstrumentID(long instrumentID)
        { return ChartObject.LoadByInstrumentID(instrumentID); }

        public void Update(IChartObject entity)
        { ChartObject.Update(entity.ID, entity.InstrumentID, entity.Content, entity.BarSize); }
    }
}
