/*
 * Forwards filter persistence for IFilterDatabaseService to static Filter members. A filter is a
 * name, an integer type and a raw byte value, and it can be looked up by ID or by name. Ensure and
 * the name-existence check also work from the name alone.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
  public class FilterDatabaseService : IFilterDatabaseService
  {
    public FilterDatabaseService()
    {
    }


    public IFilter Create(string name, int type, byte[] value)
    {
      return Filter.Create(name,type,value);
    }

    public void Update(long id, string name, int type, byte[] value)
    {
      Filter.Update(id, name, type, value);
    }

    public IFilter Load(long id)
    {
      return Filter.Load(id);
    }

    public void Delete(IFilter filter)
    {
      Filter.Delete(filter.ID);
    }

    public IEnumerable<IFilter> GetAll()
    {
      return Filter.GetAll();
    }
    
    public IFilter GetByName(string name)
    {
      return Filter.GetByName(name);
    }


    /// <summary>
    /// Only the name is forwarded, so Filter.Ensure decides the type and value of any row it has to
    /// create.
    /// </summary>
    public IFilter Ensure(string name)
    {
      return Filter.Ensure(name);
    }

    public bool DoesNameExsist(string name)
    {
      return Filter.DoesNameExsist(name);
    }

    public void Update(IFilter entity)
    {
      // Unpacks the entity into the same Filter.Update call that the ID-based overload makes.
      Filter.Update(entity.ID, entity.Name,entity.Type,entity.Value);
    }
  }
}
