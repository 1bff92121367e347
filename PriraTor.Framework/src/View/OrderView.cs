/*
 * Wraps a stored order so a data-bound grid can show and edit it, showing its date shifted by the
 * general settings and storing edited dates shifted back. Edit sessions follow IEditableObject:
 * BeginEdit snapshots date and price once, CancelEdit writes them back through the same
 * properties, and EndEdit only clears the snapshot flag. The nested OrderBindingList ties grid row
 * operations to the order database service. A new row creates a stored order at once in
 * OnAddingNew, EndNew updates it when the row is committed, and removing a row deletes its stored
 * order before dropping it from the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.Utils;
using PriraTor.ServiceModel;

namespace PriraTor.View
{
    public class OrderView : ViewBase<IOrder>, IEditableObject, ISupportsAccountID
    {
        private DateTime myOriginalDate;
        private decimal myOriginalPrice;
        /// <summary>
        /// Set by the first BeginEdit and cleared by CancelEdit or EndEdit, so repeated BeginEdit
        /// calls in one session keep the first snapshot.
        /// </summary>
        private bool mySaveOriginalState;

        private readonly ISettingsService settingsService;

        public OrderView(IOrder order, ISettingsService settingsService) : base(order)
        {
            this.settingsService = settingsService;
        }

        public DateTime Date
        {
            get => _Entity.Date.OffsetDateTime(settingsService.GeneralSettings);
            // The offset is computed from the entered value itself and then subtracted, so the
            // stored date is not the shifted value the grid shows.
            set => _Entity.Date = value - value.Offset(settingsService.GeneralSettings);
        }

        public DateTime? ExpirationDate
        {
            get => _Entity.ExpirationDate;
            set => _Entity.ExpirationDate = value;
        }

        public decimal Price
        {
            get => _Entity.Price;
            set => _Entity.Price = value;
        }

        public OrdrType OrderType
        {
            get => _Entity.OrderType;
            set => _Entity.OrderType = value;
        }

        public long? BindOpenTradeID
        {
            get => _Entity.BindOpenTradeID;
            set => _Entity.BindOpenTradeID = value;
        }

        public long AccountID
        {
            get => _Entity.AccountID;
            set => _Entity.AccountID = value;
        }

        public long InstrumentID
        {
            get => _Entity.InstrumentID;
            set => _Entity.InstrumentID = value;
        }

        public IOrder GetOrder()
        {
            return _Entity;
        }

        public void BeginEdit()
        {
            if (mySaveOriginalState == false)
            {
                myOriginalDate = Date;
                myOriginalPrice = Price;
                mySaveOriginalState = true;
            }
        }

        public void CancelEdit()
        {
            if (mySaveOriginalState)
            {
                // Written through the Date property, so the saved display value goes back through
                // the setter's offset subtraction rather than being copied to the entity directly.
                Date = myOriginalDate;
                Price = myOriginalPrice;

                mySaveOriginalState = false;
            }
        }

        public void EndEdit()
        {
            if (mySaveOriginalState)
            {
                mySaveOriginalState = false;
            }
        }

        public class OrderBindingList : BindingList<OrderView>
        {
            private InstrumentExt instrument;
            private readonly IOrderDatabaseService orderDatabaseService;
            private readonly IAccountDatabaseService accountDatabaseService;
            private readonly ISettingsService settingsService;

            public OrderBindingList(IList<OrderView> t, InstrumentExt instrument, IOrderDatabaseService orderDatabaseService, IAccountDatabaseService accountDatabaseService, ISettingsService settingsService) : base(t)
            {
                this.instrument = instrument;
                this.orderDatabaseService = orderDatabaseService;
                this.accountDatabaseService = accountDatabaseService;
                this.settingsService = settingsService;
                AllowNew = true;
                AllowRemove = true;
                AllowEdit = true;
            }

            protected override object AddNewCore()
            {
                var item = base.AddNewCore();

                return item;
            }

            protected override void InsertItem(int index, OrderView item)
            {
                base.InsertItem(index, item);
            }

            protected override void OnAddingNew(AddingNewEventArgs e)
            {
                // Runs before the row appears, so the service creates the order right away with
                // price zero, both dates set to the current local time, a market type, this list's
                // instrument and the master account; base is not called because NewObject is
                // supplied here.
                var order = orderDatabaseService.Create(0M, DateTime.Now, DateTime.Now, null, OrdrType.Market, instrument.ID, accountDatabaseService.MasterAccount().ID);

                e.NewObject = new OrderView(order, settingsService);
            }

            protected override void RemoveItem(int index)
            {
                // Deletes the stored order first, while Items[index] still refers to the row being
                // removed.
                orderDatabaseService.Delete(Items[index].Entity);
                base.RemoveItem(index);
            }

            public override void EndNew(int itemIndex)
            {
                // Only a non-negative index names a real row; its entity is updated before
                // base.EndNew commits it as a finished addition.
                if (itemIndex > -1)
                {
                    orderDatabaseService.Update(this[itemIndex].Entity);
                }

                base.EndNew(itemIndex);
            }
        }
    }
}
