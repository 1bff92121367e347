/*
 * Exposes an account entity to data-bound grids, with every property reading and writing straight
 * through to the wrapped AccountExt, so the view keeps no copy of its own and changes land on the
 * entity at once. The nested binding list lets a grid add and remove rows. When a row is committed
 * through EndNew, the list hands that row's entity to the account database service for saving. The
 * IEditableObject methods only track whether an edit is open.
 */
using System;
using System.ComponentModel;
using System.Linq;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.View
{
    /// <summary>
    /// Decapsulates <see cref="IAccount"/> and wraps it inside a <see cref="INotifyPropertyChanged"/> object, thus allowing instances of it to be used in databinding scenarios.
    /// </summary>
    public class AccountView : ViewBase<AccountExt>, IEditableObject
    {
        public AccountView(AccountExt account) : base(account) { }

        /// <summary>
        /// Set by BeginEdit and cleared by CancelEdit or EndEdit; nothing else in the class reads
        /// it, and no property values are snapshotted alongside it.
        /// </summary>
        private bool _isEditing = false;

        /// <summary>
        /// Gets the id of the <see cref="Account"/> represented by this instance.
        /// </summary>
        public long ID
        {
            get
            {
                // Read-only here, so a bound grid can show the id but never change it; the value
                // always comes from the wrapped entity.
                return _Entity.ID;
            }
        }

        /// <summary>
        /// Gets or sets the Name of the Account.
        /// </summary>
        public string Name
        {
            get { return this._Entity.Name; }
            set { this._Entity.Name = value; }
        }

        /// <summary>
        /// Gets or sets the AccountID of the Account.
        /// </summary>
        public string AccountID
        {
            get { return this._Entity.AccountID; }
            set { this._Entity.AccountID = value; }
        }

        /// <summary>
        /// Gets the BaseCurrency of the Account.
        /// </summary>
        public string BaseCurrency
        {
            // Has no setter, so a column bound to it displays the base currency but cannot edit
            // it.
            get { return this._Entity.BaseCurrency; }
        }

        /// <summary>
        /// Gets or sets the LastImportDate of the Account.
        /// </summary>
        public DateTime? LastImportDate
        {
            get { return this._Entity.LastImportDate; }
            set { this._Entity.LastImportDate = value; }
        }

        /// <summary>
        /// Gets the Master of the Account.
        /// </summary>
        public bool Master
        {
            // Also read-only, unlike most flags in this class, so the grid cannot switch the
            // master account.
            get { return this._Entity.Master; }
        }

        /// <summary>
        /// Gets or sets the Test of the Account.
        /// </summary>
        public bool Test
        {
            get { return this._Entity.Test; }
            set { this._Entity.Test = value; }
        }

        /// <summary>
        /// Gets or sets the Consolidate flag of the Account.
        /// </summary>
        public bool Consolidate
        {
            get { return this._Entity.Consolidate; }
            set { this._Entity.Consolidate = value; }
        }

        /// <summary>
        /// Gets or sets the RolloverFutures flag of the Account.
        /// </summary>
        public bool FuturesRollover
        {
            get { return this._Entity.RolloverFutures; }
            set { this._Entity.RolloverFutures = value; }
        }

        /// <summary>
        /// Gets or sets the PositionSortingMethod of the Account.
        /// </summary>
        public PriraTor.Database.Extensibility.Enums.ForexPositionSortingMethod AssigningMethod
        {
            get { return this._Entity.AssigningMethod; }
            set { this._Entity.AssigningMethod = value; }
        }

        /// <summary>
        /// Gets or sets the flag AutoGenerateTotalEquity of the Account.
        /// </summary>
        /// <value><c>true</c> if [automatic generate total equity]; otherwise, <c>false</c>.</value>
        public bool AutoGenerateTotalEquity
        {
            get { return this._Entity.AutoGenerateTotalEquity; }
            set { this._Entity.AutoGenerateTotalEquity = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="AccountView"/> is virtual.
        /// </summary>
        /// <value><c>true</c> if virtual; otherwise, <c>false</c>.</value>
        public bool Virtual
        {
            get { return this._Entity.Virtual; }
            set { this._Entity.Virtual = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this account should be excluded from the import operation.
        /// </summary>
        /// <value><c>true</c> if it should be excluded; otherwise, <c>false</c>.</value>
        public bool ExcludeImport
        {
            get { return this._Entity.ExcludeImport; }
            set { this._Entity.ExcludeImport = value; }
        }

        /// <summary>
        /// Gets the Account represented by this instance.
        /// </summary>
        /// <value>The Account object that this instance wraps and exposes for databinding purposes.</value>
        public AccountExt Account
        {
            // Returns the same entity instance the setters write into, which is the object EndNew
            // passes to the database service.
            get { return this._Entity; }
        }

        #region IEditableObject interface implementation

        /// <summary>
        /// This method handles the beginning of the edit operation on the instance
        /// Prepares this instance for edit.
        /// </summary>
        public void BeginEdit()
        {
            // Repeated calls while an edit is open leave the flag set, since grids may call
            // BeginEdit more than once for the same row.
            if (!_isEditing)
            {
                _isEditing = true;
            }
        }

        /// <summary>
        /// This method handles the cancellation of the edit operation.
        /// Cancels the edit.
        /// </summary>
        public void CancelEdit()
        {
            // Only the flag is cleared; because the setters write directly to the entity, values
            // entered before cancelling stay on it.
            if (_isEditing)
            {
                _isEditing = false;
            }
        }

        /// <summary>
        /// This method handles the end of the edit on the instance
        /// Ends the edit.
        /// </summary>
        public void EndEdit()
        {
            if (this._isEditing)
            {
                _isEditing = false;
            }
        }
        #endregion

        /// <summary>
        /// Creates the specified account object.
        /// </summary>
        /// <param name="account">The base account view model object.</param>
        /// <returns>
        /// The wrapped account object.
        /// </returns>
        public static AccountView Create(AccountExt account)
        {
            // Uses the constructor that takes the entity; no further setup or saving happens here.
            var view = new AccountView(account);

            return view;
        }


        /// <summary>
        /// Binding list for AccountView class.
        /// </summary>
        public class AccountBindingList : BindingList<AccountView>
        {
            /// <summary>
            /// Read only by EndNew, to save a committed row's entity.
            /// </summary>
            private readonly IAccountDatabaseService _accountDatabaseService;

            public AccountBindingList(System.Collections.Generic.IList<AccountView> list, IAccountDatabaseService accountDatabaseService)
                : base(list)
            {
                _accountDatabaseService = accountDatabaseService;
                // configure defaults
                this.AllowNew = true;
                this.AllowRemove = true;
            }

            protected override object AddNewCore()
            {
                // With no AddingNew handler supplying an object, the base creates the item itself,
                // adds it and holds it as the pending new row until EndNew or CancelNew.
                return base.AddNewCore();
            }

            protected override void InsertItem(int index, AccountView item)
            {
                base.InsertItem(index, item);
            }


            protected override void RemoveItem(int index)
            {
                AccountView av = this.Items[index];
                base.RemoveItem(index);
            }

            public override void EndNew(int itemIndex)
            {
                if (itemIndex > -1)
                {
                    // Runs for any non-negative index, not only the pending new row, so committing
                    // an existing row also sends its entity to Update.
                    _accountDatabaseService.Update(this[itemIndex].Account);
                }
                // The base call ends the pending-new state only when itemIndex matches the row
                // that AddNew added.
                base.EndNew(itemIndex);
            }
        }


    }
}
