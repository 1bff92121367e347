/*
 * Exposes a trading plan line for editing in a bound grid. Completeness and Description write
 * straight to the line, and the whole line is saved when the grid ends the row's edit. OrderID
 * also raises PropertyChanged so bound controls refresh when the order changes.
 */
using System;
using System.ComponentModel;
using System.Threading;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework;
using PriraTor.Framework.DbServices;

namespace PriraTor.View
{
    public class TradingPlanLineDefinitionView : ViewBase<ITradingPlanLineDefinition>, IEditableObject, INotifyPropertyChanged
    {
        private readonly ITradingPlanDatabaseService _tradingPlanDatabaseService;
        private PropertyChangedEventHandler _propertyChanged;

        public TradingPlanLineDefinitionView(ITradingPlanLineDefinition line, ITradingPlanDatabaseService tradingPlanDatabaseService) : base(line)
        {
            _tradingPlanDatabaseService = tradingPlanDatabaseService;
        }

        public Int32 Completeness
        {
            get => _Entity.Completeness;
            set => _Entity.Completeness = value;
        }

        public String Description
        {
            get => _Entity.Description;
            set => _Entity.Description = value;
        }

        public Int32 OrderID
        {
            get => _Entity.OrderID;
            set
            {
                _Entity.OrderID = value;
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("OrderID"));
            }
        }

        public ITradingPlanLineDefinition Line => _Entity;

        #region Implementation of IEditableObject

        /// <summary>
        /// Edits go straight to the entity and no copy is taken here, so CancelEdit has nothing to
        /// restore and earlier edits stay in the entity.
        /// </summary>
        void IEditableObject.BeginEdit()
        {
        }

        void IEditableObject.CancelEdit()
        {
        }

        /// <summary>
        /// Saves the entity with all property changes made since the last save.
        /// </summary>
        void IEditableObject.EndEdit()
        {
            _tradingPlanDatabaseService.Update(_Entity);
        }

        #endregion

        /// <summary>
        /// Adds and removes handlers without a lock. Each loop reads the current delegate and
        /// builds the combined or reduced one. It swaps the new delegate in only if no other thread
        /// changed the field in the meantime, and retries otherwise.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = _propertyChanged;
                PropertyChangedEventHandler assumed;
                do
                {
                    assumed = handler;
                    var test = (PropertyChangedEventHandler) Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref _propertyChanged, test, assumed);
                } while (handler != assumed);
            }
            remove
            {
                PropertyChangedEventHandler handler = _propertyChanged;
                PropertyChangedEventHandler assumed;
                do
                {
                    assumed = handler;
                    var test = (PropertyChangedEventHandler) Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref _propertyChanged, test, assumed);
                } while (handler != assumed);
            }
        }
    }
}
