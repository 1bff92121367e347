/*
 * Keeps a bindable list of trading plan views backed by the database service: a new row gets its
 * plan created in the database, the plan is saved when the row is committed, and a removed row's
 * plan is deleted.
 */
namespace PriraTor.View
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Database.Extensibility.Model;
    using Framework.DbServices;

    public class TradingPlanViewBindingList : BindingList<TradingPlanView>
    {
        private readonly IViewFactory dbt;
        private readonly ITradingPlanDatabaseService dbu;

        public TradingPlanViewBindingList(
            IList<TradingPlanView> t,
            IViewFactory viewFactory,
            ITradingPlanDatabaseService tradingPlanDatabaseService)
            : base(t)
        {
            AllowNew = true;
            AllowRemove = true;
            AllowEdit = true;
            dbt = viewFactory;
            dbu = tradingPlanDatabaseService;
        }

        protected override object AddNewCore()
        {
            return base.AddNewCore();
        }

        protected override void InsertItem(int index, TradingPlanView item)
        {
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // Deletes from the database first, so a failed delete leaves the row in the list;
            // CancelNew on a fresh row also lands here and deletes its plan.
            TradingPlanView line = Items[index];
            dbu.DeleteTradingPlan(line.Entity);
            base.RemoveItem(index);
        }

        protected override void OnAddingNew(AddingNewEventArgs e)
        {
            // Supplies a plan created through the service instead of a default-constructed view.
            ITradingPlan plan = dbu.Create("Plan", "Plan");
            e.NewObject = dbt.CreateTradingPlanView(plan);
        }

        public override void EndNew(int itemIndex)
        {
            // Saves the new plan before the base commits the row; a negative index skips the save.
            if (itemIndex > -1)
            {
                dbu.Update(this[itemIndex].Entity);
            }

            base.EndNew(itemIndex);
        }
    }
}
