/*
 * Wraps a CashTransaction, such as a deposit or withdrawal, so a data-entry grid can bind to it,
 * with each property passing straight through to the wrapped Core object. BeginEdit snapshots the
 * date, value and conversion rate, and CancelEdit writes them back, so a cancelled grid edit
 * restores those three fields. The binding list from CreateBindingList supplies preset new entries
 * for the master account, saves each one when the grid commits it, and deletes a transaction when
 * its row is removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PriraTor.ObjectModel;

namespace PriraTor.View
{
    public partial class CashTransactionsView : ViewBase<CashTransaction>, IEditableObject
    {
        /// <summary>
        /// Snapshot taken by BeginEdit; only these three fields are restored on cancel, so changes
        /// to type, description, currency, bound trade or account stay in place.
        /// </summary>
        private DateTime _creationdate;
        private decimal _value;
        private decimal _rate;
        #region Properties

        public DateTime Date
        {
            get { return this.Core.Date; }
            set { this.Core.Date = value; }
        }

        public decimal Value
        {
            get { return this.Core.Value; }
            set { this.Core.Value = value; }
        }

        public decimal ConversionRate
        {
            get { return this.Core.ExchangeRate; }
            set { this.Core.ExchangeRate = value; }
        }

        /// <summary>
        /// Read-only; the grid shows whatever Core reports and cannot set it.
        /// </summary>
        public decimal ValueInBase
        {
            get { return this.Core.ValueInBase; }
        }

        public CashTransaction.CashTransactionType Type
        {
            get { return this.Core.Type; }
            set { this.Core.Type = value; }
        }

        public string Description
        {
            get { return this.Core.Description; }
            set { this.Core.Description = value; }
        }

        public string Currency
        {
            get { return this.Core.ISOCurrencySymbol; }
            set { this.Core.ISOCurrencySymbol = value; }
        }

        /// <summary>
        /// ID Of an opentrade to bind it to.
        /// </summary>
        public long? BindOpenTradeID
        {
            get { return this.Core.BindOpenTradeID; }
            set { this.Core.BindOpenTradeID = value; }
        }

        public long AccountID
        {
            get { return this.Core.AccountID; }
            set
            {
                this.Core.AccountID = value;
            }
        }
        #endregion

        public void Delete()
        {
            this.Core.Delete();
        }

        #region IEditableObject

        private bool inTxn = false;

        public void BeginEdit()
        {
            // The guard keeps a second BeginEdit from overwriting the snapshot with already-edited
            // values.
            if (!this.inTxn)
            {
                _creationdate = this.Date;
                _value = this.Value;
                _rate = this.ConversionRate;
                this.inTxn = true;
            }
        }

        public void CancelEdit()
        {
            if (this.inTxn)
            {
                // Example: Value is 100 at BeginEdit and is edited to 250; CancelEdit sets it back
                // to 100 through the same setter.
                this.Date = _creationdate;
                this.Value = _value;
                this.ConversionRate = _rate;
                this.inTxn = false;
            }
        }

        public void EndEdit()
        {
            if (this.inTxn)
            {
                this.inTxn = false;
            }
        }

        #endregion

        public static CashTransactionsView Create(CashTransaction c)
        {
            return new CashTransactionsView(c);
        }

        public static IEnumerable<CashTransactionsView> Create(IEnumerable<CashTransaction> cashTransactions)
        {
            foreach (var cashTransaction in cashTransactions)
            {
                yield return Create(cashTransaction);
            }           
        }

        public static BindingList<CashTransactionsView> CreateBindingList(IEnumerable<CashTransaction> cashTransactions)
        {
            // ToList enumerates the lazy Create sequence once, so the list holds one wrapper per
            // transaction.
            return new CashTransactionViewBindingList(Create(cashTransactions).ToList());
        }

        sealed partial class CashTransactionViewBindingList : BindingList<CashTransactionsView>
        {
            protected override object AddNewCore()
            {
                return base.AddNewCore();
            }

            protected override void InsertItem(int index, CashTransactionsView item)
            {
                base.InsertItem(index, item);
            }

            private int removingIndex = -1;

            protected override void RemoveItem(int index)
            {
                // The item is read before base.RemoveItem drops it, so the transaction's Delete
                // runs while it is still reachable.
                var item = this.Items[index];
                item.Delete();
                this.removingIndex = index;
                try
                {
                    base.RemoveItem(index);
                }
                finally
                {
                    this.removingIndex = -1;
                }
            }

            protected override void OnAddingNew(AddingNewEventArgs e)
            {
                // Because base.OnAddingNew is not called, AddingNew subscribers are not raised,
                // and AddNewCore uses the object set here.
                Guid id = Guid.NewGuid();

                // The new entry is dated now, has value 0 and type cash deposit, is on the master
                // account in its base currency, has an empty description and rate 1.0, and takes a
                // fresh GUID string as its last argument.
                var t = CashTransaction.Create(DateTime.Now, 0.0M, CashTransaction.CashTransactionType.CashDeposit, ServiceContext.Current.ObjectModelService.MasterAccount.ID, "", ServiceContext.Current.ObjectModelService.MasterAccount.BaseCurrency, null, false, 1.0M, id.ToString());

                e.NewObject = new CashTransactionsView(t);
            }

            public override void EndNew(int itemIndex)
            {
                // Saves the committed row before base.EndNew finalises it; a negative index, or the
                // row being removed, skips the save.
                if (itemIndex >= 0 && itemIndex != this.removingIndex)
                {
                    this[itemIndex].SaveNow();
                }
                base.EndNew(itemIndex);
            }
        }
    }
}
