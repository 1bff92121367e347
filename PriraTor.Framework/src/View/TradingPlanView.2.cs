/*
 * Wraps a trading plan for data binding, passing Name and Description straight through to the
 * entity and exposing its lines as a bindable list from the view factory.
 */
namespace PriraTor.View
{
    using System.ComponentModel;
    using Database.Extensibility.Model;

    public class TradingPlanView : ViewBase<ITradingPlan>, IEditableObject
    {
        private readonly IViewFactory dbs;

        public TradingPlanView(ITradingPlan plan, IViewFactory viewFactory)
            : base(plan)
        {
            dbs = viewFactory;
        }

        public string Name
        {
            get => _Entity.Name;
            set => _Entity.Name = value;
        }

        public string Description
        {
            get => _Entity.Description;
            set => _Entity.Description = value;
        }

        public ITradingPlan TradingPlan => _Entity;

        /// <summary>
        /// Asks the factory on every read, passing the plan's lines and its ID.
        /// </summary>
        public BindingList<TradingPlanLineDefinitionView> Lines
            => dbs.CreateTradingPlanLineDefinitionViewBindingList(_Entity.Lines, _Entity.ID);

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Edits go to the entity at once, so CancelEdit leaves them in place.
        /// </summary>
        void IEditableObject.BeginEdit()
        {
            //NOP
        }

        void IEditableObject.CancelEdit()
        {
            //NOP
        }

        void IEditableObject.EndEdit()
        {
            //NOP
        }
    }
}
