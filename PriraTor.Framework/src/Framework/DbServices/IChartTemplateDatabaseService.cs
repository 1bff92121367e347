/*
 * Stores named chart templates as raw bytes, loaded one at a time by ID or all together.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.Framework.DbServices
{

	public interface IChartTemplateDatabaseService : PriraTor.Database.Extensibility.Services.IEntityDatabaseService<IChartTemplate>
    {       
        IChartTemplate Create(string name, byte[] content);
        IChartTemplate Load(long id);

        IEnumerable<IChartTemplate> GetAll();
    }
}
