/*
 * Exposes a trading plan's line definitions as a live view: each enumeration runs
 * TradingPlanLineDefinition.LoadByTradingPlan with the owner's ID and copies the result into a
 * list, so no state is kept between enumerations. Add creates the definition directly in the
 * database under the same owner ID.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using PriraTor.Database.Extensibility.Model;


namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Represents the line definitions of a trading plan.
    /// </summary>
    public class TradingPlanLineDefinitionCollection : ITradingPlanLineDefinitionCollection
    {
        private readonly TradingPlan _owner;

        public TradingPlanLineDefinitionCollection(TradingPlan owner)
        {
            _owner = owner;
        }

        public IEnumerator<ITradingPlanLineDefinition> GetEnumerator()
        {
            // The generic enumerator delegates to the non-generic one and casts its result.
            return (IEnumerator<ITradingPlanLineDefinition>)((IEnumerable)this).GetEnumerator();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return TradingPlanLineDefinition.LoadByTradingPlan(_owner.ID).ToList().GetEnumerator();
        }

        public ITradingPlanLineDefinition Add(string description, int completeness, int orderID)
        {
            return TradingPlanLineDefinition.Create(description, completeness, _owner.ID, orderID);
        }
    }
}
