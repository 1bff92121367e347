/*
 * Wraps one equity record so it can be shown and edited in a bound grid. Reads and writes go
 * straight to the wrapped IEquity, and the date is shifted by OffsetDateTime using the general
 * settings. Gain compares the current value, plus an optional offset, against a previous record
 * supplied by the caller. The nested binding list ties list edits to the equity database service:
 * adding a row creates a record for the master account at once, EndNew saves it, and removing a
 * row deletes its record before it leaves the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.View;
using PriraTor.Framework.Utils;
using PriraTor.ServiceModel;
using AccountDatabaseServiceExtensions = PriraTor.Framework.DbServices.AccountDatabaseServiceExtensions;

namespace PriraTor.View
{
    public class EquityView : ViewBase<IEquity>, ISupportsAccountID
    {
        /// <summary>
        /// Same object handed to the base class, so every setter below changes the entity that the
        /// list later passes to Update and Delete.
        /// </summary>
        private readonly IEquity constructorValue;
        private readonly IEquity previousEquityElement;
        /// <summary>
        /// Added to the current value before it is divided by the previous value; defaults to zero.
        /// </summary>
        private readonly decimal ctOffset;
        private readonly ISettingsService settingsService;

        public EquityView(IEquity equity, IEquity previousElement, ISettingsService settingsService, decimal ctOffset = 0.0M) 
            : base(equity)
        {
            constructorValue = equity;
            previousEquityElement = previousElement;
            this.ctOffset = ctOffset;
            this.settingsService = settingsService;
        }

        public DateTime Date
        {
            // The getter returns the stored date converted through OffsetDateTime with the general
            // settings; the setter writes to the wrapped record without conversion.
            get => constructorValue.Date.OffsetDateTime(settingsService.GeneralSettings); set => constructorValue.Date = value;
        }

        public decimal Value
        {
            get => constructorValue.Value; set => constructorValue.Value = value;
        }

        public long AccountID
        {
            get => constructorValue.AccountID; set => constructorValue.AccountID = value;
        }

        public decimal Gain
        {
            get
            {
                // Returns 0 when there is no previous record or its value is zero, which also
                // avoids a division by zero.
                if (previousEquityElement != null 
                    && previousEquityElement.Value != 0.0M)
                {
                    // Example: Value 110, ctOffset 5, previous Value 100 gives (115 / 100) - 1 =
                    // 0.15.
                    return ((Value + ctOffset) / previousEquityElement.Value) - 1.0M;
                }
                return 0.0M;
            }
        }

        public class EquityBindingList : BindingList<EquityView>
        {
            private readonly IEquityDatabaseService equityDatabaseService;
            private readonly IAccountDatabaseService accountDatabaseService;
            private readonly ISettingsService settingsService;

            public EquityBindingList(IList<EquityView> t, 
                PriraTor.Database.Extensibility.Services.IEquityDatabaseService equityDatabaseService,
                PriraTor.Database.Extensibility.Services.IAccountDatabaseService accountDatabaseService, ISettingsService settingsService)
                : base(t)
            {
                this.equityDatabaseService = equityDatabaseService;
                this.accountDatabaseService = accountDatabaseService;
                this.settingsService = settingsService;
                this.AllowNew = true;
                this.AllowRemove = true;
            }

            protected override object AddNewCore()
            {
                return base.AddNewCore();
            }

            protected override void InsertItem(int index, EquityView item)
            {
                base.InsertItem(index, item);
            }

            protected override void RemoveItem(int index)
            {
                EquityView equity = Items[index];

                // The record is deleted before the row is removed, so if Delete throws, the row
                // stays in the list.
                equityDatabaseService.Delete(equity.Entity);

                base.RemoveItem(index);
            }

            protected override void OnAddingNew(AddingNewEventArgs e)
            {
                // The record is created in the database right away, with the current local time,
                // value 0 and the master account's ID; with no previous element its Gain is 0.
                IEquity equity = equityDatabaseService.Create(DateTime.Now, 0.0M, accountDatabaseService.MasterAccount().ID);
                e.NewObject = new EquityView(equity, null, settingsService);
            }

            public override void EndNew(int itemIndex)
            {
                // EndNew can be called with -1 when no new row is pending; only a real index is
                // saved.
                if (itemIndex > -1)
                {
                    equityDatabaseService.Update(this[itemIndex].Entity);
                }
                base.EndNew(itemIndex);
            }
        }
    }
}
