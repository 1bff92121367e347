/*
 * Wraps one account equity record for data binding, exposing its date, value and account and
 * computing a gain against the entry before it. The gain depends on a previous entry and a cash
 * offset passed in at construction, so a view knows its neighbour only if its creator supplies
 * one. The nested binding list keeps the database in step with list edits. It creates a record
 * when the list asks for a new row, saves it when the row is committed and deletes it when the row
 * is removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;

namespace PriraTor.View
{
    public class EquityView : ViewBase<IEquity>, ISupportsAccountID
    {
        readonly IEquity equity;
        readonly IEquity previousElement;
        readonly decimal ctOffset;
        readonly ISettingsService settingsService;

        public EquityView(IEquity equity, IEquity previousElement, ISettingsService settingsService, decimal ctOffset = 0) : base(equity)
        {
            this.equity = equity;
            this.previousElement = previousElement;
            this.ctOffset = ctOffset;
            this.settingsService = settingsService;
        }

        public DateTime Date
        {
            // Dates are shown through DateUtil.OffsetDateTime with the general settings, so a
            // bound view can display a time other than the stored one.
            get => PriraTor.Framework.Utils.DateUtil.OffsetDateTime(equity.Date, settingsService.GeneralSettings);
            set => equity.Date = value;
        }

        public decimal Value
        {
            get => equity.Value;
            set => equity.Value = value;
        }

        public long AccountID
        {
            get => equity.AccountID;
            set => equity.AccountID = value;
        }

        public decimal Gain
        {
            get
            {
                // Gain is the fractional change from the previous value after adding ctOffset.
                // Previous 100 and Value 105 with offset 0 give 0.05, and with offset -5 give 0. A
                // missing or zero previous value returns 0 instead of dividing by zero.
                if (previousElement != null && previousElement.Value != 0.0M)
                {
                    return ((Value + ctOffset) / previousElement.Value) - 1.0M;
                }

                return 0.0M;
            }
        }

        #region nested class EquityBindingList
        public class EquityBindingList : BindingList<EquityView>
        {
            readonly IEquityDatabaseService equityDatabaseService;
            readonly IAccountDatabaseService accountDatabaseService;
            readonly ISettingsService settingsService;

            public EquityBindingList(IList<EquityView> t, IEquityDatabaseService equityDatabaseService,
                IAccountDatabaseService accountDatabaseService, ISettingsService settingsService) : base(t)
            {
                this.equityDatabaseService = equityDatabaseService;
                this.accountDatabaseService = accountDatabaseService;
                this.settingsService = settingsService;
                AllowNew = true;
                AllowRemove = true;
            }

            protected override object AddNewCore()
            {
                // base.AddNewCore calls OnAddingNew below and adds the NewObject set there, so
                // every new row is already backed by a database record.
                return base.AddNewCore();
            }

            protected override void InsertItem(int index, EquityView item)
            {
                base.InsertItem(index, item);
            }

            protected override void RemoveItem(int index)
            {
                EquityView view = Items[index];

                // The record is deleted before the row leaves the list. BindingList.CancelNew also
                // removes through RemoveItem, so cancelling a new row deletes the record just
                // created.
                equityDatabaseService.Delete(view.Entity);

                base.RemoveItem(index);
            }

            protected override void OnAddingNew(AddingNewEventArgs e)
            {
                // Written to the database at once with the current time, a zero value and the
                // master account's ID. With no previous element, its Gain stays 0.
                var equity = equityDatabaseService.Create(DateTime.Now, 0, accountDatabaseService.MasterAccount().ID);
                e.NewObject = new EquityView(equity, null, settingsService);
            }

            public override void EndNew(int itemIndex)
            {
                if (itemIndex > -1)
                {
                    equityDatabaseService.Update(this[itemIndex].Entity);
                }

                base.EndNew(itemIndex);
            }
        }

        #endregion
    }
}
