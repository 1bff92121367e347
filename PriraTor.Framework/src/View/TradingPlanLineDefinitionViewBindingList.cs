/*
 * Holds the rule lines of one trading plan and keeps the database in step with the grid. A new row
 * creates a stored line placed after the highest order number and wraps it through the view
 * factory. A removed row is deleted from the database before it leaves the list, and a committed
 * new row is saved again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using PriraTor.Framework.DbServices;

namespace PriraTor.View
{
    public class TradingPlanLineDefinitionViewBindingList : BindingList<TradingPlanLineDefinitionView>
    {
        /// <summary>
        /// The plan's ID, which new lines are assigned to.
        /// </summary>
        private readonly long _tradingPlan;
        private readonly IViewFactory _viewFactory;
        private readonly ITradingPlanDatabaseService _tradingPlanDatabaseService;

        public TradingPlanLineDefinitionViewBindingList(IList<TradingPlanLineDefinitionView> items, long tradingPlan, IViewFactory viewFactory, ITradingPlanDatabaseService tradingPlanDatabaseService)
            : base(items)
        {
            _tradingPlan = tradingPlan;
            AllowNew = true;
            AllowRemove = true;
            AllowEdit = true;

            _viewFactory = viewFactory;
            _tradingPlanDatabaseService = tradingPlanDatabaseService;
        }

        protected override void InsertItem(int index, TradingPlanLineDefinitionView item)
        {
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // The view is read before removal, because base.RemoveItem would shift the list and
            // lose it.
            TradingPlanLineDefinitionView view = Items[index];

            _tradingPlanDatabaseService.DeleteTradingPlanLineDefinition(view.Entity);

            base.RemoveItem(index);
        }

        protected override void OnAddingNew(AddingNewEventArgs e)
        {
            // The new line goes one past the current highest order: if the highest is 4, the new
            // line gets 5. It starts with the text "Rule" and is stored before the user types
            // anything.
            int highestOrderID = _tradingPlanDatabaseService.GetHighestOrderID(_tradingPlan);
            var line = _tradingPlanDatabaseService.AssignTradingPlanLine(_tradingPlan, "Rule", 0, highestOrderID + 1);

            e.NewObject = _viewFactory.CreateTradingPlanLineDefinitionView(line);
        }

        public override void EndNew(int itemIndex)
        {
            // Stores any edits made while the new row was open. An index of -1 means no row is
            // being committed.
            if (itemIndex > -1) { _tradingPlanDatabaseService.Update(Items[itemIndex].Entity); }
            base.EndNew(itemIndex);
        }
    }
}
