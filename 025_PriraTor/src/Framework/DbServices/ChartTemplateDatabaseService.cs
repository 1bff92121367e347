/*
 * Passes chart-template create, load, list, update and delete calls straight to the ChartTemplate
 * data class, with no caching or mapping. Update writes the name and content back, keyed by the
 * template's ID.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
    public class ChartTemplateDatabaseService : IChartTemplateDatabaseService, IEntityDatabaseService<IChartTemplate>
    {
        public IChartTemplate Create(string name, byte[] content)
        { return ChartTemplate.Create(name, content); }

        public IChartTemplate Load(long id)
        { return ChartTemplate.Load(id); }

        public IEnumerable<IChartTemplate> GetAll()
        { return ChartTemplate.GetAll(); }

        /// <summary>
        /// Only entity.ID is used.
        /// </summary>
        public void Delete(IChartTemplate entity)
        { ChartTemplate.Delete(entity.ID); }

        public void Update(IChartTemplate entity)
        { ChartTemplate.Update(entity.ID, entity.Name, entity.Content); }
    }
}
