/*
 * A named trading plan with a description and a set of line definitions. Lines has no setter, so
 * callers change the plan's lines through the collection it returns. The interface also redeclares
 * ToString, which every object already has.
 */
using System.Collections.Generic;
using PriraTor.ObjectModel;
namespace PriraTor.Database.Extensibility.Model
{
    public interface ITradingPlan : IEntityBase
    {
        /// <summary>
        /// Description of the trading plan
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Collection of line definitions that make up the trading plan
        /// </summary>
        IEnumerable<ITradingPlanLineDefinition> Lines { get; }

        /// <summary>
        /// Name (string representation) of the trading plan
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Returns the string representation of the trading plan
        /// </summary>
        string ToString();
    }
}
