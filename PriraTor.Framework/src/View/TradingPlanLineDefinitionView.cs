/*
 * Wraps one trading plan rule line for a grid. Completeness and Description write straight to the
 * line, OrderID also raises PropertyChanged so the grid can refresh after a reorder, and EndEdit
 * stores the line.
 */
using System.ComponentModel;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.DbServices;

namespace PriraTor.View
{
    public class TradingPlanLineDefinitionView : ViewBase<ITradingPlanLineDefinition>, IEditableObject, INotifyPropertyChanged
    {
        private readonly ITradingPlanDatabaseService _tradingPlanDatabaseService;

        public TradingPlanLineDefinitionView(ITradingPlanLineDefinition line, ITradingPlanDatabaseService tradingPlanDatabaseService)
            : base(line)
        {
            _tradingPlanDatabaseService = tradingPlanDatabaseService;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Completeness
        {
            get => _Entity.Completeness;
            set => _Entity.Completeness = value;
        }

        public string Description
        {
            get => _Entity.Description;
            set => _Entity.Description = value;
        }

        /// <summary>
        /// Only OrderID raises PropertyChanged, so reordering shows up in a bound grid without a
        /// reload.
        /// </summary>
        public int OrderID { get => _Entity.OrderID; set { _Entity.OrderID = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("OrderID")); } }

        public ITradingPlanLineDefinition Line => _Entity;

        /// <summary>
        /// Edits already go straight to the entity, so there is nothing to snapshot or restore in
        /// BeginEdit or CancelEdit.
        /// </summary>
        void IEditableObject.BeginEdit()
        {
        }

        void IEditableObject.CancelEdit()
        {
        }

        /// <summary>
        /// Called by the grid when a row edit is committed, and this is where the line's changes
        /// are stored.
        /// </summary>
        void IEditableObject.EndEdit()
        {
            _tradingPlanDatabaseService.Update(_Entity);
        }
    }
}
