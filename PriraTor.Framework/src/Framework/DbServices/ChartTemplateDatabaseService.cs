/*
 * Keeps named chart templates, each a name plus raw content bytes, by forwarding every call
 * unchanged to the ChartTemplate class.
 */
using System.Collections.Generic;

using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;

namespace PriraTor.Framework.DbServices
{
    public class ChartTemplateDatabaseService : IChartTemplateDatabaseService
    {
        public IChartTemplate Create(string name, byte[] content)
        {
            return ChartTemplate.Create(name, content);
        }

        public IChartTemplate Load(long id)
        {
            return ChartTemplate.Load(id);
        }

        public IEnumerable<IChartTemplate> GetAll()
        {
            return ChartTemplate.LoadAll();
        }

        /// <summary>
        /// Delete reads only the entity's ID, and Update reads only ID, Name and Content, so
        /// nothing else on the object is used.
        /// </summary>
        public void Delete(IChartTemplate entity)
        {
            ChartTemplate.Delete(entity.ID);
        }

        public void Update(IChartTemplate entity)
        {
            ChartTemplate.Update(entity.ID, entity.Name, entity.Content);
        }
    }
}
