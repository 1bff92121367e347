/*
 * Stores chart objects per instrument as binary content; barSize defaults to
 * BarSize.InvalidOrNoBar when the caller omits it.
 */
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.Framework.DbServices
{
    public interface IChartObjectDatabaseService : Database.Extensibility.Services.IEntityDatabaseService<IChartObject>
    {
        IChartObject Create(long instrumentID, byte[] content, BarSize barSize = BarSize.InvalidOrNoBar);

        IEnumerable<IChartObject> LoadByInstrumentID(long instrumentID);
    }
}
