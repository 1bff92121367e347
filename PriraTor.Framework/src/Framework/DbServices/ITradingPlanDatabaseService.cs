/*
 * Declares trading plan storage: plans with a name and description, their ordered line
 * definitions, and the links between an open trade, a plan and individual line definitions.
 */
namespace PriraTor.Framework.DbServices
{
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Framework.ModelExtension;
    using PriraTor.ObjectModel;

    public interface ITradingPlanDatabaseService
    {
        //---------------------------------------------------------------

        void RemoveConnection(long openTradeID, long lineDefinitionID);

        /// <summary>
        /// Connection methods work on pairs of open trade ID and line definition ID.
        /// DeleteByOpenTradeID takes only the trade ID.
        /// </summary>
        void SetConnection(long openTradeID, long lineDefinitionID);

        void DeleteByOpenTradeID(long openTradeID);

        void SetTradingPlanToPosition(long tradingPlanID, long openTradeID);

        //---------------------------------------------------------------

        ITradingPlanLineDefinition AssignTradingPlanLine(long planID,
           string description, int  completeness, int  orderID);

        ITradingPlan Create(string name, string description);

        void DeleteTradingPlan(ITradingPlan plan);

        void DeleteTradingPlanLineDefinition(ITradingPlanLineDefinition entity);

        ITradingPlan Ensure(string name, string description);

        ITradingPlan[] GetAll();

        ITradingPlan Load(long id);

        void Update(ITradingPlan plan);

        void Update(ITradingPlanLineDefinition tradingPlanLine);

        //---------------------------------------------------------------

        int GetHighestOrderID(long tradingPlanID);

        /// <summary>
        /// Returns the lines for one open trade, each naming its line definition and whether it is
        /// fulfilled.
        /// </summary>
        ITradingPlanLine[] GetTradingPlanLinesByOpenTradeID(long openTradeID);

        /// <summary>
        /// Looks up the plan by open trade id, the same key SetTradingPlanToPosition takes.
        /// </summary>
        ITradingPlan GeTradingPlanByOpenTradeId(long id);
    }
}
