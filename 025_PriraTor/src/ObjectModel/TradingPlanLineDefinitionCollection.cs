/*
 * Exposes a trading plan's line definitions as an enumerable backed by the database, and adds new
 * definitions under that plan's ID.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
  public class TradingPlanLineDefinitionCollection : ITradingPlanLineDefinitionCollection
  {
    private readonly TradingPlan _Owner;

    public TradingPlanLineDefinitionCollection(TradingPlan owner)
    {
      _Owner = owner;
    }

    public IEnumerator<ITradingPlanLineDefinition> GetEnumerator()
    {
      // The generic enumerator reuses the non-generic one; the cast holds because that method
      // returns a list enumerator over ITradingPlanLineDefinition.
      return (IEnumerator<ITradingPlanLineDefinition>)((IEnumerable)this).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      // Each enumeration runs a fresh query and copies the results into a list before iterating.
      return ((IEnumerable<ITradingPlanLineDefinition>)TradingPlanLineDefinition.LoadByTradingPlan(_Owner.ID)).ToList().GetEnumerator();
    }

    public ITradingPlanLineDefinition Add(string description, int completeness, int orderID)
    {
      return TradingPlanLineDefinition.Create(description, completeness, _Owner.ID, orderID);
    }
  }
}
