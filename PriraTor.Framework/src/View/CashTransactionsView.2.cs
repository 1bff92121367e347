/*
 * Wraps a cash transaction entity for data-bound grids, forwarding each property to the entity and
 * showing the date shifted by the general settings. BeginEdit snapshots date, amount and
 * conversion rate, CancelEdit writes them back through the setters, and EndEdit keeps the changes.
 * CashTransactionsBindingList ties the grid to the database service: a new row is created through
 * the service for the master account, saved with Update on EndNew, and a removed row is deleted
 * through the service before it leaves the list.
 */
using System;
using System.ComponentModel;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.ServiceModel;
using PriraTor.Framework.Resources;
using PriraTor.Common;
using PriraTor.Framework.Extensions;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.EntityFramework.ExtendedModel;
using PriraTor.Framework.DbServices;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.View
{
	public class CashTransactionsView : ViewBase<CashTransactionExt>, IEditableObject, ISupportsCurrency, ISupportsAccountID
	{
		private DateTime _cachedDate;
		private decimal _cachedAmount;
		private decimal _cachedConvRate;
		private bool _isEditing;
		private readonly ISettingsService settingsService;

		public CashTransactionsView(CashTransactionExt cashTransaction, ISettingsService settingsService)
			: base(cashTransaction)
		{
			this.settingsService = settingsService;
		}

		#region Gui-Bindable properties

		/// <summary>
		/// The getter passes the stored date through DateUtil.OffsetDateTime with the general
		/// settings, while the setter stores the given value without that step, so reading a date
		/// and writing it back can change what is stored.
		/// </summary>
		public DateTime Date
		{
			get { return Framework.Utils.DateUtil.OffsetDateTime(this._Entity.Date, this.settingsService.GeneralSettings); }
			set { this._Entity.Date = value; }
		}
		public decimal Value
		{
			get { return this._Entity.Value; }
			set { this._Entity.Value = value; }
		}
		public decimal ConversionRate
		{
			get { return this._Entity.ExchangeRate; }
			set { this._Entity.ExchangeRate = value; }
		}
		/// <summary>
		/// No setter: the base-currency value comes from the entity and is not edited through this
		/// view.
		/// </summary>
		public decimal ValueInBase
		{
			get { return this._Entity.ValueInBase; }
		}
		public CashTransactionType Type
		{
			get { return this._Entity.Type; }
			set { this._Entity.Type = value; }
		}
		public string Description
		{
			get { return this._Entity.Description; }
			set { this._Entity.Description = value; }
		}
		public string Currency
		{
			get { return this._Entity.ISOCurrencySymbol; }
			set { this._Entity.ISOCurrencySymbol = value; }
		}
		public long? BindOpenTradeID
		{
			get { return this._Entity.BindOpenTradeID; }
			set { this._Entity.BindOpenTradeID = value; }
		}
		public long AccountID
		{
			get { return this._Entity.AccountID; }
			set { this._Entity.AccountID = value; }
		}
		public DateTime? ReportDate
		{
			get { return this._Entity.ReportDate; }
			set { this._Entity.ReportDate = value; }
		}
		#endregion
		#region Not Gui-bindable properties
		public static CashTransactionsView Create(CashTransactionExt ct, ISettingsService settingsService)
		{
			CashTransactionsView view = new CashTransactionsView(ct, settingsService);

			return view;
		}
		#endregion

		#region IEditableObject member
		/// <summary>
		/// The early return keeps a second BeginEdit for the same row from overwriting the first
		/// snapshot. Only date, amount and rate are captured, so CancelEdit leaves type,
		/// description, currency and the other fields as edited.
		/// </summary>
		public void BeginEdit()
		{
			if (this._isEditing)
				return;
			// Date is snapshotted from the stored entity value, so CancelEdit writes back the
			// stored original, not the offset value.
			this._cachedDate = this._Entity.Date;
			this._cachedAmount = this.Value;
			this._cachedConvRate = this.ConversionRate;
			this._isEditing = true;
		}
		public void CancelEdit()
		{
			if (this._isEditing)
			{
				this.Date = this._cachedDate;
				this.Value = this._cachedAmount;
				this.ConversionRate = this._cachedConvRate;
				this._isEditing = false;
			}
		}
		public void EndEdit()
		{
			if (this._isEditing)
				this._isEditing = false;
		}
		#endregion

		public class CashTransactionsBindingList : BindingList<CashTransactionsView>
		{
			private readonly ICashTransactionDatabaseService cashTransactionDatabaseService;
			private readonly IAccountDatabaseService accountDatabaseService;
			private readonly ISettingsService settingsService;

			public CashTransactionsBindingList(System.Collections.Generic.IList<CashTransactionsView> t, ICashTransactionDatabaseService cashTransactionDatabaseService, IAccountDatabaseService accountDatabaseService, ISettingsService settingsService) : base(t)
			{
				this.cashTransactionDatabaseService = cashTransactionDatabaseService;
				this.accountDatabaseService = accountDatabaseService;
				this.settingsService = settingsService;

				#region Bindinglist properties
				this.AllowNew = true;
				this.AllowEdit = true;
				this.AllowRemove = true;
				#endregion
			}

			protected override object AddNewCore()
			{
				return base.AddNewCore();
			}

			protected override void InsertItem(int index, CashTransactionsView item)
			{
				base.InsertItem(index, item);
			}

			/// <summary>
			/// Delete runs before base.RemoveItem, so if the service throws, the row stays in the
			/// list; BindingList.CancelNew also goes through this method, so cancelling a pending
			/// new row deletes it through the service as well.
			/// </summary>
			protected override void RemoveItem(int index)
			{
				CashTransactionsView view = this.Items[index];
				this.cashTransactionDatabaseService.Delete(view.Entity);
				base.RemoveItem(index);
			}

			/// <summary>
			/// Setting e.NewObject makes the base AddNewCore add this view instead of calling a
			/// parameterless constructor. The row starts at the current time with zero value, type
			/// Other, an empty description, a rate of one and the master account's ID and base
			/// currency; a fresh GUID string gives each new row a distinct value for that argument.
			/// </summary>
			protected override void OnAddingNew(AddingNewEventArgs e)
			{
				Guid randomGuid = Guid.NewGuid();
				CashTransactionExt ct = this.cashTransactionDatabaseService.Create(DateTime.Now, decimal.Zero, CashTransactionType.Other, 
					this.accountDatabaseService.MasterAccount().ID, "", this.accountDatabaseService.MasterAccount().BaseCurrency,
					null, false, decimal.One, randomGuid.ToString(), null);

				e.NewObject = new CashTransactionsView(ct, this.settingsService);
			}

			public override void EndNew(int itemIndex)
			{
				if (itemIndex > -1)
				{
					this.cashTransactionDatabaseService.Update(this[itemIndex].Entity);
				}
				base.EndNew(itemIndex);
			}
		}
	}
}
