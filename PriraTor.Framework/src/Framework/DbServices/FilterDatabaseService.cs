/*
 * Stores and loads named filters, each made of a name, an integer type and a byte payload. Every
 * member calls a static method on Filter and holds no state of its own. Filters can be looked up
 * by ID or by name.
 */
namespace PriraTor.Framework.DbServices
{
    using System.Collections.Generic;
    using TrDb;
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Database.Extensibility.Services;

    public class FilterDatabaseService : IFilterDatabaseService, IEntityDatabaseService<IFilter>
    {
        #region IDatabaseService Members

        public IFilter Create(string name, int type, byte[] value)
        {
            return Filter.bcm(name, type, value);
        }

        public void Update(long id, string name, int type, byte[] value)
        {
            Filter.bcn(id, name, type, value);
        }

        public IFilter Load(long id)
        {
            return Filter.bco(id);
        }

        public void Delete(IFilter filter)
        {
            Filter.bcp(filter.ID);
        }

        public IEnumerable<IFilter> GetAll()
        {
            return Filter.bcq();
        }

        public IFilter GetByName(string name)
        {
            // The lookup takes only the name, so the result depends on how Filter.bcs matches
            // names.
            return Filter.bcs(name);
        }
        #endregion

        public IFilter Ensure(string name)
        {
            return Filter.bct(name);
        }

        public bool DoesNameExsist(string name)
        {
            return Filter.bcu(name);
        }

        #region IEntityDatabaseService<IFilter> Members

        /// <summary>
        /// This overload sends the entity's ID, Name, Type and Value to Filter.bcn, the same call
        /// that the field-based Update makes, so both overloads reach the store the same way.
        /// </summary>
        public void Update(IFilter entity)
        {
            Filter.bcn(entity.ID, entity.Name, entity.Type, entity.Value);
        }

        #endregion
    }
}
