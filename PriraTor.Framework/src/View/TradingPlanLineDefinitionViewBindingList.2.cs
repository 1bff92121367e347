/*
 * Keeps a trading plan's line views in a bound list and mirrors adds and removes in the database:
 * a new line is created in the database when the grid asks for a row, saved again when the row is
 * committed, and deleted when the row is removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PriraTor.Framework.DbServices;

namespace PriraTor.View
{
    public class TradingPlanLineDefinitionViewBindingList : BindingList<TradingPlanLineDefinitionView>
    {
        /// <summary>
        /// ID of the trading plan whose lines this list holds and adds to.
        /// </summary>
        private Int64 _tradingPlan;
        private readonly IViewFactory _viewFactory;
        private readonly ITradingPlanDatabaseService _tradingPlanDatabaseService;

        public TradingPlanLineDefinitionViewBindingList(IList<TradingPlanLineDefinitionView> t, Int64 tradingPlan, IViewFactory viewFactory, ITradingPlanDatabaseService tradingPlanDatabaseService) : base(t)
        {
            _tradingPlan = tradingPlan;
            AllowNew = true;
            AllowRemove = true;
            AllowEdit = true;
            _viewFactory = viewFactory;
            _tradingPlanDatabaseService = tradingPlanDatabaseService;
        }

        protected override void InsertItem(Int32 index, TradingPlanLineDefinitionView item)
        {
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(Int32 index)
        {
            // The line is deleted from the database before it leaves the list. BindingList also
            // removes a cancelled new row through this method, so that row's stored line is
            // deleted as well.
            var selectedRowLine = Items[index];
            _tradingPlanDatabaseService.DeleteTradingPlanLineDefinition(selectedRowLine.Entity);
            base.RemoveItem(index);
        }

        protected override void OnAddingNew(AddingNewEventArgs e)
        {
            // New lines go after the current last one: if the highest order ID is 4, the new line
            // gets 5.
            var highestOrderId = _tradingPlanDatabaseService.GetHighestOrderID(_tradingPlan);
            var tpld = _tradingPlanDatabaseService.AssignTradingPlanLine(_tradingPlan, "Rule", 0, highestOrderId + 1);
            e.NewObject = _viewFactory.CreateTradingPlanLineDefinitionView(tpld);
        }

        public override void EndNew(Int32 itemIndex)
        {
            if (itemIndex > -1)
            {
                _tradingPlanDatabaseService.Update(this[itemIndex].Entity);
            }
            base.EndNew(itemIndex);
        }
    }
}
