/*
 * Wraps an Account so a data-entry grid can bind to its fields, with each property reading and
 * writing straight through to the wrapped Core object. The static Create overloads wrap one
 * account or a sequence, and CreateBindingList turns the sequence into a list that deletes the
 * underlying account when a row is removed and saves a new row when the grid commits it. The edit
 * methods only track whether an edit is open; no field values are held aside.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PriraTor.ObjectModel;

namespace PriraTor.View
{
    public partial class AccountView : ViewBase<Account>, IEditableObject
    {
        #region Properties

        public long ID { get { return this.Core.ID; } }

        public string Name
        {
            get { return this.Core.Name; }
            set { this.Core.Name = value; }
        }

        public string AccountID
        {
            get { return this.Core.AccountID; }
            set { this.Core.AccountID = value; }
        }

        /// <summary>
        /// Read-only here, as is Master, so the grid can show these values but not change them.
        /// </summary>
        public string BaseCurrency
        {
            get { return this.Core.BaseCurrency; }
        }

        public DateTime? LastImportDate
        {
            get { return this.Core.LastImportDate; }
            set { this.Core.LastImportDate = value; }
        }

        public bool Master
        {
            get { return this.Core.Master; }
        }

        public bool Test
        {
            get { return this.Core.Test; }
            set { this.Core.Test = value; }
        }

        public bool Consolidate
        {
            get { return this.Core.Consolidate; }
            set { this.Core.Consolidate = value; }
        }

        public bool FuturesRollover
        {
            get { return this.Core.RolloverFutures; }
            set { this.Core.RolloverFutures = value; }
        }

        public Account.ForexPositionSortingMethod AssigningMethod
        {
            get { return this.Core.AssigningMethod; }
            set { this.Core.AssigningMethod = value; }
        }

        public bool AutoGenerateTotalEquity
        {
            get { return this.Core.AutoGenerateTotalEquity; }
            set { this.Core.AutoGenerateTotalEquity = value; }
        }

        public Account Account
        {
            get { return this.Core; }
        }

        #endregion
        
        #region IEditableObject

        /// <summary>
        /// Set by BeginEdit and cleared by CancelEdit or EndEdit, so a repeated BeginEdit from the
        /// grid does nothing.
        /// </summary>
        private bool inTxn = false;

        public void BeginEdit()
        {
            if (!this.inTxn)
            {
                this.inTxn = true;
            }
        }

        public void CancelEdit()
        {
            if (this.inTxn)
            {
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

        public static AccountView Create(Account account)
        {
            return new AccountView(account);
        }

        /// <summary>
        /// Lazy: each account is wrapped only as the sequence is enumerated, and enumerating twice
        /// yields new wrappers.
        /// </summary>
        public static IEnumerable<AccountView> Create(IEnumerable<Account> accounts)
        {
            foreach (var account in accounts)
            {
                yield return Create(account);
            }
        }

        public static BindingList<AccountView> CreateBindingList(IEnumerable<Account> accounts)
        {
            // ToList enumerates the lazy sequence once, so the binding list holds one fixed
            // wrapper per account.
            return new AccountViewBindingList(Create(accounts).ToList());
        }

        sealed partial class AccountViewBindingList : BindingList<AccountView>
        {
            protected override object AddNewCore()
            {
                return base.AddNewCore();
            }

            protected override void InsertItem(int index, AccountView item)
            {
                base.InsertItem(index, item);
            }

            private int removingIndex = -1;

            protected override void RemoveItem(int index)
            {
                // The item is read before base.RemoveItem drops it from Items, so Account.Delete
                // runs while the row is still reachable.
                var item = this.Items[index];
                item.Account.Delete();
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

            public override void EndNew(int itemIndex)
            {
                // A negative index, or the row being removed, skips the save; otherwise the new row
                // is saved through SaveNow before base.EndNew finalises it in the list.
                if (itemIndex >= 0 && itemIndex != this.removingIndex)
                {
                    this[itemIndex].SaveNow();
                }
                base.EndNew(itemIndex);
            }
        }
    }
}
